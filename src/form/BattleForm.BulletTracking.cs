/*
 * Plans how a bullet reaches its target, moves passive fighters and their camera each frame, and
 * routes units to six viewports. FollowBullet asks TransformDomain for the target's outline at a
 * chosen frame, picks a landing point inside it (hit) or beside it (miss), and sets the bullet's
 * start position and script so it lands at hitFrame. PassiveUpdate and PassiveCamera run per frame
 * and key their behaviour on frame 0 and frame 1. Viewport indices 0 to 2 serve the firing side
 * and 3 to 5 the receiving side, selected by the unit's area.
 */
namespace form {
	using System;
	using main;
	using game;
	using game.field;
	using game;
	using java.lang;
	using java.util;
	using kairo.unity;
	using kairo.unity.graph;
	using kairo.unity.m3d4.util3d;
	using kairo.unity.math;
	using kairo.unity.util;
	using UnityEngine;
	
	public partial class BattleForm : MyFormBase {
		/////////////////////////////////////////////////////////////////////////////////
		///////////////////////////////////////////////////////////////////////// 関数 //
		/////////////////////////////////////////////////////////////////////////////////
		/*******************************************************************************
		* 行動用スクリプト FOLLOW_BULLET [ok]
		*******************************************************************************/
		// 追尾計算
		public bool FollowBullet(PassiveAction passive, Fighter target, Bullet bullet, int bulletIndex, int bulletNum, int hitFrame, float[][] frameList) {
			// sIndex records the last step reached, so the catch block can log where an exception
			// happened; any exception makes the method return false.
			int sIndex = 0;
			try {
				bullet.hitFrame_ = hitFrame;
				// アサインするビューを探索
				bullet.view_ = this.GetSuitableView(target.unit_, false);
				// 隠しステート
				sIndex = 1;
				bullet.ChangeState(1);
				sIndex = 2;
				// MAX_LOOP is one budget shared by every search loop below. Sampling tries cost 1
				// and distance steps or outer passes cost 5, so after 100 failed samples only 20
				// distance steps remain before giving up.
				int MAX_LOOP = 200;
				int loopCnt = 0;
				int traject = bullet.GetTraject();
				// Trajectory 2 is planned by simulating a copy of the bullet through a turn and a
				// homing leg. Every other trajectory is placed geometrically on a straight line.
				if (traject == 2) {
					sIndex = 3;
					float[] dstRect = new float[4]; // ヒットオブジェクトの矩形領域を求める
					// With angle 0 the outline stays in field x and negated h. dstRect receives
					// the bounding box of the first two points of each row.
					float[][] hitPointList = this.TransformDomain(target, frameList[hitFrame][0], frameList[hitFrame][1], frameList[hitFrame][2], frameList[hitFrame][3], 0, dstRect);
					// 命中ドメイン
					sIndex = 4;
					Vector3D[] hitDomain = new Vector3D[hitPointList.Length];
					for (int i = 0; i < hitDomain.Length; i++) {
						hitDomain[i] = new Vector3D(hitPointList[i][0], 0, hitPointList[i][1]);
						// On a miss, each vertex is pushed out by the average of columns 4 and 5
						// of its own row and the previous row, times 10. The index wraps, so
						// vertex 0 pairs with the last row.
						if (! bullet.IsHit(target)) {
							int j = (i - 1 + hitPointList.Length) % hitPointList.Length;
							hitDomain[i].x_ += (hitPointList[i][4] + hitPointList[j][4]) / 2 * 10; // 10は半径
							hitDomain[i].z_ += (hitPointList[i][5] + hitPointList[j][5]) / 2 * 10; // 10は半径
						}
					}
					// 回転量の算出
					sIndex = 5;
					int rotateAdd = 0;
					// The turn is negative in both cases: 40 plus a random amount for area 2,
					// otherwise 60 minus a random amount. It is mirrored when the current heading,
					// normalised, exceeds 180.
					if (passive.group_.area_ == 2) {
						rotateAdd = -40 - Util.Random(11); // + 右 - 左
					} else {
						rotateAdd = -60 + Util.Random(11); // + 右 - 左
					}
					int fromRotate = (int)Util.AdjustAngle(bullet.rotate_);
					if (fromRotate > 180) {
						rotateAdd = -rotateAdd;
					}
					// 回転
					sIndex = 6;
					int rotate = (int)bullet.rotate_ + rotateAdd;
					// One turning frame per 10 degrees, rounded up. A 45 degree difference gives
					// (45 + 9) / 10 = 5 frames.
					int rotateCnt = (int)(JMath.Abs(Util.GetCircularDifference(bullet.rotate_, rotate, 360)) + 9) / 10;
					// スクリプト作成
					sIndex = 7;
					float x = float.NaN;
					float y = frameList[hitFrame][1];
					float h = float.NaN;
					// Hit: sample integer points in the box until one falls inside the outline. h
					// is negated back because the outline uses -h.
					if (bullet.IsHit(target)) {
						sIndex = 8;
						for (;;) {
							loopCnt++;
							if (loopCnt > MAX_LOOP) {
								return false;
							}
							int xx = (int)dstRect[0] + Util.Random((int)dstRect[2]); // 矩形IN
							int hh = (int)dstRect[1] + Util.Random((int)dstRect[3]); // 矩形IN
							bool isIn = KairoMath.IsContainPoint(hitDomain, xx, hh);
							if (isIn) {
								x = xx;
								h = -hh;
								break;
							}
						}
						sIndex = 9;
					} else {
						sIndex = 10;
						// Miss: compare with one frame before or two frames after hitFrame,
						// clamped to the frame list.
						int frame2 = AppData.Clamp(hitFrame + (Util.Random(2) == 0 ? -1 : 2), 0, frameList.Length - 1);
						float[] dstRect2 = new float[4]; // ヒットオブジェクトの矩形領域を求める
						sIndex = 11;
						this.TransformDomain(target, frameList[frame2][0], frameList[frame2][1], frameList[frame2][2], frameList[frame2][3], 0, dstRect2);
						// ドメインが重なっていたら当たり領域として採用
						sIndex = 12;
						float fx, fy, fw, fh;
						// fx/fy take the smaller origin of the two boxes, and fw/fh the far edge
						// of the other box. Example: dstRect x 10 w 20 and dstRect2 x 5 w 20 give
						// fx 5, fw 30, width 25.
						if (dstRect2[0] < dstRect[0]) {
							fx = dstRect2[0];
							fw = dstRect[0] + dstRect[2];
						} else {
							fx = dstRect[0];
							fw = dstRect2[0] + dstRect2[2];
						}
						if (dstRect2[1] < dstRect[1]) {
							fy = dstRect2[1];
							fh = dstRect[1] + dstRect[3];
						} else {
							fy = dstRect[1];
							fh = dstRect2[1] + dstRect2[3];
						}
						sIndex = 13;
						int width = (int)(fw - fx);
						int height = (int)(fh - fy);
						for (;;) {
							loopCnt++;
							if (loopCnt > MAX_LOOP) {
								return false;
							}
							// Samples the merged box padded by 5 on each side. A turn beyond ±10
							// instead puts h in a 30-unit band before fy or past the far edge. The
							// first point outside the outline is taken.
							int xx = (int)fx + Util.Random(width + 10) - 5; // 矩形IN
							int hh = (int)fy + Util.Random(height + 10) - 5; // 矩形IN
							if (rotateAdd < -10) { // 前進
								hh = (int)fy + Util.Random(30) - 30;
							} else if (rotateAdd > 10) { // 後退
								hh = (int)fy + height + Util.Random(30);
							}
							bool isIn = KairoMath.IsContainPoint(hitDomain, xx, hh);
							if (! isIn) {
								x = xx;
								h = -hh;
								break;
							}
						}
						sIndex = 14;
					}
					// 終着スクリプト
					sIndex = 15;
					// The final approach direction is the bullet's current move vector,
					// normalised. Only its x and z are used to step back from the landing point.
					float[] from = bullet.GetMoveVector();
					Vector3D vector = new Vector3D(from[0], from[1], from[2]);
					vector.Normalize();
					sIndex = 16;
					// The start point is tried 200 (area 2) or 300 units back along the approach,
					// growing by 50 after each failed simulation.
					int dist = 200;
					if (passive.group_.area_ != 2) {
						dist = 300;
					}
					sIndex = 17;
					for (;; dist += 50) {
						sIndex = 18;
						loopCnt += 5;
						if (loopCnt > MAX_LOOP) {
							return false;
						}
						float x2 = x - vector.GetX() * dist;
						float y2 = bullet.y_;
						float h2 = h - vector.GetZ() * dist;
						// The copy gets the same two scripts the real bullet will get: turn over
						// rotateCnt frames, then home on (x, y, h) with 40 as the last argument.
						Bullet preBullet = new Bullet(bullet);
						preBullet.x_ = x2;
						preBullet.y_ = y2;
						preBullet.h_ = h2;
						preBullet.AddScriptRotate(rotate, (int)preBullet.rotateZ_, rotateCnt);
						preBullet.AddScriptRotate((Fighter)null, (int)x, (int)y, (int)h, 40);
						sIndex = 19;
						// travel starts at -rotateCnt, so after the turning frames it counts only
						// the homing frames. -1 marks a rejected distance.
						int travel = -rotateCnt;
						for (;;) {
							preBullet.Update();
							// Detects the step where the target height y lies between y_ and y_ +
							// vy_, then interpolates. With y_ 10, vy_ 4 and y 11, ratio is 0.25.
							// The arrival must be within 5 of the target point.
							if (preBullet.y_ < y && y <= preBullet.y_ + preBullet.vy_) {
								// 着弾高さまで補間
								float ratio = (y - preBullet.y_) / preBullet.vy_;
								preBullet.x_ += preBullet.vx_ * ratio;
								preBullet.y_ += preBullet.vy_ * ratio;
								preBullet.h_ += preBullet.vh_ * ratio;
								bool isNear = KairoMath.CheckHitPointCircle(new Vector3D(preBullet.x_, preBullet.y_, preBullet.h_), new Vector3D(x, y, h), 5);
								if (! isNear) {
									travel = -1;
								}
								break;
							} else {
								preBullet.x_ += preBullet.vx_;
								preBullet.y_ += preBullet.vy_;
								preBullet.h_ += preBullet.vh_;
							}
							// Dropping to h_ 0 or below rejects this distance.
							if (preBullet.h_ <= 0) { // 地面をつきぬけました☆
								travel = -1;
								break;
							}
							travel++;
							// The simulation also stops once the copy has used up its script,
							// keeping the current travel count.
							if (preBullet.script_.Size() == 0) {
								break;
							}
						}
						sIndex = 20;
						// スクリプトの進行具合で、次の処理に移行するか考える
						if (travel == -1) {
							continue;
						}
						// 初期弾丸を（必要な場合は）修正する
						if (bullet.IsHit(target)) {
							int ind = bullet.GetHitIndex(target);
							bullet.hitStruckOffset_[ind] = new float[]{
								x - frameList[hitFrame][0],
								y - frameList[hitFrame][1],
								h - frameList[hitFrame][2]
							};
						}
						bullet.hitPoint_ = new float[]{ x, y, h };
						sIndex = 21;
						// The wait plus turn plus travel totals hitFrame_. For example, hitFrame
						// 30, rotateCnt 5 and travel 12 wait 13 frames. The start is placed cnt
						// move steps behind (x2, y2, h2).
						int cnt = bullet.hitFrame_ - travel - rotateCnt;
						from = bullet.GetMoveVector();
						bullet.x_ = x2 - from[0] * cnt;
						bullet.y_ = y2 - from[1] * cnt;
						bullet.h_ = h2 - from[2] * cnt;
						bullet.AddScriptWait(cnt);
						bullet.AddScriptRotate(rotate, (int)bullet.rotateZ_, rotateCnt);
						bullet.AddScriptRotate((Fighter)null, (int)x, (int)y, (int)h, travel);
						sIndex = 22;
						break;
					}
					sIndex = 23;
				} else {
					sIndex = 24;
					float[] from = bullet.GetMoveVector();
					sIndex = 25;
					from = bullet.GetMoveVector();
					// The outline is rotated by 90 minus the move vector's angle. In that frame
					// the code picks a height h and takes the smallest x where the outline crosses
					// it.
					float transformAngle = 90f - KairoMath.VecToAngle(from[0], from[2]);
					float sin = FastMath.Sin(transformAngle);
					float cos = FastMath.Cos(transformAngle);
					sIndex = 26;
					float[] dstRect = new float[4]; // ヒットオブジェクトの矩形領域を求める
					float[][] hitPointList = this.TransformDomain(target, frameList[hitFrame][0], frameList[hitFrame][1], frameList[hitFrame][2], frameList[hitFrame][3], transformAngle, dstRect);
					sIndex = 27;
					// Shrinks the box by 1 on each side in h, so sampled heights lie inside it.
					dstRect[1] ++; // 矩形内側
					dstRect[3] -= 2; // 矩形内側
					float x = float.NaN;
					float h = float.NaN;
					sIndex = 28;
					int frame2 = 0;
					// Repeats until an x is found. At 5 budget per pass, this allows at most 40
					// passes.
					while (JFloat.IsNaN(x)) {
						loopCnt += 5;
						if (loopCnt > MAX_LOOP) {
							return false;
						}
						frame2++;
						sIndex = 29;
						if (bullet.IsHit(target)) {
							// 命中
							sIndex = 30;
							if (target.IsMovable()) {
								// A movable target gets a uniform height in the box; ClampMin
								// keeps the random range at least 1.
								h = dstRect[1] + Util.Random(AppData.ClampMin((int)dstRect[3], 1));
							} else {
								// An immovable target spreads bullets by index, with rate easing
								// from 100 to 0 across bulletNum. Jitter eases from 10 to 40 as
								// passes repeat, and the result is clamped into the box.
								int waveCnt = Graph.Easing(10, 40, 20, frame2 - 1, 0);
								int rate = Graph.Easing(100, 0, bulletNum, bulletIndex, 0) + Util.Random(waveCnt) - waveCnt / 2;
								h = AppData.Clamp(dstRect[1] + dstRect[3] * rate / 100, dstRect[1], dstRect[1] + dstRect[3]);
							}
							sIndex = 31;
							for (int i = 0; i < hitPointList.Length; i++) {
								float fromX = hitPointList[i][0];
								float fromY = hitPointList[i][1];
								float toX = hitPointList[i][2];
								float toY = hitPointList[i][3];
								// Edges wholly above or below h are skipped. Of the crossings with
								// the horizontal line at h, the smallest x is kept.
								if (h < fromY && h < toY || fromY < h && toY < h) {
									continue;
								}
								Vector3D a = KairoMath.GetCrossLine(0, h, 100, h, fromX, fromY, toX, toY);
								if (a == null) {
									continue;
								}
								if (JFloat.IsNaN(x) || a.GetX() < x) {
									x = a.GetX();
								}
							}
							sIndex = 32;
						} else {
							// 非命中
							sIndex = 33;
							bool ignore = bullet.data_.Check(2); // 命中不進
							int frame3 = AppData.ClampMin(hitFrame - 1, 0);
							int frame4 = AppData.ClampMax(hitFrame + 1, frameList.Length - 1);
							float[] dstRect2 = new float[4]; // ヒットオブジェクトの矩形領域を求める
							float[] dstRect3 = new float[4]; // ヒットオブジェクトの矩形領域を求める
							this.TransformDomain(target, frameList[frame3][0], frameList[frame3][1], frameList[frame3][2], frameList[frame3][3], transformAngle, dstRect2);
							this.TransformDomain(target, frameList[frame4][0], frameList[frame4][1], frameList[frame4][2], frameList[frame4][3], transformAngle, dstRect3);
							// 無命中拠点
							x = dstRect[0];
							sIndex = 34;
							float fromY = dstRect[1];
							float amp = dstRect[3];
							// Action 0 picks the previous or next frame's box, alternating by
							// bulletIndex unless the shooter is area 2. Example: that box at 40
							// and dstRect at 50 give fromY = 15 and amp = 35 + 20 = 55.
							if (passive.group_.action_ == 0) {
								// 小刻み (無命中)
								sIndex = 35;
								float[][] a = new float[][]{
									dstRect2,
									dstRect3
								};
								int index = 0;
								if (bullet.from_.GetArea() != 2) {
									index = bulletIndex % 2;
								}
								if (a[index][1] < dstRect[1]) {
									fromY = a[index][1] - 25;
									amp = AppData.ClampMin(dstRect[1] - fromY, 0) + 20;
								} else if (dstRect[1] < a[index][1]) {
									fromY = dstRect[1] + dstRect[3] + 5;
									amp = AppData.ClampMin(a[index][1] + a[index][3] - fromY, 0) + 20;
								}
								sIndex = 36;
							} else {
								// 重なり (無命中)
								sIndex = 37;
								// Other actions span from the lower start of the previous-frame
								// and current boxes to the far edge of the other box. Equal starts
								// keep the current box.
								if (dstRect2[1] < dstRect[1]) {
									fromY = dstRect2[1];
									amp = AppData.ClampMin(dstRect[1] + dstRect[3] - fromY, 0);
								} else if (dstRect[1] < dstRect2[1]) {
									fromY = dstRect[1];
									amp = AppData.ClampMin(dstRect2[1] + dstRect2[3] - fromY, 0);
								}
								sIndex = 38;
							}
							if (amp < 0) {
								amp = 0;
							}
							// 遠近適用
							sIndex = 39;
							// Actions 1 to 4 widen amp by 5 and move a third of it into the base
							// offset. For example, amp 30 becomes 35, h gains about 11.7, and
							// about 23.3 stays random.
							if (target.IsMovable() && ! ignore) {
								h = fromY;
								int action = passive.group_.action_;
								if (action == 3 || action == 4 ||
									action == 1 || action == 2
								) {
									amp += 5; // ミス扱いのため、変動幅を少しばかりあげる
									h += amp / 3;
									amp -= amp / 3;
								}
								if (amp > 1) {
									h += Util.Random((int)amp);
								}
							} else {
								// 動けなかったので遠近適用
								int waveCnt = 20;
								// Same index spread as the immovable hit case, with a fixed jitter
								// of 20. The ignore flag adds a further ±50 wobble.
								int rate = Graph.Easing(100, 0, bulletNum, bulletIndex, 0) + Util.Random(waveCnt) - waveCnt / 2;
								h = fromY + amp * rate / 100;
								if (ignore) {
									h += Util.Random(100) - 50; // ぶれ
								}
							}
							sIndex = 40;
						}
						sIndex = 41;
					}
					sIndex = 42;
					// 破片の位置算出
					sin = FastMath.Sin(-transformAngle);
					cos = FastMath.Cos(-transformAngle);
					float bx = x * cos - h * sin;
					float by = frameList[hitFrame][1];
					float bh = -(x * sin + h * cos);
					// 下方向調整
					sIndex = 43;
					// topY becomes the first y among the next three frames that differs from by.
					// Higher gives the top offset and lower the waist offset, otherwise a random
					// choice. A zero offset falls back to the other, and the guard ensures at
					// least one is nonzero.
					if (passive.group_.action_ != 0 && ! bullet.IsHit(target)) {
						sIndex = 44;
						float topY = by; // 確認された低い位置を探る
						for (int i = 0; i < 3; i++) {
							if (topY != by) {
								break;
							}
							int frame3 = AppData.ClampMax(hitFrame + 1 + i, frameList.Length - 1);
							topY = frameList[frame3][1];
						}
						sIndex = 45;
						// 位置修正: 腰・首の位置付加
						int[] wide = target.GetWide();
						int topAdd = wide[0];
						int waistAdd = wide[1];
						if (topAdd != 0 || waistAdd != 0) {
							int type = Util.Random(2);
							if (by < topY) {
								type = 0;
							} else if (by > topY) {
								type = 1;
							}
							if (type == 0 && topAdd == 0) {
								type = 1;
							}
							if (type == 1 && waistAdd == 0) {
								type = 0;
							}
							if (type == 0) {
								by += topAdd - Util.Random(3);
							} else {
								by += waistAdd + Util.Random(3);
							}
						}
						sIndex = 46;
					}
					sIndex = 47;
					// スクリプト作成 : 貫通終着・反射終着
					int id = bullet.GetHitIndex(target);
					if (id < 0 || bullet.hitStruckOffset_.Length <= id) {
						Log.Info("hitStruckOffset_=" + id + "/" + bullet.hitStruckOffset_.Length);
					}
					bullet.hitStruckOffset_[id] = new float[]{
						bx - frameList[hitFrame][0],
						by - frameList[hitFrame][1],
						bh - frameList[hitFrame][2]
					};
					bullet.hitPoint_ = new float[]{ bx, by, bh };
					sIndex = 48;
					// Places the bullet hitFrame_ move steps behind the landing point, so straight
					// motion reaches it at hitFrame.
					bullet.x_ = bx - from[0] * bullet.hitFrame_;
					bullet.y_ = by - from[1] * bullet.hitFrame_;
					bullet.h_ = bh - from[2] * bullet.hitFrame_;
					sIndex = 49;
				}
			} catch (System.Exception e) {
				Log.Info("ERROR:" + sIndex + ":" + e);
				return false;
			}
			return true;
		}
		// ドメインを変換します
		private float[][] TransformDomain(Fighter fighter, float x, float y, float h, float rotate, float transformAngle, float[] dstRect) {
			float sin = FastMath.Sin(transformAngle);
			float cos = FastMath.Cos(transformAngle);
			float bx = fighter.x_;
			float by = fighter.y_;
			float bh = fighter.h_;
			float baseRotate = fighter.rotate_;
			fighter.x_ = x;
			fighter.y_ = y;
			fighter.h_ = h;
			fighter.rotate_ = rotate;
			float[][] domain = fighter.GetDomain();
			// Integer extremes serve as sentinels. An empty domain leaves a box with hugely
			// negative width and height.
			float yKind = 2147483647;
			float xKind = 2147483647;
			float yCard = -2147483648;
			float xCard = -2147483648;
			float[][] hitPointList = JTool.MakeArray<float[][]>(new int[]{domain.Length, 6});
			for (int i = 0; i < domain.Length; i++) {
				for (int j = 0; j < domain[i].Length; j += 2) {
					// ドメインを移動させる
					float xx = (x + domain[i][j]);
					float hh = (-h + domain[i][j + 1]);
					float x2 = hitPointList[i][j] = xx * cos - hh * sin; // 正なので逆方向に回転させる
					float h2 = hitPointList[i][j + 1] = (xx * sin + hh * cos); // 正なので逆方向に回転させる
					// Only the first two points of each row shape the bounding box; the third pair
					// is transformed but ignored here.
					if (j < 4) {
						if (x2 < xKind) {
							xKind = x2;
						}
						if (h2 < yKind) {
							yKind = h2;
						}
						if (xCard < x2) {
							xCard = x2;
						}
						if (yCard < h2) {
							yCard = h2;
						}
					}
				}
			}
			if (dstRect != null) {
				dstRect[0] = xKind;
				dstRect[1] = yKind;
				dstRect[2] = xCard - xKind;
				dstRect[3] = yCard - yKind;
			}
			fighter.x_ = bx;
			fighter.y_ = by;
			fighter.h_ = bh;
			fighter.rotate_ = baseRotate;
			return hitPointList;
		}
		/*******************************************************************************
		* カメラ演出用のカメラスクリプト PASSIVE
		*******************************************************************************/
		// 計算
		public void PassiveUpdate(Fighter fighter, PassiveAction passive, int frame) {
			// Only fighters in state 0 move.
			if (fighter.state_ == 0) {
				float[] front = fighter.GetFrontVector();
				float[] up = new float[3]{
					front[2],
					0,
					- front[0]
				};
				float vh = 0;
				float vx = 0;
				float vy = 0;
				PassiveActionGroup group = passive.group_;
				int action = group.action_;
				// Action 0 sways sideways along the up vector: +6.5 in the first half-cycle and
				// -6.5 in the second, inside [beginWait_, beginWait_ + length_]. For example,
				// cycle 20 at f = 13 eases toward -6.5 at step 3.
				if (action == 0) {
					if (passive.beginWait_ <= frame && frame <= passive.beginWait_ + passive.length_) {
						int f = frame - passive.beginWait_;
						int vFrame = f % passive.cycleLength_;
						if (vFrame < passive.cycleLength_ / 2) {
							vx = Util.Easing2(0, +6.5F, passive.cycleLength_ / 2, vFrame, 80);
						} else {
							vx = Util.Easing2(0, -6.5F, passive.cycleLength_ / 2, vFrame - (passive.cycleLength_ / 2), 80);
						}
					}
				} else if (action == 1 || action == 2) {
					// Actions 1 and 2 ease forward speed from 4 to 0 over 20 frames and bob
					// vertically by ±5. vFrame 0 and exactly half a cycle yield no bob.
					vh = Graph.Easing(4F, 0, 20, frame, 0);
					if (passive.beginWait_ <= frame && frame <= passive.beginWait_ + passive.length_) {
						int f = frame - passive.beginWait_;
						int vFrame = f % passive.cycleLength_;
						int cLength = passive.cycleLength_ / 2; 
						if (0 < vFrame && vFrame < cLength) {
							vy = Util.Easing2(0, +5, cLength, vFrame, 50);
						} else if (passive.cycleLength_ / 2 < vFrame && vFrame < passive.cycleLength_ / 2 + cLength) {
							vy = Util.Easing2(0, -5, cLength, vFrame - (passive.cycleLength_ / 2), 50);
						}
					}
				} else if (action == 3) {
					vh = Graph.Easing(4F, 0, 20, frame, 0);
				} else if (action == 4) {
					vh = Graph.Easing(3.5F, 0, 50, frame, 0);
				}
				// バトル中防御
				if (fighter.defenseMode_ == 2) {
					vy = vx = 0;
				}
				// 独自変数
				float vs = fighter.moveSpeedRevise_;
				// For a unit outside area 2 in a group of several units, the vertical speed factor
				// is capped at 50.
				if (fighter.GetArea() != 2 && passive.group_.units_.Length > 1) {
					vs = AppData.ClampMax(vs, 50);
				}
				// 加速度
				float[] frontRevise = fighter.GetFrontVector();
				float[] upRevise = fighter.GetUpVector();
				fighter.vx_ = fighter.ReviseMoveSpeed(frontRevise[0] * vh + upRevise[0] * vx);
				fighter.vh_ = fighter.ReviseMoveSpeed(frontRevise[2] * vh + upRevise[2] * vx);
				fighter.vy_ = fighter.ReviseMoveSpeed(vy, vs);
				if (! fighter.IsLoopNormalAnimation()) {
					// Forward or backward motion faster than 1 selects animation frame 5 or 15,
					// unless a looping animation is playing.
					if (fighter.vh_ < -1) {
						fighter.frame_ = 5;
					} else if (fighter.vh_ > 1) {
						fighter.frame_ = 15;
					}
				}
				// 吹き出し出力
				if (frame == 0 && fighter.defenseMode_ == 0) {
					int badEnchant = fighter.GetBadEnchant();
					if (badEnchant == 8) {
						fighter.unit_.SetFukidashi(AppData.FUKIDASHI_DOT3);
					} else if (badEnchant == 1 || badEnchant == 3 || 
						(fighter.airplane_ != null && fighter.GetStatus(1) <= 0)
					) {
						fighter.unit_.SetFukidashi(AppData.FUKIDASHI_UGOKIGA);
					}
				}
			}
		}
		// 向き変更
		public void PassiveCamera(Viewport view, int frame) {
			int[] viewRect = view.GetViewRect();
			// ビューに含まれている味方の影響を許可
			Fighter fighter = null;
			// Uses the first unit in the view that has a fighter; the view must hold one, since
			// fighter stays null otherwise.
			for (int i = 0; i < view.units_.Size(); i++) {
				FieldUnit unit = (FieldUnit)view.units_.ElementAt(i);
				fighter = unit.fighter_;
				if (fighter != null) {
					break;
				}
			}
			float[] moveVector = fighter.GetMoveVector();
			float[] cameraSpeed = view.cameraSpeed_;
			// Frame 0 zeroes camera speed and its saved origin. Frame 1 loads the fighter's base
			// move vector into both.
			if (frame == 0) {
				cameraSpeed[0] = cameraSpeed[1] = cameraSpeed[2] = 0;
				JSystem.Arraycopy(cameraSpeed, 0, view.cameraSpeedOrigin_, 0, cameraSpeed.Length);
			}
			if (frame == 1) {
				float[] moveVectorBase = fighter.GetMoveVectorBase();
				cameraSpeed[0] = moveVectorBase[0];
				cameraSpeed[1] = moveVectorBase[1];
				cameraSpeed[2] = moveVectorBase[2];
				JSystem.Arraycopy(cameraSpeed, 0, view.cameraSpeedOrigin_, 0, cameraSpeed.Length);
			}
			// Under defence mode 2 on frame 1, every bullet assigned to this view takes the camera
			// speed as its target vector.
			if (frame == 1 && fighter.defenseMode_ == 2) {
				for (int i = 0; i < this.apdat_.bullets_.Size(); i++) {
					Bullet bullet = (Bullet)this.apdat_.bullets_.ElementAt(i);
					if (bullet.view_ != view) {
						continue;
					}
					JSystem.Arraycopy(cameraSpeed, 0, bullet.targetVector_, 0, cameraSpeed.Length);
					// Trajectories 1 and 6 subtract half of the bullet's x movement from that
					// vector.
					if (bullet.GetTraject() == 1 || bullet.GetTraject() == 6) {
						float[] vector = bullet.GetMoveVector();
						bullet.targetVector_[0] -= vector[0] / 2;
					}
					// Non-2 trajectories, including baseH_, are shifted back by hitFrame_ + 1
					// steps of that vector.
					if (bullet.GetTraject() != 2) { // 追尾できるので補正してみる
						bullet.x_ -= bullet.targetVector_[0] * (bullet.hitFrame_ + 1);
						bullet.y_ -= bullet.targetVector_[1] * (bullet.hitFrame_ + 1);
						bullet.h_ -= bullet.targetVector_[2] * (bullet.hitFrame_ + 1);
						bullet.baseH_ -= bullet.targetVector_[2] * (bullet.hitFrame_ + 1);
					}
				}
			}
			// Restoring from the origin means cameraSpeed always ends the call equal to
			// cameraSpeedOrigin_.
			JSystem.Arraycopy(view.cameraSpeedOrigin_, 0, cameraSpeed, 0, cameraSpeed.Length);
		}
		/*******************************************************************************
		* ビューポートテレビ管理
		*******************************************************************************/
		// どのビューポートに代入すべきか
		private Viewport GetSuitableView(FieldUnit unit, bool isFromAction) {
			// Resolves the index below into the viewport list.
			int index = GetSuitableViewIndex(unit, isFromAction);
			return this.viewportList_[index];
		}
		private int GetSuitableViewIndex(FieldUnit unit, bool isFromAction) {
			// ディフォルト値
			int area = 2;
			// A null unit counts as area 2. An area outside 0 to 2 falls through to index 0.
			if (unit != null) {
				area = unit.area_;
			}
			if (isFromAction) {
				// 発射側フォーカス
				switch (area) {
				case 2 : return 0;
				case 0 : return 1;
				case 1 : return 2;
				}
			} else {
				// 着弾側フォーカス
				switch (area) {
				case 2 : return 3;
				case 0 : return 4;
				case 1 : return 5;
				}
			}
			return 0;
		}
		// ユニット追加
		private Viewport AddUnit(FieldUnit unit, bool isFromAction) {
			Viewport suited = this.GetSuitableView(unit, isFromAction);
			// ユニット追加
			if (suited.units_.IndexOf(unit) == -1) {
				suited.AddUnit(unit);
			}
			// カメラ追従の更新
			if (unit.area_ == 0) {
				suited.scrollSpeed_ = 0;
			} else {
				int sp = 8;
				if (state_ == 5) {
					sp = 0;
				}
				if (suited.dir_ == 1) {
					suited.scrollSpeed_ = sp;
				} else {
					suited.scrollSpeed_ = -sp;
				}
			}
			return suited;
		}
		// ユニット設定 : 全て上書き
		private Viewport SetUnit(FieldUnit unit, bool isFromAction) {
			Viewport suited = this.GetSuitableView(unit, isFromAction);
			// Clears the chosen view first, then AddUnit resolves the same view again and adds the
			// unit with scroll settings.
			suited.RemoveAllUnits();
			this.AddUnit(unit, isFromAction);
			return suited;
		}
		// ビューポートを初期化します
		public void ResetViewport(Viewport view) {
			// Views 0 and 3 receive 3000 as the ninth argument and the rest 0. A view not found in
			// the list still has its effects cleared.
			if (view == this.viewportList_[0]) {
				view.Init(null, 0, 0, 100, 100, true, 0, 0, 3000, 0, false);
			}
			if (view == this.viewportList_[1]) {
				view.Init(null, 0, 0, 100, 100, true, 0, 0, 0, 0, false);
			}
			if (view == this.viewportList_[2]) {
				view.Init(null, 0, 0, 100, 100, true, 0, 0, 0, 0, false);
			}
			if (view == this.viewportList_[3]) {
				view.Init(null, 0, 0, 100, 100, true, 0, 0, 3000, 0, false);
			}
			if (view == this.viewportList_[4]) {
				view.Init(null, 0, 0, 100, 100, true, 0, 0, 0, 0, false);
			}
			if (view == this.viewportList_[5]) {
				view.Init(null, 0, 0, 100, 100, true, 0, 0, 0, 0, false);
			}
			this.apdat_.ClearEffect3D(view);
			this.apdat_.ClearEffectObjects(view);
			this.apdat_.ClearVapour(view);
		}
		// 全ビューポートを初期化する
		public void ResetAllViewport() {
			for (int i = 0; i < this.viewportList_.Length; i++) {
				this.ResetViewport(this.viewportList_[i]);
			}
		}
		// 相手ビューポートのみ初期化する
		public void ResetTargetViewport() {
			// Indices 3 to 5 are the receiving-side views chosen by GetSuitableViewIndex.
			for (int i = 3; i <= 5; i++) {
				this.ResetViewport(this.viewportList_[i]);
			}
		}
		// 可視配列
		public int[] GetVisibleViewportList() {
			Vector vector = new Vector();
			// Collects indices in ascending order, boxed in a Vector and then converted to an int
			// array.
			for (int i = 0; i < this.viewportList_.Length; i++) {
				if (this.viewportList_[i].visible_) {
					vector.AddElement(new JInteger(i));
				}
			}
			return Util.IntegerVectorToIntAry(vector);
		}
		public int[] GetHaveUnitViewportList() {
			Vector vector = new Vector();
			for (int i = 0; i < this.viewportList_.Length; i++) {
				// Same collection, but keyed on the view holding at least one unit.
				if (this.viewportList_[i].units_.Size() > 0) {
					vector.AddElement(new JInteger(i));
				}
			}
			return Util.IntegerVectorToIntAry(vector);
		}
		/////////////////////////////////////////////////////////////////////////////////
		/////////////////////////////////////////////////////////////////////////////////
	}
}
