/*
 * Links a product id and a region to a long Id and a ProductType; ToString formats Id, ProductId
 * and Region and leaves out ProductType.
 */
using Melvator.Types;

namespace Melvator.Data
{
    public class ProductMetaData
    {
        public ProductMetaData()
		{
        }

        public long Id { get; set; }
        public ProductType ProductType { get; set; }
        public string ProductId { get; set; }
        public RegionType Region { get; set; }

        public override string ToString()
        {
            return string.Format("Id: {0}, ProductId: {1}, Region: {2}", Id, ProductId, Region);
        }
    }
}
