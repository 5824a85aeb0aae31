<?xml version="1.0" encoding="utf-8"?>
<wsdl:definitions xmlns:soapenc="http://schemas.xmlsoap.org/soap/encoding/" xmlns:soap12="http://schemas.xmlsoap.org/wsdl/soap12/" xmlns:s1="http://tempuri.org/AbstractTypes" xmlns:http="http://schemas.xmlsoap.org/wsdl/http/" xmlns:tns="http://tempuri.org/" xmlns:mime="http://schemas.xmlsoap.org/wsdl/mime/" xmlns:tm="http://microsoft.com/wsdl/mime/textMatching/" xmlns:s="http://www.w3.org/2001/XMLSchema" xmlns:soap="http://schemas.xmlsoap.org/wsdl/soap/" targetNamespace="http://tempuri.org/" xmlns:wsdl="http://schemas.xmlsoap.org/wsdl/">
  <wsdl:types>
    <s:schema elementFormDefault="qualified" targetNamespace="http://tempuri.org/">
      <s:element name="GetServerVersion">
        <s:complexType />
      </s:element>
      <s:element name="GetServerVersionResponse">
        <s:complexType>
          <s:sequence>
            <s:element minOccurs="0" maxOccurs="1" name="GetServerVersionResult" type="s:string" />
          </s:sequence>
        </s:complexType>
      </s:element>
      <s:element name="GetWelvaToReleaseNumber">
        <s:complexType />
      </s:element>
      <s:element name="GetWelvaToReleaseNumberResponse">
        <s:complexType>
          <s:sequence>
            <s:element minOccurs="1" maxOccurs="1" name="GetWelvaToReleaseNumberResult" type="s:int" />
          </s:sequence>
        </s:complexType>
      </s:element>
      <s:element name="CreateListItemWithAttachmentResults">
        <s:complexType>
          <s:sequence>
            <s:element minOccurs="0" maxOccurs="1" name="fileName" type="s:string" />
            <s:element minOccurs="0" maxOccurs="1" name="fileContents" type="s:base64Binary" />
            <s:element minOccurs="0" maxOccurs="1" name="listUrl" type="s:string" />
            <s:element minOccurs="0" maxOccurs="1" name="metaData" type="tns:ArrayOfString" />
            <s:element minOccurs="0" maxOccurs="1" name="itemID" type="s:string" />
          </s:sequence>
        </s:complexType>
      </s:element>
      <s:complexType name="ArrayOfString">
        <s:sequence>
          <s:element minOccurs="0" maxOccurs="unbounded" name="string" nillable="true" type="s:string" />
        </s:sequence>
      </s:complexType>
      <s:element name="CreateListItemWithAttachmentResultsResponse">
        <s:complexType>
          <s:sequence>
            <s:element minOccurs="0" maxOccurs="1" name="CreateListItemWithAttachmentResultsResult">
              <s:complexType mixed="true">
                <s:sequence>
                  <s:any />
                </s:sequence>
              </s:complexType>
            </s:element>
          </s:sequence>
        </s:complexType>
      </s:element>
      <s:element name="UploadDocumentWithResults">
        <s:complexType>
          <s:sequence>
            <s:element minOccurs="0" maxOccurs="1" name="fileName" type="s:string" />
            <s:element minOccurs="0" maxOccurs="1" name="fileContents" type="s:base64Binary" />
            <s:element minOccurs="0" maxOccurs="1" name="pathFolder" type="s:string" />
            <s:element minOccurs="0" maxOccurs="1" name="metaData" type="tns:ArrayOfString" />
            <s:element minOccurs="1" maxOccurs="1" name="overwrite" type="s:boolean" />
            <s:element minOccurs="1" maxOccurs="1" name="autoCheckin" type="s:boolean" />
          </s:sequence>
        </s:complexType>
      </s:element>
      <s:element name="UploadDocumentWithResultsResponse">
        <s:complexType>
          <s:sequence>
            <s:element minOccurs="0" maxOccurs="1" name="UploadDocumentWithResultsResult">
              <s:complexType mixed="true">
                <s:sequence>
                  <s:any />
                </s:sequence>
              </s:complexType>
            </s:element>
          </s:sequence>
        </s:complexType>
      </s:element>
      <s:element name="SetColumnsUsingWebService">
        <s:complexType>
          <s:sequence>
            <s:element minOccurs="0" maxOccurs="1" name="listUrl" type="s:string" />
            <s:element minOccurs="0" maxOccurs="1" name="metaData" type="tns:ArrayOfString" />
            <s:element minOccurs="0" maxOccurs="1" name="itemID" type="s:string" />
            <s:element minOccurs="0" maxOccurs="1" name="parametersXml">
              <s:complexType mixed="true">
                <s:sequence>
                  <s:any />
                </s:sequence>
              </s:complexType>
            </s:element>
          </s:sequence>
        </s:complexType>
      </s:element>
      <s:element name="SetColumnsUsingWebServiceResponse">
        <s:complexType>
          <s:sequence>
            <s:element minOccurs="0" maxOccurs="1" name="SetColumnsUsingWebServiceResult">
              <s:complexType mixed="true">
                <s:sequence>
                  <s:any />
                </s:sequence>
              </s:complexType>
            </s:element>
          </s:sequence>
        </s:complexType>
      </s:element>
      <s:element name="CreateListItemXml">
        <s:complexType>
          <s:sequence>
            <s:element minOccurs="0" maxOccurs="1" name="listID" type="s:string" />
            <s:element minOccurs="0" maxOccurs="1" name="metaData" type="tns:ArrayOfString" />
            <s:element minOccurs="0" maxOccurs="1" name="columnValue" type="s:string" />
          </s:sequence>
        </s:complexType>
      </s:element>
      <s:element name="CreateListItemXmlResponse">
        <s:complexType>
          <s:sequence>
            <s:element minOccurs="0" maxOccurs="1" name="CreateListItemXmlResult">
              <s:complexType mixed="true">
                <s:sequence>
                  <s:any />
                </s:sequence>
              </s:complexType>
            </s:element>
          </s:sequence>
        </s:complexType>
      </s:element>
      <s:element name="GetBCSRecords">
        <s:complexType>
          <s:sequence>
            <s:element minOccurs="0" maxOccurs="1" name="parametersDoc">
              <s:complexType mixed="true">
                <s:sequence>
                  <s:any />
                </s:sequence>
              </s:complexType>
            </s:element>
          </s:sequence>
        </s:complexType>
      </s:element>
      <s:element name="GetBCSRecordsResponse">
        <s:complexType>
          <s:sequence>
            <s:element minOccurs="0" maxOccurs="1" name="GetBCSRecordsResult">
              <s:complexType mixed="true">
                <s:sequence>
                  <s:any />
                </s:sequence>
              </s:complexType>
            </s:element>
          </s:sequence>
        </s:complexType>
      </s:element>
      <s:element name="GetResolvedBCSRecord">
        <s:complexType>
          <s:sequence>
            <s:element minOccurs="0" maxOccurs="1" name="parametersDoc">
              <s:complexType mixed="true">
                <s:sequence>
                  <s:any />
                </s:sequence>
              </s:complexType>
            </s:element>
          </s:sequence>
        </s:complexType>
      </s:element>
      <s:element name="GetResolvedBCSRecordResponse">
        <s:complexType>
          <s:sequence>
            <s:element minOccurs="0" maxOccurs="1" name="GetResolvedBCSRecordResult">
              <s:complexType mixed="true">
                <s:sequence>
                  <s:any />
                </s:sequence>
              </s:complexType>
            </s:element>
          </s:sequence>
        </s:complexType>
      </s:element>
      <s:element name="GetAnchorIdChildTerms">
        <s:complexType>
          <s:sequence>
            <s:element minOccurs="0" maxOccurs="1" name="termStoreId" type="s:string" />
            <s:element minOccurs="0" maxOccurs="1" name="termSetId" type="s:string" />
            <s:element minOccurs="0" maxOccurs="1" name="anchorGuidStr" type="s:string" />
            <s:element minOccurs="0" maxOccurs="1" name="searchStr" type="s:string" />
            <s:element minOccurs="1" maxOccurs="1" name="currentLCID" type="s:int" />
          </s:sequence>
        </s:complexType>
      </s:element>
      <s:element name="GetAnchorIdChildTermsResponse">
        <s:complexType>
          <s:sequence>
            <s:element minOccurs="0" maxOccurs="1" name="GetAnchorIdChildTermsResult" type="s:string" />
          </s:sequence>
        </s:complexType>
      </s:element>
      <s:element name="string" nillable="true" type="s:string" />
      <s:element name="int" type="s:int" />
    </s:schema>
    <s:schema targetNamespace="http://tempuri.org/AbstractTypes">
      <s:import namespace="http://schemas.xmlsoap.org/soap/encoding/" />
      <s:complexType name="StringArray">
        <s:complexContent mixed="false">
          <s:restriction base="soapenc:Array">
            <s:sequence>
              <s:element minOccurs="0" maxOccurs="unbounded" name="String" type="s:string" />
            </s:sequence>
          </s:restriction>
        </s:complexContent>
      </s:complexType>
    </s:schema>
  </wsdl:types>
  <wsdl:message name="GetServerVersionSoapIn">
    <wsdl:part name="parameters" element="tns:GetServerVersion" />
  </wsdl:message>
  <wsdl:message name="GetServerVersionSoapOut">
    <wsdl:part name="parameters" element="tns:GetServerVersionResponse" />
  </wsdl:message>
  <wsdl:message name="GetWelvaToReleaseNumberSoapIn">
    <wsdl:part name="parameters" element="tns:GetWelvaToReleaseNumber" />
  </wsdl:message>
  <wsdl:message name="GetWelvaToReleaseNumberSoapOut">
    <wsdl:part name="parameters" element="tns:GetWelvaToReleaseNumberResponse" />
  </wsdl:message>
  <wsdl:message name="CreateListItemWithAttachmentResultsSoapIn">
    <wsdl:part name="parameters" element="tns:CreateListItemWithAttachmentResults" />
  </wsdl:message>
  <wsdl:message name="CreateListItemWithAttachmentResultsSoapOut">
    <wsdl:part name="parameters" element="tns:CreateListItemWithAttachmentResultsResponse" />
  </wsdl:message>
  <wsdl:message name="UploadDocumentWithResultsSoapIn">
    <wsdl:part name="parameters" element="tns:UploadDocumentWithResults" />
  </wsdl:message>
  <wsdl:message name="UploadDocumentWithResultsSoapOut">
    <wsdl:part name="parameters" element="tns:UploadDocumentWithResultsResponse" />
  </wsdl:message>
  <wsdl:message name="SetColumnsUsingWebServiceSoapIn">
    <wsdl:part name="parameters" element="tns:SetColumnsUsingWebService" />
  </wsdl:message>
  <wsdl:message name="SetColumnsUsingWebServiceSoapOut">
    <wsdl:part name="parameters" element="tns:SetColumnsUsingWebServiceResponse" />
  </wsdl:message>
  <wsdl:message name="CreateListItemXmlSoapIn">
    <wsdl:part name="parameters" element="tns:CreateListItemXml" />
  </wsdl:message>
  <wsdl:message name="CreateListItemXmlSoapOut">
    <wsdl:part name="parameters" element="tns:CreateListItemXmlResponse" />
  </wsdl:message>
  <wsdl:message name="GetBCSRecordsSoapIn">
    <wsdl:part name="parameters" element="tns:GetBCSRecords" />
  </wsdl:message>
  <wsdl:message name="GetBCSRecordsSoapOut">
    <wsdl:part name="parameters" element="tns:GetBCSRecordsResponse" />
  </wsdl:message>
  <wsdl:message name="GetResolvedBCSRecordSoapIn">
    <wsdl:part name="parameters" element="tns:GetResolvedBCSRecord" />
  </wsdl:message>
  <wsdl:message name="GetResolvedBCSRecordSoapOut">
    <wsdl:part name="parameters" element="tns:GetResolvedBCSRecordResponse" />
  </wsdl:message>
  <wsdl:message name="GetAnchorIdChildTermsSoapIn">
    <wsdl:part name="parameters" element="tns:GetAnchorIdChildTerms" />
  </wsdl:message>
  <wsdl:message name="GetAnchorIdChildTermsSoapOut">
    <wsdl:part name="parameters" element="tns:GetAnchorIdChildTermsResponse" />
  </wsdl:message>
  <wsdl:message name="GetServerVersionHttpGetIn" />
  <wsdl:message name="GetServerVersionHttpGetOut">
    <wsdl:part name="Body" element="tns:string" />
  </wsdl:message>
  <wsdl:message name="GetWelvaToReleaseNumberHttpGetIn" />
  <wsdl:message name="GetWelvaToReleaseNumberHttpGetOut">
    <wsdl:part name="Body" element="tns:int" />
  </wsdl:message>
  <wsdl:message name="CreateListItemWithAttachmentResultsHttpGetIn">
    <wsdl:part name="fileName" type="s:string" />
    <wsdl:part name="fileContents" type="s1:StringArray" />
    <wsdl:part name="listUrl" type="s:string" />
    <wsdl:part name="metaData" type="s1:StringArray" />
    <wsdl:part name="itemID" type="s:string" />
  </wsdl:message>
  <wsdl:message name="CreateListItemWithAttachmentResultsHttpGetOut">
    <wsdl:part name="Body" />
  </wsdl:message>
  <wsdl:message name="UploadDocumentWithResultsHttpGetIn">
    <wsdl:part name="fileName" type="s:string" />
    <wsdl:part name="fileContents" type="s1:StringArray" />
    <wsdl:part name="pathFolder" type="s:string" />
    <wsdl:part name="metaData" type="s1:StringArray" />
    <wsdl:part name="overwrite" type="s:string" />
    <wsdl:part name="autoCheckin" type="s:string" />
  </wsdl:message>
  <wsdl:message name="UploadDocumentWithResultsHttpGetOut">
    <wsdl:part name="Body" />
  </wsdl:message>
  <wsdl:message name="CreateListItemXmlHttpGetIn">
    <wsdl:part name="listID" type="s:string" />
    <wsdl:part name="metaData" type="s1:StringArray" />
    <wsdl:part name="columnValue" type="s:string" />
  </wsdl:message>
  <wsdl:message name="CreateListItemXmlHttpGetOut">
    <wsdl:part name="Body" />
  </wsdl:message>
  <wsdl:message name="GetAnchorIdChildTermsHttpGetIn">
    <wsdl:part name="termStoreId" type="s:string" />
    <wsdl:part name="termSetId" type="s:string" />
    <wsdl:part name="anchorGuidStr" type="s:string" />
    <wsdl:part name="searchStr" type="s:string" />
    <wsdl:part name="currentLCID" type="s:string" />
  </wsdl:message>
  <wsdl:message name="GetAnchorIdChildTermsHttpGetOut">
    <wsdl:part name="Body" element="tns:string" />
  </wsdl:message>
  <wsdl:message name="GetServerVersionHttpPostIn" />
  <wsdl:message name="GetServerVersionHttpPostOut">
    <wsdl:part name="Body" element="tns:string" />
  </wsdl:message>
  <wsdl:message name="GetWelvaToReleaseNumberHttpPostIn" />
  <wsdl:message name="GetWelvaToReleaseNumberHttpPostOut">
    <wsdl:part name="Body" element="tns:int" />
  </wsdl:message>
  <wsdl:message name="CreateListItemWithAttachmentResultsHttpPostIn">
    <wsdl:part name="fileName" type="s:string" />
    <wsdl:part name="fileContents" type="s1:StringArray" />
    <wsdl:part name="listUrl" type="s:string" />
    <wsdl:part name="metaData" type="s1:StringArray" />
    <wsdl:part name="itemID" type="s:string" />
  </wsdl:message>
  <wsdl:message name="CreateListItemWithAttachmentResultsHttpPostOut">
    <wsdl:part name="Body" />
  </wsdl:message>
  <wsdl:message name="UploadDocumentWithResultsHttpPostIn">
    <wsdl:part name="fileName" type="s:string" />
    <wsdl:part name="fileContents" type="s1:StringArray" />
    <wsdl:part name="pathFolder" type="s:string" />
    <wsdl:part name="metaData" type="s1:StringArray" />
    <wsdl:part name="overwrite" type="s:string" />
    <wsdl:part name="autoCheckin" type="s:string" />
  </wsdl:message>
  <wsdl:message name="UploadDocumentWithResultsHttpPostOut">
    <wsdl:part name="Body" />
  </wsdl:message>
  <wsdl:message name="CreateListItemXmlHttpPostIn">
    <wsdl:part name="listID" type="s:string" />
    <wsdl:part name="metaData" type="s1:StringArray" />
    <wsdl:part name="columnValue" type="s:string" />
  </wsdl:message>
  <wsdl:message name="CreateListItemXmlHttpPostOut">
    <wsdl:part name="Body" />
  </wsdl:message>
  <wsdl:message name="GetAnchorIdChildTermsHttpPostIn">
    <wsdl:part name="termStoreId" type="s:string" />
    <wsdl:part name="termSetId" type="s:string" />
    <wsdl:part name="anchorGuidStr" type="s:string" />
    <wsdl:part name="searchStr" type="s:string" />
    <wsdl:part name="currentLCID" type="s:string" />
  </wsdl:message>
  <wsdl:message name="GetAnchorIdChildTermsHttpPostOut">
    <wsdl:part name="Body" element="tns:string" />
  </wsdl:message>
  <wsdl:portType name="FileToWSSSoap">
    <wsdl:operation name="GetServerVersion">
      <wsdl:input message="tns:GetServerVersionSoapIn" />
      <wsdl:output message="tns:GetServerVersionSoapOut" />
    </wsdl:operation>
    <wsdl:operation name="GetWelvaToReleaseNumber">
      <wsdl:input message="tns:GetWelvaToReleaseNumberSoapIn" />
      <wsdl:output message="tns:GetWelvaToReleaseNumberSoapOut" />
    </wsdl:operation>
    <wsdl:operation name="CreateListItemWithAttachmentResults">
      <wsdl:input message="tns:CreateListItemWithAttachmentResultsSoapIn" />
      <wsdl:output message="tns:CreateListItemWithAttachmentResultsSoapOut" />
    </wsdl:operation>
    <wsdl:operation name="UploadDocumentWithResults">
      <wsdl:input message="tns:UploadDocumentWithResultsSoapIn" />
      <wsdl:output message="tns:UploadDocumentWithResultsSoapOut" />
    </wsdl:operation>
    <wsdl:operation name="SetColumnsUsingWebService">
      <wsdl:input message="tns:SetColumnsUsingWebServiceSoapIn" />
      <wsdl:output message="tns:SetColumnsUsingWebServiceSoapOut" />
    </wsdl:operation>
    <wsdl:operation name="CreateListItemXml">
      <wsdl:input message="tns:CreateListItemXmlSoapIn" />
      <wsdl:output message="tns:CreateListItemXmlSoapOut" />
    </wsdl:operation>
    <wsdl:operation name="GetBCSRecords">
      <wsdl:input message="tns:GetBCSRecordsSoapIn" />
      <wsdl:output message="tns:GetBCSRecordsSoapOut" />
    </wsdl:operation>
    <wsdl:operation name="GetResolvedBCSRecord">
      <wsdl:input message="tns:GetResolvedBCSRecordSoapIn" />
      <wsdl:output message="tns:GetResolvedBCSRecordSoapOut" />
    </wsdl:operation>
    <wsdl:operation name="GetAnchorIdChildTerms">
      <wsdl:input message="tns:GetAnchorIdChildTermsSoapIn" />
      <wsdl:output message="tns:GetAnchorIdChildTermsSoapOut" />
    </wsdl:operation>
  </wsdl:portType>
  <wsdl:portType name="FileToWSSHttpGet">
    <wsdl:operation name="GetServerVersion">
      <wsdl:input message="tns:GetServerVersionHttpGetIn" />
      <wsdl:output message="tns:GetServerVersionHttpGetOut" />
    </wsdl:operation>
    <wsdl:operation name="GetWelvaToReleaseNumber">
      <wsdl:input message="tns:GetWelvaToReleaseNumberHttpGetIn" />
      <wsdl:output message="tns:GetWelvaToReleaseNumberHttpGetOut" />
    </wsdl:operation>
    <wsdl:operation name="CreateListItemWithAttachmentResults">
      <wsdl:input message="tns:CreateListItemWithAttachmentResultsHttpGetIn" />
      <wsdl:output message="tns:CreateListItemWithAttachmentResultsHttpGetOut" />
    </wsdl:operation>
    <wsdl:operation name="UploadDocumentWithResults">
      <wsdl:input message="tns:UploadDocumentWithResultsHttpGetIn" />
      <wsdl:output message="tns:UploadDocumentWithResultsHttpGetOut" />
    </wsdl:operation>
    <wsdl:operation name="CreateListItemXml">
      <wsdl:input message="tns:CreateListItemXmlHttpGetIn" />
      <wsdl:output message="tns:CreateListItemXmlHttpGetOut" />
    </wsdl:operation>
    <wsdl:operation name="GetAnchorIdChildTerms">
      <wsdl:input message="tns:GetAnchorIdChildTermsHttpGetIn" />
      <wsdl:output message="tns:GetAnchorIdChildTermsHttpGetOut" />
    </wsdl:operation>
  </wsdl:portType>
  <wsdl:portType name="FileToWSSHttpPost">
    <wsdl:operation name="GetServerVersion">
      <wsdl:input message="tns:GetServerVersionHttpPostIn" />
      <wsdl:output message="tns:GetServerVersionHttpPostOut" />
    </wsdl:operation>
    <wsdl:operation name="GetWelvaToReleaseNumber">
      <wsdl:input message="tns:GetWelvaToReleaseNumberHttpPostIn" />
      <wsdl:output message="tns:GetWelvaToReleaseNumberHttpPostOut" />
    </wsdl:operation>
    <wsdl:operation name="CreateListItemWithAttachmentResults">
      <wsdl:input message="tns:CreateListItemWithAttachmentResultsHttpPostIn" />
      <wsdl:output message="tns:CreateListItemWithAttachmentResultsHttpPostOut" />
    </wsdl:operation>
    <wsdl:operation name="UploadDocumentWithResults">
      <wsdl:input message="tns:UploadDocumentWithResultsHttpPostIn" />
      <wsdl:output message="tns:UploadDocumentWithResultsHttpPostOut" />
    </wsdl:operation>
    <wsdl:operation name="CreateListItemXml">
      <wsdl:input message="tns:CreateListItemXmlHttpPostIn" />
      <wsdl:output message="tns:CreateListItemXmlHttpPostOut" />
    </wsdl:operation>
    <wsdl:operation name="GetAnchorIdChildTerms">
      <wsdl:input message="tns:GetAnchorIdChildTermsHttpPostIn" />
      <wsdl:output message="tns:GetAnchorIdChildTermsHttpPostOut" />
    </wsdl:operation>
  </wsdl:portType>
  <wsdl:binding name="FileToWSSSoap" type="tns:FileToWSSSoap">
    <soap:binding transport="http://schemas.xmlsoap.org/soap/http" />
    <wsdl:operation name="GetServerVersion">
      <soap:operation soapAction="http://tempuri.org/GetServerVersion" style="document" />
      <wsdl:input>
        <soap:body use="literal" />
      </wsdl:input>
      <wsdl:output>
        <soap:body use="literal" />
      </wsdl:output>
    </wsdl:operation>
    <wsdl:operation name="GetWelvaToReleaseNumber">
      <soap:operation soapAction="http://tempuri.org/GetWelvaToReleaseNumber" style="document" />
      <wsdl:input>
        <soap:body use="literal" />
      </wsdl:input>
      <wsdl:output>
        <soap:body use="literal" />
      </wsdl:output>
    </wsdl:operation>
    <wsdl:operation name="CreateListItemWithAttachmentResults">
      <soap:operation soapAction="http://tempuri.org/CreateListItemWithAttachmentResults" style="document" />
      <wsdl:input>
        <soap:body use="literal" />
      </wsdl:input>
      <wsdl:output>
        <soap:body use="literal" />
      </wsdl:output>
    </wsdl:operation>
    <wsdl:operation name="UploadDocumentWithResults">
      <soap:operation soapAction="http://tempuri.org/UploadDocumentWithResults" style="document" />
      <wsdl:input>
        <soap:body use="literal" />
      </wsdl:input>
      <wsdl:output>
        <soap:body use="literal" />
      </wsdl:output>
    </wsdl:operation>
    <wsdl:operation name="SetColumnsUsingWebService">
      <soap:operation soapAction="http://tempuri.org/SetColumnsUsingWebService" style="document" />
      <wsdl:input>
        <soap:body use="literal" />
      </wsdl:input>
      <wsdl:output>
        <soap:body use="literal" />
      </wsdl:output>
    </wsdl:operation>
    <wsdl:operation name="CreateListItemXml">
      <soap:operation soapAction="http://tempuri.org/CreateListItemXml" style="document" />
      <wsdl:input>
        <soap:body use="literal" />
      </wsdl:input>
      <wsdl:output>
        <soap:body use="literal" />
      </wsdl:output>
    </wsdl:operation>
    <wsdl:operation name="GetBCSRecords">
      <soap:operation soapAction="http://tempuri.org/GetBCSRecords" style="document" />
      <wsdl:input>
        <soap:body use="literal" />
      </wsdl:input>
      <wsdl:output>
        <soap:body use="literal" />
      </wsdl:output>
    </wsdl:operation>
    <wsdl:operation name="GetResolvedBCSRecord">
      <soap:operation soapAction="http://tempuri.org/GetResolvedBCSRecord" style="document" />
      <wsdl:input>
        <soap:body use="literal" />
      </wsdl:input>
      <wsdl:output>
        <soap:body use="literal" />
      </wsdl:output>
    </wsdl:operation>
    <wsdl:operation name="GetAnchorIdChildTerms">
      <soap:operation soapAction="http://tempuri.org/GetAnchorIdChildTerms" style="document" />
      <wsdl:input>
        <soap:body use="literal" />
      </wsdl:input>
      <wsdl:output>
        <soap:body use="literal" />
      </wsdl:output>
    </wsdl:operation>
  </wsdl:binding>
  <wsdl:binding name="FileToWSSSoap12" type="tns:FileToWSSSoap">
    <soap12:binding transport="http://schemas.xmlsoap.org/soap/http" />
    <wsdl:operation name="GetServerVersion">
      <soap12:operation soapAction="http://tempuri.org/GetServerVersion" style="document" />
      <wsdl:input>
        <soap12:body use="literal" />
      </wsdl:input>
      <wsdl:output>
        <soap12:body use="literal" />
      </wsdl:output>
    </wsdl:operation>
    <wsdl:operation name="GetWelvaToReleaseNumber">
      <soap12:operation soapAction="http://tempuri.org/GetWelvaToReleaseNumber" style="document" />
      <wsdl:input>
        <soap12:body use="literal" />
      </wsdl:input>
      <wsdl:output>
        <soap12:body use="literal" />
      </wsdl:output>
    </wsdl:operation>
    <wsdl:operation name="CreateListItemWithAttachmentResults">
      <soap12:operation soapAction="http://tempuri.org/CreateListItemWithAttachmentResults" style="document" />
      <wsdl:input>
        <soap12:body use="literal" />
      </wsdl:input>
      <wsdl:output>
        <soap12:body use="literal" />
      </wsdl:output>
    </wsdl:operation>
    <wsdl:operation name="UploadDocumentWithResults">
      <soap12:operation soapAction="http://tempuri.org/UploadDocumentWithResults" style="document" />
      <wsdl:input>
        <soap12:body use="literal" />
      </wsdl:input>
      <wsdl:output>
        <soap12:body use="literal" />
      </wsdl:output>
    </wsdl:operation>
    <wsdl:operation name="SetColumnsUsingWebService">
      <soap12:operation soapAction="http://tempuri.org/SetColumnsUsingWebService" style="document" />
      <wsdl:input>
        <soap12:body use="literal" />
      </wsdl:input>
      <wsdl:output>
        <soap12:body use="literal" />
      </wsdl:output>
    </wsdl:operation>
    <wsdl:operation name="CreateListItemXml">
      <soap12:operation soapAction="http://tempuri.org/CreateListItemXml" style="document" />
      <wsdl:input>
        <soap12:body use="literal" />
      </wsdl:input>
      <wsdl:output>
        <soap12:body use="literal" />
      </wsdl:output>
    </wsdl:operation>
    <wsdl:operation name="GetBCSRecords">
      <soap12:operation soapAction="http://tempuri.org/GetBCSRecords" style="document" />
      <wsdl:input>
        <soap12:body use="literal" />
      </wsdl:input>
      <wsdl:output>
        <soap12:body use="literal" />
      </wsdl:output>
    </wsdl:operation>
    <wsdl:operation name="GetResolvedBCSRecord">
      <soap12:operation soapAction="http://tempuri.org/GetResolvedBCSRecord" style="document" />
      <wsdl:input>
        <soap12:body use="literal" />
      </wsdl:input>
      <wsdl:output>
        <soap12:body use="literal" />
      </wsdl:output>
    </wsdl:operation>
    <wsdl:operation name="GetAnchorIdChildTerms">
      <soap12:operation soapAction="http://tempuri.org/GetAnchorIdChildTerms" style="document" />
      <wsdl:input>
        <soap12:body use="literal" />
      </wsdl:input>
      <wsdl:output>
        <soap12:body use="literal" />
      </wsdl:output>
    </wsdl:operation>
  </wsdl:binding>
  <wsdl:binding name="FileToWSSHttpGet" type="tns:FileToWSSHttpGet">
    <http:binding verb="GET" />
    <wsdl:operation name="GetServerVersion">
      <http:operation location="/GetServerVersion" />
      <wsdl:input>
        <http:urlEncoded />
      </wsdl:input>
      <wsdl:output>
        <mime:mimeXml part="Body" />
      </wsdl:output>
    </wsdl:operation>
    <wsdl:operation name="GetWelvaToReleaseNumber">
      <http:operation location="/GetWelvaToReleaseNumber" />
      <wsdl:input>
        <http:urlEncoded />
      </wsdl:input>
      <wsdl:output>
        <mime:mimeXml part="Body" />
      </wsdl:output>
    </wsdl:operation>
    <wsdl:operation name="CreateListItemWithAttachmentResults">
      <http:operation location="/CreateListItemWithAttachmentResults" />
      <wsdl:input>
        <http:urlEncoded />
      </wsdl:input>
      <wsdl:output>
        <mime:content part="Body" type="text/xml" />
      </wsdl:output>
    </wsdl:operation>
    <wsdl:operation name="UploadDocumentWithResults">
      <http:operation location="/UploadDocumentWithResults" />
      <wsdl:input>
        <http:urlEncoded />
      </wsdl:input>
      <wsdl:output>
        <mime:content part="Body" type="text/xml" />
      </wsdl:output>
    </wsdl:operation>
    <wsdl:operation name="CreateListItemXml">
      <http:operation location="/CreateListItemXml" />
      <wsdl:input>
        <http:urlEncoded />
      </wsdl:input>
      <wsdl:output>
        <mime:content part="Body" type="text/xml" />
      </wsdl:output>
    </wsdl:operation>
    <wsdl:operation name="GetAnchorIdChildTerms">
      <http:operation location="/GetAnchorIdChildTerms" />
      <wsdl:input>
        <http:urlEncoded />
      </wsdl:input>
      <wsdl:output>
        <mime:mimeXml part="Body" />
      </wsdl:output>
    </wsdl:operation>
  </wsdl:binding>
  <wsdl:binding name="FileToWSSHttpPost" type="tns:FileToWSSHttpPost">
    <http:binding verb="POST" />
    <wsdl:operation name="GetServerVersion">
      <http:operation location="/GetServerVersion" />
      <wsdl:input>
        <mime:content type="application/x-www-form-urlencoded" />
      </wsdl:input>
      <wsdl:output>
        <mime:mimeXml part="Body" />
      </wsdl:output>
    </wsdl:operation>
    <wsdl:operation name="GetWelvaToReleaseNumber">
      <http:operation location="/GetWelvaToReleaseNumber" />
      <wsdl:input>
        <mime:content type="application/x-www-form-urlencoded" />
      </wsdl:input>
      <wsdl:output>
        <mime:mimeXml part="Body" />
      </wsdl:output>
    </wsdl:operation>
    <wsdl:operation name="CreateListItemWithAttachmentResults">
      <http:operation location="/CreateListItemWithAttachmentResults" />
      <wsdl:input>
        <mime:content type="application/x-www-form-urlencoded" />
      </wsdl:input>
      <wsdl:output>
        <mime:content part="Body" type="text/xml" />
      </wsdl:output>
    </wsdl:operation>
    <wsdl:operation name="UploadDocumentWithResults">
      <http:operation location="/UploadDocumentWithResults" />
      <wsdl:input>
        <mime:content type="application/x-www-form-urlencoded" />
      </wsdl:input>
      <wsdl:output>
        <mime:content part="Body" type="text/xml" />
      </wsdl:output>
    </wsdl:operation>
    <wsdl:operation name="CreateListItemXml">
      <http:operation location="/CreateListItemXml" />
      <wsdl:input>
        <mime:content type="application/x-www-form-urlencoded" />
      </wsdl:input>
      <wsdl:output>
        <mime:content part="Body" type="text/xml" />
      </wsdl:output>
    </wsdl:operation>
    <wsdl:operation name="GetAnchorIdChildTerms">
      <http:operation location="/GetAnchorIdChildTerms" />
      <wsdl:input>
        <mime:content type="application/x-www-form-urlencoded" />
      </wsdl:input>
      <wsdl:output>
        <mime:mimeXml part="Body" />
      </wsdl:output>
    </wsdl:operation>
  </wsdl:binding>
  <wsdl:service name="FileToWSS">
    <wsdl:port name="FileToWSSSoap" binding="tns:FileToWSSSoap">
      <soap:address location="http://localhost:8080/_vti_bin/FileToWSS.asmx" />
    </wsdl:port>
    <wsdl:port name="FileToWSSSoap12" binding="tns:FileToWSSSoap12">
      <soap12:address location="http://localhost:8080/_vti_bin/FileToWSS.asmx" />
    </wsdl:port>
    <wsdl:port name="FileToWSSHttpGet" binding="tns:FileToWSSHttpGet">
      <http:address location="http://localhost:8080/_vti_bin/FileToWSS.asmx" />
    </wsdl:port>
    <wsdl:port name="FileToWSSHttpPost" binding="tns:FileToWSSHttpPost">
      <http:address location="http://localhost:8080/_vti_bin/FileToWSS.asmx" />
    </wsdl:port>
  </wsdl:service>
</wsdl:definitions>