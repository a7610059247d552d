/*
 * Plain data record for a named collection with an owner id, a sort value, a creation time, and
 * optional change and deletion times.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LibData.classes.dao {
    public class FavoritesCollection {
        /// <summary>
        /// The database does not generate this key, so callers must set Id before inserting.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int Id { get; set; }
        public int IdOwner { get; set; }
        public string Name { get; set; }
        public long Sort { get; set; }
        public DateTime ErstelltAm { get; set; }
        public DateTime? GeaendertAm { get; set; }
        public DateTime? GeloeschtAm { get; set; }
    }
}
