/*
 * Builds the bookmark tree of meeting papers for an invitation. The root is marked skipBookmark,
 * and a documents node holds the invitation and matching sibling invitations. Optional nodes
 * follow for linked PDF files and for Tischvorlagen, then an agenda node whose items list their
 * template, attachments, linked files and earlier decisions. A supplement number from the
 * invitation's nachtrag parameter filters both the sibling invitations and the agenda items.
 * Switches come from ZendeNoSettingsProvider and the strings provider, and linked files come
 * through IAkteProvider. Empty nodes are left out.
 */
using Microsoft.Extensions.DependencyInjection;
using RimHttpClient.Dependencies;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUANOLIO_RICH.DocumentComposer
{
    public class TODocumentsComposer : ITODocumentsComposer
    {
        private readonly IStringsProvider strings;
        private readonly ZendeNoSettingsProvider richSettingsProvider;
        private readonly IAkteProvider akteProvider;

        public TODocumentsComposer(IServiceProvider services)
        {
            strings = services.GetRequiredService<IStringsProvider>();
            richSettingsProvider = services.GetRequiredService<ZendeNoSettingsProvider>();
            akteProvider = services.GetRequiredService<IAkteProvider>();
        }

        public Media ComposeToMedias(Media einladung, Termin termin, List<Top> tops)
        {
            // A missing nachtrag key gives 0, which disables the supplement filter; a present
            // value that is not numeric makes int.Parse throw.
            var nachtrag = einladung.Parameters.TryGetValue("nachtrag", out var nachtragString) ? int.Parse(nachtragString) : 0;

            var media = Media.CreateBookmark(einladung.Name);
            media.Betreff = $"TO {einladung.MediaId}";
            media.Parameters.Add("skipBookmark", true.ToString());

            // Einladungen
            var documentsMedia = Media.CreateBookmark(strings.GetString("Documents"));
            // The current invitation always comes first. Other invitations of the appointment
            // follow only if their MediaId differs, their Doktypzusatz matches and they pass the
            // supplement filter, ordered by Sortierung.
            documentsMedia.Anlagen =
            [
                einladung, // add current einladung always as first anlage
                .. termin.Einladungen.Where(m => m.MediaId != einladung.MediaId && m.Doktypzusatz == einladung.Doktypzusatz) // add other einladungen for same doktypzusatz
                    .Where(m =>
                    {
                        // With nachtrag 0 every other invitation passes. With nachtrag 2, only
                        // invitations whose own nachtrag is 2 pass; one without the key counts as
                        // 0 and is dropped.
                        var mediaNachtrag = m.Parameters.TryGetValue("nachtrag", out var mediaNachtragString) ? int.Parse(mediaNachtragString) : 0;
                        return nachtrag == 0 || mediaNachtrag == nachtrag;
                    })
                    .OrderBy(m => m.Sortierung)
            ];
            media.Anlagen.Add(documentsMedia);

            // Akten aus Termin-Akte-Verknuepfung
            if (richSettingsProvider.GetBoolean(RichSettingKey.AkteInPapers))
            {
                // With AkteInPapers on, this collects appointment files that are not in the
                // recycle bin and whose name ends in .pdf in any letter case. The node is added
                // only if at least one file remains.
                var aktenMedia = Media.CreateBookmark(strings.GetString("Akten"));
                var akten = akteProvider.GetTerminAkten(termin.Id)
                    .Where(m => !m.Papierkorb && m.Dateiname.ToLower().EndsWith(".pdf"))
                    .ToList();

                if (akten.Count > 0)
                {
                    aktenMedia.Anlagen = akten;
                    media.Anlagen.Add(aktenMedia);
                }
            }

            // Tischvorlagen
            if (termin.Idstatusel >= 5)
            {
                // Tischvorlagen are gathered only when Idstatusel is at least 5. Each template is
                // followed directly by its attachments and, with AkteInPapers, by the PDF files
                // linked to its Idherkunft, so the list stays grouped per template.
                var tischvorlagenMedia = Media.CreateBookmark(strings.GetRimString("top.tischvorlagen.table.caption"));
                var tischvorlagen = new List<Media>();

                foreach (Media tischvorlage in termin.Vorlagen)
                {
                    tischvorlagen.Add(tischvorlage);
                    tischvorlagen.AddRange(tischvorlage.Anlagen);

                    // Akten aus Vorgang-Akte-Verknuepfung
                    if (richSettingsProvider.GetBoolean(RichSettingKey.AkteInPapers))
                    {
                        var akten = akteProvider.GetVorgangAkten(tischvorlage.Idherkunft)
                            .Where(m => !m.Papierkorb && m.Dateiname.ToLower().EndsWith(".pdf"));
                        tischvorlagen.AddRange(akten);
                    }
                }

                // The Tischvorlagen node is added only if at least one entry was collected.
                if (tischvorlagen.Count > 0)
                {
                    tischvorlagenMedia.Anlagen = tischvorlagen;
                    media.Anlagen.Add(tischvorlagenMedia);
                }
            }

            var topMedia = Media.CreateBookmark(strings.GetString("Tagesordnungspunkte"));
            var topsList = new List<Media>();

            // For Doktypzusatz "G", only items with Idblocknummer up to 99 remain; other
            // invitation types keep all blocks before the supplement filter.
            foreach (Top top in tops.Where(t => einladung.Doktypzusatz != "G" || t.Idblocknummer <= 99).Where(t =>
            {
                // The supplement of an item comes from the last two digits of its block number.
                // Values 91 to 94 map to 1 to 4, so 92 and 192 both give 2; anything else,
                // including a null block read as 0, gives 0.
                var t_nachtrag = (t.Idblocknummer ?? 0) % 100;
                t_nachtrag = t_nachtrag is > 90 and < 95 ? t_nachtrag - 90 : 0;

                // With no supplement requested every item passes; with supplement 3, only items
                // whose block ends in 93 pass.
                return nachtrag == 0 || nachtrag == t_nachtrag;
            }).OrderBy(t => t.Sortierung))
            {
                var itemMedia = Media.CreateBookmark($"{top.Topnrtext} {top.Bezeichnung}");
                var items = new List<Media>();

                // Vorlage
                if (top.Vorlage?.Id > 0)
                {
                    // The template is added only when its Id is positive. Its attachments are
                    // still added below whenever the item has a Vorgang, even if the template
                    // itself was skipped.
                    items.Add(top.Vorlage);
                }

                // Anlagen aus Vorlage
                if (top.Vorgang != null && top.Vorlage != null)
                {
                    items.AddRange(top.Vorlage.Anlagen);
                }

                // Akten aus Akte-Verknuepfung
                if (richSettingsProvider.GetBoolean(RichSettingKey.AkteInPapers))
                {
                    // Vorgang-Akte-Verknuepfung
                    if (top.Idtop != null)
                    {
                        // An item with Idtop takes the PDF files linked to that Vorgang id.
                        // Otherwise, files linked to the item's Idsitzung are used, but only when
                        // Iditsitzung is zero or negative.
                        var akten = akteProvider.GetVorgangAkten((int)top.Idtop)
                            .Where(m => !m.Papierkorb && m.Dateiname.ToLower().EndsWith(".pdf"));
                        items.AddRange(akten);
                    }
                    // Top-Akte-Verknuepfung
                    else if (top.Iditsitzung <= 0)
                    {
                        var akten = akteProvider.GetTopAkten(top.Idsitzung)
                            .Where(m => !m.Papierkorb && m.Dateiname.ToLower().EndsWith(".pdf"));
                        items.AddRange(akten);
                    }
                }

                // Beschluesse
                int includeBeschlusse = strings.GetRimBool("documents.papers.beschluesse") ? richSettingsProvider.GetInt(RichSettingKey.DocumentsPapersBeschluesseUmfang) : 0;
                // includeBeschlusse is 0 unless the documents.papers.beschluesse flag is set; then
                // DocumentsPapersBeschluesseUmfang decides. A value of 2 takes every earlier
                // decision. Any other positive value takes only decisions whose abweichend
                // parameter parses as true.
                if (includeBeschlusse > 0)
                {
                    var beratungsfolge = top.Vorgang?.Beratungsfolge;
                    if (beratungsfolge != null)
                    {
                        // Only advisory steps with a decision whose Termin lies before the
                        // appointment's Beginn are used, ordered oldest first.
                        var beschluesse = beratungsfolge
                            .Where(b => b.Beschluss != null && b.Termin < termin.Beginn)
                            .Where(b => (b.Beschluss.Parameters.TryGetValue("abweichend", out var _abweichend) && bool.TryParse(_abweichend, out var abweichend) && abweichend == true) || includeBeschlusse == 2)
                            .OrderBy(b => b.Termin)
                            .Select(b => b.Beschluss);
                        items.AddRange(beschluesse);
                    }
                }

                // Empty items with Ebene1 0 are kept as section headings; other empty items are
                // dropped.
                if (items.Count > 0 || top.Ebene1 == 0)
                {
                    itemMedia.Anlagen = items;
                    topsList.Add(itemMedia);
                }
            }

            // remove empty / trailing nodes
            while (topsList.LastOrDefault()?.Anlagen.Count == 0)
            {
                // Trailing empty items are removed one by one. For example, A, B (empty), C
                // (empty) leaves only A, while an empty item between filled ones stays.
                topsList.Remove(topsList.Last());
            }

            // If no item remains, the agenda node is omitted entirely.
            if (topsList.Count > 0)
            {
                topMedia.Anlagen = topsList;
                media.Anlagen.Add(topMedia);
            }

            return media;
        }
    }
}
