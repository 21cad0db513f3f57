// Stand-in for the player's friend list on the game service: the player's id is the one the
// team's registration gave (system.KairoService; "0" before); nothing of the game adds a friend,
// so the list stays empty.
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
			return system.KairoService.GetInstance().GetFriendIdInt().ToString();
		}

		// Whether the player is registered for friends: the team's registration gave an id.
		public bool CheckRegistFriend()
		{
			return system.KairoService.GetInstance().GetFriendIdInt() != 0;
		}

		// Tells the server the player is playing, for the friend lists of others; no friend list
		// shows it, so nothing is sent.
		public void UpdatePlayTime()
		{
		}
	}
}
