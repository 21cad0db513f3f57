/*
 * Shows the result screen after a battle, quest or field: each listed fighter gets scaled
 * experience through an animated gauge, with level-up bonuses and extra message lines, and up to
 * four dropped items are listed; on the advance key the items go into stock and control passes to
 * the next form. Callers use Start first, then AddUnit/AddPilot, AddItem and SetExp, and Init
 * builds per-fighter state from those lists. Update runs _update, which steps a start, normal,
 * notice and finish state machine. DynamicRender paints most of the screen into an offscreen
 * image, and Draw lays icons, notices and a fade over it.
 */
using System;
using System.Collections.Generic;
using kairo.common.cfg;
using kairo.unity.ui;
using kairo.unity.graph;
using kairo.unity.util;
using java.lang;
using java.util;
using data;
using game;
using game.field;
using surface;
using main;

namespace form {
	public class ResultForm : MyFormBase {
		
		/// <summary>
		/// These state values also index the rows of softLabels_. SetFade passes 3, so a fade ends
		/// in ChangeState(STATE_FINISH), which switches to next_.
		/// </summary>
		public const int STATE_START = 0;
		public const int STATE_NORMAL = 1;
		public const int STATE_NOTICE = 2;
		public const int STATE_FINISH = 3;
		
		/// <summary>
		/// These are column indexes into each fighter's row of info_, and INFOP_END is the row
		/// length. INFOP_MODE is 0 while experience is transferred, 1 while extra message lines
		/// scroll, and 2 when the row is done.
		/// </summary>
		private const int INFOP_MODE = 0;
		private const int INFOP_FRAME = 1;
		private const int INFOP_EXP = 2;
		private const int INFOP_EXP_BUF = 3;
		private const int INFOP_LVUP = 4;
		private const int INFOP_LVUP_FRAME = 5;
		private const int INFOP_LVUP_TFRAME = 6;
		private const int INFOP_ANIM = 7;
		private const int INFOP_CURRENT_LINE = 8;
		private const int INFOP_LINE_SCROLL = 9;
		private const int INFOP_END = 10;
		
		/// <summary>
		/// This is the pixel gap between two message lines. A line scrolls 2 px per tick, so moving
		/// one line takes 10 ticks.
		/// </summary>
		private const int LINESCROLL_STEP = 20;
		
		public const int RESULTTYPE_BATTLE_WIN = 0;
		public const int RESULTTYPE_BATTLE_LOSE = 1;
		public const int RESULTTYPE_BATTLE_RETREAT = 2;
		public const int RESULTTYPE_QUEST_CLEAR = 3;
		public const int RESULTTYPE_FIELD_CLEAR = 4;
		public const int RESULTTYPE_FAILED_ESCORT = 5;
		public const int RESULTTYPE_TIMELIMIT = 6;
		
		/// <summary>
		/// Init removes the lowest-scoring drops until this many remain, and DynamicRender lays
		/// them out as two columns of two rows.
		/// </summary>
		public const int DROPITEM_MAX = 4;
		
		public int state_;
		private int frame_;
		/// <summary>
		/// Each element is object[]{Character, JInteger raw exp, FieldUnit or null}, as built by
		/// AddUnit and AddPilot.
		/// </summary>
		public Vector fighters_ = new Vector();
		public Vector planes_ = new Vector();
		public int exp_;
		public Vector items_ = new Vector();
		public int wait_;
		/// <summary>
		/// info_ is indexed [fighter][INFOP_*]. lvupBonus_ is indexed [fighter][status 0..7] and
		/// sums the stat gains from every level-up on this screen.
		/// </summary>
		public int[][] info_;
		public int[][] lvupBonus_;
		/// <summary>
		/// Each entry is int[]{fighter index, kind, age}. _update ages the entries and removes each
		/// one at age 20.
		/// </summary>
		public Vector effects_;
		/// <summary>
		/// Each fighter has one list. Entry 0 is null and is drawn as the status row; AddMessage
		/// appends strings that are shown as scrolling lines.
		/// </summary>
		public Vector[] infoLine_;
		public int jingle_;
		public bool fin_;
		
		public AreaData field_;
		public StageData stage_;
		public Quest quest_;
		public int resultType_;
		public kairo.unity.form.FormBase next_;
		
		/// <summary>
		/// This stays -1 until _update records the BGM that was playing. Finish restores it only
		/// for quest-clear results.
		/// </summary>
		private int backupBgm_;
		
		private List<Notice> noticeList_ = new List<Notice>();
		
		/// <summary>
		/// This is rebuilt on every DynamicRender so that Draw can place the level and exp icons on
		/// top of the cached offscreen image.
		/// </summary>
		private Vector<NotOffscreenData> notOffscreenData_;
		private kairo.unity.graphics.Offscreen offscreen_;
		
		/// <summary>
		/// fadeType_ is -1 when there is no fade, 1 while fading out to black and 2 while fading
		/// back in. fadeState_ is the state entered at the switch between the two.
		/// </summary>
		private int fadeFrame_;
		private int fadeType_;
		private int fadeState_;
		
		private static readonly int[][] softLabels_ = new int[][] {
			new int[]{ 0, 0 },
			new int[]{ 0, 0 },
			new int[]{ 0, 0 },
			new int[]{ 0, 0 },
		};
		
		/// <summary>
		/// Reset only empties the lists. apdat_ must be set before SetExp or Init, because both
		/// read the exp ratio from it.
		/// </summary>
		public ResultForm() : base(10) {
			Reset();
			apdat_ = AppData.GetInstance();
		}
		
		public override string ToString() {
			return "ResultForm";
		}
		
