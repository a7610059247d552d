/*
 * Collects everything belonging to one agenda item under a bookmark named after it. First comes
 * the protocol tree for the Vorgang's minutes, built by IProtokollComposer, then the template with
 * its attachments, the decision with its remaining attachments, and the files linked to the item.
 * Agenda items for the minutes are loaded only when the minutes' Idherkunft names an existing
 * appointment; otherwise the protocol is built without an agenda node.
 */
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUANOLIO_RICH.DocumentComposer
{
    public class TopDocumentComposer : ITopDocumentComposer
    {
        private readonly IProtokollComposer protokollComposer;
        private readonly ITermineProvider terminProvider;
        private readonly IVorgangProvider vorgangProvider;
        private readonly IAkteProvider akteProvider;

        public TopDocumentComposer(IServiceProvider services)
        {
            protokollComposer = services.GetRequiredService<IProtokollComposer>();
            terminProvider = services.GetRequiredService<ITermineProvider>();
            vorgangProvider = services.GetRequiredService<IVorgangProvider>();
            akteProvider = services.GetRequiredService<IAkteProvider>();
        }

        public Media ComposeTopMedias(Top top, Vorgang vorgang, bool includeNonPdfAkten = false)
        {
            var media = Media.CreateBookmark(top.Bezeichnung);
            media.Betreff = $"Top {top.TopId}";

            // Niederschrift des Vorgangs
            Media niederschrift = vorgang?.Niederschrift;
            if (niederschrift != null)
            {
                List<Top> tops = null;
                if (terminProvider.HasTermin(niederschrift.Idherkunft))
                {
                    tops = vorgangProvider.GetTopsForTermin(niederschrift.Idherkunft);
                }
                media.Anlagen.Add(protokollComposer.ComposeProtokoll(niederschrift, tops));
            }

            // Vorlage und Anlagen
            List<int> mediaIdsAnlageSitzung = [];
            Media vorlage = top.Vorlage;
            if (vorlage != null)
            {
                media.Anlagen.Add(vorlage);
                media.Anlagen.AddRange(vorlage.Anlagen);
                // Template attachment ids are recorded so that decision attachments with the same
                // MediaId are not added a second time.
                mediaIdsAnlageSitzung.AddRange(vorlage.Anlagen.Select(m => m.MediaId));
            }

            Media beschluss = top.Beschluss;
            if (beschluss != null)
            {
                // A decision whose Id is 0 or less contributes only its attachments, not itself.
                if (beschluss.Id > 0)
                {
                    media.Anlagen.Add(beschluss);
                }
                media.Anlagen.AddRange(beschluss.Anlagen.Where(m => !mediaIdsAnlageSitzung.Contains(m.MediaId)));
            }

            // Akten aus Top-Akte-Verknuepfung
            media.Anlagen.AddRange(akteProvider.GetTopAkten(top.Idsitzung)
                .Where(m => !m.Papierkorb && (includeNonPdfAkten || m.Dateiname.ToLower().EndsWith(".pdf"))));

            // The linked files added just above exclude recycle-bin entries and, unless
            // includeNonPdfAkten is set, any file whose name does not end in .pdf.
            return media;
        }
    }
}
