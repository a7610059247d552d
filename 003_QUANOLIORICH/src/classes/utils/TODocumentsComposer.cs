/*
 * Builds a bookmark tree of media for an invitation and its appointment. The tree has a Documents
 * section with the invitation and matching invitations, an optional files section and an optional
 * section of table templates. It ends with an agenda section holding one bookmark per agenda item.
 * Files are included only when both a string-resource flag and a setting allow it. The constructor
 * fixes all inputs. GetComposedMediaCollection reads them and may open one database context per
 * table template to load that template's process files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.EntityFrameworkCore;
using QUANOLIO_RICH.classes.Adapters;
using QUANOLIO_RICH.classes.Providers;
using LibData.classes.Providers;
using LibData.zendeNo.DAO;
using LibData.Data;
using LibData.Data.Settings;
using LibData.Tools;
using LibData.classes.zendeno;

namespace QUANOLIO_RICH.classes.utils
{
    public class TODocumentsComposer : DocumentComposer
    {
        private readonly IStringsAdapter Strings;
        private readonly ISettingsManagerAdapter SettingsManager;
        private readonly ZendeNoDbContextProvider RichDbContextProvider;
        private readonly Media Einladung;
        private readonly Termin Termin;
        private readonly bool IncludeAkten;

        public TODocumentsComposer(IStringsAdapter strings, ISettingsManagerAdapter settingsManager, ZendeNoDbContextProvider richDbContextProvider, Media einladung, Termin termin)
        {
            Strings = strings;
            SettingsManager = settingsManager;
            RichDbContextProvider = richDbContextProvider;
            Einladung = einladung;
            Termin = termin;

            // This is computed once, so later changes to the flag or the setting do not affect an
            // existing composer.
            IncludeAkten = Strings.GetRimBool("documents.papers.akten") && SettingsManager.GetBoolean(RichSetting.Protokoll_Akten_integrieren);
        }

        public override MediaCollection GetComposedMediaCollection()
        {
            // This is the filter value passed to every CheckNachtrag call below. A positive
            // Nachtrag, e.g. 2, is kept as is; 0 or less becomes -1.
            int nachtrag = Einladung.Nachtrag > 0 ? Einladung.Nachtrag : -1;

            MediaCollection callCollection = new MediaCollection
            {
                SelectedMedia = Einladung,
                Title = Einladung.Beschreibung
            };

            Media bookmarkFirst = Media.CreateBookmark(Strings.GetString("Documents"));

            List<Media> allMedia = new List<Media> { Einladung };
            // The invitation comes first. Other invitations follow only if they share its
            // Doktypzusatz and pass the Nachtrag check, ordered by Sortierung. The MediaId test
            // keeps the invitation from appearing twice.
            allMedia.AddRange(Termin.Einladungen.Where((m) => m.MediaId != Einladung.MediaId && m.Doktypzusatz == Einladung.Doktypzusatz && m.CheckNachtrag(nachtrag))
                .OrderBy((m) => m.Sortierung));
            bookmarkFirst.Anlagen = allMedia;
            callCollection.Medias.Add(bookmarkFirst);

            if (IncludeAkten)
            {
                Media bookmarkFiles = Media.CreateBookmark(Strings.GetString("Akten"));
                List<Media> aktenMedia = GetAkten(Termin.Akten);
                // An empty files section is dropped instead of being added as an empty bookmark.
                if (aktenMedia.Count > 0)
                {
                    bookmarkFiles.Anlagen = aktenMedia;
                    callCollection.Medias.Add(bookmarkFiles);
                }
            }

            // Table templates are listed only when Idstatusel is 5 or higher. Each template is
            // followed by its attachments and, when files are enabled, by the files of the process
            // whose Idtop equals the template's Idherkunft.
            if (Termin.Idstatusel >= 5)
            {
                Media bookmarkSEVorlagen = Media.CreateBookmark(Strings.GetRimString("top.tischvorlagen.table.caption"));
                List<Media> seVorlagenMedia = new List<Media>();
                
                foreach (var vorlage in Termin.Vorlagen.OrderBy(tm => tm.Sort).Select(tm => tm.Media))
                {
                    seVorlagenMedia.Add(vorlage);
                    seVorlagenMedia.AddRange(vorlage.Anlagen);

                    if (IncludeAkten)
                    {
                        // A fresh context is created and disposed for each template. AsNoTracking
                        // loads read-only entities, and SingleOrDefault throws if more than one
                        // process matches.
                        using (RichDbContextBase ctx = RichDbContextProvider.CreateContext())
                        {
                            Vorgang vorgang = ctx.Vorgaenge
                                .Include(v => v.Akten)
                                .AsNoTracking()
                                .SingleOrDefault((v) => v.Idtop == vorlage.Idherkunft);

                            if (vorgang != null)
                            {
                                seVorlagenMedia.AddRange(GetAkten(Utils.EmptyListIfNothing(vorgang.Akten)));
                            }
                        }
                    }
                }

                if (seVorlagenMedia.Count > 0)
                {
                    bookmarkSEVorlagen.Anlagen = seVorlagenMedia;
                    callCollection.Medias.Add(bookmarkSEVorlagen);
                }
            }

            Media bookmarkLast = Media.CreateBookmark(Strings.GetString("Tagesordnungspunkte"));
            List<Media> lastMedia = new List<Media>();
            // For Doktypzusatz "G", only items with Idblocknummer up to 99 are kept. Other
            // invitation kinds keep every item that passes the Nachtrag check, ordered by
            // Sortierung.
            foreach (Top top in Termin.Tops.Where((t) => (Einladung.Doktypzusatz != "G" || (t.Idblocknummer <= 99)) && t.CheckNachtrag(nachtrag)).OrderBy((t) => t.Sortierung))
            {
                Media topBookmark = Media.CreateBookmark(top.Topnrtext + " " + top.Bezeichnung);
                List<Media> topMedia = new List<Media>();
                // The null-conditional check skips a missing template as well as one whose Id is 0
                // or less.
                if (top.Vorlage?.Id > 0)
                {
                    topMedia.Add(top.Vorlage);
                }

                // Attachments are added whenever both a process and a template exist, even if the
                // template itself was skipped above for a non-positive Id.
                if (top.Vorgang != null && top.Vorlage != null)
                {
                    topMedia.AddRange(top.Vorlage.Anlagen);
                }

                if (IncludeAkten)
                {
                    // Items with a positive Idtop take files from their process; the others use
                    // their own Akten.
                    List<Media> aktenMedia = Utils.EmptyListIfNothing(top.Idtop > 0 ? top.Vorgang?.Akten : top.Akten);
                    topMedia.AddRange(GetAkten(aktenMedia));
                }

                // An item with no media is still kept, as an empty bookmark, when its Ebene1 is 0.
                if (topMedia.Count > 0 || top.Ebene1 == 0)
                {
                    topBookmark.Anlagen = topMedia;
                    lastMedia.Add(topBookmark);
                }
            }

            // Trailing empty bookmarks are trimmed. For example, items A (2 media), B (0) and C
            // (0) leave only A, while an empty bookmark between filled ones stays. On an empty
            // list LastOrDefault gives null, the comparison is false and the loop ends.
            while (lastMedia.LastOrDefault()?.Anlagen.Count == 0)
            {
                lastMedia.Remove(lastMedia.Last());
            }

            // If every item was trimmed, the agenda section is left out entirely.
            if (lastMedia.Count > 0)
            {
                bookmarkLast.Anlagen = lastMedia;
                callCollection.Medias.Add(bookmarkLast);
            }

            return callCollection;
        }
    }
}
