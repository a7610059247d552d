/*
 * Builds the bookmark tree for a protocol. The root is marked skipBookmark, and a documents node
 * holds the minutes. When agenda items are passed, an agenda node lists them, each carrying the
 * de-duplicated attachments of its template and decision. Items are filtered, ordered by
 * Sortierung and trimmed of trailing empty entries, and the agenda node is added only if any item
 * remains.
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
    public class ProtokollComposer : IProtokollComposer
    {
        private readonly IStringsProvider strings;

        public ProtokollComposer(IServiceProvider services)
        {
            strings = services.GetRequiredService<IStringsProvider>();
        }

        public Media ComposeProtokoll(Media niederschrift, List<Top> tops = null)
        {
            var media = Media.CreateBookmark(niederschrift.Name);
            media.Betreff = $"Protokoll = {niederschrift.MediaId}";
            media.Parameters.Add("skipBookmark", true.ToString());

            // Niederschrift
            var documentsMedia = Media.CreateBookmark(strings.GetString("Documents"));
            documentsMedia.Anlagen = [niederschrift];
            media.Anlagen.Add(documentsMedia);

            if (tops != null)
            {
                var topsMedia = Media.CreateBookmark(strings.GetString("Tagesordnungspunkte"));
                var topsList = new List<Media>();

                // When the minutes have Idkennung 0, only items with Idblocknummer below 100 are
                // kept, so an item in block 105 is dropped. Any nonzero Idkennung keeps every
                // item.
                foreach (Top top in tops.Where(t => niederschrift.Idkennung != 0 || t.Idblocknummer < 100).OrderBy(t => t.Sortierung))
                {
                    var topMedia = Media.CreateBookmark($"{top.Topnrtext} {top.Bezeichnung}");

                    var anlagen = new List<Media>();

                    // Anlagen aus Vorlage und Beschluss zusammenstellen
                    var anlagenInTops = new List<Media>();
                    Media vorlage = top.Vorlage;
                    // Only template attachments with a positive AnlageBeschluss are taken, whereas
                    // every decision attachment is.
                    if (vorlage != null) anlagenInTops.AddRange(vorlage.Anlagen.Where(m => m.AnlageBeschluss > 0));
                    Media beschluss = top.Beschluss;
                    if (beschluss != null) anlagenInTops.AddRange(beschluss.Anlagen);
                    // Keeps the first entry per MediaId, so an attachment found in both template
                    // and decision appears once, at its template position.
                    anlagenInTops = [.. anlagenInTops.GroupBy(g => g.MediaId).Select(g => g.First())];

                    anlagen.AddRange(anlagenInTops);

                    // An item without attachments is still kept when Ebene1 is 0, so it remains as
                    // a heading; other empty items are skipped.
                    if (anlagen.Count > 0 || top.Ebene1 == 0)
                    {
                        topMedia.Anlagen = anlagen;
                        topsList.Add(topMedia);
                    }
                }

                // remove empty / trailing nodes
                while (topsList.LastOrDefault()?.Anlagen.Count == 0)
                {
                    // Only empty items at the end are dropped; an empty item followed by a
                    // non-empty one stays.
                    topsList.Remove(topsList.Last());
                }

                if (topsList.Count > 0)
                {
                    topsMedia.Anlagen = topsList;
                    media.Anlagen.Add(topsMedia);
                }
            }

            return media;
        }
    }
}
