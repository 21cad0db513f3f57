/*
 * Manages a list of simple game objects, draws the animated scene for several kinds of sub form,
 * draws scaled buttons and handles text-input callbacks for a character's name.
 * MyObjectManager.Add builds objects and computes their depth from layer and y. MyObject.Update
 * moves an object, recomputes its depth and may set its kill flag. The list order only reflects
 * the new depths after ZSort, and flagged objects stay in the list until CheckAndKill removes
 * them. DynamicRender chooses a scene from type_ and reads the partial class's shared fields
 * (qlist1_, qlist2_, ary1_, ary2_, frame_, mode_, loopCounter_). It also advances the counters
 * kept in qlist2_ rows while it draws.
 */
using java.util;
using game;
using kairo.unity.ui;
using kairo.unity.graphics;
using kairo.unity.graph;
using main;
using data;
using java.lang;
using kairo.unity.io;
using kairo;
using kairo.unity.system;

/// <summary>
/// サブフォーム
/// </summary>
namespace form
{
		public partial class SubForm : MyFormBase, JRunnable
		{
				/// <summary>
				/// Keeps objects in list_ in the order they are drawn. The lookups return the first
				/// match in list order, so after ZSort that is the match with the lowest depth.
				/// </summary>
				public class MyObjectManager
				{
						public System.Collections.Generic.List<MyObject> list_ = new System.Collections.Generic.List<MyObject>();

						/// <summary>
						/// Bubble sort by ascending depth. It swaps only when the earlier depth is
						/// strictly greater, so objects with equal depth keep their insertion
						/// order. With zero or one object the outer loop does not run.
						/// </summary>
						public void ZSort ()
						{
								for (int i = 0; i < list_.Count - 1; i++) {
										for (int j = list_.Count - 1; j > i; j--) {
												if (list_ [j - 1].depth > list_ [j].depth) {
														MyObject tmp = list_ [j];
														list_ [j] = list_ [j - 1];
														list_ [j - 1] = tmp;
												}
										}
								}
						}

						public void CheckAndKill ()
						{
								// Walks backwards so that RemoveAt does not shift any index that
								// has not been visited yet.
								for (int i = list_.Count - 1; i >= 0; i--) {
										if ((list_ [i]).kill) {
												list_.RemoveAt (i);
										}
								}
						}

						/// <summary>
						/// Returns the first object of the given type, or null when none matches.
						/// </summary>
						public MyObject Search (int type)
						{
								for (int i = 0; i < list_.Count; i++) {
										if (list_ [i].type == type) {
												return list_ [i];
										}
								}
								return null;
						}

						public MyObject Search (int type, int id)
						{
								for (int i = 0; i < list_.Count; i++) {
										if (list_ [i].type == type && list_ [i].id == id) {
												return list_ [i];
										}
								}
								return null;
						}

						/// <summary>
						/// Builds a new array on each call. When nothing matches the result is an
						/// empty array, not null.
						/// </summary>
						public MyObject[] SearchAll (int type)
						{
								System.Collections.Generic.List<MyObject> vec = new System.Collections.Generic.List<MyObject> ();
								for (int i = 0; i < list_.Count; i++) {
										if (list_ [i].type == type) {
												vec.Add (list_ [i]);
										}
								}
								return vec.ToArray ();
						}

						public MyObject[] SearchAll (int type, int id)
						{
								System.Collections.Generic.List<MyObject> vec = new System.Collections.Generic.List<MyObject> ();
								for (int i = 0; i < list_.Count; i++) {
										if (list_ [i].type == type && list_ [i].id == id) {
												vec.Add (list_ [i]);
										}
								}
								return vec.ToArray ();
						}

						/// <summary>
						/// No duplicate check. The same instance can be added twice, and
						/// List.Remove in Remove takes out only the first occurrence.
						/// </summary>
						public MyObject Add (MyObject obj)
						{
								list_.Add (obj);
								return obj;
						}

