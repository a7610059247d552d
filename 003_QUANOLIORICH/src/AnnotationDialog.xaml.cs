/*
 * Builds an annotation view model for an origin type and id, binds the window to it, and applies
 * the application's DevExpress theme, switching to its touch variant in touch mode.
 */
using DevExpress.Xpf.Core;
using QUANOLIO_RICH.classes.Providers;
using QUANOLIO_RICH.ViewModels;
using System;
using System.Windows;

namespace QUANOLIO_RICH
{
    /// <summary>
    /// Interaction logic for AnnotationDialog.xaml
    /// </summary>
    public partial class AnnotationDialog : ThemedWindow
    {
        private readonly AnnotationDialogViewModel VM;

        public AnnotationDialog(int typHerkunft, int idHerkunft)
        {
            VM = new AnnotationDialogViewModel(typHerkunft, idHerkunft, DependencyContainerRich.Providers);

            DataContext = VM;

            // Lets the view model close the window without holding a reference to it.
            VM.CloseWindowEvent += VM_CloseWindowEvent;

            InitializeComponent();

            ThemeManager.SetThemeName(this, Application.TouchMode ? $"{Application.DxThemeName};Touch" : Application.DxThemeName);
        }

        private void VM_CloseWindowEvent(object sender, EventArgs e)
        {
            Close();
        }
    }
}
