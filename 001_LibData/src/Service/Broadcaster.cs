/*
 * A static publish/subscribe hub: each kind of notification has a private static delegate field, a
 * public event whose add and remove accessors combine handlers into that field, and a Raise_
 * method that invokes the field when it is not null. Because every member is static, any code that
 * can see the class can raise or listen without an instance, and handlers stay attached until they
 * unsubscribe or ResetAllEvents clears them. Three flags sit alongside the events: the last online
 * state, a closing lock, and whether a media download is running, which the online and download
 * raise methods update. Handlers run synchronously on the raising thread in the order they
 * subscribed, and an exception from one stops the rest and reaches the caller of Raise_.
 */
using LibData.Data.Settings;
using LibData.zendeNo.DAO;
using RimHttpClient.Models.Chat;

namespace LibData.Service
{
    public class Broadcaster
    {
        public delegate void OnlineStatusChangedEventHandler(bool currently_online);
        /// <summary>
        /// Starts as false and changes only through Raise_OnlineStatusChanged, so it reports the
        /// last value raised, not a live check.
        /// </summary>
        private static bool _OnlineStatus;
        public static bool OnlineStatus => _OnlineStatus;
        /// <summary>
        /// Backing delegate for OnlineStatusChanged; the same field-plus-accessors pattern repeats
        /// for every event below.
        /// </summary>
        private static OnlineStatusChangedEventHandler OnlineStatusChangedEvent;
        public static event OnlineStatusChangedEventHandler OnlineStatusChanged
        {
            add { OnlineStatusChangedEvent += value; }
            remove { OnlineStatusChangedEvent -= value; }
        }
        /// <summary>
        /// Handlers run before the field is stored, so inside a handler OnlineStatus still returns
        /// the previous value; going from false to true, a handler gets true as its argument while
        /// OnlineStatus reads false. If a handler throws, the new value is never stored.
        /// </summary>
        public static void Raise_OnlineStatusChanged(bool currently_online)
        {
            // The null-conditional call reads the field once, so with no subscribers the raise
            // does nothing.
            OnlineStatusChangedEvent?.Invoke(currently_online);
            _OnlineStatus = currently_online;
        }

        public delegate void RichSettingChangedEventHandler(RichSetting setting);
        private static RichSettingChangedEventHandler RichSettingChangedEvent;
        public static event RichSettingChangedEventHandler RichSettingChanged
        {
            add { RichSettingChangedEvent += value; }
            remove { RichSettingChangedEvent -= value; }
        }
        /// <summary>
        /// Keeps no state; the setting object is handed to each handler as it is.
        /// </summary>
        public static void Raise_RichSettingChanged(RichSetting setting)
        {
            RichSettingChangedEvent?.Invoke(setting);
        }

        public delegate void DataChangedOnlineEventHandler(bool suppressDialog);
        private static DataChangedOnlineEventHandler DataChangedOnlineEvent;
        public static event DataChangedOnlineEventHandler DataChangedOnline
        {
            add { DataChangedOnlineEvent += value; }
            remove { DataChangedOnlineEvent -= value; }
        }
        /// <summary>
        /// The flag is only forwarded; what suppressing a dialog means is up to each handler.
        /// </summary>
        public static void Raise_DataChangedOnline(bool suppressDialog)
        {
            DataChangedOnlineEvent?.Invoke(suppressDialog);
        }

        public delegate void CurrentStatusChangedEventHandler(string currently_status);
        private static CurrentStatusChangedEventHandler CurrentStatusChangedEvent;
        public static event CurrentStatusChangedEventHandler CurrentStatusChanged
        {
            add { CurrentStatusChangedEvent += value; }
            remove { CurrentStatusChangedEvent -= value; }
        }
        public static void Raise_CurrentStatusChanged(string currently_status)
        {
            CurrentStatusChangedEvent?.Invoke(currently_status);
        }

        /// <summary>
        /// A plain flag, not a counter: two Set_AppClosingLock calls followed by one
        /// Release_AppClosingLock leave it false.
        /// </summary>
        private static bool _AppClosingLock;
        public static bool AppClosingLock
        {
            get { return _AppClosingLock; }
        }
        public static void Set_AppClosingLock()
        {
            _AppClosingLock = true;
        }
        public static void Release_AppClosingLock()
        {
            _AppClosingLock = false;
        }

        /// <summary>
        /// Exposed as DocumentsDownloadStatus; true from the first start or progress raise until
        /// Raise_FinishedMediasDownload.
        /// </summary>
        private static bool _DocumentsMediaStatus;
        public static bool DocumentsDownloadStatus => _DocumentsMediaStatus;