		public override bool Init() {
			base.Init();
			
			// These arrays are sized from fighters_, so every AddUnit/AddPilot call must come
			// before Init. A fighter added later would index past info_.
			info_ = JTool.MakeArray<int[][]>(new int[]{ fighters_.Size(), INFOP_END });
			infoLine_ = new Vector[fighters_.Size()];
			for (int i = 0; i < fighters_.Size(); i++) {
				var data = (object[])fighters_.ElementAt(i);
				var chara = (Character)data[0];
				var unit = (FieldUnit)data[2];
				if (chara != null && !chara.IsMercenary()) {
					// The raw exp is scaled by the ratio as a percentage in long arithmetic, so
					// the product cannot overflow int. For example, 150 at ratio 120 gives 180.
					// Mercenaries and null characters keep 0, so their rows finish without
					// transferring anything.
					int exp = (int)((long)((JInteger)data[1]).IntValue() * (long)apdat_.GetReviseExpRatio() / 100);
					if (exp < 0) exp = 0;
					info_[i][INFOP_EXP] = info_[i][INFOP_EXP_BUF] = exp;
				}
				infoLine_[i] = new Vector();
				// The null first entry is drawn as the status row. Strings added later make the
				// row enter scrolling mode 1.
				infoLine_[i].AddElement(null);
			}
			
			lvupBonus_ = JTool.MakeArray<int[][]>(new int[]{ fighters_.Size(), 8 });
			
			fin_ = false;
			fadeType_ = -1;
			state_ = STATE_START;
			frame_ = 0;
			effects_ = new Vector();
			
			// Items of category 4 are folded into one pack built from item (20, 0), whose option
			// is the sum of each removed item's first data value. That pack is put at the head.
			// The loop runs backwards so that removals do not skip elements.
			int exItem = 0;
			for (int i = items_.Size() - 1; i >= 0; i--) {
				var data = (DataPack)items_.ElementAt(i);
				var item = data.GetItem();
				if (item != null && item.GetCategoryId() == 4) {
					exItem += item.GetData().data_[0][0];
					items_.RemoveElementAt(i);
				}
			}
			if (exItem > 0) {
				var pack = new DataPack();
				pack.Init(apdat_.GetItem(20, 0));
				pack.SetOption(exItem);
				items_.InsertElementAt(pack, 0);
			}
			
			// Duplicate packs of item id 20 or 10 are merged into the first pack seen by adding
			// opt_[0]. The i-- revisits the index that the removal shifted into.
			DataPack item20 = null, item10 = null;
			for (int i = 0; i < items_.Size(); i++) {
				var pack = (DataPack)items_.ElementAt(i);
				var item = pack.GetItem();
				if (item == null) continue;
				if (item.GetData().id_ == 20) {
					if (item20 == null) {
						item20 = pack;
					} else {
						item20.opt_[0] += pack.opt_[0];
						items_.RemoveElementAt(i);
						i--;
					}
				} else if (item.GetData().id_ == 10) {
					if (item10 == null) {
						item10 = pack;
					} else {
						item10.opt_[0] += pack.opt_[0];
						items_.RemoveElementAt(i);
						i--;
					}
				}
			}
			
			// The score is priority*10000 + rare*100 + rank; for example, priority 1, rare 2 and
			// rank 3 give 10203. A pack with no item scores 0. Each pass removes one random pack
			// among those tied for the lowest score, until at most DROPITEM_MAX remain.
			while (items_.Size() > DROPITEM_MAX) {
				int minp = int.MaxValue;
				for (int i = 0; i < items_.Size(); i++) {
					var pack = (DataPack)items_.ElementAt(i);
					var item = pack.GetItem();
					int p = 0;
					if (item != null) p = item.GetData().priority_ * 10000 + item.GetData().rare_ * 100 + item.GetRank();
					if (p < minp) minp = p;
				}
				var min = new Vector();
				for (int i = 0; i < items_.Size(); i++) {
					var pack = (DataPack)items_.ElementAt(i);
					var item = pack.GetItem();
					int p = 0;
					if (item != null) p = item.GetData().priority_ * 10000 + item.GetData().rare_ * 100 + item.GetRank();
					if (p == minp) {
						min.AddElement(pack);
					}
				}
				int r = Util.Random(min.Size());
				var pack2 = (DataPack)min.ElementAt(r);
				items_.RemoveElement(pack2);
			}
			
			// The jingle is played once, by the first _update that gets past wait_. Losing-type
			// results choose jingle 5; the others play none.
			jingle_ = -1;
			if (resultType_ == RESULTTYPE_BATTLE_LOSE
					|| resultType_ == RESULTTYPE_BATTLE_RETREAT
					|| resultType_ == RESULTTYPE_FAILED_ESCORT
					|| resultType_ == RESULTTYPE_TIMELIMIT) {
				jingle_ = 5;
			}
			
			backupBgm_ = -1;
			
			// The offscreen image is filled by the DynamicRender callback, at the size and format
			// GetLayout reports.
			offscreen_ = kairo.unity.graphics.Offscreen.CreateOffscreen(DynamicRender, null, GetLayout, 0);
			
			noticeList_.Clear();
			
			return true;
		}
		
		private void GetLayout(out int width, out int height, out Image.Format format, out Image.Filter filterMode) {
			width = view_.GetGameWidth();
			height = view_.GetGameHeight();
			format = Image.Format.ARGB;
			filterMode = Image.Filter.Nearest;
		}
		
