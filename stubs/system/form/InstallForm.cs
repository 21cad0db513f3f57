// Stand-in for the install prompt (the store page of another game): there is no store, so the
// form closes on its first frame and the form below resumes.
namespace system.form
{
	public class InstallForm : global::form.MyFormBase
	{
		// The form id, apart from the game's own forms (0 to 10).
		public const int FORM_ID = 12;

		// type: the prompt shown (every caller passes 0).
		public int type_;

		public InstallForm(int type) : base(FORM_ID)
		{
			type_ = type;
		}

		public override bool Update()
		{
			Pop();
			return true;
		}
	}
}
