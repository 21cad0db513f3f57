// Stand-in for the push notifications received (values such as "medal_30"): there are no push
// notifications, so there are no values.
using System.Collections.Generic;

namespace system.notification
{
	public class MyNotify
	{
		private static MyNotify instance_;

		private readonly List<string> values_ = new List<string>();

		public static MyNotify GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new MyNotify();
			}
			return instance_;
		}

		public int GetValuesNum()
		{
			return values_.Count;
		}

		public string GetValue(int index)
		{
			return values_[index];
		}

		// Removes the values at the given indexes.
		public void RemoveValues(int[] indexes)
		{
			int[] sorted = (int[])indexes.Clone();
			System.Array.Sort(sorted);
			for (int i = sorted.Length - 1; i >= 0; i--)
			{
				values_.RemoveAt(sorted[i]);
			}
		}
	}
}
