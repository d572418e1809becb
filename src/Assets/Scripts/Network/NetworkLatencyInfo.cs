/*
 * Holds integer latency figures: waiting count, reachability, minimum, maximum, average and
 * standard, plus batched average and standard.
 */
namespace Melvator.Network
{
    public class NetworkLatencyInfo
    {
        public NetworkLatencyInfo()
        {
            
        }

        public int WaitingCount { get; set; }
        public int InternetReachability { get; set; }
        public int Minimum { get; set; }
        public int Maximum { get; set; }
        public int Average { get; set; }
        public int Standard { get; set; }
        public int BatchedAverage { get; set; }
        public int BatchedStandard { get; set; }
    }
}
