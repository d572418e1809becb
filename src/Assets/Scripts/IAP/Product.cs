/*
 * Plain holder for one in-app purchase result: product id, receipt and transaction id, with a
 * receipt check and a log-friendly string.
 */
namespace Melvator.IAP
{
	public class Product
	{
		public Product()
		{
		}

		public string ProductId { get; set; }
		public string Receipt { get; set; }
		public string TransactionId { get; set; }

		public bool HasReceipt
		{
			get
			{
				// False for both a null and an empty receipt.
				return !string.IsNullOrEmpty(Receipt);
			}
		}

		public override string ToString()
		{
			// ProductId is left out of this text, so two products with the same transaction and
			// receipt print the same.
			return string.Format("Product: {{ TransactionId: {0}, Receipt: {1} }}", TransactionId, Receipt);
		}
	}
}
