// Stand-in for the friend screens' data: offline there are no friends; the current screen is
// the friend form, which has nothing to show.
namespace system.friend.ui
{
	public class FriendData
	{
		private static FriendData instance_;

		public static FriendData GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new FriendData();
			}
			return instance_;
		}

		// The friend screen to open.
		public global::form.MyFormBase GetCurrentForm()
		{
			return new system.form.FriendForm(0);
		}
	}
}
