/*
 * Builds the media collection for a minutes document: a "Documents" bookmark holding the minutes,
 * and optionally a bookmark of agenda items. Each agenda item lists its template attachments with
 * AnlageBeschluss above zero and its resolution attachments. The appointment and its agenda items
 * are either passed in or loaded once from the database in the second constructor.
 * GetComposedMediaCollection reads only the fields set by a constructor.
 */
using LibData.classes.zendeno;
using LibData.classes.Providers;
using LibData.Data;
using LibData.zendeNo.DAO;
using LibData.Tools;
using Microsoft.EntityFrameworkCore;
using QUANOLIO_RICH.classes.Adapters;
using System.Collections.Generic;
using System.Linq;

namespace QUANOLIO_RICH.classes.utils
{
    public class ProtokollComposer : DocumentComposer
    {

        private readonly IStringsAdapter Strings;
        private readonly Media Niederschrift;
        private readonly Termin Termin;

        public ProtokollComposer(IStringsAdapter strings, Media niederschrift, Termin termin)
        {
            Strings = strings;
            Niederschrift = niederschrift;
            Termin = termin;
        }

        public ProtokollComposer(IStringsAdapter strings, ZendeNoDbContextProvider richDbContextProvider, Media niederschrift, int idTermin)
        {
            Strings = strings;
            Niederschrift = niederschrift;
            using (var _context = richDbContextProvider.CreateContext())
            {
                // The context is disposed right after this query, so AsNoTracking leaves a
                // detached graph. If no id matches, Termin is null and only the documents chapter
                // is built.
                Termin = _context.Termine
                    .Include(t => t.Tops)
                    .ThenInclude(t => t.Vorlage)
                    .ThenInclude(m => m.MediaMedias)
                    .ThenInclude(mm => mm.Anlage)
                    .Include(t => t.Tops)
                    .ThenInclude(t => t.Beschluss)
                    .ThenInclude(m => m.MediaMedias)
                    .ThenInclude(mm => mm.Anlage)
                    .AsNoTracking()
                    .SingleOrDefault(t => t.Id == idTermin);
            }

        }
        public override MediaCollection GetComposedMediaCollection()
        {
            // Niederschrift must not be null, since its Beschreibung becomes the title.
            MediaCollection result = new() { SelectedMedia = Niederschrift, Title = Niederschrift.Beschreibung };

            var mainChapter = Media.CreateBookmark(Strings.GetString("Documents"));
            mainChapter.Anlagen = new() { Niederschrift };
            result.Medias.Add(mainChapter);

            if (Termin != null)
            {
                var tops = Media.CreateBookmark(Strings.GetString("Tagesordnungspunkte"));
                var topList = new List<Media>();
                foreach (var top in Termin.Tops.OrderBy(t => t.Sortierung))
                {
                    var topNr = Media.CreateBookmark($"{top.Topnrtext} {top.Bezeichnung}");
                    var topAttachmentList = new List<Media>();
                    var vorlage = top.Vorlage?.Anlagen.Where(m => m.AnlageBeschluss > 0);
                    // Grouping by MediaId and keeping the first entry means an attachment linked
                    // to both template and resolution is listed once.
                    var attachmentList = Utils.EmptyListIfNothing(vorlage).Union(Utils.EmptyListIfNothing(top.Beschluss?.Anlagen)).GroupBy(g => g.MediaId).Select(g => g.First()).ToList();
                    topAttachmentList.AddRange(Utils.EmptyListIfNothing(attachmentList));
                    // Items with Ebene1 of zero are kept even without attachments; other items are
                    // kept only when they have some.
                    if (topAttachmentList.Count > 0 || top.Ebene1 == 0)
                    {
                        topNr.Anlagen = topAttachmentList;
                        topList.Add(topNr);
                    }
                }
                // Trailing items without attachments are dropped. If the last two are empty, both
                // go, but an empty item followed by one with attachments stays.
                while (topList.LastOrDefault()?.Anlagen.Count == 0)
                {
                    topList.Remove(topList.Last());
                }
                // The agenda bookmark is added only when at least one item remains.
                if (topList.Count > 0)
                {
                    tops.Anlagen = topList;
                    result.Medias.Add(tops);
                }
            }
            return result;
        }
    }
}
