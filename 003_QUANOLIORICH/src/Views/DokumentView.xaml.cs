/*
 * Shows one document through a DokumentViewModel, built from a Media, a Uri, or a Media with
 * search terms. Each constructor sets the DataContext before InitializeComponent, so the XAML
 * bindings find the view model as soon as they load. Ink annotations reported by the PDF behavior
 * are handed to the view model. Dispose passes disposal on to the view model.
 */
using System.Windows.Controls;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.ViewModels;
using QUANOLIO_RICH.Views.Behaviors;

namespace QUANOLIO_RICH.Views
{
    public partial class DokumentView : UserControl, IDisposable
    {
        public DokumentView(Media media)
        {
            DataContext = new DokumentViewModel(media);
            InitializeComponent();
        }

        public DokumentView(Uri uri)
        {
            DataContext = new DokumentViewModel(uri);
            InitializeComponent();
        }

        public DokumentView(Media media, List<string> searchTerms)
        {
            DataContext = new DokumentViewModel(media, searchTerms);
            InitializeComponent();
        }

        /// <summary>
        /// Handles the behavior's ink-annotation event by passing its arguments unchanged to the
        /// view model, which creates the annotation.
        /// </summary>
        private void PdfInkAnnotationBehavior_PdfInkAnnotationCreated(object sender, PdfInkAnnotationCreatedEventArgs args)
        {
            ((DokumentViewModel)DataContext).CreateInkAnnotation(args);
        }

        public void Dispose()
        {
            ((DokumentViewModel)DataContext).Dispose();
        }
    }
}
