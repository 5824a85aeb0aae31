<?xml version="1.0" encoding="utf-8"?>
<discovery xmlns:xsd="http://www.w3.org/2001/XMLSchema" xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance" xmlns="http://schemas.xmlsoap.org/disco/">
  <contractRef ref="http://localhost:8080/_vti_bin/FileToWSS.asmx?wsdl" docRef="http://localhost:8080/_vti_bin/FileToWSS.asmx" xmlns="http://schemas.xmlsoap.org/disco/scl/" />
  <soap address="http://localhost:8080/_vti_bin/FileToWSS.asmx" xmlns:q1="http://tempuri.org/" binding="q1:FileToWSSSoap" xmlns="http://schemas.xmlsoap.org/disco/soap/" />
  <soap address="http://localhost:8080/_vti_bin/FileToWSS.asmx" xmlns:q2="http://tempuri.org/" binding="q2:FileToWSSSoap12" xmlns="http://schemas.xmlsoap.org/disco/soap/" />
</discovery>