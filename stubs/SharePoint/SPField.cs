// Stand-in for SharePoint (not SharePoint itself): a list's fields, from its Field elements.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// A list's fields; each Field element gives Name (internal name), Title, Id and Type, and
    /// its other attributes are the field's properties.
    /// </summary>
    public class SPFieldCollection : IEnumerable<SPField>
    {
        private readonly SPList list;

        internal SPFieldCollection(SPList list)
        {
            this.list = list;
        }

        /// <summary>
        /// A field by internal name or, failing that, by title; an unknown one throws.
        /// </summary>
        public SPField this[string strDisplayName]
        {
            get
            {
                SPField field = this.FirstOrDefault(f => f.InternalName == strDisplayName) ?? this.FirstOrDefault(f => f.Title == strDisplayName);
                if (field == null)
                {
                    throw new ArgumentException("Value does not fall within the expected range.");
                }
                return field;
            }
        }

        public SPField this[Guid id]
        {
            get
            {
                SPField field = this.FirstOrDefault(f => f.Id == id);
                if (field == null)
                {
                    throw new ArgumentException("Value does not fall within the expected range.");
                }
                return field;
            }
        }

        public SPField GetFieldByInternalName(string strName)
        {
            SPField field = this.FirstOrDefault(f => f.InternalName == strName);
            if (field == null)
            {
                throw new ArgumentException("Value does not fall within the expected range.");
            }
            return field;
        }

        public IEnumerator<SPField> GetEnumerator()
        {
            return this.list.Element.Elements("Field").Select(SPField.Open).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    /// <summary>
    /// A field of a list.
    /// </summary>
    public class SPField
    {
        internal readonly XElement Element;

        internal SPField(XElement element)
        {
            this.Element = element;
        }

        /// <summary>
        /// The field, as the class that its Type names.
        /// </summary>
        internal static SPField Open(XElement element)
        {
            switch (element.Get("Type"))
            {
                case "TaxonomyFieldType":
                case "TaxonomyFieldTypeMulti":
                    return new Taxonomy.TaxonomyField(element);
                case "BusinessData":
                    return new SPBusinessDataField(element);
                default:
                    return new SPField(element);
            }
        }

        public string InternalName
        {
            get { return this.Element.Get("Name"); }
        }

        public string Title
        {
            get { return this.Element.Get("Title") ?? this.InternalName; }
        }

        public Guid Id
        {
            get { return new Guid(this.Element.Get("Id")); }
        }

        public string GetProperty(string propertyName)
        {
            return this.Element.Get(propertyName);
        }
    }

    /// <summary>
    /// An external data column: the external content type it shows (EntityNamespace,
    /// EntityName), the external field it displays (BdcFieldName), the field that keeps the
    /// item's encoded id (RelatedField) and the external fields of its secondary columns
    /// (SecondaryFieldsNames, separated by ';').
    /// </summary>
    public class SPBusinessDataField : SPField
    {
        internal SPBusinessDataField(XElement element) : base(element)
        {
        }

        public string EntityNamespace
        {
            get { return this.Element.Get("EntityNamespace"); }
        }

        public string EntityName
        {
            get { return this.Element.Get("EntityName"); }
        }

        public string BdcFieldName
        {
            get { return this.Element.Get("BdcFieldName"); }
        }

        public string RelatedField
        {
            get { return this.Element.Get("RelatedField"); }
        }

        public IList<string> GetSecondaryFieldsNames()
        {
            return (this.Element.Get("SecondaryFieldsNames") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }

    /// <summary>
    /// A content type id, such as 0x0120D5 for a document set.
    /// </summary>
    public struct SPContentTypeId
    {
        private readonly string id;

        public SPContentTypeId(string id)
        {
            this.id = id;
        }

        public override string ToString()
        {
            return this.id;
        }
    }
}
