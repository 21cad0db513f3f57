// Stand-in for an item sold for real money through the store. The store's catalogue is not
// there: an item is a placeholder named after its id, with no flags and no medals, on sale
// (state 0) until a test's own MyBilling.SetPurchase marks it bought (state 1).
namespace system.billing.ui
{
	public class BillingItem
	{
		public int id_;

		private PurchaseRecord purchase_;

		public BillingItem(int id)
		{
			id_ = id;
		}

		public string GetName()
		{
			return "item " + id_;
		}

		public string GetProductId()
		{
			return "item" + id_;
		}

		// The medals the item gives.
		public int GetProvisionValue()
		{
			return 0;
		}

		// Whether the item has all of the given flags (catalogue flags; a placeholder has none).
		public bool Check(int flags)
		{
			return false;
		}

		// 0 on sale, 1 bought (sold out).
		public int GetState()
		{
			return purchase_ != null ? 1 : 0;
		}

		// The purchase that bought the item; null while it is on sale.
		public PurchaseRecord GetPurchase()
		{
			return purchase_;
		}

		internal void SetPurchase(PurchaseRecord purchase)
		{
			purchase_ = purchase;
		}
	}
}
