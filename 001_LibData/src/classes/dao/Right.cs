using System.ComponentModel.DataAnnotations;

namespace LibData.classes.dao {
    /// <summary>
    /// One named right of a Koerperschaft.
    /// </summary>
    public class Right {
        [Key]
        public int Id { get; set; }
        public string Name { get; set; }
        public bool HasRight { get; set; }
    }
}
