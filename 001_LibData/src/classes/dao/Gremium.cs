/*
 * Holds one Gremium as an entity row. Its Id is never generated by the database, so the caller
 * must supply each key.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LibData.classes.dao {
    public class Gremium {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int Id { get; set; }
        public string Bezeichnung { get; set; }
        public int Gruppierung { get; set; }
        public int Sortierung { get; set; }
        public bool Eigenes { get; set; }
    }
}
