/*
 * Pairs a chat message with a channel in one object.
 */
using LibData.zendeNo.DAO;

namespace QUANOLIO_RICH.classes.Providers
{
    public class MessageChannel
    {
        public Message Message { get; set; }
        public Channel Channel { get; set; }
    }
}
