/*
 * Computes a drawing depth for each game object in one of five lists (listId 0–4), using line
 * outlines registered before each run. Add stores each outline either as a flat "standing" row
 * that keeps only its center, or as a ZObjectExt with its full lines; Clear resets the counts but
 * keeps allocated entries for reuse. Execute orders the outlined objects pairwise through
 * ZObjectExt.GetFrontObject, fixes each one's depth inside its allowed range, then sorts and
 * spaces them. It then places every other game object against the first outline whose region holds
 * its point and writes the scaled result into index 2 of each AppData game object row. All state
 * is static and shared, so a list is filled with Clear and Add before Execute reads it.
 */
namespace main.zext
{
	using Config = kairo.common.cfg.Config;
	using JMath = java.lang.JMath;
	using JSystem = java.lang.JSystem;
	using Log = kairo.unity.util.Log;
	using Language = kairo.unity.util.Language;
	using Graphics = kairo.unity.ui.Graphics;
	using JTool = java.util.JTool;

	public class ZExtension
	{

		private ZExtension()
		{
		}

		/// <summary>
		/// Milliseconds spent in the last Execute; it is measured only when Config.DEBUG is set and
		/// otherwise stays 0.
		/// </summary>
		private static int time_;

		/// <summary>
		/// Per-list count of live entries in objects_; entries past the count are kept and reused
		/// by later Add calls.
		/// </summary>
		private static int[] objectSize_ = new int[5];

		private static ZObjectExt[][] objects_ = JTool.MakeArray<ZObjectExt[][]>(5, 0);

		/// <summary>
		/// Per-list count of live rows in parallels_; each row is {objectId, center x, center y}.
		/// </summary>
		private static int[] parallelSize_ = new int[5];

		private static int[][][] parallels_ = JTool.MakeArray<int[][][]>(5, 0);

		private static bool enable_ = true;

		/// <summary>
		/// Scratch buffer for the fixed-arity Add overloads, overwritten by every such call.
		/// </summary>
		private static int[] add_tmp = new int[8];

		/// <summary>
		/// Execute work buffers, sized to the game object count plus 5 and only ever grown:
		/// execute_refs is reused as the objectId-to-sorted-index map, execute_para maps objectId
		/// to a standing row, and execute_depth holds raw depths.
		/// </summary>
		private static int[] execute_refs = new int[0];

		private static int[] execute_para = new int[0];

		private static int[] execute_undecides = new int[0];

		private static float[] execute_depth = new float[0];



		public static void  Clear()
		{
			for (int i = 0; i < 5; i++)
			{
				Clear(i);
			}
		}

		/// <summary>
		/// Resets one list's counts and that list's ZHierarchy state.
		/// </summary>
		public static void  Clear(int listId)
		{
			objectSize_[listId] = 0;
			parallelSize_[listId] = 0;
			ZHierarchy.Clear(listId);
		}


		/// <summary>
		/// Packs a single segment (x1,y1)-(x2,y2) into the shared buffer.
		/// </summary>
		public static void  Add(int listId, int x, int y, int x1, int y1, int x2, int y2, int objectId)
		{
			add_tmp[0] = x1;
			add_tmp[1] = y1;
			add_tmp[2] = x2;
			add_tmp[3] = y2;
			Add(listId, x, y, add_tmp, 4, objectId);
		}



		/// <summary>
		/// Packs two segments, A then B, into the shared buffer.
		/// </summary>
		public static void  Add(int listId, int x, int y, int ax1, int ay1, int ax2, int ay2, int bx1, int by1, int bx2, int by2, int objectId)
		{
			add_tmp[0] = ax1;
			add_tmp[1] = ay1;
			add_tmp[2] = ax2;
			add_tmp[3] = ay2;
			add_tmp[4] = bx1;
			add_tmp[5] = by1;
			add_tmp[6] = bx2;
			add_tmp[7] = by2;
			Add(listId, x, y, add_tmp, 8, objectId);
		}



		public static void  Add(int listId, int x, int y, int[] lines, int objectId)
		{
			Add(listId, x, y, lines, lines.Length, objectId);
		}



