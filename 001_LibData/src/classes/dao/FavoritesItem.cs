/*
 * Holds one favourites entry as an entity row. The database generates no key, so the caller must
 * set each Id before the row is saved.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LibData.classes.dao {
    public class FavoritesItem {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int Id { get; set; }
        public int IdCollection { get; set; }
        public int TypHerkunft { get; set; }
        public int IdHerkunft { get; set; }
        public DateTime ErstelltAm { get; set; }
        public DateTime? GeaendertAm { get; set; }
        public DateTime? GeloeschtAm { get; set; }
    }
}
