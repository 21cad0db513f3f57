// Stand-in for the player's friend list on the game service: offline, the player is not
// registered, has no server id ("0") and no friends.
using java.util;

namespace system.friend
{
	public class MyFriend
	{
		private static MyFriend instance_;

		// The friends (system.friend.ui.Friend): none.
		public Vector friendList_ = new Vector();

		public static MyFriend GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new MyFriend();
			}
			return instance_;
		}

		// The player's id on the server (a number as text).
		public string GetFriendID()
		{
			return "0";
		}

		// Whether the player is registered for friends: no.
		public bool CheckRegistFriend()
		{
			return false;
		}

		// Tells the server the player is playing; there is no server.
		public void UpdatePlayTime()
		{
		}
	}
}
