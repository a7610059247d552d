/*
 * Exposes the TenantsList singleton as an ITenantsAdapter and turns its bool-returning operations
 * into exceptions: when one returns false, the adapter throws TenantsList.Instance.LastException.
 * SelectedTenant and Tenants pass straight through to TenantsList, so all adapter instances share
 * one list and one selection.
 */
using System.Collections.Generic;

using LibData.classes.tools;
using LibData.classes.tools.models;

using RimHttpClient.Models;

namespace LibData.classes.Adapters
{
    public class TenantsAdapter : ITenantsAdapter
    {
        public TenantModel SelectedTenant
        {
            get => TenantsList.SelectedTenant;
            set => TenantsList.SelectedTenant = value;
        }

        public List<TenantModel> Tenants => TenantsList.Instance;

        /// <summary>
        /// No result is checked here, so a failure surfaces only if TenantsList throws it itself.
        /// </summary>
        public void SelectTenant(int index)
        {
            TenantsList.Instance.SelectTenant(index);
        }

        public void RemoveTenant(int index)
        {
            if (!TenantsList.Instance.RemoveTenant(index))
            {
                // Rethrows the stored exception object. If LastException were null, throw would
                // raise a NullReferenceException instead.
                throw TenantsList.Instance.LastException;
            }
        }

        public void AddTenant(string user, string bezeichnung, string url, List<TenantSettingsModel>? settingsList = null, OAuthConfig? oauth = null)
        {
            if (!TenantsList.Instance.AddTenant(user, bezeichnung, url, settingsList, oauth))
            {
                throw TenantsList.Instance.LastException;
            }
        }

        public void EditTenant(int id, string name)
        {
            if (!TenantsList.Instance.EditTenant(id, name))
            {
                throw TenantsList.Instance.LastException;
            }
        }

        public void EditTenant(int id, string name, List<TenantSettingsModel> settings, OAuthConfig oauthConfig)
        {
            if (!TenantsList.Instance.EditTenant(id, name, settings, oauthConfig))
            {
                throw TenantsList.Instance.LastException;
            }
        }

        public void EditTenant(int id, List<TenantSettingsModel> settings)
        {
            if (!TenantsList.Instance.EditTenant(id, settings))
            {
                throw TenantsList.Instance.LastException;
            }
        }

        public void SaveToFile()
        {
            if (!TenantsList.Instance.SaveToFile())
            {
                throw TenantsList.Instance.LastException;
            }
        }
    }
}
