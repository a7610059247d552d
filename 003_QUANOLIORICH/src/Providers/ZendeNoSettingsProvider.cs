using System.Collections.Generic;

namespace QUANOLIO_RICH.Providers
{
    /// <summary>
    /// Keys for program settings. Each one should have an entry in ZendeNoSettingsProvider.Defaults.
    /// </summary>
    public enum RichSettingKey
    {
        ProgramBehaviorConfirmClosing,
        DataUpdateHistoryMonth,
        DataUpdateHistoryFromDate,
        TermineWochenVoraus,
        DocumentInitialZoom,
        AttachmentsInVorlage,
        TermineFilterNurEigene,
        TermineFilterGremium,
        TermineFilterFraktionen,
        TermineFilterSonstige,
        AkteInPapers,
        DocumentsPapersBeschluesseUmfang,
        NotizenUebersichtChannelCount
    }

    /// <summary>
    /// How many earlier Beschlüsse the papers take in: none, only the deviating ones, or all.
    /// </summary>
    public enum EnumBeschluesseUmfang
    {
        Keine,
        Abweichend,
        Gesamt
    }

    /// <summary>
    /// Typed access to settings. Get and Set for one key must use the same type, because Defaults
    /// stores values as object.
    /// </summary>
    public interface ZendeNoSettingsProvider
    {
        int GetInt(RichSettingKey key);
        bool GetBoolean(RichSettingKey key);
        string GetValue(RichSettingKey key);
        void SetInt(RichSettingKey key, int value);
        void SetBoolean(RichSettingKey key, bool value);
        void SetValue(RichSettingKey key, string value);
        /// <summary>
        /// Holds the default value for each key.
        /// </summary>
        Dictionary<RichSettingKey, object> Defaults { get; }
    }
}
