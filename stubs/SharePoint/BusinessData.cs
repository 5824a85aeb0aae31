// Stand-in for SharePoint (not SharePoint itself): Business Data Connectivity, over the external
// content types that the Entity elements of the content file declare, with their rows.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.BusinessData.MetadataModel;
using Microsoft.BusinessData.MetadataModel.Collections;
using Microsoft.BusinessData.Runtime;
using Microsoft.SharePoint;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// The service context of a site; the stand-in has one farm, so every context is alike.
    /// </summary>
    public class SPServiceContext
    {
        public static SPServiceContext Current { get; } = new SPServiceContext();

        public static SPServiceContext GetContext(SPSite site)
        {
            // Returns the one shared context whatever the site, whereas SharePoint gives the
            // context of the site's own service application proxy group.
            return Current;
        }
    }

    /// <summary>
    /// Makes a service context current for a block.
    /// </summary>
    public class SPServiceContextScope : IDisposable
    {
        /// <summary>
        /// Does nothing in this stub, unlike SharePoint, where the scope makes the context current
        /// until Dispose restores the previous one; here SPServiceContext.Current never changes.
        /// </summary>
        public SPServiceContextScope(SPServiceContext context)
        {
        }

        public void Dispose()
        {
        }
    }
}

namespace Microsoft.SharePoint.BusinessData.SharedService
{
    /// <summary>
    /// The Business Data Connectivity service of the farm.
    /// </summary>
    public class BdcService
    {
        public DatabaseBackedMetadataCatalog GetDatabaseBackedMetadataCatalog(SPServiceContext serviceContext)
        {
            // The service context is ignored, and each call gives a new catalog, though every
            // catalog reads the same content file.
            return new DatabaseBackedMetadataCatalog();
        }
    }

    /// <summary>
    /// The external content types of the content file.
    /// </summary>
    public class DatabaseBackedMetadataCatalog
    {
        /// <summary>
        /// The external content type with that namespace and name; an unknown one throws.
        /// </summary>
        public IEntity GetEntity(string @namespace, string name)
        {
            XElement entity = ContentDatabase.Farm.Elements("Entity").FirstOrDefault(e => e.Get("Namespace") == @namespace && e.Get("Name") == name);
            if (entity == null)
            {
                throw new ArgumentException("The external content type " + @namespace + "." + name + " does not exist.");
            }
            return new Entity(entity);
        }
    }

    /// <summary>
    /// An external content type: Identifier, Field, Filter and Row elements, with the
    /// LobSystemInstance, the Finder and SpecificFinder method names and the row Limit as attributes.
    /// </summary>
    internal class Entity : IEntity, ILobSystem, ILobSystemInstance
    {
        private readonly XElement element;

        public Entity(XElement element)
        {
            this.element = element;
        }

        public string Name
        {
            get { return this.element.Get("LobSystemInstance"); }
        }

        public ILobSystem GetLobSystem()
        {
            // The entity acts as its own LOB system and its only LOB system instance, so
            // GetLobSystemInstances yields a single pair keyed by the LobSystemInstance attribute.
            return this;
        }

        public IList<KeyValuePair<string, ILobSystemInstance>> GetLobSystemInstances()
        {
            return new[] { new KeyValuePair<string, ILobSystemInstance>(this.Name, this) };
        }

        public IEnumerable<KeyValuePair<string, IMethod>> GetMethods()
        {
            return new[]
            {
                new KeyValuePair<string, IMethod>(this.element.Get("Finder"), new Method(this.element.Get("Finder"), MethodInstanceType.Finder, null)),
                new KeyValuePair<string, IMethod>(this.element.Get("SpecificFinder"), new Method(this.element.Get("SpecificFinder"), MethodInstanceType.SpecificFinder, this.ReturnTypeDescriptor()))
            };
        }

        public IIdentifierCollection GetIdentifiers()
        {
            IdentifierCollection identifiers = new IdentifierCollection();
            identifiers.AddRange(this.element.Elements("Identifier").Select(i => new Identifier(i.Get("Name"), Type.GetType(i.Get("Type")))));
            return identifiers;
        }

        public IView GetFinderView(string methodInstanceName)
        {
            // The method instance name is ignored, so every finder gets a view of all Field
            // elements, whereas SharePoint returns the view of the named finder.
            return new View(this.element.Elements("Field").Select(f => new Field(f)).ToList<IField>());
        }

