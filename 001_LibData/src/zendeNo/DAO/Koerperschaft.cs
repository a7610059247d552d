using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using LibData.classes.dao;
using RimHttpClient.Models;

namespace LibData.zendeNo.DAO {
    /// <summary>
    /// Eine RIM-Körperschaft
    /// </summary>
    public class Koerperschaft {

        /// <summary>
        /// Values of IdTypKoerperschaft.
        /// </summary>
        public enum Typ
        {
            PERSON = 1,
            BENUTZER = 5
        }

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int Id { get; set; }
        public int IdTypKoerperschaft { get; set; }
        public string GesamteBezeichnung { get; set; }
        public string Vorname { get; set; }
        public string Nachname { get; set; }
        public int? IdFraktion { get; set; }
        public bool Active { get; set; }

        public virtual List<Right> Rights { get; set; }
        public virtual List<SystemgroupKoerperschaft> SystemgroupKoerperschaften { get; set; }
        public virtual List<GruppeKoerperschaft> GruppeKoerperschaften { get; set; }
        public virtual List<MediaKoerperschaft> MediaKoerperschaften { get; set; }
        public virtual List<ChannelKoerperschaft> ChannelKoerperschaften { get; set; }

        /// <summary>
        /// Für Direct-Load
        /// </summary>
        public Koerperschaft() { }

        public Koerperschaft(GetKoerperschaftenModel model) {

            Id = model.Id;
            // A missing type counts as a person (1); Active has no default and throws when null.
            IdTypKoerperschaft = model.Idtypkoerperschaft.GetValueOrDefault(1); // Default: 1 = RIMCoreConstants.typeKoerperschaftPerson
            GesamteBezeichnung = model.Gesamtebezeichnung;
            Vorname = model.Vorname;
            Nachname = model.Nachname;
            Active = model.Active.Value;

            // Starts empty, so HasRight returns false until rights are added.
            Rights = new List<Right>();
        }

        /// <summary>
        /// Den Wert eines benannten Rechts zurückgeben.
        /// </summary>
        /// <param name="right">Der Name des zu prüfenden Rechts.</param>
        /// <returns>Den Wert des Rechts, falls es vorhanden ist, andernfalls false.</returns>
        public bool HasRight(string right) {
            // The first matching right decides; an unknown name yields false. Throws if Rights is
            // not loaded.
            return Rights.FirstOrDefault(r => r.Name == right)?.HasRight ?? false;
        }

        /// <summary>
        /// Updatet die Körperschaft mit einem vom Server geholten Objekt.
        /// </summary>
        /// <param name="model">Das ServerObjekt</param>
        public void Update(GetKoerperschaftenModel model) {
            IdTypKoerperschaft = model.Idtypkoerperschaft.GetValueOrDefault(1); // Default: 1 = RIMCoreConstants.typeKoerperschaftPerson
            GesamteBezeichnung = model.Gesamtebezeichnung;
            Vorname = model.Vorname;
            // Rights are not changed by the update.
            Nachname = model.Nachname;
            Active = model.Active.Value;
        }
    }
}
