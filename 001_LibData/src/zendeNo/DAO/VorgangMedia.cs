/*
 * Join entity linking a Vorgang, by its GUID, to a Media. Type chooses the list the media belongs
 * to, and Sort gives its position within that list.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace LibData.zendeNo.DAO {
    /// <summary>
    /// Eine Zuordnungstabelle zwischen Vorgängen und Anlagen
    /// </summary>
    public class VorgangMedia {
        /// <summary>
        /// With Type 0 the media appears in Vorgang.ErgaenzendeVorlagen and with 1 in
        /// KorrespondierendeVorlagen. Any other value appears in neither.
        /// </summary>
        public const int ERGAENZEND = 0;
        public const int KORRESPONDIEREND = 1;

        public string VorgangGuid { get; set; }
        public int MediaId { get; set; }

        public int Type { get; set; }
        public int Sort { get; set; }

        [ForeignKey("VorgangGuid")]
        public virtual Vorgang Vorgang { get; set; }

        [ForeignKey("MediaId")]
        public virtual Media Media { get; set; }

        /// <summary>
        /// Für Direct-Load
        /// </summary>
        public VorgangMedia() { }

        public VorgangMedia(Vorgang vorgang, Media media, int type, int sort) {
            Vorgang = vorgang;
            Media = media;

            Type = type;
            Sort = sort;
        }
    }
}
