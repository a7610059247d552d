/*
 * Entity for a note attached to another item, keyed by a string GUID and pointing at its target
 * through Typherkunft and Idherkunft. It is filled from a webservice AnnotationsModel by the
 * constructor or Update, or created fresh for a user. Colour and other settings live in a
 * parameter collection stored as one serialized column. Changing Idfraktion raises a broadcast
 * naming the target, and the static helpers map a Media item to a relation code from
 * AnnotationRelation and the id that goes with it.
 */
using LibData.classes.zendeno;
using LibData.classes.Providers;
using LibData.classes.tools;
using LibData.Data;
using LibData.Service;
using LibData.Tools;
using Microsoft.EntityFrameworkCore;
using pdftron.PDF;
using pdftron.PDF.Annots;
using RimHttpClient.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Windows.Media;

namespace LibData.zendeNo.DAO
{
    /// <summary>
    /// Ergänzt Annotationen (Anmerkungen) in PDF-Dateien um RIM-Spezifische Informationen
    /// </summary>
    public partial class Annotation
    {
        public int? Id { get; set; }

        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [Key]
        public string Idrich { get; set; }

        public int Idherkunft { get; set; }

        /// <summary>
        /// Starts at -1, so the first assignment of any other value, null included, counts as a
        /// change and raises the broadcast.
        /// </summary>
        private int? _Idfraktion = -1;

        public int? Idfraktion
        {
            get { return _Idfraktion; }
            set
            {
                // Equal values return early, so the broadcast fires only on a real change. The
                // broadcast reads Typherkunft and Idherkunft, which the model constructor and
                // Update assign before Idfraktion.
                if (value == _Idfraktion)
                    return;

                _Idfraktion = value;
                Broadcaster.Raise_UpdatedSideNoteAnnotation(Typherkunft, Idherkunft);
            }
        }

        [Obsolete("Wird nicht verwendet kann aber mit EF Core 3 nicht so einfach aus der DB entfernt werden")]
        public string Text { get; set; }

        public string Notiz { get; set; }

        [NotMapped]
        public ColorPt Color
        {
            // Parsed anew on each read from the "color" parameter, so it follows the current
            // Parameter contents.
            get
            {
                return AnnotationUtils.ParseStringToColor(Parameter.Get("color"));
            }
        }

        [NotMapped]
        public ParametersCollection Parameter { get; set; }

        /// <summary>
        /// This is the mapped column. Setting it replaces Parameter with a collection parsed from
        /// the string, and reading it serializes the current collection, which must not be null.
        /// </summary>
        public string ParameterSerialized
        {
            set
            {
                Parameter = new ParametersCollection(value);
            }
            get
            {
                return Parameter.ToString();
            }
        }

        public bool Anzeigen { get; set; }
        public DateTime Erstelltam { get; set; }
        public int Erstelltvonid { get; set; }
        public DateTime? Geaendertam { get; set; }
        public int? Geaendertvonid { get; set; }

        [NotMapped]
        public string Autor
        {
            // Opens a new context on each read and looks up the last modifier, not the creator. It
            // yields null when no Koerperschaft matches, and SingleOrDefault throws if several do.
            get
            {
                using (var _context = RichDbContextProvider.CreateContext())
                    return _context.Koerperschaften.AsNoTracking().SingleOrDefault(k => k.Id == Geaendertvonid)?.GesamteBezeichnung;
            }
        }
        public int Typherkunft { get; set; } = -1;

        #region Annotation Erstellen, Laden


        public Annotation()
        {
            Parameter = new ParametersCollection();
        }

        public Annotation(AnnotationsModel model)
        {
            Id = model.Id;
            Idrich = model.Idrich;
            Idherkunft = model.Idherkunft;
            Typherkunft = model.Typherkunft;
            Idfraktion = model.Idfraktion;
            Notiz = model.Notiz;
            this.ParameterSerialized = model.Parameter;
            Anzeigen = model.Anzeigen;
            Erstelltam = model.Erstelltam;
            Erstelltvonid = model.Erstelltvon;
            Geaendertam = model.Geaendertam;
            Geaendertvonid = model.Geaendertvon;
        }

        /// <summary>
        /// Creates a visible annotation for a target with a fresh GUID key, with creation and
        /// change both stamped with the same user and the current local time.
        /// </summary>
        public Annotation(int typ, int idherkunft, int userId)
        {
            Idrich = Guid.NewGuid().ToString();
            Typherkunft = typ;
            Idherkunft = idherkunft;
            Anzeigen = true;
            Erstelltam = DateTime.Now;
            Erstelltvonid = userId;
            Geaendertam = DateTime.Now;
            Geaendertvonid = userId;
            Parameter = new ParametersCollection();
        }

