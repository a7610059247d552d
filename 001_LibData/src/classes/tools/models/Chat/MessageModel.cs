/*
 * JSON shape of one chat message. It can be deserialized directly, or built from a Message
 * data-access object through the second constructor. IsInvalid uses the same defaults test as
 * ChannelModel.
 */
using LibData.zendeNo.DAO;
using Newtonsoft.Json;
using System;

namespace LibData.classes.tools.models.Chat
{
    public class MessageModel : Model
    {
        public MessageModel()
        {
        }

        /// <summary>
        /// Copies the ids, the text and the three dates. Erstellt, Geaendert and Geloescht map onto
        /// the …Am properties. System is not copied, so it stays false.
        /// </summary>
        public MessageModel(Message message)
        {
            Id = message.Id;
            IdChannel = message.IdChannel;
            IdParent = message.IdParent;
            IdKoerperschaft = message.IdKoerperschaft;
            Text = message.Text;
            ErstelltAm = message.Erstellt;
            GeaendertAm = message.Geaendert;
            GeloeschtAm = message.Geloescht;
        }

        [JsonProperty(PropertyName = "id")] public int Id { get; set; }

        [JsonProperty(PropertyName = "idChannel")]
        public int IdChannel { get; set; }

        /// <summary>
        /// Nullable, so a message without a parent can carry a JSON null here.
        /// </summary>
        [JsonProperty(PropertyName = "idParent")]
        public int? IdParent { get; set; }

        [JsonProperty(PropertyName = "idKoerperschaft")]
        public int IdKoerperschaft { get; set; }

        [JsonProperty(PropertyName = "text")] public string Text { get; set; }

        [JsonProperty(PropertyName = "erstelltAm")]
        public DateTime ErstelltAm { get; set; }

        [JsonProperty(PropertyName = "geaendertAm")]
        public DateTime? GeaendertAm { get; set; }

        [JsonProperty(PropertyName = "geloeschtAm")]
        public DateTime? GeloeschtAm { get; set; }

        [JsonProperty(PropertyName = "system")]
        public bool System { get; set; }

        /// <summary>
        /// True only when ErstelltAm is DateTime.MinValue and Id is 0. For example, a message read
        /// from {} is invalid, and one with Id 5 is not.
        /// </summary>
        public bool IsInvalid => ErstelltAm.Equals(DateTime.MinValue) && Id == 0;
    }
}
