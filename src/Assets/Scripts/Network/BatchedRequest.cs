/*
 * One request inside a batch, with its packet number, request type and string parameters.
 */
using System.Collections.Generic;

namespace Melvator.Network
{
    public class BatchedRequest
    {
        public BatchedRequest()
        {
        }

        public int PacketNumber { get; set; }
        public RequestType RequestType { get; set; }
        public Dictionary<string, string> Paramaters { get; set; }
    }
}