		/// <summary>
		/// This returns false, keeping the existing image, when the offscreen already has content
		/// and the form is not active. Otherwise it redraws the whole screen.
		/// </summary>
		private bool DynamicRender(kairo.unity.ui.Graphics g, kairo.unity.graphics.Offscreen offscreen) {
			notOffscreenData_ = new Vector<NotOffscreenData>();
			
			if (!offscreen.IsEmpty && !Active()) return false;
			
			// For the first 10 frames of the start state flag stays false, so only the background
			// and the sliding bottom panel are drawn.
			bool flag = true;
			int a = 255;
			
			if (this.state_ == STATE_START && this.frame_ < 10) {
				flag = false;
			}
			
			int i = 0;
			
			apdat_.DrawSebRepeat(g, apdat_.resResult_, 0, 0, 0, 0, view_.GetGameWidth(), view_.GetGameHeight());
			apdat_.resResult_.DrawSeb(g, view_.GetGameWidth() / 2, 1, 4, 0);
			// The header text is chosen by resultType_. The quest and field types read quest_ or
			// field_, so Start must supply them for those types.
			if (flag) {
				var text = string.Empty;
				if (resultType_ == RESULTTYPE_BATTLE_WIN) {
					text = LT("戦闘に勝利しました！");
				} else if (resultType_ == RESULTTYPE_BATTLE_LOSE) {
					text = LT("戦闘に敗北しました…");
				} else if (resultType_ == RESULTTYPE_BATTLE_RETREAT) {
					text = LT("戦域から離脱しました");
				} else if (resultType_ == RESULTTYPE_QUEST_CLEAR) {
					text = LT("『<0>』達成！", quest_.GetName());
				} else if (resultType_ == RESULTTYPE_FIELD_CLEAR) {
					text = LT("『<0>』クリア！", field_.name_);
				} else if (resultType_ == RESULTTYPE_FAILED_ESCORT) {
					text = LT("『<0>』失敗", quest_.GetName());
				} else if (resultType_ == RESULTTYPE_TIMELIMIT) {
					text = LT("時間切れ…");
				}
				g.SetColor(255, 255, 255);
				g.DrawString(text, (view_.GetGameWidth() / 2), 8, 2);
			}
			if (flag) {
				Font font = g.GetFont(null);
				int y = 30;
				int x = view_.GetGameWidth() - 86;
				g.SetColor(255, 255, 255);
				g.DrawString(MyFormBase.Comma(exp_), x + 19 + 6, y);
			}
			int j = 5;
			int k = 45;
			int l = view_.GetGameWidth() - 10;
			int m = view_.GetGameHeight() - (51 + 50);
			g.SetColor(205, 205, 192);
			g.DrawRect2(j, k, l, m);
			apdat_.DrawSebRepeat(g, apdat_.resResult_, j + 1, k + 1, 6, 0, l - 2, m - 2);
			g.PushRenderMode(1, 32 * a / 255, 255 - 32 * a / 255);
			apdat_.resField_.DrawSeb(g, j + (l / 2), k + (m / 2), 49, 0);
			g.PopRenderMode();
			
			int y2 = (k + 5) + 2;
			int h = 45;
			if (flag) {
				i = y2;
				// Only the first three fighters get rows, spaced h = 45 px apart. Any further
				// fighters still go through the exp logic in _update.
				int imax = 4 - 1;
				for (int n = 0; n < imax; n++) {
					if (n < fighters_.Size()) {
						object[] data = (object[]) this.fighters_.ElementAt(n);
						int[] data2 = this.info_[n];
						int x = 17 + 3;
						int y = i + n * h;
						if (n != 0) {
							g.SetColor(AppData.COLOR_LINE);
							g.DrawLine(j + 3, y - 7, j + l - 3 - 1, y - 7, 1f);
						}
						y += 5;
						Character chara = (Character)data[0];
						FieldUnit unit = (FieldUnit)data[2];
						int bodyX = x;
						int bodyY = y + 31;
						// The body sprite set changes once the fighter has levelled up. Its
						// animation starts 5 ticks after INFOP_ANIM is reset.
						int bodyIndex = (data2[INFOP_LVUP] == 0) ? 2 : 5;
						int bodyFrame = apdat_.GetBodyFrame(bodyIndex, AppData.ClampMin(data2[INFOP_ANIM] - 5, 0));
						apdat_.DrawHuman(g, bodyX, bodyY, bodyIndex, bodyFrame, chara.id_, 0, 0, -1);
						x += 15;
						g.SetColor(30, 30, 30);
						g.DrawText(chara.name_, x, y, 72f, 0);
						x += 72 + 5;
						// This records where Draw places the level label. exX stays -1 for
						// mercenaries, which tells Draw to skip the exp icon.
						NotOffscreenData notOffscreen = new NotOffscreenData();
						notOffscreen.levelX = x;
						notOffscreen.levelY = y;
						notOffscreen.exX = -1;
						notOffscreen.exY = -1;
						notOffscreenData_.Add(notOffscreen);
						x += 8 + 8;
						int plusl = 0;
						// After each level-up, the level number bounces up while INFOP_LVUP_FRAME
						// counts from 1 to 9.
						if (data2[INFOP_LVUP_FRAME] > 0) {
							plusl = Util.Easing2(0, 10, 10, data2[INFOP_LVUP_FRAME], 80);
						}
						apdat_.DrawNumImage(g, 88, chara.level_, x, y - plusl, 0, 0);
						x += 8 + 8;
						if (!chara.IsMercenary()) {
							int exX = x + 10;
							int ex2 = ((view_.GetGameWidth() - 15) - 32) - exX;
							notOffscreen.exX = exX;
							notOffscreen.exY = y + 1 - 8;
							Font.PushLocalizeSetting(false);
							g.PushFont(8);
							g.SetColor(30, 30, 30);
							g.DrawText(""+chara.exp_, exX + 18, y + 1 - 8 + 2, (ex2 - 18), 4);
							g.PopFont();
							Font.PopLocalizeSetting();
							apdat_.DrawExpGauge(g, exX, y + 2, ex2, chara.exp_, chara.GetNextExp(), 0L);
							int num = exX + ex2 + 2;
							int num2 = y + 2;
							// In mode 0 the remaining exp buffer is shown, sliding in from 10 px
							// to the left as INFOP_FRAME advances.
							if (state_ == STATE_NORMAL && data2[INFOP_MODE] == 0) {
								num += Graph.Easing(-10, 0, 10, data2[INFOP_FRAME], 80);
								apdat_.DrawNumImage(g, 35, ";", data2[INFOP_EXP_BUF], "", num, num2, 0f, 0);
							}
						}
						y += 17;
						x = 35;
						int x2 = x;
						int x3 = x2 + (j + l - 4) - x2;
						g.SetColor(144, 142, 141);
						apdat_.FillArcRect(g, x2, y - 3, x3 - x2, 17, 4);
						g.SetColor(5, 35, 64);
						apdat_.FillArcRect(g, x2 + 1, y - 3 + 1, x3 - x2 - 2, 15, 3);
						g.SetColor(8, 82, 150);
						apdat_.FillArcRect(g, x2 + 2, y - 3 + 2, x3 - x2 - 3, 14, 2);
						// Drawing is clipped to one 16 px band. The two lines, 20 px apart and
						// shifted up by INFOP_LINE_SCROLL, appear to scroll through it.
						g.SetClip(0f, y - 2, view_.GetGameWidth(), 16f);
						for (int n5 = 0; n5 < 2; n5++) {
							if (data2[INFOP_CURRENT_LINE] + n5 >= this.infoLine_[n].Size()) {
								continue;
							}
							string text2 = (string)this.infoLine_[n].ElementAt(data2[INFOP_CURRENT_LINE] + n5);
							int num3 = y + n5 * LINESCROLL_STEP - data2[INFOP_LINE_SCROLL];
							if (text2 == null) {
								// Each MAIN_STATUS entry gets an evenly divided cell with a scaled
								// icon. After any level-up only stats with a positive bonus are
								// shown, as a yellow "+n"; otherwise the current values are shown
								// in white.
								for (int n6 = 0; n6 < Character.MAIN_STATUS.Length; n6++) {
									int[] areaX = apdat_.GetEvenlyDivisionArea(x2 + 3, x3 - 1, 0, n6, Character.MAIN_STATUS.Length);
									int num4 = Character.MAIN_STATUS[n6];
									g.PushMatrix(Matrix.Scale(0.67f, 0.67f, 0, 0));
									apdat_.resCom_.DrawSeb(g, areaX[0] - 1, num3 + 1, 86, Character.STATUSICONS[num4]);
									g.PopMatrix();
									areaX[0] += 8;
									Font.PushLocalizeSetting(false);
									g.PushFont(8);
									if (data2[INFOP_LVUP] > 0) {
										if (lvupBonus_[n][num4] > 0) {
											g.SetColor(255, 255, 0);
											g.DrawString("+" + lvupBonus_[n][num4], areaX[0] + (areaX[1] - areaX[0]) / 2, num3 + 2 + Util.Easing2(0, -2, 4, data2[INFOP_LVUP_FRAME], 0), 2);
										}
									} else {
										g.SetColor(255, 255, 255);
										g.DrawString(chara.GetStatus(num4), areaX[0] + (areaX[1] - areaX[0]) / 2, num3 + 2, 2);
									}
									g.PopFont();
									Font.PopLocalizeSetting();
								}
							} else {
								g.SetColor(255, 255, 255);
								g.DrawString(text2, x2 + (x3 - x2) / 2, num3, 2);
							}
						}
						g.ClearClip();
						// After the first level-up, sprite 11 rises above the body with easing
						// while INFOP_LVUP_TFRAME grows.
						if (data2[INFOP_LVUP_TFRAME] > 0) {
							apdat_.resCom_.DrawSebAnchor(g, bodyX + 8, bodyY - 20 - Graph.Easing(-10, 24, 12, data2[INFOP_LVUP_TFRAME], 80), 11, 2);
						}
					}
				}
				// Sprite 42 is advanced and drawn only once every fighter has reached mode 2.
				if (fin_) {
					apdat_.resCom_.seb[42].Frame();
					apdat_.resCom_.DrawSeb(g, j + l - 6, k + m - 3, 42);
				}
			}
			if (this.state_ == STATE_START) {
				g.SetRenderMode();
			}
			// During the start state, the bottom item panel eases up from 10 px below the screen
			// over 10 frames.
			int l2 = view_.GetGameHeight() - 51;
			if (this.state_ == STATE_START) {
				l2 = Graph.Easing(view_.GetGameHeight() + 10, l2, 10, this.frame_ - 1, 80);
			}
			apdat_.resResult_.DrawSeb(g, 2, l2, 2, 0);
			apdat_.resResult_.DrawSeb(g, 0, l2 - 8, 1, 0);
			if (flag) {
				// n7/2 picks the column and n7%2 the row, 18 px apart, so indexes 0 and 1 are on
				// the left and 2 and 3 on the right. A type 10 pack shows its count when opt_[0]
				// is above 1; type 0 packs are parts.
				for (int n7 = 0; n7 < this.items_.Size(); n7++) {
					var data3 = (DataPack)this.items_.ElementAt(n7);
					int[] array3 = apdat_.GetEvenlyDivisionArea(10, view_.GetGameWidth() - 10, 0, n7 / 2, 2);
					int num5 = array3[0];
					int num6 = l2 + 14 + n7 % 2 * 18;
					apdat_.resResult_.DrawSeb(g, num5, num6 - 2, 3);
					if (data3.type_ == 10) {
						var item = data3.GetItem();
						apdat_.DrawIcon(g, num5 + 1, num6 - 1, item, false, true);
						g.SetColor(255, 255, 255);
						if (data3.opt_ != null && data3.opt_[0] > 1) {
							g.DrawString(item.GetName() + " " + item.GetNumText(data3.opt_[0]), num5 + 17 + 3, num6);
						} else {
							g.DrawString(item.GetName(), num5 + 17 + 3, num6);
						}
					} else if (data3.type_ == 0) {
						var parts = data3.GetParts();
						apdat_.DrawIcon(g, num5, num6 - 2, parts, false, true, true, true, null);
						g.SetColor(255, 255, 255);
						g.DrawString(parts.GetName(), num5 + 17 + 3, num6);
					}
				}
			}
			if (flag) {
				// An effect of kind 0 is drawn at its fighter's row until its age reaches the
				// frame count of sprite 154.
				for (int n8 = 0; n8 < this.effects_.Size(); n8++) {
					int[] array4 = (int[])this.effects_.ElementAt(n8);
					if (array4[1] == 0) {
						int x4 = y2 + array4[0] * h;
						int num7 = array4[2];
						if (num7 < apdat_.resCom_.seb[154].GetMaxFrame()) {
							apdat_.resCom_.DrawSeb(g, 88, x4 + 6, 154, num7);
						}
					}
				}
			}
			
			return true;
		}
		
