using LibData.Data;
using LibData.Tools;
using LibData.classes.zendeno;
using Microsoft.EntityFrameworkCore;
using pdftron.PDF;
using RimHttpClient.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Windows.Media;
using RimHttpClient.Models.Frakte;

namespace LibData.zendeNo.DAO {
    /// <summary>
    /// A stored document, attachment, bookmark, placeholder or case file; MediaId is the local key,
    /// while Id together with Typ (and Idherkunft for negative Ids) identifies the server record.
    /// </summary>
    public class Media {
        [Key]
        public int MediaId { get; set; }
        public bool IsPlaceholder { get; set; }
        public string Typ { get; set; }
        public int Id { get; set; }
        public string Doktyp { get; set; }
        public string Doktypzusatz { get; set; }
        public int Idherkunft { get; set; }
        public int? Idkennung { get; set; }
        public string Name { get; set; }
        public string Kurzname { get; set; }
        public string Betreff { get; set; }
        public string Nummer { get; set; }
        public bool PdfPasswordProtection { get; set; }
        public string Bookmarktext { get; set; }
        public string Dateiname { get; set; }
        public long Dateigroesse { get; set; }
        public bool Existiert { get; set; }
        public int? AnlageBeschluss { get; set; }
        public DateTime Exportiert { get; set; }
        public DateTime? Aktualisiert { get; set; }
        public bool ForceUpdate { get; set; }
        public long? Sortierung { get; set; }
        public string Topnr { get; set; }
        public string Link { get; set; }
        public string Linktype { get; set; }
        public int IdBesitzer { get; set; }
        public int TypHerkunft { get; set; }
        public bool Papierkorb { get; set; }

        [NotMapped]
        public List<Koerperschaft> Koerperschaften => MediaKoerperschaften?.Select(x => x.Koerperschaft).ToList();
        public virtual List<MediaKoerperschaft> MediaKoerperschaften { get; set; }

        /// <summary>
        /// Für den Download-Vorgang werden Anlagen in einem sortierten String erwartet, um schnell MediaMedia erstellen zu können.
        /// Setzt man die Anlagen über die Eigenschaft direkt, erstellt MediaMedias an die richtige Stelle.
        /// </summary>
        [NotMapped]
        public List<Media> Anlagen {
            // Returns attachments ordered by Sort, not by list position; null when MediaMedias has
            // not been loaded.
            get => MediaMedias?.OrderBy(mm => mm.Sort).Select(mm => mm.Anlage).ToList();
            set {
                // Replaces all existing links, so assigning drops previous attachments; a null
                // value throws in Select.
                MediaMedias = new List<MediaMedia>();
                int i = 0;
                // Sort follows the input order, starting at 0, e.g. three attachments get 0, 1 and
                // 2.
                MediaMedias.AddRange(value.Select(m => new MediaMedia(this, m, i++)));
            }
        }
        public virtual List<MediaMedia> MediaMedias { get; set; }

        public bool Volltexterstellt { get; set; }

        [NotMapped]
        public string Beschreibung {
            get {
                // Doktyp "N" and "E", or a missing Betreff, fall back to Name.
                if (Doktyp == "N" || Doktyp == "E" || Betreff == null) {
                    return Name;
                }
                // For "T", the result has two lines, e.g. "3 - Abc\nSubject".
                if (Doktyp == "T") {
                    return Nummer + " - " + Kurzname + "\n" + Betreff;
                }
                return Betreff;
            }
        }

        [NotMapped]
        public string Bezeichnung {
            get {
                // Only "D" documents of Doktyp "T" use the short name and number; a null Nummer
                // leaves a trailing space.
                if (Typ == "D" && Doktyp == "T") {
                    return Kurzname + " " + (Nummer ?? string.Empty);
                }
                return Name;
            }
        }

        [NotMapped]
        public int Nachtrag => Parameter?.GetInt("nachtrag") ?? 0;

        [NotMapped]
        public ImageSource NotizIcon { get; set; }

        [NotMapped]
        public ParametersCollection Parameter { get; set; }

        /// <summary>
        /// The mapped column for Parameter; setting it always creates a new collection, discarding
        /// unsaved changes.
        /// </summary>
        public string ParameterSerialized {
            get { return Parameter?.ToString(); }
            set { Parameter = new ParametersCollection(value); }
        }

        [NotMapped]
        public bool IsLink => !string.IsNullOrEmpty(Link);