        /// <summary>
        /// Fresh filters on each call, without values.
        /// </summary>
        public IFilterCollection GetDefaultFinderFilters()
        {
            FilterCollection filters = new FilterCollection();
            foreach (XElement filter in this.element.Elements("Filter"))
            {
                FilterDescriptor descriptor = new FilterDescriptor(filter);
                filters.Add(descriptor.Type == FilterType.Wildcard ? (IFilter)new WildcardFilter(descriptor) : new ComparisonFilter(descriptor, Type.GetType(filter.Get("ValueType") ?? "System.String")));
            }
            return filters;
        }

        /// <summary>
        /// The rows that every filter with a value matches; more than the limit throws.
        /// </summary>
        public IEntityInstanceEnumerator FindFiltered(IFilterCollection filters, ILobSystemInstance lobSystemInstance)
        {
            // The lobSystemInstance argument is ignored, and rows come only from the entity's Row
            // elements rather than from an external system.
            List<IEntityInstance> rows = this.element.Elements("Row").Where(r => filters.All(f => Matches(f, r.Get(((FilterDescriptor)f.FilterDescriptor).Field)))).Select(r => (IEntityInstance)new EntityInstance(this, r)).ToList();
            int limit = (int?)this.element.Attribute("Limit") ?? int.MaxValue;
            if (rows.Count > limit)
            {
                throw new ExceededLimitException("The query returned more than " + limit + " items.");
            }
            return new EntityInstanceEnumerator(rows);
        }

        /// <summary>
        /// The row with the identity; none throws.
        /// </summary>
        public IEntityInstance FindSpecific(Identity id, ILobSystemInstance lobSystemInstance)
        {
            // The lobSystemInstance argument is ignored here as well.
            object[] wanted = id.GetIdentifierValues();
            foreach (XElement row in this.element.Elements("Row"))
            {
                EntityInstance instance = new EntityInstance(this, row);
                if (instance.GetIdentity().GetIdentifierValues().SequenceEqual(wanted))
                {
                    return instance;
                }
            }
            throw new ArgumentException("No external item has the identity " + string.Join(", ", wanted) + ".");
        }

        internal IEnumerable<XElement> Fields
        {
            get { return this.element.Elements("Field"); }
        }

        private static bool Matches(IFilter filter, string value)
        {
            WildcardFilter wildcard = filter as WildcardFilter;
            if (wildcard != null)
            {
                return wildcard.SystemIndependentValue == null
                    || (value != null && Regex.IsMatch(value, "^" + Regex.Escape(wildcard.SystemIndependentValue).Replace("\\*", ".*") + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline));
            }
            ComparisonFilter comparison = (ComparisonFilter)filter;
            return comparison.Value == null
                || (value != null && comparison.Value.Equals(Convert.ChangeType(value, comparison.GetValueType())));
        }

        private ITypeDescriptor ReturnTypeDescriptor()
        {
            TypeDescriptor record = new TypeDescriptor(this.element.Get("Name"), null, this.Fields.Select(f => new TypeDescriptor(f.Get("Name"), f, new List<ITypeDescriptor>())).ToList<ITypeDescriptor>());
            return new TypeDescriptor("Return", null, new List<ITypeDescriptor> { record });
        }
    }

    internal class Method : IMethod, IMethodInstance
    {
        private readonly string name;
        private readonly ITypeDescriptor returnTypeDescriptor;

        public Method(string name, MethodInstanceType type, ITypeDescriptor returnTypeDescriptor)
        {
            this.name = name;
            this.MethodInstanceType = type;
            this.returnTypeDescriptor = returnTypeDescriptor;
        }

        public MethodInstanceType MethodInstanceType { get; }

        public bool IsDefault
        {
            get { return this.MethodInstanceType == MethodInstanceType.Finder; }
        }

        public IDictionary<string, IMethodInstance> GetMethodInstances()
        {
            return new Dictionary<string, IMethodInstance> { { this.name, this } };
        }

        public ITypeDescriptor GetReturnTypeDescriptor()
        {
            return this.returnTypeDescriptor;
        }
    }

    internal class Identifier : IIdentifier
    {
        public Identifier(string name, Type type)
        {
            this.Name = name;
            this.IdentifierType = type;
        }

        public string Name { get; }

        public Type IdentifierType { get; }
    }

    internal class IdentifierCollection : List<IIdentifier>, IIdentifierCollection
    {
    }

    internal class FilterCollection : List<IFilter>, IFilterCollection
    {
    }

