/*
 * Holds a Channel together with a name string; the constructor stores both as passed, without
 * checks, and both properties stay publicly settable afterwards.
 */
using QUANOLIO_RICH.Models.dao;

namespace QUANOLIO_RICH.ViewModels
{
    public class ChannelOriginName
    {
        public Channel Channel { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Constructor der Klasse
        /// </summary>
        public ChannelOriginName(Channel channel, string name)
        {
            Channel = channel;
            Name = name;
        }
    }
}