		/// <summary>
		/// lines holds count ints as x,y pairs relative to (x, y); the call does nothing while
		/// disabled.
		/// </summary>
		public static void  Add(int listId, int x, int y, int[] lines, int count, int objectId)
		{

			if (!enable_)
			{
				return;
			}

			// 立ちオブジェクトかどうか
			int xMin = int.MaxValue;
			int xMax = int.MinValue;
			int yMin = int.MaxValue;
			int yMax = int.MinValue;
			// When count is 0 the bounds keep their sentinels, which are unequal, so the call
			// falls through to a normal object.
			for (int i = 0; i < count; i += 2)
			{
				if (lines[i] < xMin)
				{
					xMin = lines[i];
				}
				if (lines[i] > xMax)
				{
					xMax = lines[i];
				}
				if (lines[i + 1] < yMin)
				{
					yMin = lines[i + 1];
				}
				if (lines[i + 1] > yMax)
				{
					yMax = lines[i + 1];
				}
			}
			// If every point shares one x or one y, the outline has no area and only its center is
			// kept. Example: x=100, y=50 and lines {0,0,10,0} give yMin == yMax == 0 and the row
			// {objectId, 105, 50}.
			if (yMin == yMax || xMin == xMax)
			{
				// 立ちオブジェクトのため、パラメータリストに降格
				if (parallelSize_[listId] >= parallels_[listId].Length)
				{
					// Rows grow five at a time, and each new int[3] is preallocated so rows can be
					// written in place.
					int[][] tmps = new int[parallelSize_[listId] + 5][];
					JSystem.Arraycopy(parallels_[listId], 0, tmps, 0, parallels_[listId].Length);
					for (int i = parallels_[listId].Length; i < tmps.Length; i++)
					{
						tmps[i] = new int[3];
					}
					parallels_[listId] = tmps;
				}
				int[] parallel = parallels_[listId][parallelSize_[listId]];
				parallel[0] = objectId;

				parallel[1] = x + xMin + (xMax - xMin) / 2;
				parallel[2] = y + yMin + (yMax - yMin) / 2;

				parallelSize_[listId]++;
				return;
			}

			// Object entries grow one at a time; existing ZObjectExt instances are reinitialized
			// by Init after a Clear.
			if (objects_[listId].Length <= objectSize_[listId])
			{
				ZObjectExt[] tmps = new ZObjectExt[objects_[listId].Length + 1];
				JSystem.Arraycopy(objects_[listId], 0, tmps, 0, objects_[listId].Length);
				for (int i = objects_[listId].Length; i < tmps.Length; i++)
				{
					tmps[i] = new ZObjectExt();
				}
				objects_[listId] = tmps;
			}
			ZObjectExt zobject = objects_[listId][objectSize_[listId]];
			zobject.Init(x, y, lines, count, objectId);
			objectSize_[listId]++;

		}



		public static void  Execute(int listId)
		{
			Execute(listId, 0);
		}