						/// <summary>
						/// The default wait of -1 turns off frame advance in Update, so objects
						/// built with defaults never animate or expire through their seb.
						/// </summary>
						public MyObject Add (int type, int id, float x, float y, float h = 0, int layer = 0, int depthOffset = 0, kairo.unity.ui.Seb seb = null, int frame = 0, int wait = -1)
						{
								MyObject obj = new MyObject ();
								obj.type = type;
								obj.id = id;
								obj.x = x;
								obj.y = y;
								obj.h = h;
								obj.layer = layer;
								obj.depthOffset = depthOffset;
								// Depth is layer*200000 plus (int)(y*200+depthOffset). For
								// example, layer 1, y 10.5 and depthOffset 3 give
								// 200000+2103=202103. Layer outranks y while y*200+depthOffset
								// stays below 200000. Update uses the same formula, so the two
								// must change together.
								obj.depth = layer * 1000L * 200L + (int)(y * 200 + depthOffset);
								obj.seb = seb;
								obj.frame = frame;
								obj.wait = wait;
								return Add (obj);
						}

						public void Remove (MyObject obj)
						{
								list_.Remove (obj);
						}

						public void Clear ()
						{
								list_.Clear ();
						}
				}

				/// <summary>
				/// Plain mutable state for one scene object. sebId and dir default to -1 and alpha
				/// to 255. args and argsf are ten-slot scratch arrays for callers.
				/// </summary>
				public class MyObject
				{
						public int type;
						public int id;
						public float x;
						public float y;
						public float h;
						public float vx;
						public float vy;
						public float vh;
						public float speed;
						public int sebId = -1;
						public kairo.unity.ui.Seb seb;
						public int state;
						public int frame;
						public int wait;
						public int count;
						public int dir = -1;
						public int alpha = 255;
						public long depth;
						public int depthOffset;
						public int layer;
						public float angle;
						public int[] args = new int[10];
						public float[] argsf = new float[10];
						public DataPack data;
						public object obj;

						public bool kill;
						/// <summary>
						/// False until the first Update, so the first call moves the object but
						/// never advances its frame.
						/// </summary>
						bool updated;

						public void Update ()
						{
								if (kill) {
										return;
								}
								x += vx;
								y += vy;
								h += vh;
								depth = layer * 1000L * 200L + (int)(y * 200 + depthOffset);
								if (updated) {
										// The frame advances when count is a non-negative multiple
										// of wait+1. With wait 2 and count starting at 0, the
										// first call is skipped and the frame next advances at
										// count 3, then 6. Reaching the seb's max frame sets kill,
										// so an animated object plays once and is then dropped by
										// CheckAndKill.
										if (seb != null && (count >= 0) && (wait >= 0) && (count % (wait + 1)) == 0) {
												frame++;
												if (frame >= seb.GetMaxFrame()) {
														this.kill = true;
												}
										}
								}
								// Type -99 acts as a sound cue. Once count reaches 0 it plays the
								// sound effect whose number is id and kills itself. A negative
								// starting count delays this: with count -3 the sound plays on the
								// fourth call.
								if (type == -99) {
										if (count >= 0) {
												AppData ap = AppData.GetInstance ();
												ap.PlaySe (id);
												kill = true;
										}
								}
								// count grows on every live call, with or without a seb, and it
								// drives both the animation and the sound delay.
								count++;
								updated = true;
						}
				}

				/// <summary>
				/// Drawn as the backdrop of the decoration-acquire panel before its frame sprite.
				/// </summary>
				private kairo.unity.graphics.Offscreen offscreen_;

