/*
 * Keys naming individual settings. No member has an explicit value, so each one's number is its
 * position counted from zero; for example, DataUpdateHistoryMonth is 2. Inserting or reordering
 * members changes the number of every later member, which matters anywhere those numbers are
 * stored.
 */
namespace LibData.Data.Settings
{
    public enum RichSetting
    {
        ProgramBehaviorConfirmClosing,
        ProgramBehaviorConfirmDataUpdate,
        DataUpdateHistoryMonth,
        DataUpdateHistoryFromDate,
        TermineWochenVoraus,
        FrontpageProtocolsCount,
        InitialiseTopExtensionsFolded,
        DontDisplayPapersPackage,
        DocumentCollectionCriticalSize,
        DocumentCollectionMaxSize,
        DocumentInitialZoom,
        DocumentBookmarksPosition,
        DocumentBookmarksWidth,
        DocumentSideNoteVisible,
        DocumentThumbnailsEnabled,
        AttachmentsInVorlage,
        NewInformationsSortOrder,
        NewInformationsWeeksCount,
        AlertedLargeDocumentCollection,
        ProcessVolltextIndexOnce,
        DownloadMissingVorgaengeOnce,
        TermineFilterNurEigene,
        TermineFilterGremium,
        TermineFilterSonstige,
        TermineFilterFraktionen,
        AkteShow,
        AkteInPapers,
        NotizenUebersichtChannelCount
    }
}
