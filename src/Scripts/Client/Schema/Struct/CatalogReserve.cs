/*
 * A DataInfo entry that also records a CreatedAt timestamp.
 */
namespace Melvator.Struct
{
    public class CatalogReserve : DataInfo
	{
		public CatalogReserve()
		{
		}
		public long	CreatedAt { get; set; }
    }
}
