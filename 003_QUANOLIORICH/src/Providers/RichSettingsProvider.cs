/*
 * Reads and writes settings that are stored as strings in the RichSetting table, keyed by the enum
 * member's name. When a row is missing or its text can't be parsed, it falls back to an in-memory
 * table of defaults. Each get or set opens its own short-lived context from the factory, so
 * nothing is cached between calls. The constructor adjusts two defaults from the current tenant
 * and the user settings, so the tenant provider must already hold a CurrentTenantId that matches
 * exactly one tenant.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Models;
using QUANOLIO_RICH.Models.dao;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUANOLIO_RICH.Providers
{
    public class RichSettingsProvider : ZendeNoSettingsProvider
    {
        private readonly IDbContextFactory<RichDbContextBase> dbFactory;
        /// <summary>
        /// Values are boxed in their setting's own type, and the typed getters cast them back. A
        /// key read with GetInt must hold an int here, or the cast throws InvalidCastException. A
        /// key with no entry throws KeyNotFoundException when its row is absent.
        /// </summary>
        public Dictionary<RichSettingKey, object> Defaults { get; } = new()
        {
            {RichSettingKey.ProgramBehaviorConfirmClosing, true},
            {RichSettingKey.DataUpdateHistoryFromDate, DateTime.Now.AddMonths(-6).ToString()},
            {RichSettingKey.TermineWochenVoraus, 8},
            {RichSettingKey.AttachmentsInVorlage, false},
            {RichSettingKey.DocumentInitialZoom, "fitvisible" },
            {RichSettingKey.AkteInPapers, true},
            {RichSettingKey.NotizenUebersichtChannelCount, 25},
            {RichSettingKey.TermineFilterNurEigene, false },
            {RichSettingKey.TermineFilterGremium, string.Empty },
            {RichSettingKey.TermineFilterFraktionen, string.Empty },
            {RichSettingKey.TermineFilterSonstige, string.Empty }
        };

        public RichSettingsProvider(IServiceProvider services)
        {
            dbFactory = services.GetRequiredService<IDbContextFactory<RichDbContextBase>>();
            var userSettings = services.GetRequiredService<IUserSettingsProvider>();
            var tenantProvider = services.GetRequiredService<ITenantProvider>();

            // Replaces the six-month default with the current tenant's TermineAb date; Single
            // throws if no tenant, or more than one, has CurrentTenantId.
            Defaults[RichSettingKey.DataUpdateHistoryFromDate] = tenantProvider.GetTenants().Single(t => t.Id == tenantProvider.CurrentTenantId).TermineAb.ToString();
            // Add throws if the key is already present, so the initializer above must not list
            // this key.
            Defaults.Add(RichSettingKey.DocumentsPapersBeschluesseUmfang, userSettings.ReadInt("DocumentsPapersBeschluesseUmfang", (int)EnumBeschluesseUmfang.Gesamt)); //neuer key, wird noch nicht in der Datenbank verwendet
        }

        /// <summary>
        /// A stored value that fails to parse, for example "yes" for a boolean, yields the default
        /// rather than an error.
        /// </summary>
        public bool GetBoolean(RichSettingKey key) => bool.TryParse(GetValueNullable(key), out var value) ? value : (bool)Defaults[key];
        public int GetInt(RichSettingKey key) => int.TryParse(GetValueNullable(key), out var value) ? value : (int)Defaults[key];
        public string GetValue(RichSettingKey key) => GetValueNullable(key) ?? (string)Defaults[key];

        /// <summary>
        /// Returns null when no row matches; SingleOrDefault throws if two rows share the same
        /// Bezeichnung.
        /// </summary>
        private string? GetValueNullable(RichSettingKey key)
        {
            using var context = dbFactory.CreateDbContext();
            return context.RichSetting.SingleOrDefault(s => s.Bezeichnung == key.ToString())?.Einstellung;
        }

        public void SetBoolean(RichSettingKey key, bool value) => SetValue(key, value.ToString());
        public void SetInt(RichSettingKey key, int value) => SetValue(key, value.ToString());
        /// <summary>
        /// Updates the existing row in place or adds a new one, then saves in the same context, so
        /// either change is written by a single SaveChanges.
        /// </summary>
        public void SetValue(RichSettingKey key, string value)
        {
            using var context = dbFactory.CreateDbContext();
            var setting = context.RichSetting.SingleOrDefault(s => s.Bezeichnung == key.ToString());
            if (setting != null)
            {
                setting.Einstellung = value;
            }
            else
            {
                context.RichSetting.Add(new RichSetting(key, value));
            }
            context.SaveChanges();
        }
    }
}
