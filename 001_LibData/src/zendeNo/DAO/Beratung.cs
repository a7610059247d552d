/*
 * Entity for one deliberation (Beratung) on a Vorgang. Its string GUID key is created in code,
 * because database generation is turned off. The model constructor copies the scheduling,
 * committee, status and vote fields from a BeratungModel and links the parent Vorgang. The
 * parameterless constructor lets Entity Framework materialize rows.
 */
using System;
using System.Security.AccessControl;
using LibData.classes.zendeno;
using Microsoft.EntityFrameworkCore;
using RimHttpClient;
using RimHttpClient.Models;
using LibData.zendeNo.DAO;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RimHttpClient.Models.Vorgang;

namespace LibData.zendeNo.DAO
{
    public class Beratung
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public string GUID { get; set; }

        /// <summary>
        /// The constructor sets only the Vorgang navigation. This column is then filled from that
        /// Vorgang's key when the tracked entity is saved.
        /// </summary>
        public string VorgangGUID { get; set; }
        [ForeignKey("VorgangGUID")]
        public Vorgang Vorgang { get; set; }

        public int? Idtermin { get; set; }
        public DateTime Termin { get; set; }
        public int? Idgremium { get; set; }
        public string Gremium { get; set; }
        public int? Idstatusns { get; set; }
        public int? Idblocknummer { get; set; }
        public int? Anzahlabstimmung { get; set; }
        public string Abstimmung { get; set; }
        public int? Idbeschluss { get; set; }
        /// <summary>
        /// The constructor leaves Beschluss and Idbeschluss unset, so a new Beratung has no
        /// decision document until one is assigned.
        /// </summary>
        [ForeignKey("Idbeschluss")]
        public virtual Media Beschluss { get; set; }


        public Beratung(BeratungModel model, Vorgang vorgang)
        {
            // Every call creates a new random GUID. Building twice from the same model therefore
            // gives two separate rows, not an update.
            this.GUID = Guid.NewGuid().ToString();
            this.Vorgang = vorgang;
            this.Idtermin = model.Idtermin;
            this.Termin = model.Termin;
            this.Idgremium = model.Idgremium;
            this.Gremium = model.Gremium;
            this.Idstatusns = model.Idstatusns;
            this.Idblocknummer = model.Idblocknummer;
            this.Anzahlabstimmung = model.Anzahlabstimmung;
            this.Abstimmung = model.Abstimmung;
        }

        public Beratung()
        {
        }
    }
}
