/*
 * Adds a webservice token, the argentum block and second-factor fields to the base ResponseModel
 * fields.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace RimHttpClient.Models
{
    public class LoginModel : ResponseModel
    {
        [JsonProperty("wsToken")]
        public string WebserviceToken { get; [param: AllowNull] set; }

        [JsonProperty("argentum")]
        public LoginArgentumDataResponseModel Argentum { get; [param: AllowNull] set; }

        #region Second Factor Data

        /// <summary>
        /// Initializers give -1 and an empty string when the keys are missing, but an explicit JSON
        /// null still replaces the empty string with null.
        /// </summary>
        [JsonProperty("secondfactorstatus")]
        public int SecondFactorStatus { get; set; } = -1;

        [JsonProperty("secondfactorsecret")]
        public string SecondFactorSecret { get; set; } = string.Empty;

        #endregion
    }
}
