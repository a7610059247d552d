/*
 * Reads Media related to session documents and Vorlagen, and exposes the Akte module user setting.
 * Each call uses its own short-lived database context.
 */
using LibData.classes.zendeno;
using System.Collections.Generic;
using System.Linq;
using System;
using LibData.zendeNo.DAO;
using LibData.classes.Providers;
using Microsoft.EntityFrameworkCore;

namespace QUANOLIO_RICH.classes.Providers;
public class MediaProvider : IMediaProvider
{
    public List<Media> GetProtokollAnlagenForNS(Media ns)
    {
        if (ns.Doktyp != "N") throw new ArgumentException("Das übergebene Dokument ist nicht vom Doktyp N");
        List<Media> anlagen = new();
        using (var db = LibData.classes.Providers.RichDbContextProvider.CreateContext())
        {
            // Loads the tops of the document's Termin (matched by Idherkunft) with their Vorlage
            // and Beschluss attachments. Results are appended per top, with no de-duplication.
            foreach (Top t in db.Tops.AsNoTracking()
                .Include(t => t.Vorlage)
                    .ThenInclude(m => m.MediaMedias)
                        .ThenInclude(mm => mm.Anlage)
                .Include(t => t.Beschluss)
                    .ThenInclude(m => m.MediaMedias)
                        .ThenInclude(mm => mm.Anlage).Where(t => t.Idtermin == ns.Idherkunft))
            {
                if (t.Vorlage?.Id > 0)
                {
                    // A Vorlage attachment counts only if its Idkennung is set and not above the
                    // document's, and its AnlageBeschluss is positive. Beschluss attachments are
                    // taken unfiltered.
                    anlagen.AddRange(t.Vorlage.Anlagen.Where(m => m.Idkennung <= ns.Idkennung && m.Idkennung is not null && m.AnlageBeschluss > 0));
                }
                else if (t.Beschluss != null)
                {
                    anlagen.AddRange(t.Beschluss.Anlagen);
                }
            }
        }
        return anlagen;
    }
    public List<Media> GetAktenForVorlagen(Media m)
    {
        using (var db = RichDbContextProvider.CreateContext())
        {
            // Returns the Akten of the Vorgang whose Idtop equals the media's Idherkunft, or an
            // empty list when there is none.
            return db.Vorgaenge.Include(v => v.Akten).SingleOrDefault(v => v.Idtop == m.Idherkunft)?.Akten ?? new();
        }
    }
    public bool HasModulAkte => UserSettings.ReadBool("akte", false);
}
