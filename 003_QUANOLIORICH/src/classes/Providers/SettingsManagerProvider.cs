/*
 * Implements ISettingsManagerProvider by forwarding each call unchanged to the static
 * SettingsManager, so callers can depend on the interface.
 */
using LibData.Data.Settings;

namespace QUANOLIO_RICH.classes.Providers
{
    public class SettingsManagerProvider : ISettingsManagerProvider
    {
        public bool GetBoolean(RichSetting key)
        {
            return SettingsManager.GetBoolean(key);
        }

        public string GetValue(RichSetting key)
        {
            return SettingsManager.GetValue(key);
        }
    }
}
