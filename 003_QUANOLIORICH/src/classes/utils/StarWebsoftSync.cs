/*
 * Builds a MediaCollection (an ordered list of media, a title and a selected item) from a favorite
 * or from an already loaded entity. FavoriteDocumentComposer chooses a concrete composer from the
 * favorite's TypHerkunft code. It loads the source entity through a short-lived database context
 * and forwards GetComposedMediaCollection to that composer. The Top and Vorgang composers add
 * media in a fixed order and select the first entry, while the single-media composer wraps one
 * Media.
 */
namespace QUANOLIO_RICH.classes.utils
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using Microsoft.EntityFrameworkCore;
    using QUANOLIO_RICH.classes.Providers;
    using LibData.zendeNo.DAO;
    using System.Windows.Media.TextFormatting;
    using LibData.Data;
    using LibData.classes.dao;

    /// <summary>
    /// Common base, so callers can compose a collection without knowing the source kind.
    /// </summary>
    public abstract class DocumentComposer
    {
        public abstract MediaCollection GetComposedMediaCollection();
        /// <summary>
        /// Keeps media whose Existiert is true, whose Papierkorb is false and whose Dateiname ends
        /// in ".pdf", then orders them by Sortierung; the suffix check is case-sensitive, so ".PDF"
        /// is excluded.
        /// </summary>
        protected List<Media> GetAkten(List<Media> akten)
        {
            return [.. akten.Where(m => m.Existiert && !m.Papierkorb && m.Dateiname.EndsWith(".pdf")).OrderBy(m => m.Sortierung)];
        }
    }

    /// <summary>
    /// Erstellt eine MediaCollection auf Grundlage eines Favoriten, basierend auf dem TypHerkunft <see cref="FavoritesItem"/>
    /// </summary>
    public class FavoriteDocumentComposer : DocumentComposer
    {
        private readonly IDependencyContainerRich Dependencies;
        private readonly DocumentComposer Composer;
        /// <summary>
        /// Picks the composer once, at construction. An unknown TypHerkunft throws
        /// NotImplementedException, and Single throws when no row, or more than one row, matches.
        /// </summary>
        public FavoriteDocumentComposer(FavoritesItem item, IDependencyContainerRich dependencies)
        {
            Dependencies = dependencies;
            switch (item.TypHerkunft)
            {
                case 200:
                    // The context is disposed at the end of this block, so the Include chains must
                    // load everything the composer later reads: Vorlage and Beschluss with their
                    // MediaMedias and Anlage, plus Akten.
                    using (var context = Dependencies.RichDbContextProvider.CreateContext())
                    {
                        Top top = context.Tops
                            .Include(t => t.Vorlage)
                            .ThenInclude(m => m.MediaMedias).ThenInclude(mm => mm.Anlage)

                            .Include(t => t.Beschluss)
                            .ThenInclude(m => m.MediaMedias).ThenInclude(mm => mm.Anlage)

                            .Include(t => t.Akten)
                            .Single(t => t.Idsitzung == item.IdHerkunft);
                            Composer = new TopDocumentComposer(top);
                    }
                    break;
                case 505:
                    using (var context = Dependencies.RichDbContextProvider.CreateContext())
                    {
                        Vorgang vorgang = context.Vorgaenge
                            .Include(v => v.Vorlage)
                             .ThenInclude(m => m.MediaMedias).ThenInclude(mm => mm.Anlage)

                            .Include(v => v.Beratungsfolge)
                            .ThenInclude(b => b.Beschluss)
                              .ThenInclude(m => m.MediaMedias).ThenInclude(mm => mm.Anlage)
                            
                            .Include(v => v.Akten)
                            .Single(v => v.Idtop == item.IdHerkunft);
                            Composer = new VorgangDocumentComposer(vorgang);
                    }
                    break;
                case 2150:
                    using (var context = Dependencies.RichDbContextProvider.CreateContext())
                    {
                        // Matching Typ and Doktyp as well as Id means an Id belonging to a media
                        // of another kind does not match.
                        var media = context.Medias
                            .Single(m => m.Typ == "RIM" && m.Doktyp == "AK" && m.Id == item.IdHerkunft);
                        Composer = new SingleMediaDocumentComposer(media);
                    }
                    break;
                case 2900:
                    using (var context = Dependencies.RichDbContextProvider.CreateContext())
                    {
                        var media = context.Medias
                            .Single(m => m.Typ == "A" && m.Doktyp == "X" && m.Id == item.IdHerkunft);
                        Composer = new SingleMediaDocumentComposer(media);
                    }
                    break;
                default:
                    throw new NotImplementedException($"TypHerkunft {item.TypHerkunft} nicht implementiert");
            }
        }

        /// <summary>
        /// Pure delegation to the composer chosen in the constructor.
        /// </summary>
        public override MediaCollection GetComposedMediaCollection()
        {
            return Composer.GetComposedMediaCollection();
        }
    }

    public class TopDocumentComposer : DocumentComposer
    {
        private readonly Top Top;
        public TopDocumentComposer(Top top)
        {
            Top = top;
        }

        /// <summary>
        /// Order is the Vorlage's Anlagen (the Vorlage itself is not added), then the Beschluss and
        /// its Anlagen, then Akten.
        /// </summary>
        public override MediaCollection GetComposedMediaCollection()
        {
            var collection = new MediaCollection();

            #region Vorlage

            var vorlage = Top.Vorlage;
            if (vorlage is not null)
            {
                collection.Medias.AddRange(vorlage.Anlagen);
            }

            #endregion

            #region Beschluss

            var beschluss = Top.Beschluss;
            if (beschluss is not null)
            {
                // Wenn es einen Beschluss gibt, wird der RIM-Beschluss, und alle Anlagen zu dem Beschluss zur Collection hinzugefügt
                if (beschluss.Id > 0)
                    collection.Medias.Add(beschluss);

                collection.Medias.AddRange(beschluss.Anlagen);
            }

            #endregion

            collection.Medias.AddRange(Top.Akten);

            collection.Title = Top.Bezeichnung;
            // Null when nothing was added.
            collection.SelectedMedia = collection.Medias.FirstOrDefault();

            return collection;
        }
    }
    public class VorgangDocumentComposer : DocumentComposer
    {
        private readonly Vorgang Vorgang;
        public VorgangDocumentComposer(Vorgang vorgang)
        {
            Vorgang = vorgang;
        }

        /// <summary>
        /// Unlike the Top composer, this adds the Vorlage itself before its Anlagen. For example, a
        /// Vorlage with 2 Anlagen, two Beschlüsse with one Anlage each, and one Akte give 1+2+2+2+1
        /// = 8 entries, and SelectedMedia is the Vorlage.
        /// </summary>
        public override MediaCollection GetComposedMediaCollection()
        {
            var collection = new MediaCollection();

            #region Vorlage

            var vorlage = Vorgang.Vorlage;
            if (vorlage is not null)
            {
                collection.Medias.Add(vorlage);
                collection.Medias.AddRange(vorlage.Anlagen);
            }

            #endregion

            #region Gremienfolge

            // The Where drops Beratungsfolge entries without a Beschluss, so Select never yields
            // null. The query runs lazily inside the foreach, keeping Beratungsfolge order.
            var beschluss = Vorgang.Beratungsfolge
                .Where(b => b.Beschluss is not null)
                .Select(b => b.Beschluss)
                ;
            foreach (var item in beschluss)
            {
                collection.Medias.Add(item);
                collection.Medias.AddRange(item.Anlagen);
            }

            #endregion

            collection.Medias.AddRange(Vorgang.Akten);

            collection.Title = Vorgang.Betreff;
            // Null when the Vorgang has no Vorlage, no Beschluss and no Akten.
            collection.SelectedMedia = collection.Medias.FirstOrDefault();

            return collection;
        }
    }
    public class SingleMediaDocumentComposer : DocumentComposer
    {
        private readonly Media Media;
        private readonly string? Title;

        /// <summary>
        /// The title is optional; without it the media's own Name is used.
        /// </summary>
        public SingleMediaDocumentComposer(Media media, string? title = null)
        {
            Media = media;
            Title = title;
        }

        public override MediaCollection GetComposedMediaCollection()
        {
            // The collection always holds exactly this one media, which is also the selected one.
            return new()
            {
                Medias = [ Media ],
                SelectedMedia = Media,
                Title = Title ?? Media.Name
            };
        }
    }
}
