/*
 * One weighted reward entry: a reward type, an id and a count, with an integer Weight.
 */
using Melvator.Types;

public class EventNewYearWeightData
{
    public EventNewYearWeightData()
    {
    }


    public string Id { get; set; }
    public ObjectType RewardType { get; set; }
    public string RewardId { get; set; }
    public int RewardCount { get; set; }
    public int Weight { get; set; }
}