    internal class View : IView
    {
        public View(IList<IField> fields)
        {
            this.Fields = fields;
        }

        public IList<IField> Fields { get; }
    }

    /// <summary>
    /// A field of the finder's view; Identifier and ShowInPicker come from the Field element.
    /// </summary>
    internal class Field : IField
    {
        private readonly XElement element;

        public Field(XElement element)
        {
            this.element = element;
        }

        public string Name
        {
            get { return this.element.Get("Name"); }
        }

        public string DefaultDisplayName
        {
            get { return this.element.Get("DisplayName") ?? ""; }
        }

        public ITypeDescriptor TypeDescriptor
        {
            get { return new TypeDescriptor(this.Name, this.element, new List<ITypeDescriptor>()); }
        }
    }

    internal class TypeDescriptor : ITypeDescriptor
    {
        private readonly XElement field;
        private readonly IList<ITypeDescriptor> children;

        public TypeDescriptor(string name, XElement field, IList<ITypeDescriptor> children)
        {
            this.Name = name;
            this.field = field;
            this.children = children;
        }

        public string Name { get; }

        public bool ContainsIdentifier
        {
            get { return this.field != null && this.field.Flag("Identifier"); }
        }

        public IList<ITypeDescriptor> GetChildTypeDescriptors()
        {
            return this.children;
        }

        public bool ContainsLocalizedDisplayName()
        {
            return this.field?.Get("LocalizedDisplayName") != null;
        }

        public string GetLocalizedDisplayName()
        {
            return this.field.Get("LocalizedDisplayName");
        }

        public IDictionary<string, object> GetProperties()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            if (this.field?.Attribute("ShowInPicker") != null)
            {
                properties.Add("ShowInPicker", this.field.Flag("ShowInPicker"));
            }
            return properties;
        }
    }

    /// <summary>
    /// A filter as declared: the attributes other than Name, DisplayName, Type, Field and
    /// ValueType are its properties.
    /// </summary>
    internal class FilterDescriptor : IFilterDescriptor
    {
        private readonly XElement element;

        public FilterDescriptor(XElement element)
        {
            this.element = element;
        }

        public string Name
        {
            get { return this.element.Get("Name"); }
        }

        public FilterType Type
        {
            get { return (FilterType)Enum.Parse(typeof(FilterType), this.element.Get("Type")); }
        }

        public string Field
        {
            get { return this.element.Get("Field"); }
        }

        public string GetDefaultDisplayName()
        {
            return this.element.Get("DisplayName");
        }

        public IDictionary<string, object> GetProperties()
        {
            string[] declared = { "Name", "DisplayName", "Type", "Field", "ValueType" };
            return this.element.Attributes().Where(a => !declared.Contains(a.Name.LocalName)).ToDictionary(a => a.Name.LocalName, a => (object)a.Value);
        }
    }

    /// <summary>
    /// One row of an external content type.
    /// </summary>
    internal class EntityInstance : IEntityInstance
    {
        private readonly Entity entity;
        private readonly XElement row;

        public EntityInstance(Entity entity, XElement row)
        {
            this.entity = entity;
            this.row = row;
        }

        public object this[IField field]
        {
            get { return this[field.Name]; }
        }

        public object this[string fieldName]
        {
            get { return this.row.Get(fieldName); }
        }

        /// <summary>
        /// The identifier values, typed as the identifiers declare.
        /// </summary>
        public Identity GetIdentity()
        {
            return new Identity(this.entity.GetIdentifiers().Select(i => Convert.ChangeType(this.row.Get(i.Name), i.IdentifierType)).ToArray());
        }

        public DataTable EntityAsFormattedDataTable
        {
            get
            {
                DataTable table = new DataTable(this.entity.Name);
                foreach (XElement column in this.entity.Fields)
                {
                    table.Columns.Add(column.Get("Name"));
                }
                table.Rows.Add(this.entity.Fields.Select(f => (object)this.row.Get(f.Get("Name"))).ToArray());
                return table;
            }
        }
    }

    internal class EntityInstanceEnumerator : IEntityInstanceEnumerator
    {
        private readonly IEnumerator<IEntityInstance> rows;

        public EntityInstanceEnumerator(IEnumerable<IEntityInstance> rows)
        {
            this.rows = rows.GetEnumerator();
        }

        public IEntityInstance Current
        {
            get { return this.rows.Current; }
        }

        public bool MoveNext()
        {
            return this.rows.MoveNext();
        }
    }
}