        /// <summary>
        /// Erstellt ein Media-Objekt, das von der Datenbank in Media1 umgewandelt werden kann.
        /// </summary>
        public Media() {
            MediaMedias = new List<MediaMedia>();
        }

        /// <summary>
        /// Erstellt ein Media-Objekt aus einem RIM-MediaModel vom Server.
        /// </summary>
        /// <param name="model">Das RIM-MediaModel zur Umwandlung.</param>
        public Media(MediaModel model) {
            IsPlaceholder = false;
            Typ = model.Typ;
            // Id and Idherkunft are required here; a null on the model throws
            // InvalidOperationException.
            Id = model.Id.Value;
            Idkennung = model.Idkennung;
            Idherkunft = model.Idherkunft.Value;
            Doktyp = model.Doktyp;
            Doktypzusatz = model.Doktypzusatz;
            Name = model.Name;
            Kurzname = model.Kurzname;
            Betreff = model.Betreff;
            Nummer = model.Nummer;
            Dateiname = model.Dateiname;
            Existiert = model.Existiert;
            AnlageBeschluss = model.Anlagebeschluss;
            Exportiert = model.Exportiert;
            Aktualisiert = model.Aktualisiert;
            Sortierung = model.Sortierung;
            PdfPasswordProtection = model.PdfPasswordProtection;

#pragma warning disable CS0612 // Typ bzw. Element ist veraltet
            // Null server parameters become an empty list, so Parameter is never null after this
            // constructor.
            Parameter = new ParametersCollection(model.Parameter ?? new List<KeyValueModel>());
#pragma warning restore CS0612 // Typ bzw. Element ist veraltet

            Link = model.Link;
            Linktype = model.Linktype;
            MediaMedias = new List<MediaMedia>();
        }

        /// <summary>
        /// Erstellt ein Media-Objekt aus einem Akten-Model vom Server.
        /// </summary>
        /// <param name="m">Das Akten-Model zur Umwandlung.</param>
        public Media(GetAktenModel m)
        {
            IsPlaceholder = false;
            // Case files always get Typ "RIM" and Doktyp "AK", which CreateDummy checks to decide
            // whether to link the original.
            Id = m.Id;
            Idherkunft = m.Idherkunft;
            IdBesitzer = m.Idbesitzer;
            Typ = "RIM";
            Doktyp = "AK";
            TypHerkunft = m.Typherkunft;
            Name = m.Bezeichnung;
            Betreff = m.Bezeichnung;
            Dateiname = m.Bezeichnung;
            Existiert = true;
            Dateigroesse = m.Dateigroesse;
            Exportiert = m.Erstelltam;
            // Without a change date, the creation date counts as the last update for download
            // comparisons.
            Aktualisiert = m.Geaendertam ?? m.Erstelltam;
            // The server sends the trash flag as an integer; only 1 means true.
            Papierkorb = m.Papierkorb == 1;
            MediaKoerperschaften = new List<MediaKoerperschaft>();
            ForceUpdate = false;
        }
        /// <summary>
        /// Updatet ein bestehendes Media-Objekt aus einem RIM-MediaModel vom Server.
        /// </summary>
        /// <param name="model">Das RIM-MediaModel zum Updaten.</param>
        public void Update(MediaModel model) {
            Idkennung = model.Idkennung;
            Idherkunft = model.Idherkunft.Value;
            Doktyp = model.Doktyp;
            Doktypzusatz = model.Doktypzusatz;
            Name = model.Name;
            Kurzname = model.Kurzname;
            Betreff = model.Betreff;
            Nummer = model.Nummer;
            Dateiname = model.Dateiname;
            Existiert = model.Existiert;
            Exportiert = model.Exportiert;
            // Unlike the constructor, a missing Aktualisiert falls back to Exportiert, so the next
            // comparison has a date.
            Aktualisiert = model.Aktualisiert ?? model.Exportiert;
            Sortierung = model.Sortierung;
            PdfPasswordProtection = model.PdfPasswordProtection;

#pragma warning disable CS0612 // Typ bzw. Element ist veraltet
            // Unlike the constructor, null parameters are passed on unchanged rather than replaced
            // by an empty list.
            Parameter = new ParametersCollection(model.Parameter);
#pragma warning restore CS0612 // Typ bzw. Element ist veraltet

            Link = model.Link;
            Linktype = model.Linktype;
            // Any content change invalidates the full text, so it must be rebuilt.
            Volltexterstellt = false;
            // Clears a forced update once the server data has been applied.
            ForceUpdate = false;
        }

