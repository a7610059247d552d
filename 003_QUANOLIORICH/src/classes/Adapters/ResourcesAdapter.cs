/*
 * Returns the live MergedDictionaries of the current WPF application, so adding or removing
 * entries changes resources for the whole app.
 */
using System.Collections.ObjectModel;
using System.Windows;

namespace QUANOLIO_RICH.classes.Adapters
{
    public class ResourcesAdapter : IResourcesAdapter
    {
        public Collection<ResourceDictionary> GetMergedDictionaries()
        {
            return Application.Current.Resources.MergedDictionaries;
        }
    }
}
