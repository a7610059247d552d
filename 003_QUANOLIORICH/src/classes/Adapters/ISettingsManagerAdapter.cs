/*
 * Contract over the settings store keyed by RichSetting: typed reads and writes, restoring
 * defaults, reloading, saving, and a SaveLock flag exposed as a read/write property.
 */
using LibData.Data.Settings;

namespace QUANOLIO_RICH.classes.Adapters
{
    public interface ISettingsManagerAdapter
    {
        bool GetBoolean(RichSetting key);
        string GetValue(RichSetting key);

        void RestoreDefaults();

        void Reload();

        void SetBoolean(RichSetting key, bool? value);

        void SetInteger(RichSetting key, int value);

        void SetValue(RichSetting key, string value);

        bool SaveLock { get; set; }

        void Save();
    }
}
