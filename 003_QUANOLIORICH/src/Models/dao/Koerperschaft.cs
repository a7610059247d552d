/*
 * Local database row for a body such as a person or an organisation. It stores full and split
 * names, a rights dictionary, an optional faction and an active flag. CreateFromModel and Update
 * apply the same defaults to missing model values.
 */
using System.ComponentModel.DataAnnotations;
using RimHttpClient.Models;

namespace QUANOLIO_RICH.Models.dao;

public class Koerperschaft
    {
        [Key]
        [System.ComponentModel.DataAnnotations.Schema.DatabaseGenerated(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None)]
        public int Id { get; set; }
        public int IdTypKoerperschaft { get; set; }
        public string GesamteBezeichnung { get; set; } = string.Empty;
        public string Vorname { get; set; } = string.Empty;
        public string Nachname { get; set; } = string.Empty;
        /// <summary>
        /// Maps a right name to a value.
        /// </summary>
        public virtual Dictionary<string, int> Rights { get; set; } = [];

        public int? IdFraktion { get; set; }
        public bool Active { get; set; }

        /// <summary>
        /// A missing type becomes 1, missing first or last names become empty strings, and a
        /// missing active flag becomes true. The model's Rights dictionary is assigned by
        /// reference.
        /// </summary>
        public void Update(GetKoerperschaftenModel model)
        {
            IdTypKoerperschaft = model.Idtypkoerperschaft ?? 1;
            GesamteBezeichnung = model.Gesamtebezeichnung;
            Vorname = model.Vorname ?? string.Empty;
            Nachname = model.Nachname ?? string.Empty;
            Active = model.Active ?? true;
            Rights = model.Rights;
            IdFraktion = model.Idfraktion;
        }

        /// <summary>
        /// Applies the same defaults as Update and also copies the server's Id.
        /// </summary>
        public static Koerperschaft CreateFromModel(GetKoerperschaftenModel model)
        {
            return new Koerperschaft
            {
                Id = model.Id,
                IdTypKoerperschaft = model.Idtypkoerperschaft ?? 1,
                GesamteBezeichnung = model.Gesamtebezeichnung,
                Vorname = model.Vorname ?? string.Empty,
                Nachname = model.Nachname ?? string.Empty,
                Active = model.Active ?? true,
                Rights = model.Rights,
                IdFraktion = model.Idfraktion
            };
        }
    }
