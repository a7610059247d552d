/*
 * Declares the application's shared routed commands as static RoutedUICommand instances, along
 * with two parameter types that travel with some of them. Command sources and CommandBindings
 * elsewhere refer to these same static objects, because WPF matches a binding to a command by
 * instance; code should reference these fields rather than create new commands.
 * OpenDocumentCmdParameters bundles four things for a document-open request: the element that
 * raised it, its MediaCollection, a right-click flag and optional search terms.
 * FavoriteCmdParameter carries a type and id pair plus an alert flag, all set only at
 * construction.
 */
using LibData.Data;
using System.Windows;
using System.Windows.Input;

namespace QUANOLIO_RICH.AppCmds
{
    public class Commands
    {
        /// <summary>
        /// Created with the parameterless constructor, so Text stays empty; this holds for every
        /// command here except the close commands from CloseTabCmd through CloseMessagesTabsCmd.
        /// </summary>
        public static RoutedUICommand ShowAllEventsCmd = new();
        public static RoutedUICommand OpenEventCmd = new();
        public static RoutedUICommand OpenMediaAttachmentCmd = new();
        public static RoutedUICommand OpenNewsCmd = new();
        public static RoutedUICommand OpenDownloadCmd = new();
        public static RoutedUICommand OpenVorgangCmd = new();
        public static RoutedUICommand OpenDocumentCmd = new();
        public static RoutedUICommand OpenOtherDocumentCmd = new();
        public static RoutedUICommand OpenLinkCmd = new();
        /// <summary>
        /// Text is the field name without its Cmd suffix, the same pattern each close command below
        /// follows.
        /// </summary>
        public static RoutedUICommand CloseTabCmd = new() { Text = "CloseTab" };
        public static RoutedUICommand CloseAllTabsCmd = new() { Text = "CloseAllTabs" };
        public static RoutedUICommand CloseOtherTabsCmd = new() { Text = "CloseOtherTabs" };

        public static RoutedUICommand CloseDocumentTabsCmd = new() { Text = "CloseDocumentTabs" };
        public static RoutedUICommand CloseVorgangTabsCmd = new() { Text = "CloseVorgangTabs" };
        public static RoutedUICommand CloseProtokollTabsCmd = new() { Text = "CloseProtokollTabs" };
        public static RoutedUICommand CloseTopsTabsCmd = new() { Text = "CloseTopsTabs" };
        public static RoutedUICommand CloseSearchTabsCmd = new() { Text = "CloseSearchTabs" };
        public static RoutedUICommand CloseNeueInformationenTabsCmd = new() { Text = "CloseNeueInformationenTabs" };
        public static RoutedUICommand CloseNewsTabsCmd = new() { Text = "CloseNewsTabs" };
        public static RoutedUICommand CloseDownloadsTabsCmd = new() { Text = "CloseDownloadsTabs" };
        public static RoutedUICommand CloseMeineAktenTabsCmd = new() { Text = "CloseMeineAktenTabs" };
        public static RoutedUICommand CloseAddSharingsTabsCmd = new() { Text = "CloseAddSharingsTabs" };
        public static RoutedUICommand CloseBrowserTabCmd = new() { Text = "CloseBrowserTab" };
        public static RoutedUICommand CloseMessagesTabsCmd = new() { Text = "CloseMessagesTabs" };

        public static RoutedUICommand ShowDocumentLinksCmd = new();
        public static RoutedUICommand TabContextMenuCmd = new();
        public static RoutedUICommand CopyTextSelectionCmd = new();
        public static RoutedUICommand SearchForSelectedTextCmd = new();

        public static RoutedUICommand AkteOpenSharingsCmd = new();
        public static RoutedUICommand AkteToggleFolderCmd = new();
        public static RoutedUICommand AkteUploadCmd = new();

        public static RoutedUICommand OpenBrowserCmd = new();
        public static RoutedUICommand OpenMessagesCmd = new();
        public static RoutedUICommand AnnotationTextChangedCmd = new();
        public static RoutedUICommand ReloadAktenTabsCmd = new();

        public static RoutedUICommand OpenFavoritesCmd = new();
        public static RoutedUICommand MarkAsFavoriteCmd = new();
        public static RoutedUICommand CloseAddToFavoritesCmd = new();

        public static RoutedUICommand SearchInOpenDocumentCmd = new();
    }
    /// <summary>
    /// searchTerms defaults to null, so handlers reading SearchTerms must allow for null when a
    /// document opens without search terms.
    /// </summary>
    public class OpenDocumentCmdParameters(FrameworkElement senderObject, MediaCollection mc, bool rightClicked, string[] searchTerms = null)
    {
        public FrameworkElement SenderObject { get; set; } = senderObject;
        public MediaCollection MediaCollection { get; set; } = mc;
        public bool RightClicked { get; set; } = rightClicked;
        public string[] SearchTerms { get; set; } = searchTerms;
    }

    /// <summary>
    /// All properties have private setters and nothing in the class sets them again, so a
    /// parameter's values are fixed once constructed; showAlert defaults to false.
    /// </summary>
    public class FavoriteCmdParameter(int typHerkunft, int idHerkunft, bool showAlert = false)
    {
        public int TypHerkunft { get; private set; } = typHerkunft;
        public int IdHerkunft { get; private set; } = idHerkunft;
        public bool ShowAlert { get; private set; } = showAlert;
    }
}
