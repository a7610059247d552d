/*
 * One preference value; its name is the key, so each name is unique.
 */
using System.ComponentModel.DataAnnotations;

namespace LibData.classes.dao {
    public class RichPreference {
        [Key]
        public string Bezeichnung { get; set; }
        public string Einstellung { get; set; }
    }
}