				/// <summary>
				/// Returns false without drawing when the offscreen already holds an image and the
				/// form is inactive. Otherwise it draws the scene for type_ and returns true. A
				/// type_ that matches no branch draws nothing but still returns true.
				/// </summary>
				bool DynamicRender (kairo.unity.ui.Graphics g, kairo.unity.graphics.Offscreen offscreen)
				{
						if ((!(offscreen.IsEmpty) && !Active ())) {
								return false;
						}
						if (type_ == 27 || type_ == TYPE_BELL_STAGE || type_ == TYPE_CHALLENGE_AREA) {
								// page_ picks the stage through list1_, and clist1_[page_] goes
								// along to DrawMiniMap.
								StageData sd = apdat_.stageData_ [list1_ [page_]];
								int w = 7;
								int h = 6;
								int x = 153;
								// y is 14*6+4=88 for the challenge area and 5*6+4=34 otherwise.
								// base_left is -7/2+2 = -1, because integer division truncates
								// toward zero, and base_top is -3.
								int y = ((type_ == TYPE_CHALLENGE_AREA ? 14 : 5) * h + 4);
								int base_left = -w / 2 + 2;
								int base_top = -h + 3;
								minimapScale_ = DrawMiniMap (g, 0, 0, x, y, base_left, base_top, sd, clist1_ [page_]);
						} else {
								// The panel is 225 wide and 146 tall (80+66). The event frame is
								// drawn 66 pixels down. Characters stand around cx=112, cy=127.
								if (type_ == TYPE_RATING_UP || type_ == TYPE_ENDING) {
										int loser = 4;
										kairo.unity.ui.ResourceManager res = resEvents_ [loser];
										int wx = 66;
										int baseX = 0;
										int baseY = 0;
										int w = 225;
										int h = 80 + wx;
										res.seb [0].DrawFrame (g, baseX, baseY + wx, resEvents_ [loser].img, 0, -1);
										int cx = baseX + w / 2;
										int cy = baseY + h - 19;
										// Each ary2_ entry holds an offset added to effect seb 75,
										// x relative to the panel centre, y and a timer. A
										// negative timer hides the entry, and the frame drawn is
										// timer/2.
										if (ary2_ != (Vector)null) {
												for (int i = 0; i < ary2_.Size (); i++) {
														int[] args = (int[])ary2_.ElementAt (i);
														if (args [3] >= 0) {
																apdat_.resEffect_.DrawSeb (g, baseX + w / 2 + args [1], baseY + args [2], 75 + args [0], args [3] / 2);
														}
												}
										}
										{
												int i;
												// qlist1_ row layout here: [0] kind, [1] character
												// index or -1, [2] x offset, [3] y offset, [4] lift
												// taken off y, [5] mode, [6] anim, [7] form counter.
												// form/11%2 alternates two frames every 11 ticks and
												// form/3%2 every 3 ticks.
												for (i = 0; i < qlist1_.Length; i++) {
														int[] q = qlist1_ [i];
														int px = cx + q [2];
														int py = cy + q [3] - q [4];
														int type = q [0];
														int mode = q [5];
														int form = q [7];
														int anim = q [6];
														Character c = null;
														// c stays null when q[1] is -1. Rows of kind 1 and
														// mode 1 read c.id_, so they need a real character
														// index.
														if (q [1] != -1) {
																c = apdat_.characters_ [q [1]];
														}
														if (type == 0) {
																if (mode == 0) {
																		apdat_.DrawHuman (g, px, py, 2, apdat_.GetBodyFrame (2, form), c);
																} else {
																		if (mode == 1) {
																				apdat_.DrawHuman (g, px, py, 5, apdat_.GetBodyFrame (5, form), c);
																		}
																}
														} else {
																if (type == 1) {
																		if (mode == 0) {
																				apdat_.DrawResident (g, px, py, anim == 3 ? 0 : 2, form / 11 % 2, c);
																		} else {
																				if (mode == 1) {
																						// Only character ids 0, 20, 21, 27, 28 and 7 have a
																						// sprite in this mode. Any other id draws nothing.
																						if (c.id_ == 0) {
																								apdat_.resGame_.DrawSeb (g, px, py, 73, form / 3 % 2);
																						} else {
																								if (c.id_ == 20) {
																										res.DrawSeb (g, px, py, 5, 7 + form / 3 % 2);
																								} else {
																										if (c.id_ == 21) {
																												res.DrawSeb (g, px, py, 3, 2 + form / 3 % 2);
																										} else {
																												if (c.id_ == 27) {
																														apdat_.DrawHuman (g, px, py, 3, apdat_.GetBodyFrame (3, form), c);
																												} else {
																														if (c.id_ == 28) {
																																apdat_.DrawResident (g, px, py, 0, apdat_.GetResidentBodyFrame (0, form), c);
																														} else {
																																if (c.id_ == 7) {
																																		apdat_.DrawResident (g, px, py, 0, apdat_.GetResidentBodyFrame (0, form), c);
																																}
																														}
																												}
																										}
																								}
																						}
																				}
																		}
																} else {
																		if (type == 2) {
																				if (mode == 0) {
																						res.DrawSeb (g, px, py, 7, form / 11 % 2);
																				} else {
																						if (mode == 1) {
																								res.DrawSeb (g, px, py, 7, 2 + form / 3 % 2);
																						}
																				}
																		}
																}
														}
												}
										}
										// Each ary1_ entry is x, y and frame for resGame_ seb 7,
										// placed relative to the panel origin.
										if (ary1_ != (Vector)null) {
												for (int i = 0; i < ary1_.Size (); i++) {
														int[] q = (int[])ary1_.ElementAt (i);
														apdat_.resGame_.DrawSeb (g, baseX + q [0], baseY + q [1], 7, q [2]);
												}
										}
										{
												int i;
												// qlist2_ rows are [0] style, [1] frame, [2] tick.
												// Drawing raises the tick, so the row bobs up by one
												// pixel for 30 draws out of every 60. Style 1 sits 8
												// pixels lower and picks seb 1+style.
												for (i = 0; i < qlist2_.Length; i++) {
														int[] q = qlist2_ [i];
														int cy2 = baseY + h + 13;
														if (q [0] == 1) {
																cy2 += 8;
														}
														cy2 -= q [2] / 30 % 2;
														q [2]++;
														res.DrawSeb (g, baseX + w / 2, cy2, 1 + q [0], q [1]);
												}
										}
										// The border is drawn last so it lies over every sprite in
										// the panel.
										g.SetColor (71, 19, 21);
										g.DrawRect2 (baseX, baseY, w, h);
								} else {
										// The panel is 225 by 80. Here qlist1_ keeps the variant
										// in [5] and an optional icon in [10], and the row index i
										// decides what each row draws.
										if (type_ == TYPE_ACQUIRE_DECORATION) {
												DecorationData d = decoration_;
												int loser = 4;
												kairo.unity.ui.ResourceManager res = resEvents_ [loser];
												int baseX = 0;
												int baseY = 0;
												int w = 225;
												int h = 80;
												g.DrawImage (offscreen_.Image, baseX, baseY, 0, 0, w, h);
												res.seb [0].DrawFrame (g, baseX, baseY, resEvents_ [loser].img, 0, -1);
												int cx = baseX + w / 2;
												int cy = baseY + h - 22;
												{
														int i;
														for (i = 0; i < qlist1_.Length; i++) {
																int[] q = qlist1_ [i];
																int px = cx + q [2];
																int py = cy + q [3] - q [4];
																int mode = q [6];
																int type = q [5];
																int form = q [7];
																Character c = null;
																if (q [1] != -1) {
																		c = apdat_.characters_ [q [1]];
																}
																if (i == 0) {
																		if (type == 0) {
																				apdat_.DrawResident (g, px, py, 2, form / 11 % 2, c);
																		} else {
																				if (type == 1) {
																						apdat_.resGame_.DrawSeb (g, px, py, 73, form / 3 % 2);
																				}
																		}
																}
																if (i == 1 || i == 2) {
																		// Rows 1 and 2 are skipped entirely when they have
																		// no character.
																		if (q [1] != -1) {
																				if (type == 0) {
																						apdat_.DrawHuman (g, px, py, 2, apdat_.GetBodyFrame (2, form), c);
																				} else {
																						if (type == 1) {
																								apdat_.DrawHuman (g, px, py, 5, apdat_.GetBodyFrame (5, form), c);
																						}
																				}
																		}
																}
																if (i == 3) {
																		if (type == 0) {
																				res.DrawSeb (g, px, py, 7, form / 11 % 2);
																		} else {
																				if (type == 1) {
																						res.DrawSeb (g, px, py, 7, 2 + form / 3 % 2);
																				}
																		}
																}
																if (i == 6) {
																		if (type == 0) {
																				apdat_.DrawResident (g, px, py, 0, form / 11 % 2, c);
																		} else {
																				if (type == 1 || type == 2) {
																						res.DrawSeb (g, px, py, 5, form / 3 % 4);
																				} else {
																						if (type == 3) {
																								int color = 6;
																								// Colour 6 is used below 10 and from 20 upward, and
																								// colour 5 for form 10 through 19.
																								if (form < 10) {
																										color = 6;
																								} else {
																										if (form < 20) {
																												color = 5;
																										}
																								}
																								res.DrawSeb (g, px, py - 1, 5, color);
																						} else {
																								if (type == 4) {
																										res.DrawSeb (g, px, py, 5, form / 4 % 4);
																								} else {
																										if (type == 5) {
																												res.DrawSeb (g, px, py, 5, 7 + form / 4 % 2);
																										}
																								}
																						}
																				}
																		}
																}
																if (i == 5) {
																		if (type == 0) {
																				res.DrawSeb (g, px, py, 3, form / 11 % 2);
																		} else {
																				if (type == 1) {
																						res.DrawSeb (g, px, py, 3, 2 + form / 3 % 2);
																				}
																		}
																}
																if (i == 4) {
																		int bodyId = 0;
																		if (type == 0) {
																				bodyId = 2;
																		} else {
																				if (type == 1) {
																						bodyId = 5;
																				}
																		}
																		int anim = apdat_.GetBodyFrame (bodyId, form);
																		apdat_.DrawHuman (g, px, py, bodyId, anim, c);
																		// A positive q[10] draws icon frame q[10]-1 above
																		// the human. It uses the first sprite part whose
																		// column 1 is 0, taking column 6 plus half of column
																		// 4 for x, and column 7 plus column 5 plus the
																		// character's head offset for y, then lifts the icon
																		// 9 pixels. It calls c.GetHeadOffset, so the row
																		// needs a character.
																		if (q [10] > 0) {
																				int[][] map = apdat_.resBody_.seb [bodyId].GetSprites (anim);
																				{
																						for (int j = 0; j < map.Length; j++) {
																								if (map [j] [1] != 0) {
																										continue;
																								}
																								int cx2 = map [j] [6] + map [j] [4] / 2;
																								int cy2 = map [j] [7] + map [j] [5] + c.GetHeadOffset ();
																								res.DrawSeb (g, px + cx2, py + cy2 - 15 + 6, 10, q [10] - 1);
																								break;
																						}
																				}
																		}
																}
														}
												}
												if (ary1_ != (Vector)null) {
														for (int i = 0; i < ary1_.Size (); i++) {
																int[] q = (int[])ary1_.ElementAt (i);
																apdat_.resGame_.DrawSeb (g, baseX + q [0], baseY + q [1], 7, q [2]);
														}
												}
												// In mode_ 1 the decoration appears 5 frames after
												// frame_ starts. Its rise and alpha come from
												// Graph.Easing. The blend mode is switched only
												// while alpha is below 255 and is reset right after
												// the draw.
												if (mode_ == 1) {
														int acqFrame = frame_ - 5;
														if (acqFrame >= 0) {
																int cx2 = baseX + w / 2;
																int cy2 = baseY + h / 2 - 12 - Graph.Easing (0, 10, 5, acqFrame, 80);
																int alpha = Graph.Easing (0, 255, 3, acqFrame, 80);
																if (alpha < 255) {
																		g.SetRenderMode (1, alpha, 255 - alpha);
																}
																apdat_.DrawDecoration (g, cx2, cy2, d, d.acquireRank_ + 1, false, acqFrame - 5);
																if (alpha < 255) {
																		g.SetRenderMode ();
																}
														}
												}
												{
														int i;
														for (i = 0; i < qlist2_.Length; i++) {
																int[] q = qlist2_ [i];
																int cy2 = baseY + h + 13;
																if (q [0] == 1) {
																		cy2 += 8;
																}
																cy2 -= q [2] / 30 % 2;
																q [2]++;
																res.DrawSeb (g, baseX + w / 2, cy2, 1 + q [0], q [1]);
														}
												}
												g.SetColor (71, 19, 21);
												g.DrawRect2 (baseX, baseY, w, h);
										} else {
												// Area of 177 by 152 centred on x 88. The hangar
												// floor data comes from floorData_[3], and the back
												// sprite is drawn twice, 80 pixels apart.
												if (type_ == TYPE_TECHNOLOGY_LVUP) {
														int w = 177;
														int h = 152;
														int baseX = w / 2;
														int baseY = 66;
														FloorData fd = apdat_.floorData_ [3];
														apdat_.resHangar_.DrawSeb (g, baseX - 61, baseY - 70 - 80, 1, 0);
														apdat_.resHangar_.DrawSeb (g, baseX - 61, baseY - 70, 1, 0);
														// The floor animation steps once every 10 loop ticks
														// and wraps at its seb's max frame.
														int frame = loopCounter_ / 10 % apdat_.resHangar_.seb [fd.seb_].GetMaxFrame ();
														apdat_.resHangar_.DrawSeb (g, baseX, baseY, fd.seb_, frame);
														int py = baseY - 3;
														// sf stays at 0 until frame_ passes 10, so the
														// residents hold still for the first 10 frames.
														int sf = main.AppData.ClampMin (frame_ - 10, 0);
														resEvents_ [6].DrawSeb (g, baseX - 40, py, 0, sf / 10 % 2);
														apdat_.DrawResident (g, baseX, py, 2, apdat_.GetResidentBodyFrame (0, sf), apdat_.characters_ [7]);
														apdat_.DrawHuman (g, baseX + 40, py, 6, apdat_.GetBodyFrame (6, sf), apdat_.GetLeader ());
														int td = Graph.Easing (0, 255, 3, frame_, 0);
														int ty = py - 35 - Graph.Easing (0, 15, 8, frame_, 80);
														g.SetRenderMode (1, td, 255 - td);
														apdat_.resCom_.DrawSebAnchor (g, baseX, ty, 9, technology_.icon_, 2);
														g.SetRenderMode ();
														if (frame_ >= 10) {
																// Effect 127 starts at frame_ 10 at half speed and
																// stops drawing once it passes its last frame. The
																// shine starts at frame_ 20.
																frame = (frame_ - 10) / 2;
																if (frame < apdat_.resEffect_.seb [127].GetMaxFrame ()) {
																		apdat_.resEffect_.DrawSeb (g, baseX, ty + 8, 127, frame);
																}
														}
														if (frame_ > 19) {
																apdat_.DrawSebShine (g, baseX, ty - 4 - Graph.Easing (0, 3, 3, frame_ - 19, 80), apdat_.resCom_.seb [11], 0, loopCounter_);
														}
														if (ary1_ != (Vector)null) {
																for (int i = 0; i < ary1_.Size (); i++) {
																		int[] q = (int[])ary1_.ElementAt (i);
																		// Unlike the other scenes, these positions are
																		// shifted 20 pixels left and are not offset by
																		// baseX.
																		apdat_.resGame_.DrawSeb (g, q [0] - 20, q [1], 7, q [2]);
																}
														}
												}
										}
								}
						}
						return true;
				}