		public override bool Update() {
			base.Update();
			
			// With Config.DEBUG, holding the checked key states runs 20 or 400 logic ticks per
			// Update.
			int frameCount = 1;
			if (Config.DEBUG && canvas_.CheckKeyState(16)) {
				frameCount = 20;
				if (canvas_.CheckKeyState(32)) {
					frameCount = 400;
				}
			}
			
			// No logic runs during a fade. After 20 frames of fading out, the form enters
			// fadeState_ and fades back in; after 20 more frames the fade ends, the soft labels
			// are restored and Update returns false.
			if (fadeType_ != -1) {
				if (++fadeFrame_ > 20) {
					fadeFrame_ = 0;
					if (fadeType_ == 1) {
						fadeType_ = 2;
						ChangeState(fadeState_);
						fadeState_ = -1;
					} else {
						fadeType_ = -1;
						SetStateSoftLabel(state_);
						return false;
					}
				}
				return true;
			}
			
			for (int i = 0; i < frameCount; ++i) {
				// Extra ticks stop as soon as another form is on top.
				if (! apdat_.IsTopForm(this)) break;
				_update(i);
			}
			SetStateSoftLabel();
			
			return true;
		}
		
		private bool _update(int frameCount) {
			// While a dialog is open, the form does not advance at all.
			if (dialog_ != null) return true;
			
			if (frameCount > 0 && formMan_.GetTopForm() != this) return false;
			
			// The modulo sends frame_ back to 0 at int.MaxValue instead of overflowing to a
			// negative value. frame_ still advances when this form is not current, but nothing
			// after the next check runs.
			frame_ = (frame_ + 1) % int.MaxValue;
			if (formMan_.GetCurrentForm() != this) return true;
			
			if (wait_ > 0) {
				wait_--;
				return true;
			}
			// For non-losing results, the first pass records the last entry of AppData.BGM whose
			// sound state is 2. After that BGM 20 is requested on every tick.
			if (resultType_ != RESULTTYPE_BATTLE_LOSE
					&& resultType_ != RESULTTYPE_BATTLE_RETREAT
					&& resultType_ != RESULTTYPE_FAILED_ESCORT
					&& resultType_ != RESULTTYPE_TIMELIMIT) {
				if (backupBgm_ == -1) {
					for (int i = 0; i < AppData.BGM.Length; i++) {
						if (apdat_.resSound_.sound[AppData.BGM[i]].GetState() == 2) {
							backupBgm_ = AppData.BGM[i];
						}
					}
				}
				
				apdat_.PlayBgm(20);
			}
			if (jingle_ != -1) {
				apdat_.PlayJingle(jingle_, 5);
				jingle_ = -1;
			}
			
			if (this.state_ == STATE_START) {
				// The start state ends after 20 frames, or earlier on key pulse 1048576, the same
				// pulse that advances the screen elsewhere.
				if (frame_ >= 20 || canvas_.CheckKeyPulse(1048576)) {
					ChangeState(STATE_NORMAL);
				} else {
					formMan_.DrawAllForms();
				}
			} else if (this.state_ == STATE_NORMAL) {
				// fin_ latches true once every fighter's mode is 2. With no fighters it becomes
				// true on the first normal tick.
				if (! fin_) {
					fin_ = true;
					for (int i = 0; i < fighters_.Size(); i++) {
						var info = info_[i];
						if (info[INFOP_MODE] != 2) {
							fin_ = false;
						}
					}
				}
				
				// On advance the drops are granted. Type 10 packs add opt_[0] to stock, or 1 when
				// there is no option. Items with flag 8192 are totalled per id for notices.
				// Category 3 adds num times the item's first data value to save slot 46. Type 0
				// packs go to parts stock.
				if (fin_ && canvas_.CheckKeyPulse(1048576)) {
					var list = new List<int[]>();
					for (int i = 0; i < items_.Size(); i++) {
						var pack = (DataPack)items_.ElementAt(i);
						if (pack.type_ == 10) {
							var item = pack.GetItem();
							int num = 1;
							if (pack.opt_ != null) num = pack.opt_[0];
							item.AddStock(num);
							if (item.Check(8192)) {
								int[] ary = null;
								for (int j = 0; j < list.Count; j++) {
									if (list[j][0] == item.id_) {
										ary = list[j];
										break;
									}
								}
								if (ary == null) {
									list.Add(ary = new int[]{ item.id_, 0 });
								}
								ary[1] += num;
							}
							if (item.GetCategoryId() == 3) {
								apdat_.save_.ints[46] = (SecureInt)((int)apdat_.save_.ints[46] + num * item.GetData().data_[0][0]);
							}
						} else if (pack.type_ == 0) {
							var parts = pack.GetParts();
							var partsData = parts.GetData();
							apdat_.AddStockParts(parts);
						}
					}
					// On a quest-clear result the quest is set to state 3 and removed from
					// apdat_.questList_.
					if (resultType_ == RESULTTYPE_QUEST_CLEAR) {
						apdat_.TrialCountUp(5);
						this.quest_.ChangeState(3);
						apdat_.questList_.RemoveElement(this.quest_);
					}
					// Each collected item becomes one notice, with different text for a count of 1
					// and for larger counts. The notice state leaves the form after the last
					// notice.
					if (list.Count > 0) {
						for (int i = 0; i < list.Count; i++) {
							var iData = apdat_.items_[list[i][0]];
							int iNum = list[i][1];
							var text = LT("『<0>』を", iData.GetName());
							if (iNum <= 1) {
								text += LT("入手 ").Trim();
							} else {
								text += LT(" <0>入手", iData.GetNumText(iNum));
							}
							AddNotice(text, false, new DataPack(iData), 6, iNum);
						}
						this.ChangeState(STATE_NOTICE);
					} else {
						// A null next_ pops the form. When an arena team is set, the form fades
						// out and ChangeState(3) switches to next_ at the midpoint; otherwise it
						// switches at once.
						if (next_ == null) {
							return Pop();
						}
						if (apdat_.battleArenaTeam_ != null) {
							SetFade(3);
						} else {
							return formMan_.ChangeCurrentForm(next_, false);
						}
					}
				}
				// The key pulse is read once per tick. When it is set, the inner loop keeps
				// stepping a fighter until mode 2, so one press finishes all of that row's
				// remaining animation.
				bool flag3 = canvas_.CheckKeyPulse(1048576);
				for (int i = 0; i < fighters_.Size(); i++) {
					var data = (object[])fighters_.ElementAt(i);
					var info = info_[i];
					var chara = (Character)data[0];
					var unit = (FieldUnit)data[2];
					
					info[INFOP_ANIM]++;
					// INFOP_LVUP_FRAME runs from 1 to 9, wraps to 0 and stops. INFOP_LVUP_TFRAME
					// keeps counting once it has started.
					if (info[INFOP_LVUP_FRAME] > 0) info[INFOP_LVUP_FRAME] = (info[INFOP_LVUP_FRAME] + 1) % 10;
					if (info[INFOP_LVUP_TFRAME] > 0) info[INFOP_LVUP_TFRAME]++;
					while (true) {
						info[INFOP_FRAME]++;
						// This local index is 0, the same column as INFOP_MODE.
						int INFO_MODE = 0;
						if (info[INFO_MODE] == 0) {
							// Mode 0 waits 20 ticks before transferring. A key press, or a
							// mercenary row, skips the wait.
							if (info[INFOP_FRAME] < 20 && (flag3 || chara.IsMercenary())) {
								info[INFOP_FRAME] = 20;
							}
							if (info[INFOP_FRAME] >= 20) {
								// Each step moves at most max(next/20, 1), or three times that on
								// a press. It never exceeds the buffer or next, and it is capped
								// at next - exp so a step never crosses a level. For example, with
								// next 200, exp 190 and buf 50, the step is min(50, 10) = 10; exp
								// reaches 200, the fighter levels up, exp becomes 0 and buf
								// becomes 40. When GetNextExp returns -1, the whole buffer drains
								// at once and no exp is added.
								long num = info[INFOP_EXP_BUF];
								long increase = chara.GetNextExp();
								if (increase != -1L) {
									num = AppData.ClampMax(num, AppData.ClampMin(increase / 20, 1L));
									if (flag3) {
										num = AppData.ClampMax(num * 3L, (long)info[INFOP_EXP_BUF]);
										num = AppData.ClampMax(num, increase);
									}
								}
								if (increase != -1L) {
									num = AppData.ClampMax(num, increase - (long)chara.exp_);
								}
								info[INFOP_EXP_BUF] -= (int)num;
								if (increase != -1L) {
									chara.exp_ += num;
									// All 8 stats are saved before LevelUp, and the differences
									// are added to lvupBonus_. Level-ups happen only below the
									// level cap.
									if (chara.level_ < chara.GetLevelMax() && chara.exp_ >= increase) {
										var array2 = new int[8];
										for (int j = 0; j < array2.Length; j++) {
											array2[j] = chara.GetStatus(j);
										}
										chara.exp_ -= increase;
										chara.LevelUp();
										// The message is added as a scrolling line in this
										// fighter's row.
										if (chara.GetNextJobLevel() == chara.level_) {
											AddMessage(chara, LT("転職が可能になりました!!"));
										}
										apdat_.PlaySe(6);
										info[INFOP_LVUP]++;
										info[INFOP_LVUP_FRAME] = 1;
										// The first level-up restarts the body animation and
										// starts the label timer.
										if (info[INFOP_LVUP] == 1) {
											info[INFOP_ANIM] = 0;
											info[INFOP_LVUP_TFRAME] = 1;
										}
										this.effects_.AddElement(new int[] { i, 0, 0 });
										for (int k = 0; k < array2.Length; k++) {
											num = (long)(chara.GetStatus(k) - array2[k]);
											lvupBonus_[i][k] += (int)num;
										}
									}
									// At the level cap exp is held at 0.
									if (chara.level_ >= chara.GetLevelMax()) {
										chara.exp_ = 0L;
									}
								}
								// When the buffer is empty the row goes straight to mode 2, or to
								// mode 1 if it has message lines beyond the status row.
								if (info[INFOP_EXP_BUF] <= 0) {
									info[INFO_MODE] = 2;
									info[INFOP_FRAME] = 0;
									if (infoLine_[i].Size() >= 2) {
										info[INFO_MODE] = 1;
									}
								}
							}
						} else if (info[INFO_MODE] == 1) {
							// In mode 1, from tick 5 the line scrolls 2 px per tick. At 20 px the
							// next line becomes current and the frame is set to 5 - 40 = -35,
							// which holds for 40 ticks before the next scroll. Reaching tick 5 on
							// the last line ends the row in mode 2.
							int num2 = 5;
							int maxHeight = 20 * 2;
							if (info[INFOP_FRAME] == num2 && info[INFOP_CURRENT_LINE] >= infoLine_[i].Size() - 1) {
								info[INFO_MODE] = 2;
								info[INFOP_FRAME] = 0;
							}
							else if (info[INFOP_FRAME] >= num2) {
								info[INFOP_LINE_SCROLL] += 2;
								if (info[INFOP_LINE_SCROLL] >= 20) {
									info[INFOP_CURRENT_LINE]++;
									info[INFOP_LINE_SCROLL] = 0;
									info[INFOP_FRAME] = num2 - maxHeight;
								}
							}
						}
						if (! flag3 || info[INFO_MODE] == 2) break;
					}
				}
			} else if (this.state_ == STATE_NOTICE) {
				// This state is entered only after notices have been added. Frame stops at 19
				// until the key pulse, allowed from frame 5, sets it to 20. It then counts 21, 22
				// and 23, and at 23 the notice is removed; removing the last one leaves the form.
				var notice = this.noticeList_[0];
				if (notice.Frame != 19) {
					notice.Frame++;
				}
				if (notice.Frame > 22) {
					this.noticeList_.RemoveAt(0);
					if (this.noticeList_.Count == 0) {
						if (next_ == null) {
							return Pop();
						}
						return formMan_.ChangeCurrentForm(next_, false);
					}
				}
				if (5 <= notice.Frame && notice.Frame < 20 && canvas_.CheckKeyPulse(1048576)) {
					notice.Frame = 20;
				}
			}
			// Effects age once per tick in every state and are removed at age 20.
			for (int i = this.effects_.Size() - 1; i >= 0; i--) {
				int[] array4 = (int[])this.effects_.ElementAt(i);
				if (++array4[2] >= 20) {
					this.effects_.RemoveElementAt(i);
				}
			}
			return true;
		}
		
