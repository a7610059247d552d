/*
 * Entity for a Top and its links to a Vorgang, Vorlage, Beschluss, Anlage, Termin and files. It is
 * built from one of two webservice shapes. A TopModel sets Idtop and Idsitzung and marks
 * Iditsitzung with -1, while a ToListItem sets Iditsitzung and the tree fields and marks Idsitzung
 * with -1. Nachtrag derives a supplement number from Idblocknummer.
 */
using RimHttpClient.Models.Top;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LibData.zendeNo.DAO
{
    /// <summary>
    /// Behält ein TOP komplett bei sich
    /// </summary>
    public class Top
    {
        #region Properties

        [Key]
        public int TopId { get; set; }
        public int? Idtop { get; set; }

        public string GuidVorgang { get; set; }
        [ForeignKey(nameof(GuidVorgang))]
        public virtual Vorgang Vorgang { get; set; }

        public int? Idvorlage { get; set; }
        [ForeignKey(nameof(Idvorlage))]
        public virtual Media Vorlage { get; set; }

        public int? Idbeschluss { get; set; }
        [ForeignKey(nameof(Idbeschluss))]
        public virtual Media Beschluss { get; set; }

        public int Idsitzung { get; set; }
        public int Iditsitzung { get; set; }
        public int Sortierung { get; set; }
        public string Topnrtext { get; set; }
        public string Nummer { get; set; }
        public string Bezeichnung { get; set; }
        public int Ebene1 { get; set; }
        public int? Idblocknummer { get; set; }

        public int? Idtermin { get; set; }
        [ForeignKey(nameof(Idtermin))]
        public virtual Termin Termin { get; set; }
        public virtual List<Media> Akten { get; set; }

        public string Tree { get; set; }
        public int Lft { get; set; }
        public int Rgt { get; set; }
        public int Depth { get; set; }

        public int? Idanlage { get; set; }
        [ForeignKey(nameof(Idanlage))]
        public virtual Media Anlage { get; set; }
        public virtual List<TopAnhang> TopAnhaenge { get; set; }

        public virtual List<Relation> Relations { get; set; }

        #endregion Properties

        /// <summary>
        /// False both when no Vorgang is loaded and when the Vorgang has no Genehmigungsvermerk.
        /// </summary>
        [NotMapped]
        public bool HasGv => Vorgang?.Genehmigungsvermerk != null;

        [NotMapped]
        public int Nachtrag
        {
            get
            {
                // Only remainders 91 to 94 give 1 to 4; for example, Idblocknummer 193 gives 3.
                // Any other value gives 0, and so does a null Idblocknummer, because null
                // comparisons are false.
                var rest = Idblocknummer % 100;
                if (rest > 90 && rest < 95)
                    return rest.Value - 90;
                return 0;
            }
        }

        /// <summary>
        /// -1 matches every Top. Any other n matches only Tops with that Nachtrag, so 0 selects the
        /// Tops without one.
        /// </summary>
        public bool CheckNachtrag(int n)
        {
            if (n == -1)
                return true;
            return Nachtrag == n;
        }

        /// <summary>
        /// leerer Konstruktor für Identity im Endpunkt
        /// </summary>
        public Top()
        {
        }

        public Top(TopModel model, Termin termin, int sortierung) : this()
        {
            Idtop = model.Idtop;
            Idsitzung = model.Idsitzung;
            Sortierung = sortierung;
            Topnrtext = model.Topnrtext;
            Nummer = model.Nummer;
            Bezeichnung = model.Bezeichnung;
            Ebene1 = model.Ebene1;
            Idblocknummer = model.Idblocknummer;
            // Only the navigation is set; Idtermin is left for EF to take from it.
            Termin = termin;
            Iditsitzung = -1;
        }

        public Top(ToListItem model, int sortierung) : this()
        {
            Idtermin = model.Idtermin;
            Iditsitzung = model.Id;
            Idsitzung = -1;
            Sortierung = sortierung;
            Topnrtext = model.Topnrtext;
            Bezeichnung = model.Bezeichnung;
            // Depth 1 maps to Ebene1 0. Idblocknummer 100 has remainder 0, so these Tops never
            // count as a Nachtrag.
            Ebene1 = model.Depth - 1;
            Idblocknummer = 100;

            Tree = model.Tree;
            Lft = model.Lft;
            Rgt = model.Rgt;
            Depth = model.Depth;
            // Starts as an empty list rather than null.
            Relations = new List<Relation>();
        }

        /// <summary>
        /// Leaves Idsitzung, Termin and the tree fields untouched.
        /// </summary>
        public void Update(TopModel model, int sortierung)
        {
            Idtop = model.Idtop;
            Sortierung = sortierung;
            Topnrtext = model.Topnrtext;
            Nummer = model.Nummer;
            Bezeichnung = model.Bezeichnung;
            Ebene1 = model.Ebene1;
            Idblocknummer = model.Idblocknummer;
        }

        /// <summary>
        /// Leaves Idtermin, Iditsitzung and Relations untouched.
        /// </summary>
        public void Update(ToListItem model, int sortierung)
        {
            Topnrtext = model.Topnrtext;
            Bezeichnung = model.Bezeichnung;
            Ebene1 = model.Depth - 1;
            Idblocknummer = 100;

            Tree = model.Tree;
            Lft = model.Lft;
            Rgt = model.Rgt;
            Depth = model.Depth;
            Sortierung = sortierung;
        }
    }

    /// <summary>
    /// A type and id pair attached to a Top. Id is the key, which EF's convention for an int key
    /// named Id lets the database generate.
    /// </summary>
    public class Relation
    {
        [Key]
        public int Id { get; set; }
        public int TypHerkunft { get; set; }
        public int IdHerkunft { get; set; }

        public Relation()
        {
        }

        public Relation(RelationModel model)
        {
            TypHerkunft = model.TypHerkunft;
            IdHerkunft = model.IdHerkunft;
        }
    }
}
