/*
 * Loads media records with Typ "RIM" and Doktyp "AK" and pairs each with its Termin, returning
 * TerminTopMedia rows. The three queries differ only in the TypHerkunft value and in how
 * Idherkunft is resolved: straight to a Termin, or first through a Top. Each call creates its own
 * context and runs ToList before that context is disposed, so the rows are fully loaded when
 * returned.
 */
using System.Collections.Generic;
using System.Linq;
using LibData.zendeNo.DAO;
using Microsoft.EntityFrameworkCore;

namespace QUANOLIO_RICH.classes.Providers
{
    public class AkteProvider : IAkteProvider
    {
        private readonly IDependencyContainerRich Dependencies;

        public AkteProvider(IDependencyContainerRich dependencies)
        {
            Dependencies = dependencies;
        }

        /// <summary>
        /// Read on every access, so each query uses whatever provider the dependency container
        /// holds at that moment.
        /// </summary>
        private LibData.classes.Providers.ZendeNoDbContextProvider RichDbContextProvider => Dependencies.RichDbContextProvider;


        public List<TerminTopMedia> GetTerminAkten()
        {
            using var context = RichDbContextProvider.CreateContext();

            // Inner join: media whose Idherkunft matches no Termin id are dropped, and Top stays
            // null in these rows.
            return context.Medias
                .Include(m => m.MediaKoerperschaften)
                .Where(m => m.Typ == "RIM" && m.Doktyp == "AK" && m.TypHerkunft == 100)
                .Join(context.Termine
                    , m => m.Idherkunft,
                    t => t.Id,
                    (m, t) => new TerminTopMedia() { Termin = t, Media = m })
                .ToList();
        }

        public List<TerminTopMedia> GetTopAkten()
        {
            using var context = RichDbContextProvider.CreateContext();

            // Idherkunft is matched against Top.Idsitzung, so one media yields one row per Top
            // with that value; three Tops sharing it give three rows.
            return context.Medias
                .Include(m => m.MediaKoerperschaften)
                .Where(m => m.Typ == "RIM" && m.Doktyp == "AK" && m.TypHerkunft == 200)
                .Join(context.Tops
                    , m => m.Idherkunft,
                    to => to.Idsitzung,
                    (m, to) => new { Top = to, Media = m })
                .Join(
                    context.Termine, a => a.Top.Idtermin,
                    t => t.Id,
                    (a, t) => new TerminTopMedia() { Termin = t, Top = a.Top, Media = a.Media })
                .ToList();
        }

        public List<TerminTopMedia> GetVorgangAkten()
        {
            using var context = RichDbContextProvider.CreateContext();

            // Here Idherkunft is matched against Top.Idtop instead, then the Top's Idtermin finds
            // the Termin; media with no matching Top or Termin are dropped.
            return context.Medias
                .Include(m => m.MediaKoerperschaften)
                .Where(m => m.Typ == "RIM" && m.Doktyp == "AK" && m.TypHerkunft == 505)
                .Join(context.Tops
                    , m => m.Idherkunft,
                    to => to.Idtop,
                    (m, to) => new { Top = to, Media = m })
                .Join(
                    context.Termine, a => a.Top.Idtermin,
                    t => t.Id,
                    (a, t) => new TerminTopMedia() { Termin = t, Top = a.Top, Media = a.Media })
                .ToList();
        }
    }

    /// <summary>
    /// Result row with public fields; Top is set only by the queries that join through Tops.
    /// </summary>
    public class TerminTopMedia
    {
        public Termin Termin;
        public Top Top;
        public Media Media;
    }
}
