using System.ComponentModel.DataAnnotations;

namespace LibData.classes.dao {
    /// <summary>
    /// A new item reported by the server; Id together with Typ names the item, so the same Id can
    /// occur once per Typ.
    /// </summary>
    public class NewInformationItem {
        [Key]
        public int NewInformationItemId { get; set; }
        public int Id { get; set; }
        public string Typ { get; set; }
        public string Doktyp { get; set; }
        public bool Gelesen { get; set; }
        public bool Ablage { get; set; }
    }
}
