/*
 * Binds a JSON object whose keys differ from the C# names, so bezeichnung, beginn and ende fill
 * Description, Start and End.
 */
namespace RimHttpClient.Models.IVS
{
    using Newtonsoft.Json;

    public class MeetingResponseModel
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        /// <summary>
        /// Renaming this property leaves the wire format unchanged, because only the attribute
        /// string sets the key.
        /// </summary>
        [JsonProperty("bezeichnung")]
        public string Description { get; set; } = default!;

        [JsonProperty("beginn")]
        public DateTime Start { get; set; }

        [JsonProperty("ende")]
        public DateTime End { get; set; }

        [JsonProperty("status")]
        public int Status { get; set; }

        [JsonProperty("confirmationCodeRequired")]
        public bool ConfirmationCodeRequired { get; set; }
    }
}
