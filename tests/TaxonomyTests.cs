/*
 * Tests the service's term search and its taxonomy column marker against the sample Departments
 * term set. Terms searches one store and set with locale 1033. It returns the T elements of the
 * reply, or null when the service returns null. Several tests expect that null where no term
 * qualifies.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Term search and taxonomy columns, over the sample term set Departments: Finance (Accounts
    /// Payable, Accounts Receivable) and Facilities (Accommodation).
    /// </summary>
    public sealed partial class WebServiceTests
    {
        private const string TermStore = "8ed8c9ea-7052-4c1d-a4d7-b9c10bffea6f";
        private const string TermSet = "4b1f8c3e-2d6a-4e0b-9f3a-1c2d3e4f5a60";
        private const string Finance = "4b1f8c3e-2d6a-4e0b-9f3a-1c2d3e4f5a61";
        private const string AccountsPayable = "4b1f8c3e-2d6a-4e0b-9f3a-1c2d3e4f5a62";
        private const string Accommodation = "4b1f8c3e-2d6a-4e0b-9f3a-1c2d3e4f5a65";

        private XElement[] Terms(string anchor, string search)
        {
            string result = this.service.GetAnchorIdChildTerms(TermStore, TermSet, anchor, search, 1033);
            return result == null ? null : XDocument.Parse(result).Root.Elements("T").ToArray();
        }

        [Fact]
        public void GetAnchorIdChildTermsFindsTermsAcrossTheSet()
        {
            XElement[] terms = this.Terms("", "acc");

            // An empty anchor searches the whole set, so all three terms starting with "acc" are
            // found, whatever their level.
            Assert.Equal(3, terms.Length);
            XElement payable = terms.Single(t => (string)t.Attribute("a9") == AccountsPayable);
            Assert.Equal("Accounts Payable", (string)payable.Element("LS").Element("TL").Attribute("a32"));
            Assert.Equal("Departments", (string)payable.Element("TMS").Element("TM").Attribute("a12"));
            // The reply carries the set's name and the parent term's label alongside the term's
            // own label.
            Assert.Equal("Finance", (string)payable.Element("TMS").Element("TM").Attribute("a40"));
        }

        [Fact]
        public void AnchorNarrowsTheSearchToItsDescendants()
        {
            // Finance as the anchor keeps its two children and drops Accommodation, which lies
            // under Facilities. The anchor is not among its own results, so "fin" under Finance
            // gives null.
            Assert.Equal(2, this.Terms(Finance, "acc").Length);
            Assert.Equal(new[] { Finance }, this.Terms("", "fin").Select(t => (string)t.Attribute("a9")));
            Assert.Null(this.Terms(Finance, "fin"));
            Assert.Null(this.Terms("", "zzz"));
            // No match and an anchor that is not a GUID both give null rather than an empty reply.
            Assert.Null(this.Terms("not a guid", "acc"));
        }

        [Fact]
        public void TaxonomyMarkerSetsSingleAndMultiValueColumns()
        {
            // A taxonomy marker's value is one term id, or several joined by ';' for a multi-value
            // column. Each is stored as label|id.
            this.service.UploadDocumentWithResults("t.txt", Bytes, "Shared Documents", new[] { "Department^" + AccountsPayable + "^RENNEVOTaxonomyColumn", "Topics^" + AccountsPayable + ";" + Accommodation + "^RENNEVOTaxonomyColumn" }, false, true);
            // Turning every 4 in Finance's id into 5 gives an id absent from the store.
            this.service.CreateListItemXml(Documents, new[] { "Title^Unknown term", "Department^" + Finance.Replace('4', '5') + "^RENNEVOTaxonomyColumn" }, "");

            XElement file = Item(this.List("Shared Documents"), "t.txt");
            Assert.Equal("Accounts Payable|" + AccountsPayable, Value(file, "Department"));
            Assert.Equal("Accounts Payable|" + AccountsPayable + ";Accommodation|" + Accommodation, Value(file, "Topics"));
            XElement unknown = this.List("Shared Documents").Elements("Item").Single(i => Value(i, "Title") == "Unknown term");
            // The unknown term leaves no Value element for Department at all, so Value returns
            // null.
            Assert.Null(Value(unknown, "Department"));
        }
    }
}
