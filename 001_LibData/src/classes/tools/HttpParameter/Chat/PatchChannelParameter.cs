/*
 * Request parameter for changing a channel, with public fields and defaults.
 */
using System.Collections.Generic;

namespace LibData.classes.tools.HttpParameter.Chat
{
    public class PatchChannelParameter
    {
        /// <summary>
        /// Starts at -1, so an Id that was never assigned differs from any real one.
        /// </summary>
        public int Id = -1;

        public List<int> Members = new List<int>();
        public string Name = string.Empty;
    }
}
