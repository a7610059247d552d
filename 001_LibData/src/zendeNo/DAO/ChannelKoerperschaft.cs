/*
 * Join entity linking a Channel to a Koerperschaft, forming the rows behind
 * Channel.ChannelKoerperschaften. The two-argument constructor sets only the navigations, so
 * ChannelId and KoerperschaftId stay 0 until Entity Framework takes them from the linked entities.
 */
using LibData.classes.zendeno;
using Microsoft.EntityFrameworkCore;
using RimHttpClient;
using RimHttpClient.Models;
using S24Strings;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using LibData.classes.Providers;

namespace LibData.zendeNo.DAO
{
    public class ChannelKoerperschaft
    {
        public int ChannelId { get; set; }
        public virtual Channel Channel { get; set; }
        public int KoerperschaftId { get; set; }
        public virtual Koerperschaft Koerperschaft { get; set; }

        public ChannelKoerperschaft() { }
        public ChannelKoerperschaft(Koerperschaft koerperschaft, Channel channel)
        {
            this.Koerperschaft = koerperschaft;
            this.Channel = channel;
        }
    }
}