				/// <summary>
				/// Exception type that carries only a message.
				/// </summary>
				private class UserException : System.Exception
				{

						public UserException (string msg) : base (msg)
						{
						}
				}

				/// <summary>
				/// Fields for one row of an arena ranking.
				/// </summary>
				private class ArenaRankingRecord
				{
						public int rank_;
						public int friendId_;
						public string teamName_;
						public int teamRank_;
						public int score_;
						public Character leader_;
				}

				/// <summary>
				/// Scales the seb's bounding rect by scale percent, anchors it at x and y, draws
				/// the frame and centres the text on it. With scale 150 and a rect 100 wide, mpf is
				/// 1.5 and the button is 150 wide. It returns the shared DrawButton_Result array,
				/// which the next call overwrites, so callers must copy the values they need to
				/// keep.
				/// </summary>
				public static int[] DrawButton (kairo.unity.ui.Graphics g, string text, int x, int y, kairo.unity.ui.Seb seb, int frame, int scale = 100, bool focus = false, int anchor = 17)
				{
						int[] size = seb.GetBoundingRect ();
						float mpf = scale / 100f;
						float[] pos = kairo.unity.ui.Graphics.GetAnchorPositionF (x, y, size [2] * mpf, size [3] * mpf, anchor);
						g.PushMatrix (Matrix.Scale (mpf, mpf, 0, 0));
						seb.DrawFrame (g, pos [0], pos [1], seb.GetManager ().img, frame);
						g.PopMatrix ();
						// The font size is 20*mpf with a 0.1 nudge before truncation, so scale 75
						// gives 15.1 and then 15.
						g.PushFont ((int)(20 * mpf + 0.1f));
						g.SetColor (0, 0, 0);
						// Text is black, or grey when frame 0 is drawn.
						if (frame == 0) {
								g.SetColor (128, 128, 128);
						}
						g.DrawString (text, pos [0] + size [2] * mpf / 2, pos [1] + size [3] * mpf / 2 - 0.5f, 34);
						g.PopFont ();
						if (focus) {
								// The focus highlight draws the frame a second time under pushed
								// render, blend and matrix states. These are popped in reverse
								// order to keep the stacks balanced.
								g.PushRenderMode (1, 128, 255);
								g.PushBlendMode (1, 255, 255, 255, 255);
								g.PushMatrix (Matrix.Scale (mpf, mpf, 0, 0));
								seb.DrawFrame (g, pos [0], pos [1], seb.GetManager ().img, frame);
								g.PopMatrix ();
								g.PopBlendMode ();
								g.PopRenderMode ();
						}
						DrawButton_Result [0] = (int)pos [0];
						DrawButton_Result [1] = (int)pos [1];
						// Width and height get the same 0.1 nudge, so a scaled size like 149.99
						// still becomes 150.
						DrawButton_Result [2] = (int)(size [2] * mpf + 0.1f);
						DrawButton_Result [3] = (int)(size [3] * mpf + 0.1f);
						return DrawButton_Result;
				}

