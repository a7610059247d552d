/*
 * Opens a notes dialog for a record identified by a type and an id. The window builds a view model
 * from the application's service provider and uses it as DataContext. It closes itself when that
 * view model raises CloseWindowEvent.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using QUANOLIO_RICH.Models.dao;
using CommunityToolkit.Mvvm.ComponentModel;
using QUANOLIO_RICH.ViewModels;

namespace QUANOLIO_RICH.Windows
{
    public partial class AnnotationDialog : ThemedWindow
    {
        public AnnotationDialog(int typHerkunft, int idHerkunft)
        {
            var vm = new AnnotationDialogViewModel(App.ServiceProvider, typHerkunft, idHerkunft);
            // This subscription lets the view model close the window without holding a reference
            // to it.
            vm.CloseWindowEvent += Vm_CloseWindowEvent;
            this.DataContext = vm;

            InitializeComponent();
        }

        private void Vm_CloseWindowEvent(object? sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Leaving either note saves what changed.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ((AnnotationDialogViewModel)DataContext).TextBoxUnfocusedCommand.Execute(null);
        }
    }
}
