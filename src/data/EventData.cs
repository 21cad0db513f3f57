namespace data
{
	using StringUtil = kairo.unity.util.StringUtil;
	using JInteger = java.lang.JInteger;
	using List = System.Collections.Generic.List<int[]>;
	using StringBuilder = System.Text.StringBuilder;

	/// <summary>
	/// イベントデータ
	/// </summary>
	public class EventData : BaseData
	{
		/// <summary>
		///**************************************************************************
		/// 定数定義(スクリプト書式)
		/// *************************************************************************
		/// </summary>
		/// <summary>
		/// コマンドの区切り
		/// </summary>
		private const char SCRIPT_LINE = '/';
		/// <summary>
		/// 値の区切り
		/// </summary>
		private const char SCRIPT_VALUE = ',';
		/// <summary>
		/// 文字列の囲み ("..." は文字列テーブルの番号になる。"" は " 一文字)
		/// </summary>
		private const char SCRIPT_QUOTE = '"';
		/// <summary>
		/// 整数引数の参照 ($n は実行時に argi[n] に置き換わる)
		/// </summary>
		private const char SCRIPT_ARGUMENT = '$';
		/// <summary>
		/// 整数引数の参照の数 (ExecuteScript は int.MinValue + 99 までを参照とみなす)
		/// </summary>
		private const int SCRIPT_ARGUMENT_MAX = 100;

		/// <summary>
		///**************************************************************************
		/// クラス変数宣言
		/// *************************************************************************
		/// </summary>
		/// <summary>
		/// スクリプト中の文字列 (スクリプトには番号で入る)
		/// </summary>
		public static string[] stringTable_ = new string[0];

		/// <summary>
		/// 実行スクリプト
		/// </summary>
		public int[][] execsScript_;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public EventData()
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="src"> 情報ソース </param>
		public EventData(string src)
		{
			this.Load(src);
		}

		/// <summary>
		/// 代入処理
		/// </summary>
		/// <param name="src">
		///            代入ソース </param>
		public void Load(string src)
		{
			int c = 0;

			string[] strs = StringUtil.Split(src, "\t");
			id_ = JInteger.ParseInt(strs[c++]);
			execsScript_ = ReadScript(strs[c++]);
		}

		/// <summary>
		/// スクリプトの読み込み.
		/// "1,20/5,3,"text"" のように、コマンドを / で、値を , で区切る (main.Util.GetInt2Array と同じ書式)。
		/// 値には整数のほか、"..." (文字列テーブルに登録してその番号) と $n (整数引数の参照) が書ける。
		/// 空の列は空のスクリプトになる。
		/// </summary>
		/// <param name="src"> スクリプトの文字列 </param>
		/// <returns> スクリプト </returns>
		public static int[][] ReadScript(string src)
		{
			List lines = new List();
			if (src == null || src.Trim().Length == 0)
			{
				return lines.ToArray();
			}

			System.Collections.Generic.List<int> values = new System.Collections.Generic.List<int>();
			StringBuilder token = new StringBuilder();
			bool quoted = false;
			bool isString = false;
			int i = 0;
			while (true)
			{
				char ch = (i < src.Length) ? src[i] : SCRIPT_LINE;
				i++;

				if (quoted)
				{
					if (i > src.Length)
					{
						throw new System.FormatException("ReadScript: unclosed string in \"" + src + "\"");
					}
					if (ch == SCRIPT_QUOTE)
					{
						// "" は " 一文字
						if (i < src.Length && src[i] == SCRIPT_QUOTE)
						{
							token.Append(SCRIPT_QUOTE);
							i++;
						}
						else
						{
							quoted = false;
						}
					}
					else
					{
						token.Append(ch);
					}
					continue;
				}

				if (ch == SCRIPT_QUOTE)
				{
					if (isString || token.ToString().Trim().Length > 0)
					{
						throw new System.FormatException("ReadScript: misplaced quote in \"" + src + "\"");
					}
					quoted = true;
					isString = true;
					token.Length = 0;
				}
				else if (ch == SCRIPT_VALUE || ch == SCRIPT_LINE)
				{
					// 値のないコマンドは空の配列 (GetInt2Array と同じ)
					bool emptyLine = (ch == SCRIPT_LINE && values.Count == 0 && !isString && token.ToString().Trim().Length == 0);
					if (!emptyLine)
					{
						values.Add(ReadValue(token.ToString(), isString, src));
					}
					token.Length = 0;
					isString = false;
					if (ch == SCRIPT_LINE)
					{
						lines.Add(values.ToArray());
						values.Clear();
						if (i > src.Length)
						{
							break;
						}
					}
				}
				else if (isString)
				{
					// 閉じた文字列の後ろは空白だけ
					if (ch != ' ')
					{
						throw new System.FormatException("ReadScript: text after a string in \"" + src + "\"");
					}
				}
				else
				{
					token.Append(ch);
				}
			}
			return lines.ToArray();
		}

		/// <summary>
		/// スクリプトの値ひとつ
		/// </summary>
		private static int ReadValue(string token, bool isString, string src)
		{
			if (isString)
			{
				return AddString(token);
			}
			string s = token.Trim();
			if (s.Length > 1 && s[0] == SCRIPT_ARGUMENT)
			{
				int index = JInteger.ParseInt(s.Substring(1));
				if (index < 0 || index >= SCRIPT_ARGUMENT_MAX)
				{
					throw new System.FormatException("ReadScript: argument " + s + " out of range in \"" + src + "\"");
				}
				return int.MinValue + index;
			}
			return JInteger.ParseInt(s);
		}

		/// <summary>
		/// 文字列テーブルに登録する (同じ文字列は同じ番号)
		/// </summary>
		/// <param name="str"> 文字列 </param>
		/// <returns> 番号 </returns>
		private static int AddString(string str)
		{
			for (int i = 0; i < stringTable_.Length; i++)
			{
				if (stringTable_[i] == str)
				{
					return i;
				}
			}
			string[] table = new string[stringTable_.Length + 1];
			System.Array.Copy(stringTable_, table, stringTable_.Length);
			table[stringTable_.Length] = str;
			stringTable_ = table;
			return stringTable_.Length - 1;
		}
	}

}
