/*
 * Holds one attachment entry of a session, with its label, file name, size, creation and change
 * times, link flag and sort position.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LibData.zendeNo.DAO {
    public class TopAnhang {

        [Key]
        public int Id { get; set; }
        public int Idsitzung { get; set; }
        public string Bezeichnung { get; set; }
        public string Dateiname { get; set; }
        public long Groesse { get; set; }
        public DateTime Erstelltam { get; set; }
        public DateTime Geaendertam { get; set; }
        public DateTime? Erstellungsdatum { get; set; }
        public DateTime? Aeanderungsdatum { get; set; }
        public bool IsLink { get; set; }
        public int Sortierung { get; set; }

        /// <summary>
        /// Shows Bezeichnung, or Dateiname when Bezeichnung is null. Setting it writes Bezeichnung,
        /// so an empty string is shown as empty rather than falling back.
        /// </summary>
        [NotMapped]
        public string Ausgabe { get => Bezeichnung ?? Dateiname; set => Bezeichnung = value; }

        public TopAnhang() { }
    }
}
