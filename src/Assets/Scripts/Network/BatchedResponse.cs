/*
 * One batched reply, with its packet number and raw JSON text.
 */
namespace Melvator.Network
{
  public class BatchedResponse
  {
    public BatchedResponse()
    {
    }

    public int PacketNumber { get; set; }
    public string ResponseJson { get; set; }
  }
}
