/*
 * Maps the server's JSON information onto properties. Only RimVersion does work on the way in,
 * rewriting the version through S24Version before storing it as text.
 */
using LibData.classes.zendeno;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LibData.classes.tools.models
{
    public class GetServerInformationModel : Model
    {
        /// <summary>
        /// Backing field for RimVersion; it stays null until the setter runs.
        /// </summary>
        string _RimVersion;
        [JsonProperty("rimversion")]
        public string RimVersion
        {
            get
            {
                return _RimVersion;
            }
            set
            {
                var version = new S24Version(value);
                // Only a Major from 7 to 22 inclusive is raised by 16; for example, Major 10
                // becomes 26. Values of 6 or less and 23 or more pass unchanged. A shifted result
                // lands at 23 or above, so setting it again does not shift it twice.
                if (version.Major > 6 && version.Major < 23)
                {
                    version.Major += 16;
                }
                // The getter returns this rewritten text, not the raw JSON value.
                _RimVersion = version.ToString();
            }
        }

        [JsonProperty("richversion")]
        public string RichVersion { get; set; }

        [JsonProperty("lastupdate")]
        public DateTime LastUpdate { get; set; }

        [JsonProperty("lastchanged")]
        public DateTime LastChanged { get; set; }

        [JsonProperty("lizenzname")]
        public String Lizenzname { get; set; }

        [JsonProperty("termineab")]
        public DateTime? TermineAb { get; set; }

        [JsonProperty("showvideoconferencelink")]
        public Boolean? ShowVideoconferenceLink { get; set; }

        [JsonProperty("datenschutzhash")]
        public string Datenschutzhash { get; set; }

        [JsonProperty("datenschutzstatus")]
        public int? Datenschutzstatus { get; set; }

        [JsonProperty("lizenzuid")]
        public String LizenzuId { get; set; }
       
        [JsonProperty("properties")]
        public List<KeyValueModel> Properties { get; set; }
    }
}
