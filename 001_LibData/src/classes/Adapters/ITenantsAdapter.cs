/*
 * Contract for managing the tenant list: select, add, edit and remove entries by index or id, and
 * save the list. TenantsAdapter reports failures by throwing, not by return values.
 */
using System.Collections.Generic;

using LibData.classes.tools.models;

using RimHttpClient.Models;

namespace LibData.classes.Adapters
{
    public interface ITenantsAdapter
    {
        public TenantModel SelectedTenant { get; set; }

        public List<TenantModel> Tenants { get; }

        public void SelectTenant(int index);

        public void RemoveTenant(int index);

        /// <summary>
        /// settingsList and oauth are optional and may be left null.
        /// </summary>
        public void AddTenant(string user, string bezeichnung, string url, List<TenantSettingsModel>? settingsList = null, OAuthConfig? oauth = null);

        public void EditTenant(int id, string name);

        public void EditTenant(int id, string name, List<TenantSettingsModel> settings, OAuthConfig oauthConfig);

        public void EditTenant(int id, List<TenantSettingsModel> settings);

        public void SaveToFile();
    }
}
