/*
 * Stores one log entry. The integer Id is not marked otherwise, so EF Core numbers it when the
 * entry is added.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace LibData.classes.dao {
    public class RichLog {
        [Key]
        public int Id { get; set; }
        public DateTime Date { get; set; }
        public string Text { get; set; }
        public bool Success { get; set; }

        public RichLog() { }

        public RichLog(string text, bool success) {
            // Takes local time, not UTC, at construction.
            Date = DateTime.Now;
            Text = text;
            Success = success;
        }
    }
}
