/*
 * Looks up Media rows by MediaId or by the Id and Typ pair, each call using its own untracked
 * context. Beschluss attachments can be traced back to the document whose Anlagen list them.
 */
using System;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Models.dao;

namespace QUANOLIO_RICH.Providers
{
    public class MediaProvider : IMediaProvider
    {
        private readonly IDbContextFactory<RichDbContextBase> dbFactory;

        public MediaProvider(IServiceProvider services)
        {
            dbFactory = services.GetRequiredService<IDbContextFactory<RichDbContextBase>>();
        }


        /// <summary>
        /// Matches on Id and Typ together, not on MediaId, and uses Any, so no row is materialized.
        /// </summary>
        public bool HasMedia(int id, string typ)
        {
            using var context = dbFactory.CreateDbContext();
            return context.Medias.Any(m => m.Id == id && m.Typ == typ);
        }

        /// <summary>
        /// Single throws when MediaId matches no row.
        /// </summary>
        public Media GetMedia(int mediaId)
        {
            using var context = dbFactory.CreateDbContext();
            return context.Medias
                .AsNoTracking()
                .Single(m => m.MediaId == mediaId);
        }

        public Media GetMedia(int id, string typ)
        {
            using var context = dbFactory.CreateDbContext();
            return context.Medias
                .AsNoTracking()
                .Single(m => m.Id == id && m.Typ == typ);
        }

        /// <summary>
        /// Same lookup as GetMedia by MediaId, with the related Koerperschaften loaded.
        /// </summary>
        public Media GetMediaWithKoerperschaften(int mediaId)
        {
            using var context = dbFactory.CreateDbContext();
            return context.Medias
                .Include(m => m.Koerperschaften)
                .AsNoTracking()
                .Single(m => m.MediaId == mediaId);
        }


        /// <summary>
        /// Accepts only Typ A with Doktyp B, else throws ArgumentException. Searches Typ D, Doktyp
        /// B Media whose Anlagen include the given MediaId; returns null if none, and
        /// SingleOrDefault throws if several parents list the same attachment.
        /// </summary>
        public Media? GetBeschlussParentFromAnlage(Media beschlussanlage)
        {
            if (beschlussanlage.Typ != "A" || beschlussanlage.Doktyp != "B")
            {
                throw new ArgumentException("Media ist keine Beschlussanlage");
            }
            
            using var context = dbFactory.CreateDbContext();
            return context.Medias
                .Include(m => m.Anlagen)
                .AsNoTracking()
                .SingleOrDefault(m => m.Typ == "D"
                                                && m.Doktyp == "B"
                                                && m.Anlagen.Select(m => m.MediaId).Contains(beschlussanlage.MediaId)
                                         );
        }
    }
}
