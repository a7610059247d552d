/*
 * Names the global settings; members take implicit values 0 to 4.
 */
namespace QUANOLIO_RICH.Providers
{
    public enum GlobalSetting
    {
        AUTOMATIC_UPDATE,
        STORE_MIGRATED,
        USE_S24_WEBSERVICE,
        USE_S24_WEBSERVICE_ASKED,
        APP_DATAPRIVACY_SHOWN
    }
}