        public delegate void StartedMediasDownloadEventHandler();
        private static StartedMediasDownloadEventHandler StartedMediasDownloadEvent;
        public static event StartedMediasDownloadEventHandler StartedMediasDownload
        {
            add { StartedMediasDownloadEvent += value; }
            remove { StartedMediasDownloadEvent -= value; }
        }
        /// <summary>
        /// The flag is set before handlers run, so a handler that reads DocumentsDownloadStatus
        /// already sees true.
        /// </summary>
        public static void Raise_StartedMediasDownload()
        {
            _DocumentsMediaStatus = true;
            StartedMediasDownloadEvent?.Invoke();
        }

        public delegate void ProcessMediasDownloadEventHandler(int count, int total, string typ, string name);
        private static ProcessMediasDownloadEventHandler ProcessMediasDownloadEvent;
        public static event ProcessMediasDownloadEventHandler ProcessMediasDownload
        {
            add { ProcessMediasDownloadEvent += value; }
            remove { ProcessMediasDownloadEvent -= value; }
        }
        /// <summary>
        /// Also sets the flag, so progress reported without a prior start still marks a download as
        /// running; count and total are forwarded unchecked.
        /// </summary>
        public static void Raise_ProcessMediasDownload(int count, int total, string typ, string name)
        {
            _DocumentsMediaStatus = true;
            ProcessMediasDownloadEvent?.Invoke(count, total, typ, name);
        }

        public delegate void BurgerMenuItemCountChangedEventHandler(BurgeMenuItemCountChangedItem item);
        private static BurgerMenuItemCountChangedEventHandler BurgerMenuItemCountChangedEvent;
        public static event BurgerMenuItemCountChangedEventHandler BurgerMenuItemCountChanged
        {
            add { BurgerMenuItemCountChangedEvent += value; }
            remove { BurgerMenuItemCountChangedEvent -= value; }
        }
        /// <summary>
        /// The item is passed through unchanged; the broadcaster does not look at the count.
        /// </summary>
        public static void Raise_BurgerMenuItemCountChanged(BurgeMenuItemCountChangedItem item)
        {
            BurgerMenuItemCountChangedEvent?.Invoke(item);
        }

        public delegate void FinishedMediasDownloadEventHandler();
        private static FinishedMediasDownloadEventHandler FinishedMediasDownloadEvent;
        public static event FinishedMediasDownloadEventHandler FinishedMediasDownload
        {
            add { FinishedMediasDownloadEvent += value; }
            remove { FinishedMediasDownloadEvent -= value; }
        }
        /// <summary>
        /// The flag is cleared before handlers run; if this is never raised after a start,
        /// DocumentsDownloadStatus stays true.
        /// </summary>
        public static void Raise_FinishedMediasDownload()
        {
            _DocumentsMediaStatus = false;
            FinishedMediasDownloadEvent?.Invoke();
        }

        public delegate void UpdatedDocumentEventHandler(int id);
        private static UpdatedDocumentEventHandler UpdatedDocumentEvent;
        public static event UpdatedDocumentEventHandler UpdatedDocument
        {
            add { UpdatedDocumentEvent += value; }
            remove { UpdatedDocumentEvent -= value; }
        }
        /// <summary>
        /// Only the id travels with the event, so handlers must look the document up themselves;
        /// the id is not validated here.
        /// </summary>
        public static void Raise_UpdatedDocument(int id)
        {
            UpdatedDocumentEvent?.Invoke(id);
        }

        public delegate void UpdatedAttachmentEventHandler(int id);
        private static UpdatedAttachmentEventHandler UpdatedAttachmentEvent;
        public static event UpdatedAttachmentEventHandler UpdatedAttachment
        {
            add { UpdatedAttachmentEvent += value; }
            remove { UpdatedAttachmentEvent -= value; }
        }
        public static void Raise_UpdatedAttachment(int id)
        {
            UpdatedAttachmentEvent?.Invoke(id);
        }

        public delegate void UpdatedTerminEventHandler(int id);
        private static UpdatedTerminEventHandler UpdatedTerminEvent;
        public static event UpdatedTerminEventHandler UpdatedTermin
        {
            add { UpdatedTerminEvent += value; }
            remove { UpdatedTerminEvent -= value; }
        }
        public static void Raise_UpdatedTermin(int id)
        {
            UpdatedTerminEvent?.Invoke(id);
        }

