namespace data
{
	using StringUtil = kairo.unity.util.StringUtil;
	using Seb = kairo.unity.ui.Seb;
	using JInteger = java.lang.JInteger;
	using System.Collections.Generic;

	/// <summary>
	/// 弾データ
	/// </summary>
	public class BulletData : BaseData
	{

		/// <summary>
		///**************************************************************************
		/// 定数定義(データファイルフォーマット)
		/// *************************************************************************
		/// </summary>
		/// <summary>
		/// 弾道 : 直進
		/// </summary>
		public const int TRAJECT_STRAIGHT = 0;
		/// <summary>
		/// 弾道 : 落下
		/// </summary>
		public const int TRAJECT_FALL = 1;
		/// <summary>
		/// 弾道 : 直撃
		/// </summary>
		public const int TRAJECT_MISSILE = 2;
		/// <summary>
		/// 弾道 : 放物
		/// </summary>
		public const int TRAJECT_HIGH = 3;
		/// <summary>
		/// 弾道 : ホーミング
		/// </summary>
		public const int TRAJECT_HOMING = 4;
		/// <summary>
		/// 弾道 : ロケット
		/// </summary>
		public const int TRAJECT_ROCKET = 5;
		/// <summary>
		/// 弾道 : 垂直落下
		/// </summary>
		public const int TRAJECT_VERTICAL_FALL = 6;
		/// <summary>
		/// 着弾エフェクトの大きさ : 小
		/// </summary>
		public const int SIZE_SMALL = 0;
		/// <summary>
		/// 着弾エフェクトの大きさ : 中
		/// </summary>
		public const int SIZE_MIDDLE = 1;
		/// <summary>
		/// 着弾エフェクトの大きさ : 大
		/// </summary>
		public const int SIZE_LARGE = 2;
		/// <summary>
		/// 着弾エフェクトの大きさ : 特大
		/// </summary>
		public const int SIZE_XLARGE = 3;
		/// <summary>
		/// フラグ : フレシェット弾
		/// </summary>
		public const int FLAG_FLECHETTE = 0x00000001;
		/// <summary>
		/// フラグ : クラスター弾
		/// </summary>
		public const int FLAG_CLUSTER = 0x00000002;
		/// <summary>
		/// フラグ : レーザー
		/// </summary>
		public const int FLAG_LASER = 0x00000004;
		/// <summary>
		/// 落下の速さ限界値
		/// </summary>
		public const int FALL_SPEED_MAX = 30;
		/// <summary>
		///**************************************************************************
		/// クラス変数宣言
		/// *************************************************************************
		/// </summary>
		/// <summary>
		/// 参照データ
		/// </summary>
		public static main.AppData apdat_;
		/// <summary>
		///**************************************************************************
		/// クラス変数宣言
		/// *************************************************************************
		/// </summary>
		/// <summary>
		/// 弾名
		/// </summary>
		public string name_;
		/// <summary>
		/// 弾道
		/// </summary>
		public int trajectory_;
		/// <summary>
		/// 属性
		/// </summary>
		public int attribute_;
		/// <summary>
		/// 着弾サイズ
		/// </summary>
		public int hitSize_;
		/// <summary>
		/// 着弾爆発
		/// </summary>
		public bool hitExplosion_;
		/// <summary>
		/// 着弾実体
		/// </summary>
		public bool hitReal_;
		/// <summary>
		/// ランダム弾時の弾
		/// </summary>
		public bool hitRandomShot_;
		/// <summary>
		/// 着弾時のＳＥ
		/// </summary>
		public int hitExplodeSe_;
		/// <summary>
		/// 着弾時のエフェクト
		/// </summary>
		public int[][][] hitExplodeEffect_;
		/// <summary>
		/// 着弾時の衝撃
		/// </summary>
		public int hitStruckDelay_;
		/// <summary>
		/// 着弾時のＳＥ
		/// </summary>
		public int hitStruckSe_;
		/// <summary>
		/// 着弾時のエフェクト
		/// </summary>
		public int[][][] hitStruckEffect_;
		/// <summary>
		/// 着弾時の振動
		/// </summary>
		public int hitStruckShock_;
		/// <summary>
		/// 着弾時の貫通して飛ぶ
		/// </summary>
		public bool hitStruckPierce_;
		/// <summary>
		/// 弾画像
		/// </summary>
		public int sebNo_;
		/// <summary>
		/// 弾画像 : フレーム数
		/// </summary>
		public int frame_;
		/// <summary>
		/// 弾画像 : 角度回転
		/// </summary>
		public bool isRotate_;
		/// <summary>
		/// 弾画像 : 角度回転の基本角度
		/// </summary>
		public int baseAngle_;
		/// <summary>
		/// 基本性能 : 速さ
		/// </summary>
		public int speed_;
		/// <summary>
		/// 基本性能 : 強度
		/// </summary>
		public int reaction_;
		/// <summary>
		/// 基本性能 : オフセット
		/// </summary>
		public int offset_;
		/// <summary>
		/// 属性値 : 増減
		/// </summary>
		public int[][] enchantRatio_;
		/// <summary>
		/// 発射時のＳＥ
		/// </summary>
		public int shotSe_;
		/// <summary>
		/// 発射時のＳＥの発生時間
		/// </summary>
		public int shotSeDelay_;
		/// <summary>
		/// 噴射エフェクト
		/// </summary>
		public int thrustEffect_;
		/// <summary>
		/// 噴射エフェクト : 加速
		/// </summary>
		public bool thrustAccel_;
		/// <summary>
		/// 弾の軌跡
		/// </summary>
		public int[][][] locusEffect_;
		/// <summary>
		/// 弾の軌跡 : 発生時間
		/// </summary>
		public int locusInterval_;
		/// <summary>
		/// 弾の軌跡 : 減衰時間
		/// </summary>
		public int locusOffset_;
		/// <summary>
		/// 弾の効果
		/// </summary>
		public int attrEffectType_;
		/// <summary>
		/// 弾の効果 : 関連属性値
		/// </summary>
		public int[] attrEffectParam_;
		/// <summary>
		/// 弾の効果 : 関連属性ＩＤ
		/// </summary>
		public int[] attrEffectId_;
		/// <summary>
		/// テキスト
		/// </summary>
		public string text_;
		/// <summary>
		/// データビット
		/// </summary>
		public int[][] data_;
		/// <summary>
		/// 弾画像サイズ
		/// </summary>
		public int[] rect_;
		/// <summary>
		/// 噴射エフェクトのポイント
		/// </summary>
		public int[][][] thrustPoints_;

