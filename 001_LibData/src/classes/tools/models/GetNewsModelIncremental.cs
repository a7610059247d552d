/*
 * Holds the models for an incremental JSON response. NewsResponseModel wraps a Data object and the
 * serverDateTime value. Data carries a list of GetNewsModelIncremental categories plus a list of
 * deleted ids, and each category lists NewsItemModelIncremental entries. NewsItemUpdate and
 * NewsItemUpdated are small id-plus-flag objects, one carrying gelesen and the other updated.
 */
using LibData.classes.zendeno;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LibData.classes.tools.models
{
    public class GetNewsModelIncremental : Model
    {
        [JsonProperty("typ")]
        public string Typ { get; set; }

        [JsonProperty("bezeichnung")]
        public string Bezeichnung { get; set; }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("elemente")]
        public List<NewsItemModelIncremental> Elemente { get; set; }

        [JsonProperty("idstatus")]
        public int Idstatus { get; set; }
    }

    public class NewsResponseModel : Model
    {
        [JsonProperty("data")]
        public Data Data { get; set; }

        /// <summary>
        /// Non-nullable, so a missing key yields DateTime.MinValue and a JSON null fails
        /// deserialization.
        /// </summary>
        [JsonProperty("serverDateTime")]
        public DateTime ServerDateTime { get; set; }


    }
    public class Data : Model
    {

        [JsonProperty("categories")]
        public List<GetNewsModelIncremental> Categories { get; set; }

        /// <summary>
        /// Holds plain integers rather than objects; a missing key leaves the list null, not empty.
        /// </summary>
        [JsonProperty("deleted")]
        public List<int> Deleted { get; set; }


    }



    public class NewsItemModelIncremental : Model
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("betreff")]
        public string Betreff { get; set; }

        [JsonProperty("inhalt")]
        public string Inhalt { get; set; }

        [JsonProperty("author")]
        public string Author { get; set; }

        [JsonProperty("gueltigvon")]
        public DateTime Gueltigvon { get; set; }

        [JsonProperty("gueltigbis")]
        public DateTime? Gueltigbis { get; set; }

        [JsonProperty("erstelltam")]
        public DateTime Erstelltam { get; set; }

        [JsonProperty("geaendertam")]
        public DateTime? Geaendertam { get; set; }

        /// <summary>
        /// Non-nullable, unlike Gueltigbis and Geaendertam, so a JSON null for archivierenab fails
        /// deserialization.
        /// </summary>
        [JsonProperty("archivierenab")]
        public DateTime ArchivierenAb { get; set; }

        [JsonProperty("sortierung")]
        public int? Sortierung { get; set; }

        [JsonProperty("idstatus")]
        public int Idstatus { get; set; }

        [JsonProperty("gelesen")]
        public bool Gelesen { get; set; }

        [JsonProperty("bild")]
        public MediaModel Bild { get; set; }

        /// <summary>
        /// Stays null when the key is missing; an empty JSON array gives an empty list.
        /// </summary>
        [JsonProperty("anlagen")]
        public List<MediaModel> Anlagen { get; set; }
    }

    public class NewsItemUpdate : Model
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("gelesen")]
        public bool Gelesen { get; set; }
    }

    public class NewsItemUpdated : Model
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("updated")]
        public bool Updated { get; set; }
    }
}
