/*
 * Tests the service's business data methods through the XML parameter documents they read. The
 * methods cover record search under a chosen filter, resolving typed text to one row, and writing
 * a chosen row into a list item's or a new document's columns. The helpers below build each
 * parameter document and reduce each reply to plain strings. This lets the assertions compare
 * short arrays and texts.
 */
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// External items of the sample Customer type: Contoso (Paris), Contoso Bank (Lyon), Fabrikam
    /// (Paris), Northwind (Berlin), Paris Office (Paris), Tailspin (Lyon), at most five a query.
    /// </summary>
    public sealed partial class WebServiceTests
    {
        /// <summary>
        /// Every request carries the same entity namespace element. The caller's fragments are
        /// concatenated unescaped inside the root, so each must already be well-formed XML.
        /// </summary>
        private static XmlDocument Parameters(params string[] elements)
        {
            XmlDocument parameters = new XmlDocument();
            parameters.LoadXml("<parameters><entityNamespace>http://localhost/crm</entityNamespace>" + string.Concat(elements) + "</parameters>");
            return parameters;
        }

        /// <summary>
        /// An error reply becomes a one-entry array holding its message, and any other reply
        /// becomes the Name values of its rows in order. Either outcome can then be compared with a
        /// string array.
        /// </summary>
        private string[] Records(string entity, string filter, string keywords)
        {
            XmlDocument result = this.service.GetBCSRecords(Parameters("<entityName>" + entity + "</entityName><filterDefaultDisplayName>" + filter + "</filterDefaultDisplayName><filterKeywords>" + keywords + "</filterKeywords><bdcFieldName>Name</bdcFieldName>"));
            XmlNode error = result.SelectSingleNode("/error/returnmessage/@value");
            return error != null ? new[] { error.Value } : result.SelectNodes("//BDCData/Name").Cast<XmlNode>().Select(n => n.InnerText).ToArray();
        }

        /// <summary>
        /// Joins the count attribute and the display value with a space. An empty display value
        /// leaves a trailing space, as in "many ".
        /// </summary>
        private string Resolve(string text, string field = "Name")
        {
            XmlElement match = (XmlElement)this.service.GetResolvedBCSRecord(Parameters("<entityName>Customer</entityName><bdcFieldName>" + field + "</bdcFieldName><searchString>" + text + "</searchString>")).SelectSingleNode("//matchedResult");
            return match.GetAttribute("count") + " " + match.GetAttribute("displayValue");
        }

        [Fact]
        public void GetBCSRecordsGivesTheMatchingRowsWithTheirSchema()
        {
            XmlDocument result = this.service.GetBCSRecords(Parameters("<entityName>Customer</entityName><filterDefaultDisplayName>Name</filterDefaultDisplayName><filterKeywords>contoso</filterKeywords><bdcFieldName>Name</bdcFieldName>"));

            Assert.Equal(new[] { "Contoso", "Contoso Bank" }, result.SelectNodes("//BDCData/Name").Cast<XmlNode>().Select(n => n.InnerText));
            Assert.Equal("__id2", result.SelectNodes("//BDCData/BDCIdentifier")[1].InnerText);
            // The schema is checked as raw markup, so attribute order and prefixes matter: the
            // display field shows in the picker and is no identifier, the identifier column is the
            // reverse, and Phone is left out.
            string schema = result.SelectSingleNode("//BCSTable").InnerXml;
            Assert.Contains("name=\"Name\" msdata:Caption=\"Customer Name\" msprop:ShowInPicker=\"TRUE\" msprop:IsIdentifier=\"FALSE\"", schema);
            Assert.Contains("name=\"CustomerId\" msdata:Caption=\"Customer Id\" msprop:ShowInPicker=\"FALSE\" msprop:IsIdentifier=\"TRUE\"", schema);
            Assert.DoesNotContain("name=\"Phone\"", schema);
        }

        [Fact]
        public void GetBCSRecordsChoosesItsFiltersAndReportsErrors()
        {
            // The keyword Paris gives one row under all_filter but three under city, so the filter
            // name decides which column is searched. An empty filter still matches "north"
            // regardless of case.
            Assert.Equal(new[] { "Paris Office" }, this.Records("Customer", "all_filter", "Paris"));
            Assert.Equal(new[] { "Northwind" }, this.Records("Customer", "", "north"));
            Assert.Equal(new[] { "Contoso", "Fabrikam", "Paris Office" }, this.Records("Customer", "city", "Paris"));
            // An unknown entity and an empty keyword under a named filter both come back as error
            // documents.
            Assert.StartsWith("The following error occured in the web service: ", this.Records("Supplier", "", "")[0]);
            Assert.StartsWith("BCS records could not be returned due to SharePoint throttling.", this.Records("Customer", "Name", "")[0]);
        }

        [Fact]
        public void GetResolvedBCSRecordResolvesByIdentifierFilterAndWildcard()
        {
            // Text equal to an identifier resolves first, then a filter value such as the city,
            // then a match inside the display value. A text that hits several rows gives many with
            // no display value.
            Assert.Equal("one Fabrikam", this.Resolve("3"));
            Assert.Equal("one Northwind", this.Resolve("Berlin"));
            Assert.Equal("many ", this.Resolve("Paris"));
            Assert.Equal("one Contoso Bank", this.Resolve("Bank"));
            Assert.Equal("zero ", this.Resolve("zzz"));
            // An identifier match without the display field goes on to the filters.
            Assert.Equal("zero ", this.Resolve("3", "Fax"));
        }

        [Fact]
        public void SetColumnsUsingWebServiceSetsAndClearsTheBusinessDataColumns()
        {
            // Each column string is name^value^marker, and under RENNEVOBusinessDataColumn the
            // value is the row identifier and its display text joined by ;#. The item is chosen by
            // the separate ID argument.
            XmlDocument result = this.service.SetColumnsUsingWebService("Lists/Correspondence", new[] { "Customer^__id3;#Fabrikam^RENNEVOBusinessDataColumn" }, "2", null);

            Assert.Equal("Success", Text(result, "status"));
            XElement item = this.List("Lists/Correspondence").Elements("Item").Single(i => (string)i.Attribute("ID") == "2");
            // One marker fills three values: the display column, its identifier column, and a
            // related field whose internal name encodes the colon and space as _x003a_ and
            // _x0020_.
            Assert.Equal(new[] { "Fabrikam", "__id3", "Paris" }, new[] { Value(item, "Customer"), Value(item, "Customer_ID"), Value(item, "Customer_x003a__x0020_City") });

            // An empty identifier and display text clear all three values to empty strings,
            // leaving each Value element in place.
            this.service.SetColumnsUsingWebService("Lists/Correspondence", new[] { "Customer^;#^RENNEVOBusinessDataColumn" }, "2", null);
            item = this.List("Lists/Correspondence").Elements("Item").Single(i => (string)i.Attribute("ID") == "2");
            Assert.Equal(new[] { "", "", "" }, new[] { Value(item, "Customer"), Value(item, "Customer_ID"), Value(item, "Customer_x003a__x0020_City") });

            // An item ID the list lacks makes the call report Failed.
            Assert.Equal("Failed", Text(this.service.SetColumnsUsingWebService("Lists/Correspondence", new string[0], "99", null), "status"));
        }

        [Fact]
        public void BusinessDataMarkerSetsTheColumnsOfANewDocument()
        {
            // Upload accepts the same marker, so the new document gets the row's display value and
            // related field as it is created.
            this.service.UploadDocumentWithResults("c.txt", Bytes, "Shared Documents", new[] { "Customer^__id4;#Northwind^RENNEVOBusinessDataColumn" }, false, true);

            XElement file = Item(this.List("Shared Documents"), "c.txt");
            Assert.Equal("Northwind", Value(file, "Customer"));
            Assert.Equal("Berlin", Value(file, "Customer_x003a__x0020_City"));
        }
    }
}