        /// <summary>
        /// Updatet ein bestehendes Media-Objekt aus einem Akten-Model vom Server.
        /// </summary>
        /// <param name="model">Das Akten-Model zum Updaten.</param>
        public void Update(GetAktenModel model)
        {
            Idherkunft = model.Idherkunft;
            IdBesitzer = model.Idbesitzer;
            TypHerkunft = model.Typherkunft;
            Name = model.Bezeichnung;
            Betreff = model.Bezeichnung;
            Dateiname = model.Bezeichnung;
            Existiert = true;
            Dateigroesse = model.Dateigroesse;
            Exportiert = model.Erstelltam;
            Aktualisiert = model.Geaendertam ?? model.Erstelltam;
            Papierkorb = model.Papierkorb == 1;
            ForceUpdate = false;
        }


        /// <summary>
        /// Erstellt eine neue Instanz der selben Daten, aber markiert sie als Platzhalter.
        /// </summary>
        /// <returns>Eine Kopie mit Platzhaltermarkierung.</returns>
        public Media Clone() {
            // The copy has IsPlaceholder set and a fresh MediaId, and carries no Parameter,
            // attachments or Koerperschaften; GetPageRotation and CheckNachtrag on it would hit a
            // null Parameter.
            return new Media {
                IsPlaceholder = true,
                Id = Id,
                IdBesitzer = IdBesitzer,
                Typ = Typ,
                Doktyp = Doktyp,
                Doktypzusatz = Doktypzusatz,
                TypHerkunft = TypHerkunft,
                Name = Name,
                Betreff = Betreff,
                Dateiname = Dateiname,
                Existiert = Existiert,
                Exportiert = Exportiert,
                Aktualisiert = Aktualisiert,
                Sortierung = Sortierung,
                Papierkorb = Papierkorb,
                ForceUpdate = false
            };
        }

        /// <summary>
        /// Erstellt das Media-Objekt für ein Lesezeichen.
        /// </summary>
        /// <param name="name">Name des Lesezeichens.</param>
        /// <returns>Media des Lesezeichens.</returns>
        public static Media CreateBookmark(string name) {
            // Bookmarks use Id -1 and Typ "B", with no file and the 1970 date, so they never
            // compare as newer than server data.
            return new Media {
                Typ = "B",
                Id = -1,
                Doktyp = "B",
                Name = name,
                Kurzname = name,
                Dateiname = "bookmark.nix",
                Existiert = false,
                Exportiert = new DateTime(1970, 1, 1),
                Aktualisiert = new DateTime(1970, 1, 1),
                MediaMedias = new List<MediaMedia>()
            };
        }

        /// <summary>
        /// Erstellt einen Dummy, der die Position einer Anlage im Papierkorb einnimmt.
        /// </summary>
        /// <param name="anlage">Die zu vertretende Anlage.</param>
        /// <returns>Media des Dummies.</returns>
        public static Media CreateDummy(Media anlage) {
            // The dummy keeps the attachment's name and dates but has no file (Existiert false).
            Media result = new Media {
                Typ = "D",
                Doktyp = "B",
                Name = anlage.Name,
                Kurzname = anlage.Name,
                Dateiname = anlage.Dateiname,
                Existiert = false,
                Exportiert = anlage.Exportiert,
                Aktualisiert = anlage.Exportiert
            };
            // For non-case-file attachments, the dummy links the original as its only attachment
            // at Sort 0; case files get no link.
            if (anlage.Typ != "RIM") {
                result.MediaMedias = new List<MediaMedia> { new MediaMedia(result, anlage, 0) };
            }
            return result;
        }

