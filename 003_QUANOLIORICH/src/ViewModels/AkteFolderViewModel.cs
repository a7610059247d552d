/*
 * A folder node in a tree of document items: it holds its own items as AkteItemViewModel entries
 * and may hold child folders, forming a nested hierarchy. The constructor wraps each Media record
 * into an item one level deeper and adopts any given child folders as they are. The numeric origin
 * type selects the icon and, with the origin id, feeds the upload command. Trash state and
 * disposal both walk the tree recursively through Folders and Akten.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using FontAwesome6;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;

namespace QUANOLIO_RICH.ViewModels
{

    public partial class AkteFolderViewModel : ObservableObject, IDisposable
    {
        public readonly int TypHerkunft;
        public readonly int IdHerkunft;

        private readonly IServiceProvider services;

        public EFontAwesomeIcon Icon { get; private set; }

        public string Title { get; private set; }

        public int Level { get; private set; }

        [ObservableProperty]
        private bool isExpanded;

        /// <summary>
        /// True only when every item here is trashed and every child folder reports the same,
        /// checked recursively; an empty folder yields true because `all` starts true and empty
        /// collections are skipped.
        /// </summary>
        public bool AllAktenTrashed
        {
            get
            {
                var all = true;
                if (Akten.Count > 0)
                    all &= Akten.All(a => a.Papierkorb);
                if (Folders.Count > 0)
                    all &= Folders.All(f => f.AllAktenTrashed);
                return all;
            }
        }

        public ObservableCollection<AkteItemViewModel> Akten { get; } = [];
        public ObservableCollection<AkteFolderViewModel> Folders { get; } = [];

        public AkteFolderViewModel(IServiceProvider services, int typHerkunft, int idHerkunft, string title,
            int level, IEnumerable<Media> akten,
            ICollection<AkteFolderViewModel>? folders = null)
        {
            this.TypHerkunft = typHerkunft;
            this.IdHerkunft = idHerkunft;
            this.services = services;
            // For example, type 100 shows the users icon, 200 or 505 shows bars, and any other
            // type shows a plain folder.
            this.Icon = this.TypHerkunft switch
            {
                100 => EFontAwesomeIcon.Solid_UsersRectangle,
                200 or 505 => EFontAwesomeIcon.Solid_Bars,
                _ => EFontAwesomeIcon.Solid_Folder,
            };
            this.Title = title;
            this.Level = level;
            // Items sit one level below their folder, so a level 0 folder gets level 1 items.
            akten.ForEach(m => { Akten.Add(new AkteItemViewModel(services, m, level + 1)); });
            // Child folders are added as passed in; their own Level is not changed here.
            folders?.ForEach(f => { Folders.Add(f); });
        }

        [RelayCommand]
        private Task UploadAkte()
        {
            // The upload targets this folder's origin, passing its id and type.
            return new CommonAkteComands(services).UploadAkte(new CommonAkteComands.AkteUploadParameters(IdHerkunft, TypHerkunft));
        }

        public void Dispose()
        {
            // Disposal cascades depth-first through child folders, then this folder's own items.
            Folders.ForEach(f => { f.Dispose(); });
            Akten.ForEach(a => { a.Dispose(); });
        }
    }

}