		public override bool Resume() {
			base.Resume();
			return true;
		}
		
		/// <summary>
		/// This restores the saved BGM for quest-clear results, disposes the offscreen image and
		/// empties the lists through Reset.
		/// </summary>
		public override bool Finish() {
			base.Finish();
			
			if (backupBgm_ != -1 && resultType_ == RESULTTYPE_QUEST_CLEAR) {
				apdat_.PlayBgm(backupBgm_);
			}
			
			if (offscreen_ != null) offscreen_.Dispose();
			offscreen_ = null;
			
			Reset();
			return true;
		}
		
		/// <summary>
		/// Start calls Reset first, so it must be called before any fighters or items are added.
		/// </summary>
		public void Start(kairo.unity.form.FormBase next, int resultType, AreaData field, StageData stage, Quest quest) {
			Reset();
			next_ = next;
			resultType_ = resultType;
			this.field_ = field;
			this.stage_ = stage;
			this.quest_ = quest;
		}
		
		public void Reset() {
			fighters_.RemoveAllElements();
			items_.RemoveAllElements();
			next_ = null;
		}
		
		/// <summary>
		/// Changing state resets frame_ and drops the dialog reference. Entering STATE_FINISH
		/// switches to next_ at once.
		/// </summary>
		public void ChangeState(int state) {
			SetStateSoftLabel(state);
			frame_ = 0;
			dialog_ = null;
			state_ = state;
			if (state == STATE_FINISH) {
				formMan_.ChangeCurrentForm(next_, false);
			}
		}
		
