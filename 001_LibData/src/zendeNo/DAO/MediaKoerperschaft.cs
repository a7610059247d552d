/*
 * Join entity linking one Media to one Koerperschaft. Media.Koerperschaften reads its
 * Koerperschaft objects through these rows.
 */
namespace LibData.zendeNo.DAO {
    /// <summary>
    /// Eine Zuordnungstabelle zwischen Dokumenten und Körperschaften
    /// </summary>
    public class MediaKoerperschaft {
        public int MediaId { get; set; }
        
        public int KoerperschaftId { get; set; }

        public virtual Media Media { get; set; }

        public virtual Koerperschaft Koerperschaft { get; set; }

        /// <summary>
        /// Für Direct-Load
        /// </summary>
        public MediaKoerperschaft() { }

        /// <summary>
        /// Sets only the two navigations and leaves MediaId and KoerperschaftId at their default of
        /// 0.
        /// </summary>
        public MediaKoerperschaft(Koerperschaft koerperschaft, Media media) {
            this.Koerperschaft = koerperschaft;
            this.Media = media;
        }
    }
}
