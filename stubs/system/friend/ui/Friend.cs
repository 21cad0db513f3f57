// Stand-in for a friend (another player) of the game service: the friend's id and team name.
using kairo.unity.util;

namespace system.friend.ui
{
	public class Friend
	{
		public SecureString friendId_;
		public SecureString name_;
	}
}
