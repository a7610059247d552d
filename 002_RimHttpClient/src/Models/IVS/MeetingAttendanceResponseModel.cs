/*
 * Pairs two integer ids read from idKoerperschaft and idTermin; a missing key gives 0.
 */
namespace RimHttpClient.Models.IVS
{
    using Newtonsoft.Json;

    public class MeetingAttendanceResponseModel
    {
        [JsonProperty("idKoerperschaft")]
        public int IdKoerperschaft { get; set; }

        [JsonProperty("idTermin")]
        public int IdTermin { get; set; }
    }
}