		public void SetStateSoftLabel() {
			SetStateSoftLabel(state_);
		}
		
		/// <summary>
		/// This does nothing during a fade, so the labels set by SetFade stay. It indexes
		/// softLabels_, which has 4 rows, one per state.
		/// </summary>
		public void SetStateSoftLabel(int state) {
			if (fadeType_ != -1) {
				return;
			}
			var array2 = softLabels_[state];
			if (array2 != null) {
				int num = array2[0];
				int num2 = array2[1];
				base.SetSoftLabel(AppData.softLabels_[num], AppData.softLabels_[num2], null, null);
			}
		}
		
		public void AddUnit(FieldUnit unit, int exp) {
			// The unit's pilot is stored as the character. The exp is stored raw and scaled in
			// Init.
			fighters_.AddElement(new object[] { unit.fighter_.pilot_, new JInteger(exp), unit });
		}
		
		public void AddPilot(Character pilot, int exp) {
			fighters_.AddElement(new object[] { pilot, new JInteger(exp), null });
		}
		
		/// <summary>
		/// The total exp shown in the header is scaled in long arithmetic; for example, 1000 at
		/// ratio 150 gives 1500.
		/// </summary>
		public void SetExp(int exp) {
			exp_ = (int)((long)exp * (long)apdat_.GetReviseExpRatio() / 100);
		}
		
