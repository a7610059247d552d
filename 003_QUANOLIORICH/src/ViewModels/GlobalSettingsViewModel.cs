/*
 * Exposes two application-wide switches, automatic updates and S24 webservice use, loading them
 * from the global settings provider at construction and writing each change straight back through
 * the generated On...Changed hooks. There is no separate save step: every change to either
 * property is stored at once.
 */
using QUANOLIO_RICH.Providers;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace QUANOLIO_RICH.ViewModels {
    public partial class GlobalSettingsViewModel : ObservableObject {
        private readonly IGlobalSettingsProvider globalSettings;

        public GlobalSettingsViewModel() : this(App.ServiceProvider) { }

        public GlobalSettingsViewModel(IServiceProvider services) {

            globalSettings = services.GetRequiredService<IGlobalSettingsProvider>();

            // The fallbacks are true for updates and false for the webservice; setting the
            // properties here runs the change hooks whenever the stored value differs from the
            // field's initial false, so a stored true is written back once.
            AutomaticAppUpdates = globalSettings.GetGlobalSetting<bool>(GlobalSetting.AUTOMATIC_UPDATE, true);
            UseS24Webservice = globalSettings.GetGlobalSetting<bool>(GlobalSetting.USE_S24_WEBSERVICE, false);
        }

        private INavigationService NavigationService { get { return this.GetService<INavigationService>(); } }

        public virtual void RaisePropertyChanged(string propertyName) { }

        #region Navigation

        [RelayCommand]
        private void Close() {
            NavigationService.GoBack();
        }

        #endregion

        #region Properties

        [ObservableProperty]
        private bool automaticAppUpdates;

        partial void OnAutomaticAppUpdatesChanged(bool value) {
            globalSettings.SetGlobalSetting(GlobalSetting.AUTOMATIC_UPDATE, value);
        }

        [ObservableProperty]
        private bool useS24Webservice;

        partial void OnUseS24WebserviceChanged(bool value) {
            globalSettings.SetGlobalSetting(GlobalSetting.USE_S24_WEBSERVICE, value);
        }

        #endregion
    }
}
