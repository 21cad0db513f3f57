namespace data
{
	using InputStream = java.io.InputStream;
	using OutputStream = java.io.OutputStream;

	/// <summary>
	/// 全データテーブルの基本クラス
	/// </summary>
	public class BaseData
	{
		/// <summary>
		/// ID
		/// </summary>
		public int id_;
		/// <summary>
		/// 初期フラグ
		/// </summary>
		public int flag_;

		/// <summary>
		/// フラグの確認
		/// </summary>
		public bool Check(int flag)
		{
			return (flag_ & flag) != 0;
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		public virtual void NewGame()
		{
		}

		/// <summary>
		/// 保存
		/// </summary>
		public virtual void Serialize(OutputStream os)
		{
		}

		/// <summary>
		/// 復元
		/// </summary>
		public virtual void Deserialize(InputStream stream)
		{
		}

		/// <summary>
		/// 発見チェックのタイミング
		/// </summary>
		public virtual int GetTiming()
		{
			return 0;
		}

		/// <summary>
		/// 発見条件を満たせば発見する
		/// </summary>
		public virtual bool CheckTerm()
		{
			return false;
		}

		/// <summary>
		/// 未発見か否か
		/// </summary>
		public virtual bool CheckNotFind()
		{
			return false;
		}
	}
}