		public void AddItem(DataPack data) {
			AddItem(data, false);
		}
		
		public void AddItem(DataPack data, bool head) {
			if (head) {
				items_.InsertElementAt(data, 0);
			} else {
				items_.AddElement(data);
			}
		}
		
		/// <summary>
		/// The message is appended to every row whose Character is the same reference as chara.
		/// </summary>
		private void AddMessage(Character chara, string msg) {
			for (int i = 0; i < fighters_.Size(); i++) {
				var data = (object[])fighters_.ElementAt(i);
				if (chara == data[0]) {
					infoLine_[i].AddElement(msg);
				}
			}
		}
		
		public override int GetHashCode() {
			return base.GetHashCode();
		}
		
		public override bool ProcessBackKey() {
			return true;
		}
		
		private void AddNotice(string text, bool warn, DataPack data, int se, int dataNum) {
			Notice notice = new Notice();
			notice.Text = text;
			notice.Warning = warn;
			notice.Data = data;
			notice.Num = dataNum;
			notice.Se = se;
			noticeList_.Add(notice);
		}
		
		/// <summary>
		/// Frame counts ticks since the notice was shown. _update advances it, and Draw reads it
		/// for the fade and the text timing.
		/// </summary>
		private class Notice {
			public string Text;
			public bool Warning;
			public DataPack Data;
			public int Num;
			public int Se;
			public int Frame;
		}
		
