namespace data
{
	using StreamUtil = kairo.unity.util.StreamUtil;
	using StringUtil = kairo.unity.util.StringUtil;
	using JInteger = java.lang.JInteger;
	using InputStream = java.io.InputStream;
	using OutputStream = java.io.OutputStream;

	/// <summary>
	/// 格納庫のフロアデータ
	/// </summary>
	public class FloorData : BaseData
	{

		/// <summary>
		///**************************************************************************
		/// 定数定義(データファイルフォーマット)
		/// *************************************************************************
		/// </summary>
		/// <summary>
		/// 初期フラグ:発見された
		/// </summary>
		public const int FLAG_INIT_FIND = 0x00000001;
		/// <summary>
		/// フラグ:ユニーク (手に入れた数だけ建てられる)
		/// </summary>
		public const int FLAG_UNIQUE = 0x00000002;
		/// <summary>
		/// フラグ:倉庫 (data_[0][0] 個のアイテムを置ける)
		/// </summary>
		public const int FLAG_STORE = 0x00000004;
		/// <summary>
		/// フラグ:初めて手に入れたときにすぐ建てる
		/// </summary>
		public const int FLAG_BUILD_AT_ONCE = 0x00000008;
		/// <summary>
		/// 状態:未発見
		/// </summary>
		public const int STATE_UNFINDED = 0;
		/// <summary>
		/// 状態:発見
		/// </summary>
		public const int STATE_FINDED = 1;
		/// <summary>
		///**************************************************************************
		/// クラス変数宣言
		/// *************************************************************************
		/// </summary>
		/// <summary>
		/// 名前
		/// </summary>
		public string name_;
		/// <summary>
		/// 画像 (resHangar_.seb の番号)
		/// </summary>
		public int seb_;
		/// <summary>
		/// フロアごとのパラメータ: [0] {倉庫に置ける数 (FLAG_STORE), 建設にかかる分, 建てる値段}
		/// </summary>
		public int[][] data_;
		///* 動的データ *///
		/// <summary>
		/// 状態
		/// </summary>
		public int state_;
		/// <summary>
		/// 持っている数 (ユニークフロア)
		/// </summary>
		public int haveNum_;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public FloorData()
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="src"> 情報ソース </param>
		public FloorData(string src)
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
			name_ = strs[c++];
			seb_ = JInteger.ParseInt(strs[c++]);
			data_ = main.Util.GetInt2Array(strs[c++]);
			flag_ = JInteger.ParseInt(strs[c++]);
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		public override void NewGame()
		{
			haveNum_ = 0;
			ChangeState(STATE_UNFINDED);
			if (this.Check(FLAG_INIT_FIND))
			{
				ChangeState(STATE_FINDED);
			}
		}

		/// <summary>
		/// 復元
		/// </summary>
		/// <param name="stream"> InputStream </param>
		public override void Deserialize(InputStream stream)
		{
			state_ = StreamUtil.ReadByte(stream);
			haveNum_ = StreamUtil.ReadInt(stream);
		}

		/// <summary>
		/// 保存
		/// </summary>
		/// <param name="os"> OutputStream </param>
		public override void Serialize(OutputStream os)
		{
			StreamUtil.WriteByte(os, state_);
			StreamUtil.WriteInt(os, haveNum_);
		}

		/// <summary>
		/// 状態の変更
		/// </summary>
		/// <param name="state"> 状態 </param>
		public void ChangeState(int state)
		{
			state_ = state;
		}

		/// <summary>
		/// 発見する
		/// </summary>
		public void Find()
		{
			Find(true);
		}

		/// <summary>
		/// 発見する. 手に入れた画面は呼び出し側が出す。
		/// </summary>
		/// <param name="popup"> ポップアップ表示するか </param>
		public void Find(bool popup)
		{
			ChangeState(STATE_FINDED);
		}

		/// <summary>
		/// ユニークフロアか否か
		/// </summary>
		public bool IsUnique()
		{
			return this.Check(FLAG_UNIQUE);
		}
	}

}
