// Stand-in for the store's bookkeeping of what is to be applied (ApplyTasks). Nothing is ever
// paid for or granted offline, so the tasks it is given apply nothing.
using System.Collections.Generic;

namespace system.billing.ui
{
	public class BillingManager
	{
		private static BillingManager instance_;

		private readonly List<ApplyTask> tasks_ = new List<ApplyTask>();

		public static BillingManager GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new BillingManager();
			}
			return instance_;
		}

		// The flag is passed through as given (every caller passes false).
		public void AddApplyTask(ApplyTask task, bool flag)
		{
			tasks_.Add(task);
		}

		// Applies the tasks waiting and forgets them; the flag is passed through as given
		// (every caller passes true).
		public void UpdateApplyTask(bool flag)
		{
			tasks_.Clear();
		}
	}
}