		/// <summary>
		/// データ生成.
		/// 出現データ
		/// </summary>
		public BulletData()
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="no">
		///            番号 </param>
		/// <param name="src">
		///            情報ソース </param>
		public BulletData(int no, string src)
		{
			// The reference data is fetched once and shared across bullets.
			if ((object) apdat_ == null)
			{
				apdat_ = main.AppData.GetInstance();
			}
			id_ = no;
			this.Load(src);
		}

		/// <summary>
		/// 着弾時の振動のデフォルトリスト
		/// </summary>
		private static readonly int[] SHOCK_OF_SIZE = new int[]{4,8,12,16};

		/// <summary>
		/// 代入処理
		/// </summary>
		/// <param name="src">
		///            代入ソース </param>
		public void Load(string src)
		{

			// Columns are read in strict file order; every field after a change must shift with
			// it.
			int c = 0;

			string[] strs = StringUtil.Split(src, "\t");
			name_ = strs[c++];
			trajectory_ = JInteger.ParseInt(strs[c++]);
			attribute_ = JInteger.ParseInt(strs[c++]);
			hitSize_ = JInteger.ParseInt(strs[c++]);
			hitExplosion_ = JInteger.ParseInt(strs[c++]) == 1;
			hitReal_ = JInteger.ParseInt(strs[c++]) == 1;
			hitRandomShot_ = JInteger.ParseInt(strs[c++]) == 1;
			hitExplodeSe_ = JInteger.ParseInt(strs[c++]);
			hitExplodeEffect_ = main.Util.GetInt3Array(strs[c++]);
			hitStruckDelay_ = JInteger.ParseInt(strs[c++]);
			hitStruckSe_ = JInteger.ParseInt(strs[c++]);
			hitStruckEffect_ = main.Util.GetInt3Array(strs[c++]);
			hitStruckShock_ = JInteger.ParseInt(strs[c++]);
			hitStruckPierce_ = JInteger.ParseInt(strs[c++]) == 1;
			sebNo_ = JInteger.ParseInt(strs[c++]);
			frame_ = JInteger.ParseInt(strs[c++]);
			isRotate_ = JInteger.ParseInt(strs[c++]) == 1;
			baseAngle_ = JInteger.ParseInt(strs[c++]);
			speed_ = JInteger.ParseInt(strs[c++]);
			reaction_ = JInteger.ParseInt(strs[c++]);
			offset_ = JInteger.ParseInt(strs[c++]);
			enchantRatio_ = main.Util.GetInt2Array(strs[c++]);
			shotSe_ = JInteger.ParseInt(strs[c++]);
			shotSeDelay_ = JInteger.ParseInt(strs[c++]);
			thrustEffect_ = JInteger.ParseInt(strs[c++]);
			thrustAccel_ = JInteger.ParseInt(strs[c++]) == 1;
			locusEffect_ = main.Util.GetInt3Array(strs[c++]);
			locusInterval_ = JInteger.ParseInt(strs[c++]);
			locusOffset_ = JInteger.ParseInt(strs[c++]);
			attrEffectType_ = JInteger.ParseInt(strs[c++]);
			attrEffectParam_ = main.Util.GetIntArray(strs[c++]);
			attrEffectId_ = main.Util.GetIntArray(strs[c++]);
			text_ = strs[c++];
			data_ = main.Util.GetInt2Array(strs[c++]);
			flag_ = JInteger.ParseInt(strs[c++]);
		}

