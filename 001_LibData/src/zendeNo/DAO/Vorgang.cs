/*
 * Represents a proceeding with its session and agenda item ids, its Vorlage, Beschluss,
 * Niederschrift and Genehmigungsvermerk, its Beratungsfolge and its Akten. It is built either from
 * a GetVorgangModel, which Update later refreshes field by field, or as a dummy from a Top.
 * Supplementary documents sit in the VorgangMedia join list and are split by Type into
 * ErgaenzendeVorlagen and KorrespondierendeVorlagen, each ordered by Sort.
 */
using LibData.Tools;
using RimHttpClient.Models.Vorgang;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace LibData.zendeNo.DAO {
    /// <summary>
    /// Ein RIM-Vorgang
    /// </summary>
    public class Vorgang {

        /// <summary>
        /// The key is a GUID string made here, not by the database. The model constructor and
        /// CreateVorgangDummy each draw a fresh one, while the parameterless constructor sets none.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public string Guid { get; set; }
        public int? Idsitzung { get; set; }
        public int? Idtop { get; set; }
        public int Iditsitzung { get; set; }
        public string Typ { get; set; }
        public string Nummer { get; set; }
        public string Betreff { get; set; }
        public string Federfuehrung { get; set; }

        public int? Idvorlage;
        [ForeignKey("Idvorlage")]
        public virtual Media Vorlage { get; set; }
        public int? Idbeschluss { get; set; }
        [ForeignKey("Idbeschluss")]
        public virtual Media Beschluss { get; set; }
        public int? Idniederschrift { get; set; }
        [ForeignKey("Idniederschrift")]
        public virtual Media Niederschrift { get; set; }
        public int? Idgenemigungsvermerk { get; set; }
        [ForeignKey("Idgenemigungsvermerk")]
        public virtual Genehmigungsvermerk Genehmigungsvermerk { get; set; }

        /// <summary>
        /// Beratungsfolge des Beschlussvorgangs
        /// </summary>
        public virtual List<Beratung> Beratungsfolge { get; set; }

        /// <summary>
        /// Für Direct-Load. Benutze <b>ErgaenzendeVorlagen</b>.
        /// </summary>
        public virtual List<VorgangMedia> Vorlagen { get; set; }
        /// <summary>
        /// Ergänzende Vorlagen des Vorgangs
        /// </summary>
        [NotMapped]
        public List<Media> ErgaenzendeVorlagen => Vorlagen
            ?.Where(vm => vm.Type == VorgangMedia.ERGAENZEND)
            .OrderBy(vm => vm.Sort)
            .Select(vm => vm.Media)
            .ToList();
        /// <summary>
        /// Korrespondierende Vorlagen des Vorgangs
        /// </summary>
        [NotMapped]
        public List<Media> KorrespondierendeVorlagen => Vorlagen
            ?.Where(vm => vm.Type == VorgangMedia.KORRESPONDIEREND)
            .OrderBy(vm => vm.Sort)
            .Select(vm => vm.Media)
            .ToList();

        /// <summary>
        /// Akten des Vorgangs.
        /// </summary>
        public virtual List<Media> Akten { get; set; }

        /// <summary>
        /// Für Direct-Load
        /// </summary>
        public Vorgang() { }

        /// <summary>
        /// Copies the model's fields and starts with empty lists. Iditsitzung stays 0 and no media
        /// are linked. Because a new GUID is drawn, building twice from the same model gives two
        /// distinct keys.
        /// </summary>
        public Vorgang(GetVorgangModel model) {

            Guid = System.Guid.NewGuid().ToString();
            Idsitzung = model.IdSitzung;
            Idtop = model.IdTop;
            Typ = model.Typ;
            Nummer = model.Nummer;
            Betreff = model.Betreff;
            Federfuehrung = model.Federfuehrung;

            Beratungsfolge = new List<Beratung>();

            Vorlagen = new List<VorgangMedia>();
            Akten = new List<Media>();
        }

        /// <summary>
        /// Builds a placeholder from an agenda item. Typ becomes "Vorlage" when Idtop is positive
        /// and "Tagesordnungspunkt" otherwise, so Idtop 12 gives "Vorlage" and Idtop 0 or -3 gives
        /// "Tagesordnungspunkt". The item's Vorlage object is reused as is.
        /// </summary>
        public static Vorgang CreateVorgangDummy(Top t) {
            return new Vorgang {
                Guid = System.Guid.NewGuid().ToString(),
                Idtop = t.Idtop,
                Idsitzung = t.Idsitzung,
                Iditsitzung = t.Iditsitzung,
                Typ = t.Idtop > 0 ? "Vorlage" : "Tagesordnungspunkt",
                Betreff = t.Bezeichnung,
                Nummer = t.Topnrtext,
                Vorlage = t.Vorlage,

                Vorlagen = new List<VorgangMedia>(),
                Akten = new List<Media>(),
                Beratungsfolge = new List<Beratung>()
            };
        }
        /// <summary>
        /// Aktualisiert eine bestehende Instanz auf Basis des Modells vom ALLRIS-Server.
        /// </summary>
        /// <param name="model"></param>
        public void Update(GetVorgangModel model) {

            // Leaves Guid, Iditsitzung and all media and list links untouched, so the key and
            // related rows stay as they were.
            Idsitzung = model.IdSitzung;
            Idtop = model.IdTop;
            Typ = model.Typ;
            Nummer = model.Nummer;
            Betreff = model.Betreff;
            Federfuehrung = model.Federfuehrung;
        }
    }
}
