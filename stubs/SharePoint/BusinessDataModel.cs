// Stand-in for SharePoint (not SharePoint itself): the Business Data Connectivity types that the web service calls.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.BusinessData.MetadataModel.Collections;
using Microsoft.BusinessData.Runtime;

namespace Microsoft.BusinessData.MetadataModel
{
    public enum MethodInstanceType
    {
        Finder,
        SpecificFinder
    }

    public enum FilterType
    {
        Comparison,
        Wildcard
    }

    public interface IEntity
    {
        ILobSystem GetLobSystem();

        IEnumerable<KeyValuePair<string, IMethod>> GetMethods();

        IIdentifierCollection GetIdentifiers();

        IView GetFinderView(string methodInstanceName);

        IFilterCollection GetDefaultFinderFilters();

        IEntityInstanceEnumerator FindFiltered(IFilterCollection filterList, ILobSystemInstance lobSystemInstance);

        IEntityInstance FindSpecific(Identity id, ILobSystemInstance lobSystemInstance);
    }

    public interface ILobSystem
    {
        IList<KeyValuePair<string, ILobSystemInstance>> GetLobSystemInstances();
    }

    public interface ILobSystemInstance
    {
    }

    public interface IMethod
    {
        IDictionary<string, IMethodInstance> GetMethodInstances();
    }

    public interface IMethodInstance
    {
        MethodInstanceType MethodInstanceType { get; }

        bool IsDefault { get; }

        ITypeDescriptor GetReturnTypeDescriptor();
    }

    public interface IIdentifier
    {
        string Name { get; }

        Type IdentifierType { get; }
    }

    public interface IView
    {
        IList<IField> Fields { get; }
    }

    public interface IField
    {
        string Name { get; }

        string DefaultDisplayName { get; }

        ITypeDescriptor TypeDescriptor { get; }
    }

    public interface ITypeDescriptor
    {
        string Name { get; }

        bool ContainsIdentifier { get; }

        IList<ITypeDescriptor> GetChildTypeDescriptors();

        bool ContainsLocalizedDisplayName();

        string GetLocalizedDisplayName();

        IDictionary<string, object> GetProperties();
    }

    public interface IFilterDescriptor
    {
        string Name { get; }

        FilterType Type { get; }

        string GetDefaultDisplayName();

        IDictionary<string, object> GetProperties();
    }
}

namespace Microsoft.BusinessData.MetadataModel.Collections
{
    public interface IIdentifierCollection : IList<MetadataModel.IIdentifier>
    {
    }

    public interface IFilterCollection : IList<IFilter>
    {
    }
}

namespace Microsoft.BusinessData.Runtime
{
    using Microsoft.BusinessData.MetadataModel;

    public interface IFilter
    {
        IFilterDescriptor FilterDescriptor { get; }
    }

    /// <summary>
    /// A filter that matches a field against a pattern in which '*' stands for any text.
    /// </summary>
    public class WildcardFilter : IFilter
    {
        internal WildcardFilter(IFilterDescriptor descriptor)
        {
            this.FilterDescriptor = descriptor;
        }

        public IFilterDescriptor FilterDescriptor { get; }

        public string SystemIndependentValue { get; set; }
    }

    /// <summary>
    /// A filter that compares a field with a typed value.
    /// </summary>
    public class ComparisonFilter : IFilter
    {
        private readonly Type valueType;

        internal ComparisonFilter(IFilterDescriptor descriptor, Type valueType)
        {
            this.FilterDescriptor = descriptor;
            this.valueType = valueType;
        }

        public IFilterDescriptor FilterDescriptor { get; }

        public object Value { get; set; }

        public Type GetValueType()
        {
            return this.valueType;
        }
    }

    public interface IEntityInstance
    {
        object this[IField field] { get; }

        object this[string fieldName] { get; }

        Identity GetIdentity();

        DataTable EntityAsFormattedDataTable { get; }
    }

    public interface IEntityInstanceEnumerator
    {
        IEntityInstance Current { get; }

        bool MoveNext();
    }

    /// <summary>
    /// The identifier values of an external item.
    /// </summary>
    public class Identity
    {
        private readonly object[] identifierValues;

        public Identity(object[] identifierValues)
        {
            this.identifierValues = identifierValues;
        }

        public object[] GetIdentifierValues()
        {
            return this.identifierValues;
        }
    }

    /// <summary>
    /// Raised when a query matches more items than the external content type allows.
    /// </summary>
    public class ExceededLimitException : Exception
    {
        public ExceededLimitException(string message) : base(message)
        {
        }
    }
}

namespace Microsoft.BusinessData.Infrastructure
{
    /// <summary>
    /// Turns identifier values into one string and back; the string holds no ';', '#' or '^'.
    /// </summary>
    public static class EntityInstanceIdEncoder
    {
        public static string EncodeEntityInstanceId(object[] identifierValues)
        {
            // The id is "__id" followed by the URL-escaped values joined by '|', a form used only
            // in this stub, so ids made by SharePoint itself will not decode here.
            return "__id" + string.Join("|", identifierValues.Select(v => Uri.EscapeDataString(Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture))));
        }

        public static object[] DecodeEntityInstanceId(string encodedId)
        {
            if (!encodedId.StartsWith("__id"))
            {
                throw new ArgumentException("The external item id " + encodedId + " is not valid.");
            }
            // Every value comes back as a string, whatever its type was when encoded, whereas
            // SharePoint restores each identifier's type from the encoded id.
            return encodedId.Substring(4).Split('|').Select(v => (object)Uri.UnescapeDataString(v)).ToArray();
        }
    }
}