        public void Update(AnnotationsModel model)
        {
            // Copies every field except Id, including the key Idrich.
            Idrich = model.Idrich;
            Idherkunft = model.Idherkunft;
            Typherkunft = model.Typherkunft;
            Idfraktion = model.Idfraktion;
            Notiz = model.Notiz;
            ParameterSerialized = model.Parameter;
            Anzeigen = model.Anzeigen;
            Erstelltam = model.Erstelltam;
            Erstelltvonid = model.Erstelltvon;
            Geaendertam = model.Geaendertam;
            Geaendertvonid = model.Geaendertvon;
        }

        /// <summary>
        /// The checks run in order, so Typ wins over Doktyp: a Media with Typ "A" is an ANLAGE
        /// whatever its Doktyp. A Vorlage is keyed by Idherkunft, and every other case by the media
        /// Id.
        /// </summary>
        private static KeyValuePair<int, int> GetKeyValueByMedia(Media m)
        {
            if (m.Typ == "A")
            {
                return new KeyValuePair<int, int>(AnnotationRelation.ANLAGE, m.Id);
            }

            if (m.Typ == "RIM")
            {
                return new KeyValuePair<int, int>(AnnotationRelation.ITANLAGE, m.Id);
            }

            if (m.Doktyp == "T")
            {
                return new KeyValuePair<int, int>(AnnotationRelation.VORLAGE, m.Idherkunft);
            }
            else
            {
                return new KeyValuePair<int, int>(ParseDoktyp(Convert.ToString(m.Doktyp)), m.Id);
            }
        }

        /// <summary>
        /// Any other code, null included, gives NOT_SELECTED.
        /// </summary>
        private static int ParseDoktyp(string doktyp)
        {
            switch (doktyp)
            {
                case "B":
                    return AnnotationRelation.BESCHLUSS;
                case "E":
                    return AnnotationRelation.EINLADUNG;
                case "N":
                    return AnnotationRelation.NIEDERSCHRIFT;
                case "T":
                    return AnnotationRelation.VORLAGE;
                default:
                    return AnnotationRelation.NOT_SELECTED;
            }
        }

        /// <summary>
        /// The first block handles Typ "D" except Beschluss; a "D" with any other Doktyp falls
        /// through to the later checks. For example, Typ "D", Doktyp "B" and Idherkunft 42 skip to
        /// the last check and yield (TOP, 42).
        /// </summary>
        private static KeyValuePair<int, int> GetSideNoteKeyValueByMedia(Media m)
        {
            if (m.Typ == "D" && m.Doktyp != "B")
            {
                switch (m.Doktyp)
                {
                    case "E":
                        return new KeyValuePair<int, int>(AnnotationRelation.EINLADUNG, m.Id);

                    case "N":
                        return new KeyValuePair<int, int>(AnnotationRelation.NIEDERSCHRIFT, m.Id);

                    case "T":
                        return new KeyValuePair<int, int>(AnnotationRelation.VORLAGE, m.Idherkunft);
                }
            }

            if (m.Typ == "RIM" && m.Doktyp == "AK")
            {
                return new KeyValuePair<int, int>(AnnotationRelation.ITANLAGE, m.Id);
            }

            if (m.Doktyp == "X")
            {
                return new KeyValuePair<int, int>(AnnotationRelation.ANLAGE, m.Id);
            }

            if (m.Doktyp == "S")
            {
                return new KeyValuePair<int, int>(AnnotationRelation.TERMIN, m.Idherkunft);
            }

            if (m.Doktyp == "T")
            {
                return new KeyValuePair<int, int>(AnnotationRelation.VORLAGE, m.Idherkunft);
            }

            if (m.Doktyp == "B")
            {
                return new KeyValuePair<int, int>(AnnotationRelation.TOP, m.Idherkunft);
            }

            Logging.Debug("Fehler bei Zuordnung des Media-Objekts. (" + m.Name.ToString() + ") (" + m.Doktyp + " " + m.Id.ToString() + ")");
            // An unmatched media yields the default pair (0, 0), whose key is none of the
            // AnnotationRelation codes.
            return new KeyValuePair<int, int>();
        }
        #endregion
    }

    /// <summary>
    /// Codes returned as keys by the media mapping helpers. All values differ, and NOT_SELECTED is
    /// the only negative one.
    /// </summary>
    public class AnnotationRelation
    {
        public const int NOT_SELECTED = -1;
        public const int TERMIN = 100;
        public const int TOP = 200;
        public const int FRAKTIONSTOP = 205;
        public const int VORLAGE_OLD = 500;
        public const int VORLAGE = 505;
        public const int BESCHLUSS = 600;
        public const int EINLADUNG = 700;
        public const int NIEDERSCHRIFT = 800;
        public const int ANLAGE = 900;
        public const int ITANLAGE = 905;
    }
}