        /// <summary>
        /// Fügt ein neues MediaModel in die Datenbank ein oder updatet das bestehende.
        /// </summary>
        /// <param name="db">Die belieferte Datenbank.</param>
        /// <param name="model">Das RIM-MediaModel.</param>
        /// <param name="mediasToDownload">Datenbank-Model-Liste, die dann heruntergeladen werden müssen.</param>
        /// <returns>Das Datenbank-Model, entweder updated oder ein neues.</returns>
        public static Media CreateOrUpdateFromModel(RichDbContextBase db, MediaModel model, List<Media> mediasToDownload = null) {
            // A null model returns null and adds nothing to mediasToDownload.
            if (model == null) {
                return null;
            }

            // existierendes Objekt suchen
            Media m = db.Medias
                .Include(media => media.MediaMedias)
                .SingleOrDefault(
                    media => media.Id == model.Id
                    && media.Typ == model.Typ
                    && (model.Id >= 0 || media.Idherkunft == model.Idherkunft) // temporäre Dummy-Ids ignorieren
                );

            if (m != null) {
                // falls vorhanden Update
                if (m.ForceUpdate || (m.Aktualisiert ?? m.Exportiert) < model.Aktualisiert) {
                    mediasToDownload?.Add(m);
                }
                m.Update(model);
                // Old links are removed so the loop below rebuilds them in server order.
                m.MediaMedias.Clear();
            }
            else {
                // andernfalls neues Objekt erstellen
                m = new Media(model);
                // New records always need a download.
                mediasToDownload?.Add(m);
            }

            // Anlagen bzw. MediaMedias verarbeiten
            if (model.Anlagen != null) {
                // Sort numbers follow the server's attachment order, starting at 0.
                int i = 0;
                foreach (MediaModel anlageModel in model.Anlagen) {
                    // existierendes Objekt suchen
                    Media anlage = db.Medias.SingleOrDefault(
                        media => media.Id == anlageModel.Id
                        && media.Typ == anlageModel.Typ
                        && (anlageModel.Id >= 0 || media.Idherkunft == anlageModel.Idherkunft) // temporäre Dummy-Ids ignorieren
                    );

                    if (anlage != null) {
                        // falls vorhanden Update
                        if (anlage.ForceUpdate || (anlage.Aktualisiert ?? anlage.Exportiert) < anlageModel.Aktualisiert) {
                            mediasToDownload?.Add(anlage);
                        }
                        anlage.Update(anlageModel);
                    }
                    else {
                        // andernfalls neues Objekt erstellen
                        anlage = new Media(anlageModel);
                        mediasToDownload?.Add(anlage);
                    }

                    m.MediaMedias.Add(new MediaMedia(m, anlage, i++));
                }
            }

            return m;
        }

        /// <summary>
        /// Gibt den Bookmarktext dieses Media-Objekts zurück.
        /// </summary>
        /// <returns>Den Bookmarktext bzw. den Namen, falld er leer ist.</returns>
        public string GetBookmarktext() {
            // An empty Bookmarktext is returned as is; only null falls back.
            if (Bookmarktext != null) {
                return Bookmarktext;
            }
            if (Link != null) {
                // Links get " (Link)" appended, e.g. "Plan (Link)".
                return Name + " (Link)";
            }
            return Name;
        }

        /// <summary>
        /// Gibt die gespeicherte Rotation dieses Media-Objekts zurück.
        /// </summary>
        /// <param name="page">Die zu prüfende Seite.</param>
        /// <returns>Die gespeicherte Rotation der Seite.</returns>
        public Page.Rotate GetPageRotation(int page) {
            // Stored per page as "page_rotation_<page>"; a missing entry reads as the value GetInt
            // returns for absent keys.
            return (Page.Rotate)Parameter.GetInt($"page_rotation_{page}");
        }

        /// <summary>
        /// Setzt die Rotation dieses Media-Objekts und speichert sie.
        /// </summary>
        /// <param name="page">Die zu setzendende Seite.</param>
        /// <param name="rotation">Die zu setzende Rotation.</param>
        public void SetPageRotation(int page, Page.Rotate rotation) {
            Parameter.SetInt($"page_rotation_{page}", (int)rotation);
            // Only updates ParameterSerialized; the database save is left to the caller.
            SaveParameters();
        }

        /// <summary>
        /// Speichert die Parameter, falls noch nicht geschehen.
        /// </summary>
        public void SaveParameters() {
            // Writes back only after a change, then resets the flag so repeat calls do nothing.
            if (Parameter.ValuesChanged) {
                ParameterSerialized = Parameter.ToString();
                Parameter.ValuesChanged = false;
            }
        }

        /// <summary>
        /// Prüft, ob dieses Dokument im gewünschten Nachtrag ist.
        /// </summary>
        /// <param name="nachtrag">Der zu prüfende Nachtrag.</param>
        /// <returns>true, falls dieses Dokument im gewünschten Nachtrag enthalten ist.</returns>
        public bool CheckNachtrag(int nachtrag) {
            // -1 means every supplement, so the check always passes.
            if (nachtrag == -1) {
                return true;
            }
            return Parameter.GetInt("nachtrag") == nachtrag;
        }
    }
}
