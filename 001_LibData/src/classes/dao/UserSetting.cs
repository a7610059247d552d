/*
 * One setting stored under Name as its key, so each name holds only one Value and Type.
 */
using System.ComponentModel.DataAnnotations;

namespace LibData.classes.dao {
    public class UserSetting {
        [Key]
        public string Name { get; set; }
        public string Value { get; set; }
        public string Type { get; set; }
    }
}
