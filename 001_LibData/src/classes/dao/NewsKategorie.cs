/*
 * Maps a news category to an entity row whose key the database does not generate, and links it to
 * its NewsItem rows.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using LibData.zendeNo.DAO;

namespace LibData.classes.dao {
    /// <summary>
    /// A news category; its id comes from the server.
    /// </summary>
    public class NewsKategorie {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int Id { get; set; }
        public string Bezeichnung { get; set; }
        public string Typ { get; set; }
        public int IdStatus { get; set; }

        /// <summary>
        /// Virtual, so EF Core lazy-loading proxies can load the list on first access where a
        /// context enables them.
        /// </summary>
        public virtual List<NewsItem> News { get; set; }
    }
}
