/*
 * Contract for reaching the application's merged resource dictionaries.
 */
using System.Collections.ObjectModel;
using System.Windows;

namespace QUANOLIO_RICH.classes.Adapters
{
    public interface IResourcesAdapter
    {
        Collection<ResourceDictionary> GetMergedDictionaries();
    }
}
