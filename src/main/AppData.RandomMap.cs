/*
 * Helpers on the shared application data: a weighted random pick of a reward item by rank, a
 * random lane-map generator, play-point totals computed from save data, gradient box drawing, a
 * form lookup, marking sprite images as used or unused, swapping image resource sets between
 * adventure and other scenes, string sharing, and loading shape data. The map generator works on a
 * grid where even rows are lanes and odd rows hold the links between them. It calls MakeDistMap
 * repeatedly to measure reachability from the start cell, and it returns null whenever a check
 * fails. All the drawing helpers go through FillRect, which paints a vertical gradient band by
 * band. Several methods keep state in fields of the class: a reused details array, a static string
 * table, and holders for images, shapes and resource sets.
 */
using game;
using kairo.unity.io;
using kairo.unity.form;
using System;
using java.io;
using kairo.unity.native;
using kairo.unity.ui;
using kairo.unity.util;
using java.util;
using java.lang;
using data;
using kairo.unity;

namespace main
{
	public partial class AppData : SaveRecorder
	{
		/// <summary>
		/// ラップ品生成
		/// </summary>
		/// <param name="rank">ランク</param>
		public DataPack MakeCashBoxItem(int rank)
		{
			// Picks one row of the rank's table by weight and builds the item that row names. rank
			// is an index from 0 to 4, so 0 reads the first table, labeled rank 1. Returns null
			// when MakeRandomItem gives no item.
			DataPack pack = null;
			// The loop body ends with an unconditional break, so it runs one time.
			for (int z = 0; z < 1000; z++)
			{
				// Each row reads {type passed to MakeRandomItem, weight, quality flag, minimum
				// quality, maximum quality, amount percent}. Missing trailing columns default to
				// 0, 0, 0 and 100. A row with weight 0 is never chosen.
				int[][][] tbl = new int[][][] { 
					new int[][] {   // ランク1
						new int[] { -3,   0}, new int[] { -9, 5 }, new int[] { -10,  0,0 },                new int[] { -2,  0,0,0,0 },                new int[] { -4,   0,0,0,0 },                new int[] { -6, 75,0,0,0, 50 }, new int[] { -7, 20,0,0,0, 50 }, new int[] { -8,  0,0,0,0, 50 }
					},
					new int[][] {   // ランク2
						new int[] { -3,   5}, new int[] { -9, 5 }, new int[] { -10, 20,0 },                new int[] { -2, 40,0,0,1 },                new int[] { -4,   0,0,0,0 },                new int[] { -6,  0,0,0,0, 100 }, new int[] { -7, 20,0,0,0,100 }, new int[] { -8,  0,0,0,0, 50 }
					},
					new int[][] {   // ランク3
						new int[] { -3,  25}, new int[] { -9, 5 }, new int[] { -10,  0,0 },                new int[] { -2, 25,0,0,1 },                new int[] { -4, 40,0,0,1 },                new int[] { -6,  0,0,0,0, 200 }, new int[] { -7,  5,0,0,0,200 }, new int[] { -8,  0,0,0,0, 50 }
					},
					new int[][] {   // ランク4
						new int[] { -3,  20}, new int[] { -9, 5 }, new int[] { -10, 20,1 },                new int[] { -2, 20,0,1,2 },                new int[] { -4, 30,0,1,3 },                new int[] { -6,  0,0,0,0, 300 }, new int[] { -7,  5,0,0,0,300 }, new int[] { -8,  0,0,0,0,300 }
					},
					new int[][] {   // ランク5
						new int[] { -3,   0}, new int[] { -9, 0 }, new int[] { -10, 20,1 },                new int[] { -2, 40,1,1,2 },                new int[] { -4, 40,1,1,3 },                new int[] { -6,  0,0,0,0, 400 }, new int[] { -7,  0,0,0,0, 400 }, new int[] { -8,  0,0,0,0,400 }
					},
				};
				// Total weight of the rank's rows; the first table sums to 100 and the second to
				// 90.
				int sum = 0;
				for (int i = 0; i < tbl[rank].Length; i++)
				{
					sum += tbl[rank][i][1];
				}
				// Weighted draw by running total. With the first table's weights
				// 0,5,0,0,0,75,20,0, a t of 3 selects the type -9 row, 50 selects the type -6 row
				// and 90 selects the type -7 row.
				int t = Util.Random(sum);
				sum = 0;
				for (int i = 0; i < tbl[rank].Length; i++)
				{
					int[] row = tbl[rank][i];
					sum += row[1];
					if (t < sum)
					{
						int type = row[0];
						// Two-entry rows get a quality range of 0 to 0 and keep 100 percent of the
						// amount.
						int quality = row.Length >= 3 ? row[2] : 0;
						int quaMin = row.Length >= 4 ? row[3] : 0;
						int quaMax = row.Length >= 5 ? row[4] : 0;
						int count = row.Length >= 6 ? row[5] : 100;
						// The third column only matters as a flag: any value above 0 is passed as
						// true.
						pack = MakeRandomItem(type, 1, -1, quality > 0, null);
						if (pack == null) break;
						// Amounts of 1 are left alone. Larger amounts are scaled by the percent
						// and floored at 1, so 300 at 50 percent becomes 150, and 3 at 20 percent
						// becomes 1 instead of 0.
						if (pack.opt_[0] > 1)
						{
							pack.opt_[0] = ClampMin(pack.opt_[0] * count / 100, 1);
						}
						// Type 10 packs hold an Item and type 0 packs hold Parts. Both get their
						// quality clamped into the row's range; other types keep theirs.
						if (pack.type_ == 10)
						{
							Item item = pack.GetItem();
							if (item.GetQuality() < quaMin)
							{
								item.SetQuality(quaMin);
							}
							else if (item.GetQuality() > quaMax)
							{
								item.SetQuality(quaMax);
							}
							if (item.GetCategoryId() == 5)
							{
								// Category 5 amounts are rounded down to a multiple of 50, so 180
								// becomes 150.
								pack.opt_[0] = (pack.opt_[0] / 50) * 50;
							}
						}
						else if (pack.type_ == 0)
						{
							Parts parts = pack.GetParts();
							if (parts.quality_ < quaMin)
							{
								parts.SetQuality(quaMin);
							}
							else if (parts.quality_ > quaMax)
							{
								parts.SetQuality(quaMax);
							}
						}
						break;
					}
				}
				break;
			}
			return (pack);
		}
		/// <summary>
		/// ランダムマップ作成
		/// </summary>
		/// <param name="info">情報取得用[0:距離][1:セル数]</param>
		public int[][] CreateRandomMap(int width, int height, int topography, int[] info)
		{
			// Cell codes are -1 for empty, 0 for path, 1 for start and 2 for end. Any failed check
			// returns null, and info, when given, is written only for an accepted map.
			int NULL = -1;
			int CELL_OK = 0;
			int CELL_S = 1;
			int CELL_E = 2;

			/* マップを作る */
			int[][] map = JTool.MakeArray<int[][]>(height, width);
			Util.ArrayInit(map, NULL);
			// xmin is simply the width; every column loop runs up to it.
			int xmin = width;
			int ymax = (height + 1) / 2;
			int[] cntAry = new int[height];

			/* 確定するセルを配置する */
			// 横幅分マップを作成
			for (int x = 0; x < xmin; x++)
			{
				// First pass. n starts at 1 and gains one each time Util.Random(6) returns 0, or
				// Util.Random(10) for other terrain. There is one such try per even row from row
				// 2.
				int n = 1;
				// 何セルあるか決める
				for (int y = 2; y < height; y += 2)
				{
					if (topography == TOPOGRAPHY_STRAIGHT)
					{
						if (Util.Random(6) == 0)
						{
							n++;
						}
					}
					else
					{
						if (Util.Random(10) == 0)
						{
							n++;
						}
					}
				}
				if (x == 0)
				{
					// Column 0 gets exactly one cell. The second pass starts at column 1, so this
					// stays the only start candidate.
					n = 1;
				}
				int[] cell = new int[height];
				// 確定するセルを配置する
				for (int y = 0; y < height; y++)
				{
					if (y % 2 == 1)
					{
						continue;
					}
					// cnt2 is how far the lane in row y already runs to the left, capped at 10. A
					// column also counts when the one before it is filled, so a one-cell gap does
					// not end the run.
					int cnt2 = 0;
					for (int x2 = x - 1; x2 >= 0 && cnt2 < 10; x2--)
					{
						if (map[y][x2] != NULL || (0 <= x2 - 1 && map[y][x2 - 1] != NULL))
						{
							cnt2++;
						}
						else
						{
							break;
						}
					}
					// Row weights default to 100. Normal terrain stops extending runs of 6 or
					// more, and curve terrain stops runs of 2 or more. Straight terrain favours
					// continuing: a run of 5 weighs 1000 and a run of 9 weighs 1000-2*250 = 500.
					// Odd rows keep weight 0, so cells land only on even rows.
					cell[y] = 100;
					if (topography == TOPOGRAPHY_NORMAL && cnt2 >= 6)
					{
						cell[y] = 0;
					}
					if (topography == TOPOGRAPHY_CURVE && cnt2 >= 2)
					{
						cell[y] = 0;
					}
					if (topography == TOPOGRAPHY_STRAIGHT)
					{
						if (1 <= cnt2 && cnt2 <= 7)
						{
							cell[y] = 1000;
						}
						if (7 < cnt2)
						{
							cell[y] = 1000 - (cnt2 - 7) * 250;
						}
					}
				}
				// Draws up to n distinct rows by weight, zeroing each picked row. It stops early
				// once all weights are 0, and a column left with no cell rejects the map.
				Vector v = new Vector();
				for (int z = 0; z < n; z++)
				{
					int sum = 0;
					for (int y = 0; y < cell.Length; y++)
					{
						sum += cell[y];
					}
					if (sum <= 0)
					{
						break;
					}
					int rnd = Util.Random(sum);
					sum = 0;
					int index = -1;
					for (int y = 0; y < cell.Length; y++)
					{
						sum += cell[y];
						if (rnd < sum)
						{
							index = y;
							break;
						}
					}
					if (index == -1)
					{
						break;
					}
					cell[index] = 0;
					map[index][x] = CELL_OK;
					v.AddElement(new JInteger(index));
				}
				if (v.Size() == 0)
				{
					return null;
				}
			}

			/* つながるように補完する */
			for (int x = 1; x < xmin; x++)
			{
				/* セルを補完する */
				Vector vCell = new Vector();
				// Second pass. For each column from 1, candidate fills (arrays of rows) and their
				// weights are collected in step in vCell and vRate, then one candidate is applied
				// so that lanes and links join up.
				Vector vRate = new Vector();
				for (int y = 0; y < height; y += 2)
				{
					// A single-cell candidate bridges a one-column gap between filled left and
					// right neighbours. Alternatively, when Util.Random(2) returns 0, it names a
					// cell that is already set beside a filled left cell, and filling that changes
					// nothing.
					if (0 <= x - 1 && map[y][x - 1] != NULL && x + 1 < xmin && map[y][x + 1] != NULL
						|| 0 <= x - 1 && map[y][x - 1] != NULL && map[y][x] != NULL && Util.Random(2) == 0)
					{
						// 頭を補完する
						int rate = 100;
						// cnt is the length of the lane through (x, y) on both sides, not counting
						// x itself.
						int cnt = 0;
						for (int x2 = x - 1; x2 >= 0; x2--)
						{
							if (map[y][x2] != NULL)
							{
								cnt++;
							}
							else
							{
								break;
							}
						}
						for (int x2 = x + 1; x2 < xmin; x2++)
						{
							if (map[y][x2] != NULL)
							{
								cnt++;
							}
							else
							{
								break;
							}
						}
						// Same weighting idea as the first pass, but on the combined run. Normal
						// terrain at cnt 7 gives 100-35 = 65, and at cnt 9 gives -5, which drops
						// the candidate. Straight terrain gives short runs 200.
						if (topography == TOPOGRAPHY_NORMAL && cnt >= 6)
						{
							rate = 100 - (cnt - 6) * 35;
						}
						if (topography == TOPOGRAPHY_CURVE && cnt >= 2)
						{
							rate = 100 - (cnt - 2) * 35;
						}
						if (topography == TOPOGRAPHY_STRAIGHT && cnt < 6)
						{
							rate = 200;
						}
						if (rate > 0)
						{
							vCell.AddElement(new int[] { y });
							vRate.AddElement(new JInteger(rate));
						}
					}
					// Vertical candidate: from a lane touching column x, find a lower even row
					// that also touches it. The candidate fills column x across every row between
					// them, inclusive.
					if ((0 <= x - 1 && map[y][x - 1] != NULL || (x + 1 < xmin && map[y][x + 1] != NULL || map[y][x] != NULL)))
					{
						for (int y2 = y + 2; y2 < height; y2 += 2)
						{
							if ((0 <= x - 1 && map[y2][x - 1] != NULL || (x + 1 < xmin && map[y2][x + 1] != NULL || map[y2][x] != NULL)))
							{
								// 横一列全部補完する
								bool ok = true;
								int rate2 = 100;
								Vector vCell2 = new Vector();
								// The strip is refused if any odd row inside it already touches
								// column x. Its weight is the smallest per-row weight across the
								// strip.
								for (int y3 = y; y3 <= y2; y3++)
								{
									if (y3 % 2 == 1)
									{
										if ((0 <= x - 1 && map[y3][x - 1] != NULL) || (x + 1 < xmin && map[y3][x + 1] != NULL || map[y3][x] != NULL))
										{
											ok = false;
										}
									}
									if (!ok)
									{
										break;
									}
									int rate = 100;
									int cnt = 0;
									for (int x2 = x - 1; x2 >= 0; x2--)
									{
										if (map[y3][x2] != NULL)
										{
											cnt++;
										}
										else
										{
											break;
										}
									}
									for (int x2 = x + 1; x2 < xmin; x2++)
									{
										if (map[y3][x2] != NULL)
										{
											cnt++;
										}
										else
										{
											break;
										}
									}
									if (topography == TOPOGRAPHY_NORMAL && cnt >= 6)
									{
										rate = 100 - (cnt - 6) * 35;
									}
									if (topography == TOPOGRAPHY_CURVE && cnt >= 2)
									{
										rate = 100 - (cnt - 2) * 35;
									}
									if (topography == TOPOGRAPHY_STRAIGHT && cnt < 6)
									{
										rate = 200;
									}
									if (rate2 > rate)
									{
										rate2 = rate;
									}
									vCell2.AddElement(new JInteger(y3));
								}
								// For each starting row, only the first lower row that passes both
								// checks is kept.
								if (ok && rate2 > 0)
								{
									vCell.AddElement(Util.IntegerVectorToIntAry(vCell2));
									vRate.AddElement(new JInteger(rate2));
									break;
								}
							}
						}
					}
				}
				if (vCell.Size() == 0)
				{
					continue;
				}
				// fill is then fixed at 1, so exactly one candidate is drawn per column.
				int fill = 1 + Util.Random(vCell.Size());
				fill = 1;
				for (int z = 0; z < fill; z++)
				{
					if (vCell.Size() <= 0)
					{
						break;
					}
					int sum = 0;
					for (int i = 0; i < vRate.Size(); i++)
					{
						sum += ((JInteger)vRate.ElementAt(i)).IntValue();
					}
					int index = -1;
					// Every stored weight is positive, so the draw always finds an index.
					int rnd = Util.Random(sum);
					sum = 0;
					for (int i = 0; i < vRate.Size(); i++)
					{
						sum += ((JInteger)vRate.ElementAt(i)).IntValue();
						if (rnd < sum)
						{
							index = i;
							break;
						}
					}
					int[] cell = (int[])vCell.ElementAt(index);
					// Removing from both vectors keeps vCell and vRate aligned.
					vCell.RemoveElementAt(index);
					vRate.RemoveElementAt(index);
					for (int i = 0; i < cell.Length; i++)
					{
						int p = cell[i];
						// Cells that are already set are left as they are.
						if (map[p][x] == NULL)
						{
							map[p][x] = CELL_OK;
						}
					}
				}
			}

			/* 開始セルを決める */
			int startIndex = -1;
			// The start is the even-row cell of column 0, which the first pass left as the only
			// cell there.
			for (int i = 0; i < height; i += 2)
			{
				if (map[i][0] != NULL)
				{
					startIndex = i;
					break;
				}
			}
			if (startIndex == -1)
			{
				return null;
			}
			map[startIndex][0] = CELL_S;
			// dist holds breadth-first step counts from the start, with -1 where a cell is
			// unreachable.
			int[][] dist = MakeDistMap(map, 0, startIndex, width, height);

			/* 各列で、ひとつだけがつながっているセルを付加する */
			for (int x = 1; x < xmin - 1; x++)
			{
				/* ひとつだけセルのつながりがある箇所を取得する */
				Vector vPos = new Vector();
				// Third pass, over columns 1 to width-2. It finds empty spots where filling one
				// cell would join a reachable cell to an unreachable one: horizontally on an even
				// row, or vertically on an odd row whose sides are both empty.
				for (int i = 0; i < height; i += 2)
				{
					if (map[i][x] == NULL && map[i][x - 1] != NULL && map[i][x + 1] != NULL)
					{
						if ((dist[i][x - 1] != -1 && dist[i][x + 1] == -1) || (dist[i][x - 1] == -1 && dist[i][x + 1] != -1))
						{
							vPos.AddElement(new int[] { x, i });
						}
					}
				}
				for (int i = 1; i < height; i += 2)
				{
					if (map[i][x] == NULL && map[i][x - 1] == NULL && map[i][x + 1] == NULL && map[i - 1][x] != NULL && map[i + 1][x] != NULL)
					{
						if ((dist[i - 1][x] != -1 && dist[i + 1][x] == -1) || (dist[i - 1][x] == -1 && dist[i + 1][x] != -1))
						{
							vPos.AddElement(new int[] { x, i });
						}
					}
				}
				if (vPos.Size() == 0)
				{
					continue;
				}
				/* ひとつだけセルのつながりがある箇所にセルを追加する */
				int[] rate = new int[vPos.Size()];
				// Odd-row spots weigh 100. Even-row spots use the run-length rule, floored at 1 so
				// every spot stays possible.
				for (int i = 0; i < vPos.Size(); i++)
				{
					rate[i] = 100;
					int[] pos = (int[])vPos.ElementAt(i);
					if (pos[1] % 2 == 1)
					{
						continue;
					}
					int r = 100;
					int c = 0;
					for (int x2 = pos[0] - 1; x2 >= 0; x2--)
					{
						if (map[pos[1]][x2] != NULL)
						{
							c++;
						}
						else
						{
							break;
						}
					}
					for (int x2 = pos[0] + 1; x2 < xmin; x2++)
					{
						if (map[pos[1]][x2] != NULL)
						{
							c++;
						}
						else
						{
							break;
						}
					}
					if (topography == TOPOGRAPHY_NORMAL && c >= 6)
					{
						r = 100 - (c - 6) * 35;
					}
					if (topography == TOPOGRAPHY_CURVE && c >= 2)
					{
						r = 100 - (c - 2) * 35;
					}
					if (topography == TOPOGRAPHY_STRAIGHT && c < 6)
					{
						r = 200;
					}
					if (r <= 0)
					{
						r = 1;
					}
					rate[i] = r;
				}
				int sum = 0;
				for (int i = 0; i < rate.Length; i++)
				{
					sum += rate[i];
				}
				int rnd = Util.Random(sum);
				sum = 0;
				int index = -1;
				for (int i = 0; i < rate.Length; i++)
				{
					sum += rate[i];
					if (rnd < sum)
					{
						index = i;
						break;
					}
				}
				// One spot per column is filled. dist is rebuilt so that the next column sees the
				// new reachability.
				int[] xy = (int[])vPos.ElementAt(index);
				map[xy[1]][xy[0]] = CELL_OK;
				dist = MakeDistMap(map, 0, startIndex, width, height);
			}

			/* マップが上記の条件を満たしていなければ失敗にする */
			bool bEnd = false;
			// Reject the map unless a lane cell in one of the last two columns is reachable.
			for (int y = 0; y < height; y += 2)
			{
				if (dist[y][xmin - 1] != -1 || dist[y][xmin - 2] != -1)
				{
					bEnd = true;
					break;
				}
			}
			if (!bEnd)
			{
				return null;
			}

			int maxDist = 0;
			int[] distCnt = new int[height];
			int maxCnt = 0;
			// Unreachable cells are erased. maxDist, maxCnt (the number of reachable cells) and
			// distCnt (reachable cells per row) are gathered from what remains.
			for (int i = 0; i < dist.Length; i++)
			{
				for (int j = 0; j < dist[i].Length; j++)
				{
					if (dist[i][j] == -1)
					{
						map[i][j] = NULL;
					}
					else
					{
						if (maxDist < dist[i][j])
						{
							maxDist = dist[i][j];
						}
						maxCnt++;
						distCnt[i]++;
					}
				}
			}
			// A maxDist of 0 means only the start is reachable.
			if (maxDist <= 0)
			{
				return null;
			}

			// Density cap. For width 10 and height 7 the bracket is 40 + 15 = 55. Normal terrain
			// (0.55) then rejects 31 or more reachable cells, and other terrain (0.7) rejects 39
			// or more.
			float gitaCnt = 0.7f;
			if (topography == TOPOGRAPHY_NORMAL)
			{
				gitaCnt = 0.55f;
			}
			if (maxCnt >= (xmin * (height + 1) / 2 + xmin * (height - 1) / 2 / 2) * gitaCnt)
			{
				return null;
			}

			/* 1行しか使っていなければ失敗にする */
			int lineCnt = 0;
			// A map whose reachable cells sit in only one lane row is rejected.
			for (int i = 0; i < height; i += 2)
			{
				if (distCnt[i] > 0)
				{
					lineCnt++;
				}
			}
			if (lineCnt <= 1)
			{
				return null;
			}

			/* 終端を決める */
			Vector vEnd = new Vector();
			// For each even row, take the cell with the highest distance. Ties go to the larger x,
			// because the scan runs right to left with a strict comparison. The cell qualifies if
			// its distance is within height of maxDist or it lies in the last two columns, and
			// only if exactly one DIRECT1 neighbour is filled.
			for (int i = 0; i < height; i += 2)
			{
				int maxDist2 = 0;
				int maxX = 0;
				for (int x = xmin - 1; x >= 0; x--)
				{
					if (maxDist2 < dist[i][x])
					{
						maxDist2 = dist[i][x];
						maxX = x;
					}
				}
				if (maxDist - height <= maxDist2 || xmin - 2 <= maxX)
				{
					int cnt = 0;
					for (int z = 0; z < DIRECT1.Length; z++)
					{
						int xx = maxX + DIRECT1[z][0];
						int yy = i + DIRECT1[z][1];
						if (0 <= xx && xx < xmin && 0 <= yy && yy < height && map[yy][xx] != NULL)
						{
							cnt++;
						}
					}
					if (cnt == 1)
					{
						vEnd.AddElement(new int[] { maxX, i });
					}
				}
			}
			if (vEnd.Size() == 0)
			{
				return null;
			}
			// The end is picked evenly among the candidates. An end fewer than 5 steps from the
			// start rejects the map.
			int rnd2 = Util.Random(vEnd.Size());
			int[] xy2 = (int[])vEnd.ElementAt(rnd2);
			map[xy2[1]][xy2[0]] = CELL_E;
			int dist2 = dist[xy2[1]][xy2[0]];
			if (dist2 < 5)
			{
				return null;
			}
			if(info != null)
			{
			    info[0] = dist2;
			    info[1] = maxCnt;
			}
			// Crop to the bounding box of the non-empty cells. The start cell in column 0 stays,
			// so the left edge never moves. Rows shift up by minY, and the result can be smaller
			// than width by height.
			int minX = int.MaxValue;
			int minY = int.MaxValue;
			int maxX2 = int.MinValue;
			int maxY = int.MinValue;
			for (int i = 0; i < map.Length; i++)
			{
				for (int j = 0; j < map[i].Length; j++)
				{
					if (map[i][j] == NULL)
					{
						continue;
					}
					if (j < minX)
					{
						minX = j;
					}
					if (i < minY)
					{
						minY = i;
					}
					if (j > maxX2)
					{
						maxX2 = j;
					}
					if (i > maxY)
					{
						maxY = i;
					}
				}
			}
			int[][] map2 = JTool.MakeArray<int[][]>(maxY - minY + 1, maxX2 - minX + 1);
			for (int i = 0; i < map2.Length; i++)
			{
				for (int j = 0; j < map2[i].Length; j++)
				{
					map2[i][j] = map[minY + i][minX + j];
				}
			}
			map = map2;
			return (map);
		}
		/// <summary>
		/// 各セルの距離を取得する
		/// </summary>
		private int[][] MakeDistMap(int[][] cells, int startX, int startY, int width, int height)
		{
			// Breadth-first search from (startX, startY) over the DIRECT1 offsets, with the Vector
			// used as a first-in, first-out queue. Returns a height by width grid of step counts,
			// with -1 for empty or unreached cells.
			int[][] map = new int[height][];
			for (int i = 0; i < map.Length; i++)
			{
				map[i] = new int[width];
				for (int j = 0; j < map[i].Length; j++)
				{
					map[i][j] = -1;
				}
			}
			Vector v = new Vector();
			v.AddElement(new int[]{ startX, startY });
			map[startY][startX] = 0;
			while (v.Size() > 0)
			{
				int[] xy = (int[])v.FirstElement();
				v.RemoveElementAt(0);
				for (int i = 0; i < DIRECT1.Length; i++)
				{
					int x = xy[0] + DIRECT1[i][0];
					int y = xy[1] + DIRECT1[i][1];
					if (x < 0 || width <= x || y < 0 || height <= y)
					{
						continue;
					}
					// Each cell is set once. A non-negative entry means it was already reached
					// with a distance no larger than this path.
					if (map[y][x] != -1)
					{
						continue;
					}
					int cell = cells[y][x];
					if (cell == -1)
					{
						continue;
					}
					int dist = map[xy[1]][xy[0]];
					// This test is always true here, because empty cells were skipped above, so
					// each step adds exactly 1.
					if (cell != -1)
					{
						dist++;
					}
					map[y][x] = dist;
					v.AddElement(new int[] { x, y });
				}
			}
			return (map);
		}
		/// <summary>
		/// あそびポイント取得
		/// </summary>
		public long GetPlayPoint()
		{
			// Reuses one 4 by 2 array kept in getPlayPointDetails_tmp, so repeated calls allocate
			// nothing. The total is the sum of the points column over the four categories.
			if (getPlayPointDetails_tmp == null)
			{
				getPlayPointDetails_tmp = JTool.MakeArray<long[][]>(4, 2);
			}
			long[][] details = GetPlayPointDetails(getPlayPointDetails_tmp);
			long point = 0;
			for (int i = 0; i < details.Length; i++)
			{
				point += details[i][1];
			}
			return point;
		}
		/// <summary>
		/// あそびポイント取得
		/// </summary>
		public long[][] GetPlayPointDetails()
		{
			// Passes null so a fresh array is made, which the caller can keep.
			return GetPlayPointDetails(null);
		}
		/// <summary>
		/// あそびポイント取得
		/// </summary>
		private long[][] GetPlayPointDetails(long[][] details)
		{
			// Each row i is {count, points} for one category, with every entry zeroed before
			// filling.
			if (details == null)
			{
				details = JTool.MakeArray<long[][]>(4, 2);
			}
			Util.ArrayInit(details, 0L);
			for (int i = 0; i < details.Length; i++)
			{
				long sum = 0;
				long point = 0;
				if (i == 0)
				{
					// Category 0 gives 2000 points per unit of ints[24] beyond the first, so 3
					// gives 4000 and a stored 0 gives -2000.
					sum = save_.ints[24];
					point = (sum - 1) * 2000;
				}
				else if (i == 1)
				{
					sum = save_.lngs[1];
					// Category 1 gives one point per 20 of lngs[1], so 1000 gives 50, and never
					// goes below 0.
					point = ClampMin(sum / 20, 0);
				}
				else if (i == 2)
				{
					// Category 2 sums acquireRank_ over the decorations, at 25000 points each;
					// null slots are skipped.
					for (int j = 0; j < decorationData_.Length; j++)
					{
						data.DecorationData dd = decorationData_[j];
						if (dd != null)
						{
							sum += dd.acquireRank_;
						}
					}
					point = sum * 25000;
				}
				else if (i == 3)
				{
					// Category 3 counts stages in state 2 or 3 across all areas, at 5000 points
					// each. Stage ids come from each area's stages_ list.
					for (int j = 0; j < areaData_.Length; j++)
					{
						data.AreaData area = areaData_[j];
						if (area == null) continue;
						for (int k = 0; k < area.stages_.Length; k++)
						{
							data.StageData stage = stageData_[area.stages_[k]];
							if (stage != null)
							{
								if (stage.state_ == 2 || stage.state_ == 3)
								{
									sum++;
								}
							}
						}
					}
					point = sum * 5000;
				}
				details[i][0] = sum;
				details[i][1] = point;
			}
			return (details);
		}
		/// <summary>
		/// 矩形を塗り潰す
		/// </summary>
		/// <param name="g">Graphics</param>
		/// <param name="x">x座標</param>
		/// <param name="y">y座標</param>
		/// <param name="w">幅</param>
		/// <param name="h">高さ</param>
		/// <param name="startColor">開始色</param>
		/// <param name="endColor">終了色</param>
		/// <param name="step">ステップ</param>
		public static void FillRect(Graphics g, int x, int y, int w, int h, int[] startColor, int[] endColor, int step)
		{
			// Draws a vertical gradient as horizontal bands step pixels tall, from startColor at
			// the top towards endColor. Colors are RGB arrays of three. Nothing is drawn for an
			// empty size or a missing color.
			if (w <= 0 || h <= 0)
			{
				return;
			}
			if (startColor == null || endColor == null)
			{
				return;
			}
			// Weak draw devices get a single solid fill in endColor instead of bands.
			if (KairoPlugin.IsWeakDrawDevice())
			{
				g.SetColor(endColor[0], endColor[1], endColor[2]);
				g.FillRect(x, y, w, h);
				return;
			}
			if (step <= 0)
			{
				step = 1;
			}
			int r = 0;
			int gg = 0;
			int b = 0;
			// Each band takes the percent of its top row within h, using integer math. For h 10
			// and step 3, bands start at 0, 3 and 6 with 0, 30 and 60 percent.
			for (int i = 0; i + step <= h; i += step)
			{
				int dif = i * 100 / h;
				r = startColor[0] + (endColor[0] - startColor[0]) * dif / 100;
				gg = startColor[1] + (endColor[1] - startColor[1]) * dif / 100;
				b = startColor[2] + (endColor[2] - startColor[2]) * dif / 100;
				g.SetColor(r, gg, b);
				g.FillRect(x, y + i, w, step);
			}
			// The leftover rows, here the single row at 9, reuse the last band's color.
			if (h % step != 0)
			{
				g.SetColor(r, gg, b);
				g.FillRect(x, y + h - (h % step), w, h % step);
			}
		}
		/// <summary>
		/// グラデーションを使用した枠を描画する
		/// </summary>
		/// <param name="g">グラフィックス</param>
		/// <param name="x">左上X座標</param>
		/// <param name="y">左上Y座標</param>
		/// <param name="w">幅</param>
		/// <param name="h">高さ</param>
		/// <param name="topColor">枠下の(やや上方向)色</param>
		/// <param name="bottomColor">枠下の(やや下方向)色</param>
		public static void DrawGradationBox(Graphics g, int x, int y, int w, int h,int[] topColor,int []bottomColor)
		{
			// This overload uses the blue info bar border.
			DrawGradationBox(g, x, y, w, h, INFO_BAR_COLOR_BLUE, topColor, bottomColor);
		}
		public static void DrawGradationBox(Graphics g, int x, int y, int w, int h, int colorType, int[] topColor, int[] bottomColor)
		{
			// The fill comes first, inset by 2, so the two borders drawn afterwards sit on top.
			// Sizes are floored at 0, so tiny boxes skip the fill.
			int drawW = ClampMin(w - 4, 0);
			int drawH = ClampMin(h - 4, 0);
			FillRect(g, x + 2, y + 2, drawW, drawH, topColor, bottomColor, 2);
			// 枠
			drawW = ClampMin(w - 1, 0);
			drawH = ClampMin(h - 1, 0);
			// The outer border uses the color type's table entry; the inner border, one pixel in,
			// uses a fixed light color.
			g.SetColor(DEF_INFO_BAR_BORDER_COLORS[colorType]);
			g.DrawRect(x, y, drawW, drawH);
			drawW = ClampMin(w - 1 - 2, 0);
			drawH = ClampMin(h - 1 - 2, 0);
			g.SetColor(243, 0xf5, 0xff);
			g.DrawRect(x + 1, y + 1, drawW, drawH);
		}
		/// <summary>
		/// グラデーションを使用した枠を描画する
		/// </summary>
		/// <param name="g">Graphics</param>
		/// <param name="x">左上X座標</param>
		/// <param name="y">左上Y座標</param>
		/// <param name="w">幅</param>
		/// <param name="h">高さ</param>
		/// <param name="borderColor">枠色</param>
		/// <param name="colors">グラデーションの変化色(colors[0]から colors[1]へ変化する)</param>
		public static void DrawGradationBox2(Graphics g, int x, int y, int w, int h, int borderColor, int[][] colors)
		{
			// Fills inset by 1 with 3-pixel bands, then draws the border on top. A width or height
			// of 2 or less skips the fill through FillRect's size check.
			FillRect(g, x + 1, y + 1, w - 2, h - 2, colors[0], colors[1], 3);
			g.SetColor(borderColor);
			g.DrawRect(x, y, w - 1, h - 1);
		}
		/// <summary>
		/// グラデーションを使用した三重線分枠を描画する
		/// </summary>
		/// <param name="g">Graphics</param>
		/// <param name="x">左上X座標</param>
		/// <param name="y">左上Y座標</param>
		/// <param name="w">幅</param>
		/// <param name="h">高さ</param>
		/// <param name="colors">{ 三重線分の色, グラデーションの変化色(colors[0]から colors[1]へ変化する) }</param>
		public static void DrawGradationBox3(Graphics g, int x, int y, int w, int h, int[][][] colors)
		{
			// colors[0] lists RGB triples for nested outlines, each one pixel further in.
			// colors[1] holds the gradient's start and end colors. The fill is drawn after the
			// outlines, inset by 1.
			for (int i = 0; i < colors[0].Length; i++)
			{
				g.SetColor(colors[0][i][0], colors[0][i][1], colors[0][i][2]);
				g.DrawRect2(x + i, y + i, w - i * 2, h - i * 2);
			}
			FillRect(g, x + 1, y + 1, w - 2, h - 2, colors[1][0], colors[1][1], 3);
		}
		/// <summary>
		/// グラデーションを使用したバーを描画する
		/// </summary>
		/// <param name="g">Graphics</param>
		/// <param name="x">左上X座標</param>
		/// <param name="y">左上Y座標</param>
		/// <param name="w">幅</param>
		/// <param name="h">高さ</param>
		/// <param name="colorType">INFO_BAR_COLOR_OTHERSの場合は別途記載が必要です</param>
		public static void DrawInfoBar(Graphics g, int x, int y, int w, int h, int colorType)
		{
			// Takes the color type's start and end colors from the DEF_ tables; the border comes
			// from its own table inside DrawGradationBox.
			DrawGradationBox(g, x, y, w, h, colorType, DEF_GRADATION_START_COLORS[colorType], DEF_GRADATION_END_COLORS[colorType]);
		}
		/// <summary>
		/// フォームの存在確認をする
		/// </summary>
		/// <param name="formId">フォームID</param>
		/// <param name="arg">引数</param>
		public bool CheckForm(int formId, int arg)
		{
			// Scans the open forms for one with formId. For id 6 the form is cast to SubForm, and
			// unless arg is -1 its type_ must also equal arg. Other ids ignore arg.
			form.FormManager manager = form.FormManager.GetInstance();
			for (int i = 0; i < manager.GetFormsNum(); i++)
			{
				FormBase formBase = manager.GetForm(i);
				if (formBase.GetId() != formId)
				{
					continue;
				}
				if (formId == 6)
				{
					form.SubForm subForm = (form.SubForm)formBase;
					if (arg != -1)
					{
						if (subForm.type_ != arg)
						{
							continue;
						}
					}
				}
				return true;
			}
			return false;
		}
		/// <summary>
		/// Sebの画像を一時的に使用する
		/// </summary>
		/// <param name="seb">seb</param>
		public void UseSebImages(Seb seb)
		{
			// Calls Use on the image of every sprite tile in every frame, skipping tile ids
			// outside the manager's image array. A tile that appears in several sprites is used
			// once per appearance.
			ResourceManager resManager = seb.GetManager();
			for (int frame = 0, maxFrame = seb.GetMaxFrame(); frame < maxFrame; frame++)
			{
				int[][] sprites = seb.GetSprites(frame);
				for (int i = 0; i < sprites.Length; i++)
				{
					int tileId = sprites[i][1];
					if (0 <= tileId && tileId < resManager.img.Length)
					{
						resManager.img[tileId].Use();
					}
				}
			}
		}
		/// <summary>
		/// UseSebImagesで使用したSebの画像を解除する
		/// </summary>
		/// <param name="seb">seb</param>
		public void UnuseSebImages(Seb seb)
		{
			// Visits the same tiles in the same way as UseSebImages, so a matching call releases
			// exactly what that call took.
			ResourceManager resManager = seb.GetManager();
			for (int frame = 0, maxFrame = seb.GetMaxFrame(); frame < maxFrame; frame++)
			{
				int[][] sprites = seb.GetSprites(frame);
				for (int i = 0; i < sprites.Length; i++)
				{
					int tileId = sprites[i][1];
					if (0 <= tileId && tileId < resManager.img.Length)
					{
						resManager.img[tileId].Unuse();
					}
				}
			}
		}
		/// <summary>
		/// 現在のシーンに沿っているか確認し、沿っていなければリソースの読込みをする
		/// </summary>
		/// <param name="adventure">true:冒険中/false:それ以外</param>
		public void ReadyResource(bool adventure)
		{
			// Each branch disposes the other scene's sets, runs Util.Gc, then loads its own sets,
			// so the two groups are never loaded together. Null holders are skipped.
			if (adventure == false)
			{
				// 出撃中リソースを破棄する
				if (resField_ != null)
				{
					resField_.DisposeJarImages();
				}
				if (resBattle_ != null)
				{
					resBattle_.DisposeJarImages();
				}
				if (resBullet_ != null)
				{
					resBullet_.DisposeJarImages();
				}
				if (resEffect_ != null)
				{
					resEffect_.DisposeJarImages();
				}
				if (resMapChip_ != null)
				{
					resMapChip_.DisposeJarImages();
				}
				if (resResult_ != null)
				{
					resResult_.DisposeJarImages();
				}
				// クリーチャ
				if (creatureImages_ != null)
				{
					// Creature images are disposed and their slots cleared; this method does not
					// reload them.
					for (int i = 0; i < creatureImages_.Length; i++)
					{
						if (creatureImages_[i] != null)
						{
							creatureImages_[i].Dispose();
						}
						creatureImages_[i] = null;
					}
				}
				Util.Gc();
				if (resGame_ != null)
				{
					resGame_.LoadJarImages();
				}
				if (resHangar_ != null)
				{
					resHangar_.LoadJarImages();
				}
				if (resPub_ != null)
				{
					resPub_.LoadJarImages();
				}
				if (resResident_ != null)
				{
					resResident_.LoadJarImages();
				}
				if (resRunway_ != null)
				{
					resRunway_.LoadJarImages();
				}
			} 
			else
			{
				// Billing, decoration and lottery sets are disposed here, but the other branch
				// does not reload them.
				if (resBilling_ != null)
				{
					resBilling_.DisposeJarImages();
				}
				if (resDeco_ != null)
				{
					resDeco_.DisposeJarImages();
				}
				if (resGame_ != null)
				{
					resGame_.DisposeJarImages();
				}
				if (resHangar_ != null)
				{
					resHangar_.DisposeJarImages();
				}
				if (resLottery_ != null)
				{
					resLottery_.DisposeJarImages();
				}
				if (resPub_ != null)
				{
					resPub_.DisposeJarImages();
				}
				if (resResident_ != null)
				{
					resResident_.DisposeJarImages();
				}
				if (resRunway_ != null)
				{
					resRunway_.DisposeJarImages();
				}
				Util.Gc();
				if (resField_ != null)
				{
					resField_.LoadJarImages();
				}
				if (resBattle_ != null)
				{
					resBattle_.LoadJarImages();
				}
				if (resBullet_ != null)
				{
					resBullet_.LoadJarImages();
				}
				if (resEffect_ != null)
				{
					resEffect_.LoadJarImages();
				}
				if (resMapChip_ != null)
				{
					resMapChip_.LoadJarImages();
				}
				if (resResult_ != null)
				{
					resResult_.LoadJarImages();
				}
			}
		}
		/// <summary>
		/// 文字列を登録する
		/// </summary>
		/// <param name="s">文字列</param>
		public static String RegistString(String s)
		{
			// When the table already has a match, the stored entry is returned, so equal strings
			// share one instance; otherwise s itself is stored. Each call does a linear search of
			// the static table.
			int index = registStringTable_.IndexOf(s);
			if (index != -1)
			{
				return (String)registStringTable_.ElementAt(index);
			}
			registStringTable_.AddElement(s);
			return s;
		}
		/// <summary>
		/// 形状データ読込み
		/// </summary>
		/// <param name="airplaneIndicies">機体index</param>
		/// <param name="creatureIndicies">クリーチャindex</param>
		public void LoadShapeData(int[] airplaneIndicies, int[] creatureIndicies)
		{
			// There is nothing to do when both lists are null or empty.
			if ((airplaneIndicies == null || airplaneIndicies.Length == 0) &&
				(creatureIndicies == null || creatureIndicies.Length == 0))
			{
				return;
			}
			JarInflater jar = null;
			try
			{
				// Every shape file is read from one archive opened from record (1, 5) and closed
				// in finally. Errors are logged, not thrown.
				jar = new JarInflater(RecordStore.ReadRecord(1, 5));
				for (int kind = 0; kind < 2; kind++)
				{
					int[] indicies = (kind == 0) ? airplaneIndicies : creatureIndicies;
					if (indicies == null || indicies.Length == 0) continue;
					if (kind == 0)
					{
						for (int i = 0; i < indicies.Length; i++)
						{
							int index = indicies[i];
                            // Skips indices that have no file entry or an already loaded shape. An
                            // empty file name falls back to the default name for that id.
                            if (airplaneShapeFiles_[index] == null || airplaneShape_[index] != null) continue;
							String file = (airplaneShapeFiles_[index].Length == 0) ? GetDefaultAirplaneShapeFile(index) : airplaneShapeFiles_[index];
							ShapeData shape = new ShapeData();
							shape.Load(jar.GetData(file + ".bin"));
							shape.UpdateSeb(resAirplane_.seb[index]);
							airplaneShape_[index] = shape;
							// The break ends the scan after one load, so each call loads at most
							// one airplane shape and one creature shape.
							break;
						}
					}
					else
					{
						for (int i = 0; i < indicies.Length; i++)
						{
							int index = indicies[i];
                            if (creatureShapeFiles_[index] == null || creatureShape_[index] != null) continue;
							String file = (creatureShapeFiles_[index].Length == 0) ? GetDefaultCreatureShapeFile(index) : creatureShapeFiles_[index];
							ShapeData shape = new ShapeData();
							shape.Load(jar.GetData(file + ".bin"));
							shape.UpdateSeb(resCreature_.seb[index]);
							creatureShape_[index] = shape;
							break;
						}
					}
				}
			}
			catch (System.Exception e)
			{
				Log.Info(e);
			}
			finally
			{
				if (jar != null)
				{
					jar.Close();
				}
				jar = null;
			}
		}
		public String GetDefaultAirplaneShapeFile(int id)
		{
			// Maps ids to names in blocks of 20: 100-119 give j, 120-139 f, 140-159 a, 160-179 b,
			// and higher ids x. Each is numbered from 1 and padded to two places with '0', so 125
			// gives f06. Ids under 100 give null.
			if (id < 100)
			{
				return null;
			}
			if (id < 120)
			{
				return "j" + StringUtil.FormatString(JString.ValueOf(id - 100 + 1), 2, '0');
			}
			if (id < 140)
			{
				return "f" + StringUtil.FormatString(JString.ValueOf(id - 120 + 1), 2, '0');
			}
			if (id < 160)
			{
				return "a" + StringUtil.FormatString(JString.ValueOf(id - 140 + 1), 2, '0');
			}
			if (id < 180)
			{
				return "b" + StringUtil.FormatString(JString.ValueOf(id - 160 + 1), 2, '0');
			}
			return "x" + StringUtil.FormatString(JString.ValueOf(id - 180 + 1), 2, '0');
		}
	}
}
