// Stand-in for the store (real-money purchases): it answers unpaid. Nothing is ever bought; the
// catalogue is not there, so an item asked for by id is a placeholder on sale, and the list on
// sale holds the packs the game names (10 a medal pack, 20 and 21 the special and gem packs).
// Only a test's own call (SetPurchase) marks an item bought.
using java.util;
using system.billing.ui;

namespace system.billing
{
	public class MyBilling
	{
		private static MyBilling instance_;

		// The character who runs the medal shop (set when the shop opens).
		public static int SHOP_OWNER;

		// Items by id (null where none was asked for).
		private BillingItem[] items_ = new BillingItem[0];
		private readonly Vector purchaseLog_ = new Vector();

		public static MyBilling GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new MyBilling();
				foreach (int id in new int[] { 10, 20, 21 })
				{
					instance_.GetItem(id);
				}
			}
			return instance_;
		}

		public BillingItem GetItem(int id)
		{
			if (id >= items_.Length)
			{
				BillingItem[] items = new BillingItem[id + 1];
				System.Array.Copy(items_, items, items_.Length);
				items_ = items;
			}
			if (items_[id] == null)
			{
				items_[id] = new BillingItem(id);
			}
			return items_[id];
		}

		// The items by id (null where there is none).
		public BillingItem[] GetItems()
		{
			return (BillingItem[])items_.Clone();
		}

		// The items as a list. What the flag selects is not known (the one caller passes true);
		// every item is listed.
		public Vector GetItemList(bool flag)
		{
			Vector list = new Vector();
			foreach (BillingItem item in items_)
			{
				if (item != null) list.AddElement(item);
			}
			return list;
		}

		// The purchases made (PurchaseRecord), oldest first.
		public Vector GetPurchaseLog()
		{
			Vector log = new Vector();
			for (int i = 0; i < purchaseLog_.Size(); i++)
			{
				log.AddElement(purchaseLog_.ElementAt(i));
			}
			return log;
		}

		// Applies what waits to be applied (BillingManager).
		public void UpdateApplyTask(bool flag)
		{
			BillingManager.GetInstance().UpdateApplyTask(flag);
		}

		// For tests only: marks item id bought with the store's order id and logs the purchase.
		public PurchaseRecord SetPurchase(int id, string orderId)
		{
			BillingItem item = GetItem(id);
			PurchaseRecord record = new PurchaseRecord(item.GetProductId(), orderId);
			item.SetPurchase(record);
			purchaseLog_.AddElement(record);
			return record;
		}
	}
}
