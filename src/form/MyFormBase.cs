using System.Collections.Generic;
using kairo.unity.form;
using kairo.unity.ui;
using kairo.unity.util;

namespace form
{
	/// <summary>
	/// ゲームの全フォームの基底 (共有データ・入力・ダイアログ・ソフトキーラベル・書式)
	/// </summary>
	public class MyFormBase : FormBase
	{
		public main.AppData apdat_ = main.AppData.GetInstance();
		public Canvas canvas_ = Canvas.GetInstance();
		public surface.GameView view_ = surface.GameView.GetInstance();
		public FormManager formMan_ = FormManager.GetInstance();

		// The dialog (a SubForm) opened from this form; the form reads its result_ once it is
		// closed and then clears it.
		public SubForm dialog_;
		// Frames counted by the form itself.
		public int loopCounter_;
		// What the form ended with (Pop(result)); -1 while nothing was chosen.
		public int result_ = -1;

		// Soft labels: left, right, center, extra; the canvas shows those of the top form.
		public string[] softLabelTexts_ = new string[4];

		// Touch values of the types the form does not keep itself (type in the upper 16 bits).
		private readonly Dictionary<int, int> touchValues_ = new Dictionary<int, int>();

		public MyFormBase(int id) : base(id)
		{
		}

		// Shows the labels again: the forms above may have put their own on the canvas.
		public override bool Resume()
		{
			base.Resume();
			ShowSoftLabel();
			return true;
		}

		//------------------------------
		// 文言
		//------------------------------
		public static string LT(string key)
		{
			return Language.LT(key);
		}

		public static string LT(string key, object args)
		{
			return Language.LT(key, args);
		}

		public static bool Jp()
		{
			return Language.Japanese();
		}

		//------------------------------
		// フォーム
		//------------------------------
		// A message with only a close button; it is not kept in dialog_, so closing it changes
		// nothing.
		public bool Push(string text)
		{
			return Push(SubForm.MakeDialog(text));
		}

		// A question: buttons are tab-separated; the answer is dialog_.result_ (0 the first).
		public bool Push(string text, string buttons)
		{
			dialog_ = SubForm.MakeDialog(text, buttons);
			return Push(dialog_);
		}

		public bool Push(string text, string buttons, int option)
		{
			dialog_ = SubForm.MakeDialog(text, buttons, option);
			return Push(dialog_);
		}

		// Closes the form with result (read by the form that opened it as dialog_.result_).
		public bool Pop(int result)
		{
			result_ = result;
			return Pop();
		}

		// The main window is the form at the bottom of the stack (the scene being played).
		public virtual bool CheckMainWindow()
		{
			return formMan_.GetFormsNum() > 0 && formMan_.GetForm(0) == this;
		}

		//------------------------------
		// ソフトキーラベル
		//------------------------------
		public void SetSoftLabel(string left, string right)
		{
			SetSoftLabel(left, right, null, null);
		}

		public void SetSoftLabel(string left, string right, string center, string extra)
		{
			softLabelTexts_[0] = left;
			softLabelTexts_[1] = right;
			softLabelTexts_[2] = center;
			softLabelTexts_[3] = extra;
			// Only the top form shows its labels; the others keep them until they are resumed.
			if (Active())
			{
				ShowSoftLabel();
			}
		}

		// Indexes into AppData.softLabels_; -1 is no label.
		public void SetSoftLabel(int left, int right, int center, int extra)
		{
			SetSoftLabel(GetSoftLabelText(left), GetSoftLabelText(right), GetSoftLabelText(center), GetSoftLabelText(extra));
		}

		private static string GetSoftLabelText(int index)
		{
			if (index < 0) return null;
			return main.AppData.softLabels_[index];
		}

		private void ShowSoftLabel()
		{
			canvas_.SetSoftLabel(softLabelTexts_[0], softLabelTexts_[1], softLabelTexts_[2], softLabelTexts_[3]);
			canvas_.UpdateSoftLabel();
		}

		//------------------------------
		// タッチ
		//------------------------------
		// type is the touch value type in the upper 16 bits (the lower bits are dropped); a type
		// never set reads 0.
		public virtual int GetTouchValue(int type, int index)
		{
			int value;
			SecureInt[] setting = GetSetting(type, out int slot);
			if (setting != null)
			{
				return setting[slot];
			}
			if (touchValues_.TryGetValue((int)(type & 0xFFFF0000L), out value))
			{
				return value;
			}
			return 0;
		}

		public virtual void SetTouchValue(int type, int value)
		{
			SecureInt[] setting = GetSetting(type, out int slot);
			if (setting != null)
			{
				setting[slot] = value;
				return;
			}
			touchValues_[(int)(type & 0xFFFF0000L)] = value;
		}

		// Where a setting of the config screen (SubForm.CONFIG_VALUES) is kept: the quality (0x60000)
		// and the double speed (0x70000) in the game's save slots 8 and 9 that the game reads, the
		// others in the system data (ints 40 + the type's number). Null for any other type.
		private SecureInt[] GetSetting(int type, out int slot)
		{
			type = (int)(type & 0xFFFF0000L);
			slot = type == 0x60000 ? 8 : type == 0x70000 ? 9 : 40 + (type >> 16);
			if (System.Array.IndexOf(SubForm.CONFIG_VALUES, type) == -1)
			{
				return null;
			}
			return slot < 40 ? apdat_.save_.ints : apdat_.sysSave_.ints;
		}

		//------------------------------
		// 書式
		//------------------------------
		// value right-aligned in figures columns, padded with spaces (or pad).
		public static string Format(long value, int figures)
		{
			return Format(value, figures, ' ');
		}

		public static string Format(long value, int figures, char pad)
		{
			return StringUtil.FormatString(value.ToString(), figures, pad);
		}

		// 1234567 -> "1,234,567"
		public static string Comma(long value)
		{
			string digits = (value < 0 ? -value : value).ToString();
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			for (int i = 0; i < digits.Length; i++)
			{
				if (i > 0 && (digits.Length - i) % 3 == 0)
				{
					sb.Append(',');
				}
				sb.Append(digits[i]);
			}
			return (value < 0 ? "-" : "") + sb.ToString();
		}

		// Money: 1234567 -> "1,234,567円"
		public static string YEN(long value)
		{
			return LT("<0>円", Comma(value));
		}
	}
}
