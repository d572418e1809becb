/*
 * An Id and a Name carrying an integer Weight, with no methods of its own.
 */
namespace Melvator.Data
{
    public class TipWeightData
    {
        public TipWeightData()
        {
        }

        public string Id {get; set;}

        public string Name {get; set;}

        public int Weight {get; set;}
    }
}
