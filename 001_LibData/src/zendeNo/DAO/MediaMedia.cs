/*
 * Join entity linking a Media to one of its attachment Media. Media.Anlagen orders the attachments
 * by Sort, and both the Anlagen setter and CreateOrUpdateFromModel number the entries 0, 1, 2 in
 * list order.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace LibData.zendeNo.DAO {
    /// <summary>
    /// Eine Zuordnungstabelle zwischen Dokumenten und Anlagen
    /// </summary>
    public class MediaMedia {
        public int MediaId { get; set; }
        
        public int AnlageId { get; set; }

        public int Sort { get; set; }

        /// <summary>
        /// Both navigations point at Media, so each one names its own key property.
        /// </summary>
        [ForeignKey("MediaId")]
        public virtual Media Media { get; set; }

        [ForeignKey("AnlageId")]
        public virtual Media Anlage { get; set; }

        /// <summary>
        /// Für Direct-Load
        /// </summary>
        public MediaMedia() { }

        public MediaMedia(Media media, Media anlage, int sort) {
            Media = media;
            Anlage = anlage;
            Sort = sort;
        }
    }
}
