/*
 * Hands out one shared FormManager. The first call creates it and stores it in the base class's
 * instance_ field, and every later call casts that same object back.
 */
namespace form
{
	/// <summary>
	/// フォーム管理 (フォームスタックの唯一のインスタンス)
	/// </summary>
	public class FormManager : kairo.unity.form.FormManagerBase
	{
		public static FormManager GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new FormManager();
			}
			return (FormManager)instance_;
		}
	}
}