		/// <summary>
		/// This starts the fade out and sets both soft labels to index 0 while it runs.
		/// </summary>
		public void SetFade(int state) {
			fadeType_ = 1;
			fadeFrame_ = 0;
			fadeState_ = state;
			base.SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[0], null, null);
		}
		
		/// <summary>
		/// During the start state the whole offscreen image fades in over 10 frames. Then the
		/// overlays are drawn on top.
		/// </summary>
		public override void Draw(kairo.unity.ui.Graphics g) {
			base.Draw(g);
			
			int alpha = 255;
			if (state_ == STATE_START) {
				alpha = Graph.Easing(0, 255, 10, frame_, 0);
				g.SetRenderMode(1, alpha, 255 - alpha);
			}
			g.DrawImage(offscreen_.Image, 0f, 0f, 0, 0, view_.GetGameWidth(), view_.GetGameHeight());
			
			// This position matches the x and y used for the exp_ text in DynamicRender: width -
			// 86 and 30.
			int exX = view_.GetGameWidth() - 86;
			int exY = 30;
			
			var exImg = apdat_.resCom_.img[61];
			g.DrawScaledImage(exImg, exX, exY + 2, 17, 10, 0, 0, exImg.GetWidth(), exImg.GetHeight());
			
			// An extra marker is drawn when the exp ratio is above 100.
			if (apdat_.GetReviseExpRatio() > 100) {
				apdat_.resCom_.DrawSebAnchor(g, exX + 20, exY + 5, 54, 2, 4);
			}
			
			// This uses the row positions recorded by the latest DynamicRender.
			if (notOffscreenData_ != null) {
				foreach (var data in notOffscreenData_) {
					apdat_.resCom_.DrawSeb(g, data.levelX, data.levelY + 4, 10);
					if (data.exX != -1) {
						g.DrawScaledImage(exImg, data.exX, data.exY, 17, 10, 0, 0, exImg.GetWidth(), exImg.GetHeight());
					}
				}
			}
			
			g.SetRenderMode();
			
			if (state_ == STATE_NOTICE && noticeList_.Count > 0) {
				var notice = noticeList_[0];
				int y = view_.GetGameHeight() / 2;
				y -= 6;
				// The notice fades in over 2 frames and fades out over frames 21 and 22.
				alpha = Graph.Easing(0, 255, 2, notice.Frame, 0);
				if (notice.Frame > 20) {
					alpha = Graph.Easing(255, 0, 2, notice.Frame - 20, 0);
				}
				g.SetRenderMode(1, alpha, 255 - alpha);
				if (notice.Data != null) {
					int x = 120;
					int iconY = y;
					apdat_.resCom_.DrawSebAnchor(g, x, iconY, 188, 0, 34);
					iconY += 5;
					int flame = notice.Frame - 2;
					if (flame >= 0) {
						var data = notice.Data;
						// This is the width of the icon plus count, used to centre them on x =
						// 120. For an item with Num 12 it is 14 + 11 + 2*8 = 41, so x starts at
						// 100.
						int num = 16;
						if (data.type_ == 1 || data.type_ == 10) {
							num = 14;
						}
						if (notice.Num > 1) {
							num += 11 + Util.GetNumFigures(notice.Num) * 8;
						}
						x -= num / 2;
						if (data.type_ == 1 || data.type_ == 10) {
							var data2 = data.GetItemData(true);
							apdat_.DrawIcon(g, x, iconY - 7, data2, false);
							x += 14;
						}
						else if (data.type_ == 0) {
							var parts = data.GetParts();
							apdat_.DrawIcon(g, x, iconY - 2 - 6, parts, false, true, true, true, null);
							x += 12 + 4;
						}
						if (notice.Num > 1) {
							x++;
							apdat_.resCom_.DrawSebAnchor(g, x, iconY + 6, 35, 13, 64);
							x += 10;
							apdat_.DrawNumImage(g, 35, notice.Num, x, iconY + 6, 0, 64);
						}
						if (flame < apdat_.resCom_.seb[154].GetMaxFrame()) {
							apdat_.resCom_.DrawSeb(g, x, iconY, 154, flame);
						}
					}
					y += 65;
				}
				apdat_.resField_.DrawSeb(g, 120f, y, 16, ((!notice.Warning) ? 0 : 1));
				y -= 14;
				// The text and the prompt are drawn only at full alpha. The text drops into place
				// by 2 px from frame 3.
				if (alpha == 255) {
					if (notice.Frame >= 3) {
						int num6 = notice.Frame - 3;
						g.SetColor(255, 255, 255);
						g.DrawStringBold(notice.Text, 120f, (y + 8 + AppData.ClampMin(2 - num6, 0)), kairo.unity.ui.Graphics.GetColorOfRGB(0, 0, 0), 2);
					}
					if (notice.Frame >= 5) {
						apdat_.resCom_.seb[42].Frame();
						apdat_.resCom_.DrawSeb(g, 205f, y + 20, 42);
					}
				}
				g.SetRenderMode();
			}
			// The fade is a black full-screen rectangle whose alpha is eased over 20 frames.
			if (fadeType_ != -1) {
				alpha = 0;
				if (fadeType_ == 1) {
					alpha = Graph.Easing(0, 255, 20, fadeFrame_, 0);
				} else {
					alpha = Graph.Easing(255, 0, 20, fadeFrame_, 0);
				}
				if (alpha != 0) {
					g.SetRenderMode(1, alpha, 255 - alpha);
					g.SetColor(0, 0, 0);
					g.FillRect(0f, 0f, view_.GetGameWidth(), view_.GetGameHeight());
					g.SetRenderMode(0, 255, 0);
				}
			}

			GameView.AddTouch(2);
		}
		
		/// <summary>
		/// These are positions captured for each fighter row. exX is -1 when the row has no exp
		/// gauge.
		/// </summary>
		private class NotOffscreenData {
			public int levelX;
			public int levelY;
			public int exX;
			public int exY;
		}
	}
}