				/// <summary>
				/// Draws nothing and always reports success.
				/// </summary>
				bool StaticRender (kairo.unity.ui.Graphics g, kairo.unity.graphics.Offscreen offscreen)
				{
						return true;
				}

				void OnPasswordInput (string password)
				{
						// Stores the value even when it is null or empty. Thread job 22 starts
						// only for a non-empty password.
						this.password_ = password;
						if (this.password_ != null && StringEx.Length (this.password_) > 0) {
								this.ThreadStart (22, null);
						}
				}

				void OnTextInput (string name)
				{
						// Null input keeps the previous text_, but the forms are redrawn either
						// way.
						if (name != null) {
								text_ = name;
						}
						formMan_.DrawAllForms ();
				}

				void OnCharaNameInput (string name)
				{
						// Null input or an unchanged name leaves both name_ and omit_ as they are.
						if (name != null && !chara_.name_.Equals (name)) {
								chara_.name_ = name;
								string omit = string.Empty;
								int length = 0;
								int maxLength = 0;
								for (int i = 0; i < StringEx.Length (name); i++) {
										char c = name.CharAt (i);
										// The width of the first character sets the limit. In
										// Japanese a width of 1 allows 5 and anything else 4.
										// Other languages allow 8. Characters are added until the
										// summed width would pass the limit.
										int cLength = Util.GetStringLength (JString.ValueOf (c));
										if (i == 0) {
												if (Jp ()) {
														if (cLength == 1) {
																maxLength = 5;
														} else {
																maxLength = 4;
														}
												} else {
														maxLength = 8;
												}
										}
										length += cLength;
										if (length > maxLength) {
												break;
										}
										omit += JString.ValueOf (c);
								}
								if (!Jp ()) {
										// Outside Japanese only the first word is kept. If each
										// letter counts as 1, "Anna Lee" fills all 8 slots and
										// becomes "Anna".
										omit = omit.Split (' ') [0];
								}
								chara_.omit_ = omit;
						}
				}

				void OnCharaOmitInput (string name)
				{
						// Sets the short name directly, with no length limit applied.
						if (name != null) {
								chara_.omit_ = name;
						}
				}
		}
}
