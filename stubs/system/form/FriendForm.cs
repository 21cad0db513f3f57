// Stand-in for the friend screens (a friend's team, invitations, the friend list): offline
// there are no friends, so the form closes on its first frame and the form below resumes.
// MakeErrorDialog is the dialog shown when reaching a friend failed.
using system.friend;
using system.friend.ui;

namespace system.form
{
	public class FriendForm : global::form.MyFormBase
	{
		// The form id, apart from the game's own forms (0 to 10).
		public const int FORM_ID = 11;

		// The screen: 5 a friend's team, 0 the friend list; 13 and 14 are opened by events and
		// at the opening.
		public int type_;

		// The friend shown (type 5).
		public Friend friend_;

		public FriendForm(int type) : base(FORM_ID)
		{
			type_ = type;
		}

		public override bool Update()
		{
			Pop();
			return true;
		}

		// The dialog for a failed request about teamName's team: the server's error text (the
		// dialog handles a missing one).
		public static global::form.MyFormBase MakeErrorDialog(string errorText, string teamName, MyFriend friend)
		{
			return (global::form.MyFormBase)global::form.SubForm.MakeDialog(errorText);
		}
	}
}
