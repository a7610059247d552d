/*
 * Declares reading a GlobalSetting with a typed fallback value and writing one from any object.
 */
namespace QUANOLIO_RICH.Providers
{
    public interface IGlobalSettingsProvider
    {
        T GetGlobalSetting<T>(GlobalSetting key, T defaultValue);

        void SetGlobalSetting(GlobalSetting key, object value);
    }
}
