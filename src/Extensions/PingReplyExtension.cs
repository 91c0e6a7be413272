/*
 * Maps ping replies to their addresses as text; Select defers the work until the list is
 * enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace BriteNo.Extensions
{
    public static class PingReplyExtension
    {
        public static IEnumerable<string> IPList(this IEnumerable<PingReply> replies)
        {
            return replies.Select(reply => reply.Address.ToString());
        }
    }
}
