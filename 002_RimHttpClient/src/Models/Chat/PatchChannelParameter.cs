/*
 * Input for IRimHttpClient.PatchChannel; the defaults keep Name and Members non-null and Id at -1.
 */
namespace RimHttpClient.Models.Chat
{
    public class PatchChannelParameter
    {
        public int Id = -1;
        public string Name = string.Empty;
        public List<int> Members = new();
    }
}
