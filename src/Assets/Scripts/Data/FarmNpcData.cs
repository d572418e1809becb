/*
 * An NPC entry with a level, a RoadsideShop integer and a ProfileUrl string.
 */
namespace Melvator.Data
{
    public class FarmNpcData
    {
        public FarmNpcData()
        {
        }

        public string Id { get; set; }
        public int Level { get; set; }
        public int RoadsideShop { get; set; }
        public string ProfileUrl { get; set; }
    }
}
