using System;
using System.ComponentModel.DataAnnotations;

namespace LibData.classes.dao {
    /// <summary>
    /// A queued task of the older app; Parameters holds "key=value" pairs joined by '#', and Done
    /// stays null until the task has finished.
    /// </summary>
    public class RichTask {
        [Key]
        public int Id { get; set; }
        public int Action { get; set; }
        public string Parameters { get; set; }
        public DateTime Date { get; set; }
        public int Attempts { get; set; }
        public DateTime? LastAttempt { get; set; }
        public DateTime? Done { get; set; }
        public string InfoText { get; set; }
        public string ErrorText { get; set; }
    }
}
