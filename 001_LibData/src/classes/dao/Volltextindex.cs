using System.ComponentModel.DataAnnotations;

namespace LibData.classes.dao {
    /// <summary>
    /// Full text of a document, found by the document's Id and Typ.
    /// </summary>
    public class Volltextindex {
        [Key]
        public int VolltextindexId { get; set; }
        public int Id { get; set; }
        public string Typ { get; set; }
        public string Volltext { get; set; }
    }
}