		/// <summary>
		/// offsetDepth is added to every y before flattening. When disabled, only time_ is reset
		/// and AppData is left unchanged.
		/// </summary>
		public static void  Execute(int listId, int offsetDepth)
		{

			// デバッグ ON/OFF
			bool debug = false;

			time_ = 0;

			if (!enable_)
			{
				return;
			}

			long debugTime = 0;
			if (Config.DEBUG)
			{
				debugTime = JSystem.CurrentTimeMillis();
			}

			AppData appData = AppData.GetInstance();

			int gameObjectSize = appData.gameObjectSize_[listId];
			int[][] gameObjects = appData.gameObjects_[listId];

			int size = objectSize_[listId];
			ZObjectExt[] objects = objects_[listId];

			int parallelSize = parallelSize_[listId];
			int[][] parallels = parallels_[listId];

			int[] refs;
			// execute_para and execute_depth are reallocated only together with execute_refs, so
			// all three keep the same length of at least gameObjectSize.
			if (execute_refs.Length < gameObjectSize)
			{
				int length = gameObjectSize + 5;
				refs = execute_refs = new int[length];
				execute_para = new int[length];
				execute_depth = new float[length];
			}
			else
			{
				refs = execute_refs;
			}

			if (execute_undecides.Length < size)
			{
				execute_undecides = new int[size + 5];
			}

			for (int i = 0; i < size; i++)
			{
				ZObjectExt zobject = objects[i];

				// ラインデータを y と千し、平面化する
				for (int j = 0; j < zobject.lineNum_; j++)
				{
					// lines_ stores each segment as x1,y1,x2,y2; only the y values are shifted and
					// divided, in place. Example: y=1000 with offsetDepth 0 gives 5, and integer
					// division truncates toward zero.
					zobject.lines_[j * 4 + 1] = (zobject.lines_[j * 4 + 1] + offsetDepth) / 200;
					zobject.lines_[j * 4 + 3] = (zobject.lines_[j * 4 + 3] + offsetDepth) / 200;
				}

				zobject.Setup();
			}

			for (int i = 0; i < size; i++)
			{
				ZObjectExt zobject0 = objects[i];
				for (int i2 = i + 1; i2 < size; i2++)
				{
					ZObjectExt zobject1 = (ZObjectExt)objects[i2];

					int relation;

					// Relation 1 raises both bounds of zobject0 and 2 raises both of zobject1; any
					// other value raises only depthMax_ of both. After the loop, depthMin_ counts
					// settled results and depthMax_ counts settled plus open ones.
					relation = ZObjectExt.GetFrontObject(zobject0, zobject1);
					// 前後関係を判定し前後値をセット
					if (relation == 1)
					{
						// 中→前
						zobject0.depthMin_++;
						zobject0.depthMax_++;
					}
					else if (relation == 2)
					{
						// 中→後
						zobject1.depthMin_++;
						zobject1.depthMax_++;
					}
					else
					{
						// 前後→前後
						zobject0.depthMax_++;
						zobject1.depthMax_++;
					}

					// 関係参照オブジェクトの登録
					if (relation != -1)
					{
						// Pairs with relation other than -1 are recorded on both sides with the
						// other's index. A stored 0 later lifts this object's lower bound to the
						// neighbour's depth, and a 1 caps its upper bound; relations other than 1
						// and 2 store 1 on both sides.
						ZObjectExt convObject = zobject0;
						if (convObject.referNum_ >= convObject.refers_.Length)
						{
							convObject.refers_ = Util.ArrayExpand(convObject.refers_, convObject.referNum_ + 5);
							convObject.referRelation_ = Util.ArrayExpand(convObject.referRelation_, convObject.referNum_ + 5);
						}
						convObject.refers_[convObject.referNum_] = i2;
						convObject.referRelation_[convObject.referNum_] = (relation == 1) ? 0 : 1;
						convObject.referNum_++;

						convObject = zobject1;
						if (convObject.referNum_ >= convObject.refers_.Length)
						{
							convObject.refers_ = Util.ArrayExpand(convObject.refers_, convObject.referNum_ + 5);
							convObject.referRelation_ = Util.ArrayExpand(convObject.referRelation_, convObject.referNum_ + 5);
						}
						convObject.refers_[convObject.referNum_] = i;
						convObject.referRelation_[convObject.referNum_] = (relation == 2) ? 0 : 1;
						convObject.referNum_++;
					}
				}
			}

			// When debug is set, logs a size-by-size matrix of stored relations, labelled with
			// full-width letters, plus each object's range.
			if (debug)
			{
				int[][] referMatrix = JTool.MakeArray<int[][]>(size, size);
				Util.ArrayInit(referMatrix, -1);
				for (int i = 0; i < size; i++)
				{
					for (int j = 0; j < objects[i].referNum_; j++)
					{
						referMatrix[i][objects[i].refers_[j]] = objects[i].referRelation_[j];
					}
				}
				Log.Info("");
				string str = "　　";
				for (int i = 0; i < size; i++)
				{
					str += (char)('Ａ' + i);
				}
				Log.Info(str);
				for (int i = 0; i < size; i++)
				{
					str = "" + (char)('Ａ' + i) + "　";
					for (int j = 0; j < size; j++)
					{
						if (j == i)
						{
							str += Language.LT("＼", "");
						}
						else if (referMatrix[i][j] == -1)
						{
							str += Language.LT("？", "");
						}
						else if (referMatrix[i][j] == 1)
						{
							str += Language.LT("○", "");
						}
						else if (referMatrix[i][j] == 0)
						{
							str += Language.LT("×", "");
						}
					}
					str += " : " + objects[i].depthMin_ + " - " + objects[i].depthMax_;
					Log.Info(str);
				}
			}

			// オブジェクト整備
			// 確定していない前後をリストアップ
			int undecideSize = 0;
			int[] undecides = execute_undecides;
			// Objects whose range collapsed are fixed at that value; the rest are queued in index
			// order.
			for (int i = 0; i < size; i++)
			{
				if (objects[i].depthMin_ == objects[i].depthMax_)
				{
					objects[i].depth_ = objects[i].depthMin_;
					objects[i].depthFix_ = true;
				}
				else
				{
					undecides[undecideSize] = i;
					undecideSize++;
				}
			}
			for (int i = 0; i < undecideSize; i++)
			{
				ZObjectExt zobject = objects[undecides[i]];
				for (int j = 0; j < zobject.referNum_; j++)
				{
					if (objects[zobject.refers_[j]].depthFix_)
					{
						zobject.referDecides_++;
					}
				}
				// The share of fixed neighbours dominates and the count mostly breaks ties.
				// Example: 4 neighbours with 2 fixed gives 4 + 2*10000/4 = 5004.
				zobject.referValue_ = zobject.referNum_;
				if (zobject.referNum_ > 0)
				{
					zobject.referValue_ += zobject.referDecides_ * 10000 / zobject.referNum_;
				}
			}

			// 関係値の高い順序で前後値を確定
			while (undecideSize > 0)
			{

				// 羅列したオブジェクトから関係値の高い物を探す
				int tmpValue = objects[undecides[0]].referValue_;
				int targetIndex = 0;
				int i;
				// Each pass of the outer loop fixes exactly one object; the strict comparison
				// keeps the earliest queued object on ties.
				for (i = 1; i < undecideSize; i++)
				{
					if (tmpValue < objects[undecides[i]].referValue_)
					{
						tmpValue = objects[undecides[i]].referValue_;
						targetIndex = i;
					}
				}

				// 羅列リストから削除
				int targetObjectId = undecides[targetIndex];
				// Shifting keeps the remaining queue in its original order.
				for (i = targetIndex + 1; i < undecideSize; i++)
				{
					undecides[i - 1] = undecides[i];
				}
				undecideSize--;

				// オブジェクトをすっぽかしで前後値を確定
				ZObjectExt zobject = objects[targetObjectId];
				// The range is narrowed by each neighbour, using depth_ for fixed ones and
				// depthMin_ or depthMax_ for open ones.
				float min = zobject.depthMin_;
				float max = zobject.depthMax_;
				for (i = 0; i < zobject.referNum_; i++)
				{
					ZObjectExt otherObject = objects[zobject.refers_[i]];
					if (!otherObject.depthFix_)
					{
						if (zobject.referRelation_[i] == 0 && min <= otherObject.depthMin_)
						{
							min = otherObject.depthMin_;
						}
						if (zobject.referRelation_[i] == 1 && otherObject.depthMax_ < max)
						{
							max = otherObject.depthMax_;
						}
					}
					else
					{
						if (zobject.referRelation_[i] == 0 && min <= otherObject.depth_)
						{
							min = otherObject.depth_;
						}

						if (zobject.referRelation_[i] == 1 && otherObject.depth_ < max)
						{
							max = otherObject.depth_;
						}
					}
				}
				// Midpoint of the narrowed range. Example: min 2 and max 6 give 4. If min ends
				// above max, the result is still their average.
				zobject.depth_ = min + (max - min) / 2;
				zobject.depthFix_ = true;

				// 参照オブジェクトの関係値を更新
				for (i = 0; i < zobject.referNum_; i++)
				{
					ZObjectExt otherObject = objects[zobject.refers_[i]];
					// Only unfixed neighbours are rescored, which raises their priority for the
					// following passes.
					if (!otherObject.depthFix_)
					{
						otherObject.referDecides_++;
						otherObject.referValue_ = otherObject.referNum_;
						if (otherObject.referNum_ > 0)
						{
							otherObject.referValue_ += otherObject.referDecides_ * 10000 / otherObject.referNum_;
						}
					}
				}

			}

			if (debug)
			{

				int[][] referMatrix = JTool.MakeArray<int[][]>(size, size);
				Util.ArrayInit(referMatrix, -1);
				for (int i = 0; i < size; i++)
				{
					for (int j = 0; j < objects[i].referNum_; j++)
					{
						referMatrix[i][objects[i].refers_[j]] = objects[i].referRelation_[j];
					}
				}
				Log.Info("");
				string str = "　　";
				for (int i = 0; i < size; i++)
				{
					str += (char)('Ａ' + i);
				}
				Log.Info(str);
				for (int i = 0; i < size; i++)
				{
					str = "" + (char)('Ａ' + i) + "　";
					for (int j = 0; j < size; j++)
					{
						if (j == i)
						{
							str += Language.LT("＼", "");
						}
						else if (referMatrix[i][j] == -1)
						{
							str += Language.LT("？", "");
						}
						else if (referMatrix[i][j] == 1)
						{
							str += Language.LT("○", "");
						}
						else if (referMatrix[i][j] == 0)
						{
							str += Language.LT("×", "");
						}
					}
					str += " : " + objects[i].depth_ + " / " + objects[i].depthMin_ + " - " + objects[i].depthMax_;
					Log.Info(str);
				}

			}

			// 敷き詰め
			QuickSort(objects, 0, size - 1);

			// Objects are sorted by ascending depth_. Each distinct depth then becomes its sorted
			// index times 2,000,000, and values within 0.001 of the previous group's original
			// depth share its slot. Example: {1, 1, 3} becomes {0, 0, 4000000}.
			float oneOffset = 2000 * 1000;
			float oldValue = -1;
			float newValue = 0;
			for (int i = 0; i < size; i++)
			{
				ZObjectExt zobject = (ZObjectExt)objects[i];
				if (JMath.Abs(zobject.depth_ - oldValue) < 0.001f)
				{
					zobject.depth_ = newValue;
					continue;
				}
				oldValue = zobject.depth_;
				zobject.depth_ = newValue = i * oneOffset;
			}

			// 立ちオブジェクト追加
			int[] set = execute_para;
			// Both maps use -1 for absent ids, and every objectId must be below the buffer length.
			Util.ArrayInit(set, -1);
			for (int i = 0; i < parallelSize; i++)
			{
				set[parallels[i][0]] = i;
			}
			int[] boss = refs;
			Util.ArrayInit(boss, -1);
			for (int i = 0; i < size; i++)
			{
				boss[objects[i].objectId_] = i;
			}
			float[] depths = execute_depth;
			for (int i = 0; i < gameObjectSize; i++)
			{
				int[] gameObject = gameObjects[i];
				// Outlined objects take their spaced depth directly.
				if (boss[i] != -1)
				{
					depths[i] = objects[boss[i]].depth_;
				}
				else
				{
					// Other objects use gameObject[5] and gameObject[2] as x and y, or the
					// standing center when one was added for this id; y is then flattened like the
					// outline lines.
					int x = gameObject[5];
					int y = gameObject[2];
					if (set[i] != -1)
					{
						x = parallels[set[i]][1];
						y = parallels[set[i]][2];
					}
					y = (y + offsetDepth) / 200;

					// These combined coordinates are compared with the per-domain limits in
					// tvDomainsPoint_ for outlines with tvFit_ set.
					int point = x + y * 2;
					int point2 = y - x / 2;

					// ベースのdepthを求める
					depths[i] = size * oneOffset;
					// The default depth is one slot past the last outline. The scan runs in
					// ascending depth, and the first outline containing the point wins.
					for (int j = 0; j < size; j++)
					{
						ZObjectExt zobject = objects[j];
						// 衝突しているか判定
						bool hit = false;
						// Only outlines whose boundB_ reaches y are tested.
						if (zobject.boundB_ >= y)
						{
							if (zobject.tvFit_)
							{
								for (int k = 0; k < zobject.domainNum_; k++)
								{

									if (point <= zobject.tvDomainsPoint_[k * 2] && point2 <= zobject.tvDomainsPoint_[k * 2 + 1])
									{
										hit = true;
										break;
									}
								}
							}
							else
							{
								for (int k = 0; k < zobject.domainNum_; k++)
								{
									int ii = (ZObjectExt.DOMAIN_STRIDE * k);
									int dy = zobject.domains_[ii + ZObjectExt.DOMAIN_Y];
									int dly = zobject.domains_[ii + ZObjectExt.DOMAIN_LEFT_Y];
									// These are cross-product sign tests. The point must not be on
									// the negative side of the line from the domain point to its
									// left point, and not on the positive side of the line to its
									// right point.
									int check = x * (dy - dly) + zobject.domains_[ii + ZObjectExt.DOMAIN_X] * (dly - y) + zobject.domains_[ii + ZObjectExt.DOMAIN_LEFT_X] * (y - dy);
									if (check < 0)
									{
										continue;
									}
									dy = zobject.domains_[ii + ZObjectExt.DOMAIN_Y];
									int dry = zobject.domains_[ii + ZObjectExt.DOMAIN_RIGHT_Y];
									check = x * (dy - dry) + zobject.domains_[ii + ZObjectExt.DOMAIN_X] * (dry - y) + zobject.domains_[ii + ZObjectExt.DOMAIN_RIGHT_X] * (y - dy);
									if (check > 0)
									{
										continue;
									}
									hit = true;
									break;
								}
							}
						}
						if (hit)
						{
							depths[i] = zobject.depth_;
							break;
						}
					}
					// The depth moves half a slot forward, then the unflattened y plus offsetDepth
					// is added. Example: a matched depth of 4000000 with y 300 and offsetDepth 0
					// gives 3000300.
					depths[i] = depths[i] - oneOffset / 2 + (gameObject[2] + offsetDepth);
				}
			}
			float absMax = 0;
			for (int i = 0; i < gameObjectSize; i++)
			{
				float depth = depths[i];
				if (depth < 0)
				{
					depth = -depths[i];
				}
				if (depth > absMax)
				{
					absMax = depth;
				}
			}

			// error
			if (absMax == 0)
			{
				// Prevents division by zero; if all depths are 0, every output is 0.
				absMax = 1;
			}

			// The largest magnitude maps to 2^31, which the clamp turns into int.MaxValue.
			// Example: with absMax 4000000, a depth of 2000000 becomes 1073741824.
			float multi = 2147483648f / absMax;
			for (int i = 0; i < gameObjectSize; i++)
			{
				int pNo = 2;
				// Index 2 is overwritten, so it now holds the depth instead of the y read above.
				gameObjects[i][pNo] = (int)AppData.Clamp(depths[i] * multi, int.MinValue, int.MaxValue);
			}

			if (Config.DEBUG)
			{
				time_ = (int)(JSystem.CurrentTimeMillis() - debugTime);
			}

		}



