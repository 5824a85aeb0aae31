// Stand-in for SharePoint (not SharePoint itself): managed metadata, from the TermStore elements of the content file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Taxonomy
{
    public enum StringMatchOption
    {
        StartsWith
    }

    /// <summary>
    /// The term stores of the farm that the site belongs to.
    /// </summary>
    public class TaxonomySession
    {
        public TaxonomySession(SPSite site)
        {
        }

        public TermStoreCollection TermStores
        {
            get { return new TermStoreCollection(); }
        }

        /// <summary>
        /// The term with the id in any store, or null.
        /// </summary>
        public Term GetTerm(Guid termId)
        {
            XElement term = ContentDatabase.Farm.Elements("TermStore").Descendants("Term").FirstOrDefault(t => new Guid(t.Get("Id")) == termId);
            return term == null ? null : new Term(term);
        }
    }

    /// <summary>
    /// The farm's term stores, found by id.
    /// </summary>
    public class TermStoreCollection
    {
        public TermStore this[Guid id]
        {
            get
            {
                XElement store = ContentDatabase.Farm.Elements("TermStore").FirstOrDefault(s => new Guid(s.Get("Id")) == id);
                return store == null ? null : new TermStore(store);
            }
        }
    }

    /// <summary>
    /// A term store; one label per term, so the working language changes nothing.
    /// </summary>
    public class TermStore
    {
        private readonly XElement element;

        internal TermStore(XElement element)
        {
            this.element = element;
        }

        public int WorkingLanguage { get; set; }

        public TermSet GetTermSet(Guid termSetId)
        {
            XElement set = this.element.Elements("TermSet").FirstOrDefault(s => new Guid(s.Get("Id")) == termSetId);
            return set == null ? null : new TermSet(set);
        }
    }

    /// <summary>
    /// A term set and its terms, nested as Term elements.
    /// </summary>
    public class TermSet
    {
        private readonly XElement element;

        internal TermSet(XElement element)
        {
            this.element = element;
        }

        public string Name
        {
            get { return this.element.Get("Name"); }
        }

        public Term GetTerm(Guid termId)
        {
            XElement term = this.element.Descendants("Term").FirstOrDefault(t => new Guid(t.Get("Id")) == termId);
            return term == null ? null : new Term(term);
        }

        /// <summary>
        /// Up to resultCollectionSize terms of the set whose label starts with the text, ignoring case.
        /// </summary>
        public TermCollection GetTerms(string termLabel, int lcid, bool defaultLabelOnly, StringMatchOption stringMatchOption, int resultCollectionSize, bool trimUnavailable)
        {
            return TermCollection.Matching(this.element, termLabel, resultCollectionSize);
        }
    }

    /// <summary>
    /// A term, with its one label.
    /// </summary>
    public class Term
    {
        private readonly XElement element;

        internal Term(XElement element)
        {
            this.element = element;
        }

        public Guid Id
        {
            get { return new Guid(this.element.Get("Id")); }
        }

        public string Name
        {
            get { return this.element.Get("Name"); }
        }

        public TermSet TermSet
        {
            get { return new TermSet(this.element.Ancestors("TermSet").First()); }
        }

        /// <summary>
        /// The labels from the set's top term down to this one, joined by ';'.
        /// </summary>
        public string GetPath(int lcid)
        {
            return string.Join(";", this.element.AncestorsAndSelf("Term").Reverse().Select(t => t.Get("Name")));
        }

        /// <summary>
        /// Up to resultCollectionSize descendants of this term whose label starts with the text,
        /// ignoring case.
        /// </summary>
        public TermCollection GetTerms(string termLabel, int lcid, bool defaultLabelOnly, StringMatchOption stringMatchOption, int resultCollectionSize, bool trimUnavailable)
        {
            return TermCollection.Matching(this.element, termLabel, resultCollectionSize);
        }
    }

    /// <summary>
    /// The terms a search found.
    /// </summary>
    public class TermCollection : IEnumerable<Term>
    {
        private readonly List<Term> terms;

        private TermCollection(IEnumerable<Term> terms)
        {
            this.terms = terms.ToList();
        }

        internal static TermCollection Matching(XElement under, string label, int size)
        {
            return new TermCollection(under.Descendants("Term")
                .Where(t => t.Get("Name").StartsWith(label, StringComparison.OrdinalIgnoreCase))
                .Take(size)
                .Select(t => new Term(t)));
        }

        public int Count
        {
            get { return this.terms.Count; }
        }

        public IEnumerator<Term> GetEnumerator()
        {
            return this.terms.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    /// <summary>
    /// A managed metadata column; it stores label|guid, several joined by ';'.
    /// </summary>
    public class TaxonomyField : SPField
    {
        internal TaxonomyField(XElement element) : base(element)
        {
        }

        public bool AllowMultipleValues
        {
            get { return this.Element.Flag("AllowMultipleValues"); }
        }

        public void SetFieldValue(SPListItem item, Term term)
        {
            item[this.Id] = term.Name + "|" + term.Id;
        }

        public void SetFieldValue(SPListItem item, Collection<Term> terms)
        {
            item[this.Id] = string.Join(";", terms.Select(t => t.Name + "|" + t.Id));
        }
    }
}
