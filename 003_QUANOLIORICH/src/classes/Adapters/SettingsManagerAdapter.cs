/*
 * Instance wrapper that forwards every call, and the SaveLock property, one to one to the static
 * SettingsManager, so all instances share the same underlying settings state. It adds no caching
 * or checks of its own. Each read reflects whatever SettingsManager currently holds, and values
 * written through SetBoolean, SetInteger or SetValue go to the same store that Save, Reload and
 * RestoreDefaults act on.
 */
using LibData.Data.Settings;

namespace QUANOLIO_RICH.classes.Adapters
{
    public class SettingsManagerAdapter : ISettingsManagerAdapter
    {
        public bool GetBoolean(RichSetting key)
        {
            return SettingsManager.GetBoolean(key);
        }

        public string GetValue(RichSetting key)
        {
            return SettingsManager.GetValue(key);
        }

        public void RestoreDefaults()
        {
            SettingsManager.RestoreDefaults();
        }

        public void Reload()
        {
            SettingsManager.Reload();
        }

        public void SetBoolean(RichSetting key, bool? value)
        {
            SettingsManager.SetBoolean(key, value);
        }

        public void SetInteger(RichSetting key, int value)
        {
            SettingsManager.SetInteger(key, value);
        }

        public void SetValue(RichSetting key, string value)
        {
            SettingsManager.SetValue(key, value);
        }

        public bool SaveLock { get => SettingsManager.SaveLock; set => SettingsManager.SaveLock = value; }

        public void Save()
        {
            SettingsManager.Save();
        }
    }
}
