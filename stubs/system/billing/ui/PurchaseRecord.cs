// Stand-in for a record of one purchase made through the store: the product and the store's
// order id. No purchase is ever made here; only a test's own MyBilling.SetPurchase makes one.
namespace system.billing.ui
{
	public class PurchaseRecord
	{
		private readonly string productId_;
		private readonly string orderId_;

		public PurchaseRecord(string productId, string orderId)
		{
			productId_ = productId;
			orderId_ = orderId;
		}

		public string GetProductId()
		{
			return productId_;
		}

		public string GetOrderId()
		{
			return orderId_;
		}

		// As the purchase log shows it: the product, then the order id.
		public override string ToString()
		{
			return productId_ + "\n" + orderId_;
		}
	}
}
