// Stand-in for SharePoint (not SharePoint itself): the farm and its services.
using System;

namespace Microsoft.SharePoint.Administration
{
    /// <summary>
    /// The local farm, whose services are looked up by type.
    /// </summary>
    public class SPFarm
    {
        public static SPFarm Local { get; } = new SPFarm();

        public SPServiceCollection Services { get; } = new SPServiceCollection();
    }

    /// <summary>
    /// The farm's services; one of each type runs.
    /// </summary>
    public class SPServiceCollection
    {
        public T GetValue<T>(string name)
        {
            return (T)Activator.CreateInstance(typeof(T), true);
        }
    }
}
