using FontAwesome6;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;

namespace QUANOLIO_RICH.ViewModels
{
    /// <summary>
    /// Groups channels of one area for the sidebar. Channels is the mutable source, and
    /// ChannelsSorted is the view a binding should use so that the sort order applies.
    /// </summary>
    public class ChannelArea
    {
        /// <summary>
        /// FontAwesome Icon für den Channelbereich
        /// </summary>
        public EFontAwesomeIcon Icon { get; private set; }

        /// <summary>
        /// Channels des Bereichs zum Sortieren
        /// </summary>
        public CollectionViewSource ChannelsSorted { get; private set; }

        /// <summary>
        /// Channels des Bereichs
        /// </summary>
        public ObservableCollection<UIChannel> Channels { get; private set; } = [];

        /// <summary>
        /// Sichtbarkeit des Add-Buttons
        /// </summary>
        public Visibility AddButtonVisibility { get; private set; }

        /// <summary>
        /// Type des Bereichs
        /// </summary>
        public Type ChannelsType { get; private set; }

        /// <summary>
        /// Typen von Channelbereichen 
        /// </summary>
        public enum Type
        {
            PRIVATE,
            SYSTEM,
            CUSTOM,
            ANNOTATION,
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        public ChannelArea(EFontAwesomeIcon icon, Type type, Visibility addButtonVisibility = Visibility.Collapsed)
        {
            Icon = icon;
            AddButtonVisibility = addButtonVisibility;

            ChannelsType = type;
            // The view wraps the same collection instance, so channels added to Channels later
            // show up sorted without rebuilding the source.
            ChannelsSorted = new CollectionViewSource { Source = Channels };
            // General channel first: true sorts before false when descending, so the one general
            // channel stays on top.
            ChannelsSorted.SortDescriptions.Add(new System.ComponentModel.SortDescription(nameof(UIChannel.IsGeneralChannel), System.ComponentModel.ListSortDirection.Descending));
            // Newest last message first; a channel without messages (DateTime.MinValue) sorts last.
            ChannelsSorted.SortDescriptions.Add(new System.ComponentModel.SortDescription(nameof(UIChannel.LastModifiedMessageDate), System.ComponentModel.ListSortDirection.Descending));
        }
    }
}
