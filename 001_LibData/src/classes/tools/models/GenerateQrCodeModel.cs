/*
 * Maps a JSON object with two string fields, image and type; missing keys leave them null.
 */
using Newtonsoft.Json;
using System;

namespace LibData.classes.tools.models
{
    public class GenerateQrCodeModel : Model
    {
        [JsonProperty("image")]
        public String Image { get; set; }

        [JsonProperty("type")]
        public String Type { get; set; }
    }
}
