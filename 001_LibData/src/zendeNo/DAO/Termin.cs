/*
 * Entity for a Termin received from the webservice, keyed by the server's Id, with navigation
 * lists of its media, Vorlagen, Genehmigungsvermerke and Tops. The constructor and Update copy a
 * GetTermineModel into it, and the computed properties derive the display time and whether there
 * is anything to show from the two status values. GetTermineTypen reads the stored Termine and
 * lists, for each Termin type, the Gremium or Fraktion ids that occur.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using LibData.classes.zendeno;
using LibData.classes.Providers;
using Microsoft.EntityFrameworkCore;
using RimHttpClient.Models;

namespace LibData.zendeNo.DAO
{
    /// <summary>
    /// Behält ein Termin komplett bei sich
    /// </summary>
    public class Termin
    {
        /// <summary>
        /// Not generated by the database, so the Id taken from the model must be set before saving.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [Key]
        public int Id { get; set; }

        public int Idtermintyp { get; set; }
        public int? Idgremium { get; set; }
        public int? Idfraktion { get; set; }
        public string Gremium { get; set; }
        public DateTime Beginn { get; set; }
        public DateTime Ende { get; set; }
        public string Ort { get; set; }
        public string Bemerkung { get; set; }
        public string Uebersicht { get; set; }
        public string GesamteUebersicht { get; set; }
        public int Idstatusel { get; set; }
        public int Idstatusns { get; set; }
        public DateTime Aktualisiert { get; set; }
        public string VideoconferenceSystem { get; set; }
        public string VideoconferenceLink { get; set; }
        public string VideoconferenceLinkDescription { get; set; }
        public string VideoconferenceId { get; set; }
        public string VideoconferenceCode { get; set; }
        public string VideoconferenceNotice { get; set; }
        public string VideoconferenceTiptext { get; set; }
        public virtual List<Media> Einladungen { get; set; }
        public virtual List<Media> Niederschriften { get; set; }
        public virtual List<Media> Anlagen { get; set; }
        /// <summary>
        /// Vorlagen go through TerminMedia, which carries their Sort position.
        /// </summary>
        public virtual List<TerminMedia> Vorlagen { get; set; }
        public virtual List<Genehmigungsvermerk> Genehmigungsvermerke { get; set; }
        public virtual List<Media> Akten { get; set; }
        public virtual List<Top> Tops { get; set; }

        [NotMapped]
        public string Uhrzeit
        {
            // Uses the same threshold of 5 as IsStatusNS. Ende contributes only its clock time, so
            // its date never appears. For example, Beginn at 09:00, Ende at 11:30 and Idstatusns 5
            // give the start date followed by "09:00 - 11:30 Uhr".
            get
            {
                // Fall 1: Alter Zeitraum bleibt/wird übernommen: Nur Beginn wird angezeigt [dd.MM.yyyy HH:mm].
                // Fall 2: Neuer Zeitraum: Beginn-Ende wird angezeigt [dd.MM.yyyy HH:mm - HH:mm].

                if (Idstatusns < 5)
                    return $"{Beginn:dd.MM.yyyy HH:mm} Uhr";
                return $"{Beginn:dd.MM.yyyy HH:mm} - {Ende:HH:mm} Uhr";
            }
        }

        [NotMapped]
        public bool IsStatusNS => Idstatusns >= 5;

        /// <summary>
        /// A null list counts as empty, because a null Count compares false. Tops count only for a
        /// Termin with a positive Idfraktion. For example, Idstatusel 3, Idstatusns 2, no Vorlagen
        /// and a null Idfraktion give false.
        /// </summary>
        [NotMapped]
        public bool HasData => (Idstatusel >= 5 || IsStatusNS || Vorlagen?.Count > 0 || ((Idfraktion ?? 0) > 0 && Tops?.Count > 0));

        public Termin()
        {
        }

        public Termin(GetTermineModel model) : this()
        {
            Id = model.Id;
            Idtermintyp = model.Idtermintyp;
            Idgremium = model.Idgremium;
            Idfraktion = model.Idfraktion;
            Gremium = model.Gremium;
            Beginn = model.Beginn;
            Ende = model.Ende;
            Ort = model.Ort;
            Bemerkung = model.Bemerkung;

            Uebersicht = model.Uebersicht;
            GesamteUebersicht = model.Gesamteuebersicht;

            Idstatusel = model.Idstatusel;
            Idstatusns = model.Idstatusns;

            // A missing Aktualisiert becomes DateTime.MinValue.
            Aktualisiert = model.Aktualisiert.GetValueOrDefault();

            VideoconferenceSystem = model.VideoconferenceSystem;
            VideoconferenceLink = model.VideoconferenceLink;
            VideoconferenceLinkDescription = model.VideoconferenceLinkDescription;
            VideoconferenceId = model.VideoconferenceId;
            VideoconferenceCode = model.VideoconferenceCode;
            VideoconferenceNotice = model.VideoconferenceNotice;
            VideoconferenceLinkDescription = model.VideoconferenceLinkDescription;
        }

        /// <summary>
        /// Leaves Id unchanged, so the same row is refreshed.
        /// </summary>
        public void Update(GetTermineModel model)
        {
            Idtermintyp = model.Idtermintyp;
            Idgremium = model.Idgremium;
            Idfraktion = model.Idfraktion;
            Gremium = model.Gremium;
            Beginn = model.Beginn;
            Ende = model.Ende;
            Ort = model.Ort;
            Bemerkung = model.Bemerkung;

            Uebersicht = model.Uebersicht;
            GesamteUebersicht = model.Gesamteuebersicht;

            Idstatusel = model.Idstatusel;
            Idstatusns = model.Idstatusns;

            Aktualisiert = model.Aktualisiert.GetValueOrDefault();

            VideoconferenceSystem = model.VideoconferenceSystem;
            VideoconferenceLink = model.VideoconferenceLink;
            VideoconferenceId = model.VideoconferenceId;
            VideoconferenceCode = model.VideoconferenceCode;
            VideoconferenceNotice = model.VideoconferenceNotice;
        }

        /// <summary>
        /// Only Termine beginning at or before 'to' count. Distinct (type, Gremium, Fraktion)
        /// triples are fetched, so the same Gremium can come back once per Fraktion; the Contains
        /// checks drop these repeats. Missing ids become -1.
        /// </summary>
        public static Dictionary<int, List<int>> GetTermineTypen(DateTime to)
        {
            var ret = new Dictionary<int, List<int>>();
            using (var db = RichDbContextProvider.CreateContext())
            {
                foreach (var x in db.Termine
                                          .Where(t => t.Beginn <= to)
                                          .Select(t => new { IdTermintyp = t.Idtermintyp, IdGremium = t.Idgremium, IdFraktion = t.Idfraktion })
                                          .Distinct()
                                          .AsNoTracking().ToArray())
                {
                    var idTermintyp = x.IdTermintyp;
                    var idGremium = x.IdGremium ?? -1;
                    var idFraktion = x.IdFraktion ?? -1;

                    // Every type gets a key, but only the Gremium and Fraktion types collect ids;
                    // any other type maps to an empty list. For example, rows (Gremium, 3, null)
                    // and (Gremium, 3, 7) add 3 once.
                    if (!ret.ContainsKey(idTermintyp))
                        ret.Add(idTermintyp, new List<int>());

                    if ((TerminType)idTermintyp == TerminType.Gremium && !ret[idTermintyp].Contains(idGremium))
                        ret[idTermintyp].Add(idGremium);

                    if ((TerminType)idTermintyp == TerminType.Fraktion && !ret[idTermintyp].Contains(idFraktion))
                        ret[idTermintyp].Add(idFraktion);
                }
            }
            return ret;
        }
    }

    /// <summary>
    /// Join entity between a Termin and a Media in its Vorlagen list, with Sort giving the position
    /// within the Termin.
    /// </summary>
    public class TerminMedia
    {
        public int TerminId { get; set; }
        public int MediaId { get; set; }
        public int Sort { get; set; }

        [ForeignKey(nameof(TerminId))]
        public Termin Termin { get; set; }

        [ForeignKey(nameof(MediaId))]
        public Media Media { get; set; }

        public TerminMedia()
        {
        }

        /// <summary>
        /// Sets only the navigations. TerminId and MediaId stay 0 here and are left for EF to take
        /// from the navigations.
        /// </summary>
        public TerminMedia(Termin termin, Media media, int sort)
        {
            Termin = termin;
            Media = media;
            Sort = sort;
        }
    }
}