        /// <summary>
        /// Both integers are forwarded unchanged; telling apart what the type value selects is left
        /// to handlers.
        /// </summary>
        public delegate void UpdatedSideNoteAnnotationEventHandler(int type, int idherkunft);
        private static UpdatedSideNoteAnnotationEventHandler UpdatedSideNoteAnnotationEvent;
        public static event UpdatedSideNoteAnnotationEventHandler UpdatedSideNoteAnnotation
        {
            add { UpdatedSideNoteAnnotationEvent += value; }
            remove { UpdatedSideNoteAnnotationEvent -= value; }
        }
        public static void Raise_UpdatedSideNoteAnnotation(int type, int idherkunft)
        {
            UpdatedSideNoteAnnotationEvent?.Invoke(type, idherkunft);
        }

        /// <summary>
        /// Message and ChannelModel objects are handed to handlers as the same references the
        /// caller passed, so a handler that changes them changes the caller's object.
        /// </summary>
        public delegate void UpdatedMessageEventHandler(Message message);
        private static UpdatedMessageEventHandler UpdatedMessageEvent;
        public static event UpdatedMessageEventHandler UpdatedMessage
        {
            add { UpdatedMessageEvent += value; }
            remove { UpdatedMessageEvent -= value; }
        }
        public static void Raise_UpdatedMessage(Message message)
        {
            UpdatedMessageEvent?.Invoke(message);
        }

        public delegate void UpdatedChannelEventHandler(ChannelModel channel);
        private static UpdatedChannelEventHandler UpdatedChannelEvent;
        public static event UpdatedChannelEventHandler UpdatedChannel
        {
            add { UpdatedChannelEvent += value; }
            remove { UpdatedChannelEvent -= value; }
        }
        public static void Raise_UpdatedChannel(ChannelModel channel)
        {
            UpdatedChannelEvent?.Invoke(channel);
        }

        /// <summary>
        /// Null is a legal argument and is forwarded as null; handlers decide what a missing
        /// collection id means.
        /// </summary>
        public delegate void UpdateFavoritesEventHandler(int? idCollection);
        private static UpdateFavoritesEventHandler UpdateFavoritesEvent;
        public static event UpdateFavoritesEventHandler UpdateFavorites
        {
            add { UpdateFavoritesEvent += value; }
            remove { UpdateFavoritesEvent -= value; }
        }
        public static void Raise_UpdateFavorites(int? idCollection)
        {
            UpdateFavoritesEvent?.Invoke(idCollection);
        }

        public delegate void AddFavoriteEventHandler(int typHerkunft, int idHerkunft);
        /// <summary>
        /// This field backs the ChangeFavorite event even though its delegate type is named
        /// AddFavoriteEventHandler.
        /// </summary>
        private static AddFavoriteEventHandler ChangeFavoriteEvent;
        public static event AddFavoriteEventHandler ChangeFavorite
        {
            add { ChangeFavoriteEvent += value; }
            remove { ChangeFavoriteEvent -= value; }
        }
        public static void Raise_ChangeFavorite(int typHerkunft, int idHerkunft)
        {
            ChangeFavoriteEvent?.Invoke(typHerkunft, idHerkunft);
        }

        /// <summary>
        /// Sets all sixteen backing fields to null, dropping every subscriber at once, for example
        /// before a fresh set of views subscribes again. The three flags keep their values. Any new
        /// event added to the class must also be nulled here, or its handlers survive a reset and
        /// can run against disposed subscribers.
        /// </summary>
        public static void ResetAllEvents()
        {
            CurrentStatusChangedEvent = null;
            DataChangedOnlineEvent = null;
            FinishedMediasDownloadEvent = null;
            OnlineStatusChangedEvent = null;
            ProcessMediasDownloadEvent = null;
            StartedMediasDownloadEvent = null;
            UpdatedAttachmentEvent = null;
            UpdatedDocumentEvent = null;
            UpdatedSideNoteAnnotationEvent = null;
            UpdatedTerminEvent = null;
            UpdatedMessageEvent = null;
            UpdatedChannelEvent = null;
            UpdateFavoritesEvent = null;
            ChangeFavoriteEvent = null;
            RichSettingChangedEvent = null;
            BurgerMenuItemCountChangedEvent = null;
        }

        public delegate void BurgerMenuItemCountChangedDelegate(BurgeMenuItemCountChangedItem item);
        public delegate void ProcessMediasDownloadDelegate(int count, int total, string typ, string name);
        public delegate void SimpleDelegate();
        public delegate void UpdatedDocumentBaseDelegate(int id);
    }
}
