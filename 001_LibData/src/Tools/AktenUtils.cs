/*
 * Keeps local records of RIM-type documents in step with a remote service. Each static operation
 * first calls the client from RimHttpClientProvider, then applies the returned state to the
 * database through a new context from RichDbContextProvider, and uploads also write the file under
 * the media path. Links between a media row and Koerperschaften are edited on both sides of the
 * MediaKoerperschaften relation before saving. The asynchronous operations run on Task.Run and
 * return what the server replied. Instance members only hold UI state: a toggled list of opened
 * items and boolean view flags.
 */
using LibData.classes.zendeno;
using LibData.classes.Providers;
using LibData.classes.tools.models;
using LibData.zendeNo.DAO;
using LibData.Tools.Crypt;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace LibData.Tools
{
    public class AktenUtils
    {
        /// <summary>
        /// GetOpenedItems returns this same list rather than a copy, so callers see later toggles
        /// and can change it directly.
        /// </summary>
        private readonly List<string> OpenedItems = new List<string>();
        /// <summary>
        /// Holds view flags under keys built by GetPropertyKey. A key that was never set reads as
        /// false.
        /// </summary>
        private readonly Dictionary<string, bool> Properties = new Dictionary<string, bool>();

        /// <summary>
        /// Type strings stored in Media.Typ. Only RIM is used here, both as a query filter and to
        /// build media paths.
        /// </summary>
        public static class Doktyp
        {
            public const string RIM = "RIM";
            public const string AK = "AK";
            public const string FA = "FA";
        }

        // Typherkunft
        public static class Typherkunft
        {
            /// <summary>
            /// UploadFiles switches on these values to choose which Termin, Top or Vorgang the new
            /// media is attached to.
            /// </summary>
            public const int TERMIN = 100;
            public const int TOP = 200;
            public const int VORLAGE = 505;
        }

        /// <summary>
        /// Only UEBERSICHT gets its own key prefix in GetPropertyKey.
        /// </summary>
        public static class View
        {
            public const int UEBERSICHT = 1;
            public const int TERMIN = 2;
        }

        public static class ViewProperty
        {
            public const string OPTIONS = "options";
            public const string TRASH = "trash";
        }

        public AktenUtils()
        {
        }

        /// <summary>
        /// Removes the local RIM media row whose Id is akte.Id, together with its stored file.
        /// Links are removed from each Koerperschaft and from the media itself, so neither side
        /// still refers to the removed row when SaveChanges runs.
        /// </summary>
        public static void DeleteAkte(GetAktenModel akte)
        {
            using (RichDbContextBase context = RichDbContextProvider.CreateContext())
            {
                var media = context.Medias.Include(m => m.MediaKoerperschaften)
                                          .SingleOrDefault(m => m.Id == akte.Id && m.Typ == Doktyp.RIM);

                if (media != null)
                {
                    // The Koerperschaft ids are collected into an array first, so the query below
                    // can filter on that array.
                    int[] mediaids = media.MediaKoerperschaften.Select(mk => mk.KoerperschaftId).ToArray();
                    foreach (var entity in context.Koerperschaften.Include(k => k.MediaKoerperschaften)
                                                                  .Where(k => mediaids.Contains(k.Id)))
                    {
                        entity.MediaKoerperschaften.RemoveAll(mk => mk.MediaId == media.MediaId);
                    }

                    media.MediaKoerperschaften.Clear();
                    context.Medias.Remove(media);
                    context.SaveChanges();
                }
            }

            // File deletion is attempted even when no database row was found. Any failure, such as
            // a missing file, is only logged as a warning.
            try
            {
                System.IO.File.Delete(Utils.GetMediaPath(Doktyp.RIM, akte.Id, true));
            }
            catch
            {
                Logging.Warn($"Datei (Akte) konnte nicht gelöscht werden. Typ: 'RIM', ID: {akte.Id}");
            }
        }

        public List<string> GetOpenedItems()
        {
            return OpenedItems;
        }

        /// <summary>
        /// Adds the key if it is absent and removes it if present, so calling this twice with the
        /// same key restores the list. Because of this check, the list never holds duplicates.
        /// </summary>
        public void ToggleOpenedItems(string itemIndex)
        {
            if (OpenedItems.Contains(itemIndex))
                OpenedItems.Remove(itemIndex);
            else OpenedItems.Add(itemIndex);
        }

        /// <summary>
        /// Example: (View.UEBERSICHT, ViewProperty.TRASH) gives "uebersicht.trash". Any other view,
        /// such as TERMIN (2), gives "other.trash", so all non-overview views share one set of
        /// flags.
        /// </summary>
        public static string GetPropertyKey(int view, string viewProperty)
        {
            string prefix = view == View.UEBERSICHT ? "uebersicht" : "other";
            return $"{prefix}.{viewProperty}";
        }

        public void SetProperty(string key, bool value)
        {
            Properties[key] = value;
        }

        public bool GetProperty(string key)
        {
            // TryGetValue leaves value at false for an unknown key.
            Properties.TryGetValue(key, out var value);
            return value;
        }

        public static Task UploadFiles(int idherkunft, int typherkunft, string filepath, ICrypt encryptor)
        {
            Logging.WriteLine($"Akte: UploadFiles(idherkunft = {idherkunft}, typherkunft = {typherkunft}, filepath = {filepath})");

            return Task.Run(async () =>
            {
                try
                {
                    // The whole file is read into memory once. The same bytes are sent to the
                    // server and also stored locally, and stream.Name (the opened path) is passed
                    // as the file name.
                    using (var stream = System.IO.File.OpenRead(filepath))
                    {
                        byte[] data = new byte[stream.Length];
                        stream.Read(data, 0, data.Length);
                        GetAktenModel akte = await RimHttpClientProvider.GetClient().UploadAkte(idherkunft, typherkunft, stream.Name, new MemoryStream(data));
                        // The local row and text index are created only if StoreFile reports
                        // success. Otherwise the failure is logged, and the server-side upload is
                        // not undone.
                        if (Utils.StoreFile(data, Utils.GetMediaPath(Doktyp.RIM, akte.Id, true), encryptor))
                        {
                            using (var context = RichDbContextProvider.CreateContext())
                            {
                                // idherkunft is matched against Termin.Id for TERMIN,
                                // Top.Idsitzung for TOP and Vorgang.Idtop for VORLAGE. Any other
                                // value attaches nothing, but SaveChanges still runs.
                                switch (typherkunft)
                                {
                                    case Typherkunft.TERMIN:
                                        context.Termine.Include(t => t.Akten)
                                                        .SingleOrDefault(t => t.Id == idherkunft).Akten.Add(new Media(akte));
                                        break;

                                    case Typherkunft.TOP:
                                        context.Tops.Include(t => t.Akten)
                                                    .SingleOrDefault(t => t.Idsitzung == idherkunft).Akten.Add(new Media(akte));
                                        break;

                                    case Typherkunft.VORLAGE:
                                        context.Vorgaenge.Include(v => v.Akten)
                                                         .SingleOrDefault(v => v.Idtop == idherkunft).Akten.Add(new Media(akte));
                                        break;
                                }
                                context.SaveChanges();
                            }

                            // The text index is built only after the media row has been saved.
                            PdfUtil.SaveTextIndex(Doktyp.RIM, akte.Id, encryptor);
                        }
                        else
                        {
                            Logging.WriteLine("Datei konnte nicht gespeichert werden.");
                        }
                    }
                }
                catch (Exception e)
                {
                    // The error is logged and rethrown, so the returned task faults.
                    Logging.WriteLine("Datei konnte nicht hochgeladen werden.");
                    throw e;
                }
            });
        }

        /// <summary>
        /// Sends the rename or restore to the server, then copies the reply onto the local RIM
        /// media row with the returned Id.
        /// </summary>
        public static Task<GetAktenModel> SetAkte(int id, string bezeichnung, bool restore)
        {
            Logging.WriteLine($"Akte: SetAkte(id = {id}, bezeichnung = {bezeichnung}, restore = {restore})");

            return Task.Run(async () =>
            {
                var akte = await RimHttpClientProvider.GetClient().SetAkte(id, bezeichnung, restore);

                using (var context = RichDbContextProvider.CreateContext())
                {
                    var akteMedia = context.Medias.SingleOrDefault(m => m.Typ == Doktyp.RIM && m.Id == akte.Id);
                    // A null Geaendertam in the reply keeps the existing timestamp.
                    akteMedia.Aktualisiert = akte.Geaendertam ?? akteMedia.Aktualisiert;

                    // A reply that carries a Bezeichnung is applied as a rename to Name, Betreff
                    // and Dateiname. Otherwise only the trash flag changes: Papierkorb 1 becomes
                    // true, and any other value becomes false.
                    if (akte.Bezeichnung != null)
                    {
                        akteMedia.Name = akte.Bezeichnung;
                        akteMedia.Betreff = akte.Bezeichnung;
                        akteMedia.Dateiname = akte.Bezeichnung;
                    }
                    else
                    {
                        akteMedia.Papierkorb = akte.Papierkorb == 1;
                    }

                    context.SaveChanges();
                }

                return akte;
            });
        }

        /// <summary>
        /// The server reply decides what happens locally. If Geloeschtam is set, the item was
        /// removed for good, so DeleteAkte drops the row and its file. If only Geaendertam is set,
        /// the row is marked as trashed and loses all its Koerperschaft links. If neither is set,
        /// nothing local changes.
        /// </summary>
        public static Task<GetAktenModel> Trash(int id, Media akteMedia)
        {
            Logging.WriteLine($"Akte: trash(id = {id})");

            return Task.Run(async () =>
            {
                var akte = await RimHttpClientProvider.GetClient().TrashAkte(id);

                if (akte.Geloeschtam != null)
                {
                    DeleteAkte(akte);
                }
                else if (akte.Geaendertam != null)
                {
                    using (var context = RichDbContextProvider.CreateContext())
                    {
                        // The passed akteMedia supplies only its Id. It is replaced by the entity
                        // tracked by this context, so the changes below are the ones saved.
                        akteMedia = context.Medias.Include(m => m.MediaKoerperschaften)
                                                  .SingleOrDefault(m => m.Id == akteMedia.Id && m.Typ == Doktyp.RIM);
                        akteMedia.Aktualisiert = akte.Geaendertam ?? akteMedia.Aktualisiert;
                        akteMedia.Papierkorb = akte.Papierkorb == 1;

                        foreach (var entity in context.Koerperschaften.Include(k => k.MediaKoerperschaften)
                                                                      .Where(k => akteMedia.MediaKoerperschaften.Select(mk => mk.KoerperschaftId).Contains(k.Id)))
                        {
                            entity.MediaKoerperschaften.RemoveAll(mk => mk.MediaId == akteMedia.MediaId);
                        }

                        akteMedia.MediaKoerperschaften.Clear();
                        context.SaveChanges();
                    }
                }

                return akte;
            });
        }

        /// <summary>
        /// Local links change only when the server reply is non-null and Success. idherkunft serves
        /// locally as the Id of the RIM media row.
        /// </summary>
        public static Task<ResponseModel> SetSharings(int idherkunft, int typherkunft, List<int> idkoerperschaften, bool delete)
        {
            Logging.WriteLine($"Akte: setSharings(idherkunft = {idherkunft}, typherkunft = {typherkunft}, idkoerperschaften = [{string.Join(", ", idkoerperschaften)}], delete = {delete})");

            return Task.Run(async () =>
            {
                ResponseModel response = await RimHttpClientProvider.GetClient().SetAkteSharings(idherkunft, typherkunft, idkoerperschaften, delete);
                if ((response != null) && response.Success)
                {
                    using (var context = RichDbContextProvider.CreateContext())
                    {
                        Media akteMedia = context.Medias.Include(m => m.MediaKoerperschaften).SingleOrDefault(m => m.Typ == Doktyp.RIM && m.Id == idherkunft);
                        // With delete, links to the listed Koerperschaften are removed from both
                        // sides of the relation.
                        if (delete)
                        {
                            foreach (var entity in context.Koerperschaften.Include(k => k.MediaKoerperschaften)
                                                                          .Where(k => idkoerperschaften.Contains(k.Id)))
                            {
                                entity.MediaKoerperschaften.RemoveAll(mk => mk.MediaId == akteMedia.MediaId);
                            }
                            akteMedia.MediaKoerperschaften.RemoveAll(mk => idkoerperschaften.Contains(mk.KoerperschaftId));
                        }
                        else
                        {
                            // Builds a link for each listed Koerperschaft but adds only those
                            // whose id is not yet linked. Example: with existing links {3} and a
                            // list of [3, 5], only 5 is added.
                            foreach (var entity in context.Koerperschaften.Where(k => idkoerperschaften.Contains(k.Id))
                                                                          .Select(k => new MediaKoerperschaft(k, akteMedia)))
                            {
                                if (!akteMedia.MediaKoerperschaften.Select(e => e.KoerperschaftId).Contains(entity.Koerperschaft.Id))
                                    akteMedia.MediaKoerperschaften.Add(entity);
                            }
                        }

                        context.SaveChanges();
                    }
                }

                // The response is returned even when it is null or unsuccessful, so callers must
                // check Success themselves.
                return response;
            });
        }
    }
}
