// Stand-in for a task that applies what the store (or a support code) granted, e.g. medals for
// a compensation. Nothing is ever granted offline, so a task has nothing to apply.
namespace system.billing.ui
{
	public class ApplyTask
	{
		private readonly object grant_;

		// grant: the compensation entry it is made from.
		public ApplyTask(object grant)
		{
			grant_ = grant;
		}

		// Whether there is something to apply.
		public bool Enable()
		{
			return false;
		}
	}
}