		/// <summary>
		/// 生成更新
		/// </summary>
		public override void NewGame()
		{
			Seb seb = GetSeb();
			int maxFrame = seb.GetMaxFrame();

			// A preset hit area for this image takes priority; otherwise the first frame's sprite
			// bounds are used.
			if (0 < apdat_.resBulletDomains_[sebNo_].Length)
			{
				rect_ = main.Util.ArrayCopy(apdat_.resBulletDomains_[sebNo_][0]);
			}
			else
			{
				short[] r = seb.GetBoundingRect(0);
				rect_ = new int[]{r[0],r[1],r[2],r[3]};
			}

			// -1 means the shake is derived from the hit size: size 0 to 3 gives 4, 8, 12 or 16. A
			// size outside 0 to 3 throws.
			if (hitStruckShock_ == -1)
			{
				hitStruckShock_ = SHOCK_OF_SIZE[hitSize_];
			}

			// One list of thrust points per animation frame, taken from the sprites marked -10.
			thrustPoints_ = new int[maxFrame][][];
			for (int j = 0; j < maxFrame; j++)
			{
				List<int[]> v = new List<int[]>();
				int[][] spd = seb.GetSprites(j);
				// The facing starts at -1 and switches to 1 once any sprite with a value of 0 or
				// more is seen, so it applies to the -10 sprites that follow.
				int flip = -1;

				for (int i = 0; i < spd.Length; i++)
				{
					if (spd[i][1] >= 0)
					{
						flip = 1;
					}
					if (spd[i][1] == -10)
					{
						v.Add(new int[]{spd[i][6],spd[i][7],flip});
					}
				}
				// Frames with no thrust point get a single default at the origin, so every frame
				// has at least one entry.
				if (v.Count == 0)
				{
					v.Add(new int[]{0,0,-1});
				}
				thrustPoints_[j] = new int[v.Count][];
				for (int i = 0; i < v.Count; i++)
				{
					thrustPoints_[j][i] = v[i];
				}

				/* 色々噴射口の優先順位を逆順にする. */
				int n = 1;
				// Forward-facing points are numbered 1, 2, ... in sprite order.
				for (int i = 0; i < thrustPoints_[j].Length; i++)
				{
					if (thrustPoints_[j][i][2] > 0)
					{
						thrustPoints_[j][i][2] = n++;
					}
				}
				// Backward-facing points are numbered -1, -2, ... from the last sprite back, so
				// their priority is reversed.
				n = -1;
				for (int i = thrustPoints_[j].Length - 1; i >= 0; i--)
				{
					if (thrustPoints_[j][i][2] < 0)
					{
						thrustPoints_[j][i][2] = n--;
					}
				}
			}
		}

		/// <summary>
		/// SebIOの取得
		/// </summary>
		/// <returns> SebIO </returns>
		public Seb GetSeb()
		{
			return apdat_.resBullet_.seb[sebNo_];
		}
	}

}
