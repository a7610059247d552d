/*
 * Maps the nested "argentum" object of a login reply as three strings. LoginModel.Argentum stays
 * null when the reply lacks that object.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace RimHttpClient.Models
{
    public class LoginArgentumDataResponseModel
    {
        [JsonProperty("host")]
        public string Host { get; [param: AllowNull] set; }

        [JsonProperty("login")]
        public string Login { get; [param: AllowNull] set; }

        [JsonProperty("secret")]
        public string Secret { get; [param: AllowNull] set; }
    }
}
