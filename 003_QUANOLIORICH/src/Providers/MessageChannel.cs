/*
 * Pairs a Message with a Channel as one value; either property accepts null.
 */
using QUANOLIO_RICH.Models.dao;
using System.Diagnostics.CodeAnalysis;

namespace QUANOLIO_RICH.Providers
{
    public class MessageChannel
    {
        [AllowNull]
        public Message Message { get; set; }
        [AllowNull]
        public Channel Channel { get; set; }
    }
}
