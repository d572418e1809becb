/*
 * Carries a list of BatchedRequest items as one packet.
 */
using System.Collections.Generic;

namespace Melvator.Network
{
    public class RequestPacket
    {
        public RequestPacket()
        {
        }

        public List<BatchedRequest> Requests { get; set; }
    }
}