		/// <summary>
		/// Recursive quicksort on depth_ over [i, j]. The pivot is the larger of a[i] and the first
		/// later element whose depth differs, and an all-equal or empty range returns untouched.
		/// The smaller of those two values ends up left and the pivot ends up right, so both halves
		/// are non-empty and the recursion always shrinks.
		/// </summary>
		static void  QuickSort(ZObjectExt[] a, int i, int j)
		{

			if (i == j)
			{
				return;
			}

			int k;

			int i2 = i + 1;
			while (i2 <= j)
			{
				if (a[i].depth_ != a[i2].depth_)
				{
					break;
				}
				i2++;
			}
			if (i2 > j)
			{
				k = -1;
			}
			else if (a[i].depth_ >= a[i2].depth_)
			{
				k = i;
			}
			else
			{
				k = i2;
			}

			if (k != -1)
			{
				int n = i;
				int m = j;
				float v = a[k].depth_;
				// After partitioning, [i, n-1] hold depths below v and [n, j] hold depths of at
				// least v.
				while (n <= m)
				{
					while (n <= j && a[n].depth_ < v)
					{
						n++;
					}
					while (m >= i && a[m].depth_ >= v)
					{
						m--;
					}
					if (n > m)
					{
						break;
					}
					var temp = a[n];
					a[n] = a[m];
					a[m] = temp;
					n++;
					m--;
				}
				i2 = n;
				QuickSort(a, i, i2 - 1);
				QuickSort(a, i2, j);
			}

		}

		/// <summary>
		/// Draws each live outline of all five lists, red when tvFit_ is set and yellow otherwise;
		/// after Execute the y values are the flattened ones.
		/// </summary>
		public static void  DrawDebug(Graphics g)
		{
			for (int i = 0; i < 5; i++)
			{
				for (int j = 0; j < objectSize_[i]; j++)
				{
					ZObjectExt zobject = objects_[i][j];
					g.SetColor(255, 0, 0);
					if (!zobject.tvFit_)
					{
						g.SetColor(255, 255, 0);
					}
					for (int k = 0; k < zobject.lineNum_; k++)
					{
						g.DrawLine(zobject.lines_[k * 4], zobject.lines_[k * 4 + 1], zobject.lines_[k * 4 + 2], zobject.lines_[k * 4 + 3], 1);
					}
				}
			}
		}
		/// <summary>
		/// Returns 0 unless Config.DEBUG is set.
		/// </summary>
		public static long GetExecuteTime()
		{
			return time_;
		}


		/// <summary>
		/// While disabled, Add drops its input and Execute returns early.
		/// </summary>
		public static void  SetEnable(bool enable)
		{
			enable_ = enable;
		}

		public static bool  IsEnable()
		{
			return enable_;
		}

	}

}
