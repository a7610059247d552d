using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using LibData.classes.dao;
using RimHttpClient.Models;
using RimHttpClient.Models.News;
using System;
using System.Text.RegularExpressions;

namespace LibData.zendeNo.DAO {
    /// <summary>
    /// Ein RIM-Sitzungsdienst-NewsItem
    /// </summary>
    public class NewsItem {

        /// <summary>
        /// Die ID.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int Id { get; set; }

        /// <summary>
        /// Die Status-ID - Gelesen/Ungelesen/etc.
        /// </summary>
        public int IdStatus { get; set; }

        /// <summary>
        /// Die Kategorie.
        /// </summary>
        public int IdKategorie { get; set; }
        /// <summary>
        /// Das Kategorie-Objekt.
        /// </summary>
        [ForeignKey("IdKategorie")]
        public virtual NewsKategorie Kategorie { get; set; }

        /// <summary>
        /// Der Betreff/Name des NewsItems.
        /// </summary>
        public string Betreff { get; set; }

        /// <summary>
        /// Der Inhalt des NewsItems mit \n\n für Zeilenumbrüche.
        /// </summary>
        public string Inhalt { get; set; }

        /// <summary>
        /// Ob das NewsItem (nur vor Juli 2020) von diesem Gerät gelesen wurde.
        /// </summary>
        public bool Gelesen { get; set; }

        /// <summary>
        /// Der Sichtbarkeits-Zeitraum GültigVon.
        /// </summary>
        public DateTime GueltigVon { get; set; }

        /// <summary>
        /// Der Sichtbarkeits-Zeitraum GültigBis.
        /// </summary>
        public DateTime? GueltigBis { get; set; }

        public DateTime Erstelltam { get; set; }
        public DateTime? Geaendertam { get; set; }

        public DateTime ArchivierenAb { get; set; }

        public string Author { get; set; }
        public int? Sortierung { get; set; }

        /// <summary>
        /// Die ID des Bildes/Fotos.
        /// </summary>
        public int? Idbild { get; set; }
        /// <summary>
        /// Das Bild/Foto als Media-Objekt.
        /// </summary>
        [ForeignKey("Idbild")]
        public virtual Media Bild { get; set; }

        /// <summary>
        /// Die Anlagen-Medias zum NewsItem.
        /// </summary>
        public virtual List<Media> Anlagen { get; set; }

        /// <summary>
        /// Für Direct-Load
        /// </summary>
        public NewsItem() {}


        /// <summary>
        /// Für Models vom SSD.
        /// </summary>
        /// <param name="model"></param>
        /// <param name="kategorie"></param>
        public NewsItem(NewsItemModel model, NewsKategorie kategorie) {

            Id = model.Id;
            IdStatus = model.Idstatus;
            Kategorie = kategorie;
            Betreff = model.Betreff;
            // Every <br>, <br/>, <br />, in any case, becomes a single line break; a null Inhalt
            // throws.
            Regex rx = new Regex("<br\\s?\\/?>", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            Inhalt = rx.Replace(model.Inhalt, "\n");
            
            GueltigVon = model.Gueltigvon;
            GueltigBis = model.Gueltigbis;
            Erstelltam = model.Erstelltam;
            Geaendertam = model.Geaendertam;

            Author = model.Author;
            Sortierung = model.Sortierung;
            // Only the category object is set; IdKategorie is filled from it when the context
            // saves.
            Anlagen = new List<Media>();
        }

        /// <summary>
        /// Für Models vom RIM-Server.
        /// </summary>
        /// <param name="model"></param>
        /// <param name="kategorie"></param>
        public NewsItem(NewsItemModelIncremental model, NewsKategorie kategorie) {

            Id = model.Id;
            IdStatus = model.Idstatus;
            Kategorie = kategorie;
            Betreff = model.Betreff;
            Regex rx = new Regex("<br\\s?\\/?>", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            Inhalt = rx.Replace(model.Inhalt, "\n");

            Gelesen = model.Gelesen;
            GueltigVon = model.Gueltigvon.GetValueOrDefault();
            GueltigBis = model.Gueltigbis;
            Erstelltam = model.Erstelltam.GetValueOrDefault();
            Geaendertam = model.Geaendertam;
            ArchivierenAb = model.ArchivierenAb.GetValueOrDefault();

            Author = model.Author;
            Sortierung = model.Sortierung;
            Anlagen = new List<Media>();
        }

        /// <summary>
        /// Für Models vom SSD.
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public NewsItem Update(NewsItemModel model) {
            // Category and attachments are not changed by the update.
            IdStatus = model.Idstatus;
            Betreff = model.Betreff;
            Regex rx = new Regex("<br\\s?\\/?>", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            Inhalt = rx.Replace(model.Inhalt, "\n");

            GueltigVon = model.Gueltigvon;
            GueltigBis = model.Gueltigbis;
            Erstelltam = model.Erstelltam;
            Geaendertam = model.Geaendertam;

            Author = model.Author;
            Sortierung = model.Sortierung;

            // Returns the same instance so calls can be chained.
            return this;
        }

        /// <summary>
        /// Für Models vom RIM-Server.
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public NewsItem Update(NewsItemModelIncremental model) {
            IdStatus = model.Idstatus;
            Betreff = model.Betreff;
            Regex rx = new Regex("<br\\s?\\/?>", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            Inhalt = rx.Replace(model.Inhalt, "\n");

            Gelesen = model.Gelesen;
            GueltigVon = model.Gueltigvon.GetValueOrDefault();
            GueltigBis = model.Gueltigbis;
            Erstelltam = model.Erstelltam.GetValueOrDefault();
            Geaendertam = model.Geaendertam;
            ArchivierenAb = model.ArchivierenAb.GetValueOrDefault();

            Author = model.Author;
            Sortierung = model.Sortierung;

            return this;
        }
    }
}
