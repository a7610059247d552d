/*
 * Wraps a decision in a new bookmark node whose attachments are the decision itself, when its Id
 * is positive, followed by its own attachments.
 */
using QUANOLIO_RICH.Models.dao;

namespace QUANOLIO_RICH.DocumentComposer
{
    public class BeschlussComposer : IBeschlussComposer
    {
        public Media ComposeBeschluss(Media beschluss)
        {
            var media = Media.CreateBookmark(beschluss.Name);
            media.Betreff = $"Beschluss {beschluss.MediaId}";

            if (beschluss.Id > 0)
            {
                media.Anlagen.Add(beschluss);
            }

            media.Anlagen.AddRange(beschluss.Anlagen);

            return media;
        }
    }
}
