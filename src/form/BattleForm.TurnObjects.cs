/*
 * Drives the battle screen's turn-order strip and the helpers that place battle effects. Each
 * entry in turnObjects_ pairs an int[4] (x, y, mode, frame counter) with a FieldUnit; mode 0 is
 * settled, 1 is leaving and 2 is fading in. UpdateTurnObjects runs once per frame to retire, add,
 * sort and slide entries toward the slots that GetTurnOrderPosition computes from turnObjectHead_.
 * TurnEnd starts one entry leaving, and DrawTurnOrder draws entries with images cached by
 * GetUnitOrderImage. The position, view and fighter lookups switch between fighter mode (state_ 5)
 * and the battle map, and the unit-action methods queue script steps.
 */
using java.lang;
using java.util;
using data;
using kairo.unity.graph;
using kairo.unity.graphics;
using kairo.unity.ui;
using kairo.unity.util;
using main;
using game;
using game.field;

namespace form
{
	public partial class BattleForm : MyFormBase
	{
		//-------------------------------------------------------------
		// 
		//-------------------------------------------------------------
		
		public void UpdateTurnObjects() {
			// An empty list means the strip is being filled from scratch, so the head moves to 1
			// and the packing pass below snaps every new entry straight into its slot.
			bool adds = turnObjects_.Size() == 0;
			if(adds) {
				turnObjectHead_ = 1;
				turnObjectHeadWait_ = 3;
			}
			// 手番になった場合
			int moveCount = 0;
			// Walks backwards so RemoveElementAt does not shift entries that have not been visited
			// yet.
			for(int i=turnObjects_.Size()-1; i>=0; i--) {
				object[] v = (object[])turnObjects_.ElementAt(i);
				int[] p = (int[])v[0];
				FieldUnit unit = (FieldUnit)v[1];
				if(p[2] == 1) {
					p[3]++;
					// A leaving entry is dropped after 5 frames, or sooner once it has slid fully
					// past the left edge.
					if(p[3]>=5 || p[0]+TURNOBJWIDTH<=0) {
						turnObjects_.RemoveElementAt(i);
						continue;
					}
				}else
				if(!unit.IsExistFront()) {
					p[2] = 1;
					p[3] = 0;
				}
				if(p[2]==1) {
					// If the front entry leaves, the head returns to 1 so the remaining entries
					// pack one slot further back before settling at head 0.
					if(i==0) {
						turnObjectHead_ = 1;
						turnObjectHeadWait_ = 3;
					}
					moveCount++;
				}
			}
			// While anything is leaving, fade-ins, additions, sorting and sliding all wait until a
			// later frame.
			if(moveCount>0) return;
			// 手番順の移動中の場合
			int moveCount2 = 0;
			for(int i=turnObjects_.Size()-1; i>=0; i--) {
				object[] v = (object[])turnObjects_.ElementAt(i);
				int[] p = (int[])v[0];
				FieldUnit unit = (FieldUnit)v[1];
				if(p[2]==2) {
					p[3]++;
					// A fading-in entry settles after 3 frames, or at once if its slot lies below
					// the bottom of the view.
					if(p[3]>=3 || VIEW_Y+VIEW_H<=p[1]) {
						p[2] = 0;
						p[3] = 0;
					}
				}
				if(p[2]==2) {
					moveCount2++;
				}
			}
			// ターンオブジェクトが見つからないユニットがいたら追加 
			for(int i=0; i<groups_.Length; i++) {
				for(int j=0; j<groups_[i].units_.Length; j++) {
					FieldUnit unit = groups_[i].units_[j];
					// New entries start at (0,0) in mode 2; the packing pass sets their real
					// position in this same call.
					if(unit==null||!unit.IsExistFront() || unit.IsEscort()) continue;
					int search = SearchTurnObject(unit);
					if(search==-1) {
						int[] p = new int[4];
						p[2] = 2;
						turnObjects_.AddElement(new object[]{p, unit});
						moveCount2++;
					}
				}
			}
			// ターンオブジェクトをソートする
			for(int i=0; i<turnObjects_.Size()-1; i++) {
				for(int j=turnObjects_.Size()-1; j>i; j--) {
					object[] v1 = (object[])turnObjects_.ElementAt(j-1);
					object[] v2 = (object[])turnObjects_.ElementAt(j);
					FieldUnit unit1 = (FieldUnit)v1[1];
					FieldUnit unit2 = (FieldUnit)v2[1];
					if(unit1.turnOrder_>unit2.turnOrder_) {
						Util.ArrayChange(turnObjects_, j, j-1);
					}
				}
			}
			// 人数が減っていた場合の補間移動 
			bool isPackingSet = true;
			// seq counts only entries that are not leaving, so a leaving entry frees its slot and
			// the entries behind it move up one slot.
			int seq = 0;
			for(int i=0; i<turnObjects_.Size(); i++) {
				object[] v = (object[])turnObjects_.ElementAt(i);
				int[] p = (int[])v[0];
				int[] pos = GetTurnOrderPosition(turnObjectHead_+seq);
				if(p[2]==2) {
					p[0] = pos[0];
					p[1] = pos[1];
					// A slot left of the screen cannot be faded into, so the entry settles there
					// immediately.
					if(p[0]+TURNOBJWIDTH<=0) {
						p[2] = 0;
						p[3] = 0;
					}
				}else
				if(p[2]==0) {
					int dx = pos[0]-p[0];
					int dy = pos[1]-p[1];
					if(dx!=0||dy!=0) {
						int kafukidashi = 4;
						int vx = 0;
						int vy = 0;
						// vx2 is zero when the gap matches the stair step between slots 0-3 (8
						// right per 16 up). Example, slot 4 to slot 2: dx=38, dy=-16 gives vx2=30.
						// x then moves 7 per frame (30/4) until vx2 reaches 0, which leaves dx=8.
						// The rest is done diagonally at 2 x and 4 y per frame.
						int vx2 = dx-(-8*dy/16);
						if(vx2==0) {
							vx = AppData.ClampMax(8/kafukidashi, JMath.Abs(dx)) * (dx>0?1:-1);
							vy = AppData.ClampMax(16/kafukidashi, JMath.Abs(dy)) * (dy>0?1:-1);
						} else {
							vx = AppData.ClampMax(30/kafukidashi, JMath.Abs(vx2)) * (vx2>0?1:-1);
						}
						p[0] += vx;
						p[1] += vy;
					}
				}
				// Only on the frame the list was filled from empty: every new entry appears
				// settled in its slot without fading.
				if(adds && p[2]!=1) {
					p[2] = 0;
					p[3] = 0;
					p[0] = pos[0];
					p[1] = pos[1];
				}
				if(p[2]!=1) {
					seq++;
				}
				// Any leaving, fading or still-moving entry keeps the strip counted as unsettled.
				if(p[2]!=0 || p[0]!=pos[0] || p[1]!=pos[1]) {
					isPackingSet = false;
				}
			}
			// すべてのターンオブジェクトの移動が完了したら先頭を0に戻す
			if(isPackingSet) {
				// The head drops to 0 only on the third settled frame after a wait of 3 was set;
				// dropping it lowers every slot index by one and starts one more slide.
				if( (--turnObjectHeadWait_)<=0 ) {
					turnObjectHead_ = 0;
				}
			}
		}
		
		public bool CheckTurnObjectUpdating() {
			int seq = 0;
			// A head above 0 means a pending slide toward head 0. Past this check the head is 0,
			// so the expected slot is simply seq.
			if(turnObjectHead_>0) return true;
			for(int i=0; i<turnObjects_.Size(); i++) {
				object[] v = (object[])turnObjects_.ElementAt(i);
				int[] p = (int[])v[0];
				if(p[2]!=0) return true;
				if(p[2]==2 || p[2]==0) {
					int[] p2 = GetTurnOrderPosition(turnObjectHead_+seq);
					if(p[0]!=p2[0] || p[1]!=p2[1]) {
						return true;
					}
					seq++;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Linear search by reference, returning the list index or -1.
		/// </summary>
		public int SearchTurnObject(FieldUnit unit) {
			for(int i=0; i<turnObjects_.Size(); i++) {
				object[] v = (object[])turnObjects_.ElementAt(i);
				if(unit==(FieldUnit)v[1]) {
					return i;
				}
			}
			return -1;
		}
		
		public void TurnEnd() {
			// With an empty strip, nothing is changed, including the active unit and the command
			// messages.
			if(turnObjects_.Size()==0) return;
			// すべての手番が終わってないユニットに移動開始を指令する
			for(int i=0; i<turnObjects_.Size(); i++) {
				object[] v = (object[])turnObjects_.ElementAt(i);
				int[] p = (int[])v[0];
				if(p[2]==0) {
					// Only the first settled entry leaves. After sorting, that entry is the
					// front-most unit still waiting.
					p[2] = 1;
					p[3] = 0;
					break;
				}
			}
			// activeUnitの補正
			SetActiveUnit(null);
			UpdateTurnOrder();
			
			// コマンドメッセージを削除する
			cmdBox_.ClearMessage();
		}
		
		private void DrawTurnOrder(Graphics g) {
			for(int i=0; i<turnObjects_.Size(); i++) {
				object[] v = (object[])turnObjects_.ElementAt(i);
				int[] p = (int[])v[0];
				
				FieldUnit unit = (FieldUnit)v[1];
				int alpha = 255;
				// p[3] is the frame counter of the current fade, eased over 3 frames between 0 and
				// 255. The render mode is changed only for partly transparent entries and is reset
				// afterwards.
				if(p[2]==2) alpha = Graph.Easing(0,   255, 3, p[3], 0);
				if(p[2]==1) alpha = Graph.Easing(255, 0,   3, p[3], 0);
				if(alpha!=255) g.SetRenderMode(1, alpha, 255-alpha);
				
				Image live = GetUnitOrderImage(unit);
				if(live!=null) {
					g.DrawImage(live, p[0], p[1]);
				}
				// Enemy entries (group type 1) also show the fighter's level number under the
				// portrait.
				if(unit.GetGroupType()==1 && live!=null) {
					Image screen = AppData.GetInstance().resCom_.img[176];
					apdat_.DrawNumImage(g, 167, unit.fighter_.GetLevel(), p[0]+30, p[1]+live.GetHeight(), 0, 68);
				}
				if(alpha!=255) g.SetRenderMode();
			}
			// A second pass draws the enemy anchor sprites after every portrait, so no later
			// portrait covers them.
			for(int i=0; i<turnObjects_.Size(); i++) {
				object[] v = (object[])turnObjects_.ElementAt(i);
				FieldUnit unit = (FieldUnit)v[1];
				int[] p = (int[])v[0];
				// Uses the lookup that never creates images, so an entry without a cached image is
				// skipped here.
				if(unit.GetGroupType()!=1) continue;
				int formAlpha = 255;
				Image live = GetUnitOrderImage(unit);
				if(live==null) continue;
				Image screen = AppData.GetInstance().resCom_.img[176];
				apdat_.resCom_.DrawSebAnchor(g, p[0]+12-screen.GetWidth(), p[1]+live.GetHeight(), 168, 0, 65);
			}
			// While a focus script is first in the queue, two yellow outlines close in on slot 0.
			// The second one trails by 3 frames, and each outline is drawn only while its eased
			// gap gw, shrinking from 10 to 0 over 5 frames, is still above 0.
			if(GetFirstScriptId()==SCR_FOCUS && GetFirstScript()[5]==0) {
				int frame = GetFirstScript()[1];
				int[] pos = GetTurnOrderPosition(0);
				for(int i=0; i<2; i++) {
					int gw = Graph.Easing(10, 0, 5, frame, 0);
					if(frame>=0&&gw>0) {
						int x = pos[0]+(7-gw*2+gw/2);
						int y = pos[1]-gw;
						int x2 = pos[0]+TURNOBJWIDTH+(gw*2+gw/2);
						int y2 = pos[1]-gw;
						int x3 = pos[0]-(gw*2+gw/2);
						int y3 = pos[1]+16+gw;
						int x4 = pos[0]+gw*2+TURNOBJWIDTH-7-(gw/2);
						int y4 = pos[1]+16+gw;
						g.SetColor(255, 255, 0); // yellow
						g.DrawLine(x,y, x2,y2, 1);
						g.DrawLine(x2,y2, x4,y4, 1);
						g.DrawLine(x4,y4, x3,y3, 1);
						g.DrawLine(x3,y3, x,y, 1); // diamond
					}
					frame-=3;
				}
			}
		}
		
		private int[] GetTurnOrderPosition(int order) {
			// Returns one shared buffer that the next call overwrites, so read both values before
			// calling again. Slots 0 to 3 step 8 left and 16 down. Later slots keep the slot-3
			// height and move left by 30 each. Example: order 5 is base x - 24 -
			// 2*30, base y + 48.
			getTurnOrderPosition_result[0] = VIEW_X+35;
			getTurnOrderPosition_result[1] = VIEW_Y+VIEW_H-64;
			int add = AppData.ClampMax(order, 3);
			getTurnOrderPosition_result[0] -= add*8;
			getTurnOrderPosition_result[1] += add*16;
			add = AppData.ClampMin(order-3, 0);
			getTurnOrderPosition_result[0] -= add*30;
			
			return getTurnOrderPosition_result;
		}
		
		private void AddPassiveUnitLog(FieldUnit unit, int type, int value) {
			AddPassiveUnitLog(unit,type,value,false,100);
		}

		/// <summary>
		/// Appends [type, value, critical flag, effective, message flag] to the unit's log. Units
		/// not present in passiveUnit_ are ignored.
		/// </summary>
		private void AddPassiveUnitLog(FieldUnit unit, int type, int value, bool critical, int effective) {
			Vector vector = GetPassiveUnitLog(unit);
			if(vector==null) {
				return;
			}
			int[] m = new int[5];
			m[0] = type;
			m[1] = value;
			m[2] = critical?1:0;
			m[3] = effective;
			vector.AddElement(m);
			// With a single target, only the first qualifying log entry may post a message. For
			// type 0, the flag is set even when effective is between 90 and 110 and no text is
			// chosen, so later hits stay silent.
			if(battleTarget_.units_.Size()==1 && !passiveLogMsg1_) {
				// 1体へのメッセージ登録処理を一回のみにする
				string str = null;
				if(type==2) {
					str = LT("<0>はシールドを展開");
					passiveLogMsg1_ = true;
				}
				if(type==0) {
					// メッセージ
					if(effective==0) {
						str = LT("<co=128,128,128><0>には通用しない</co>");
					}else
					if(effective<90) {
						str = LT("<co=255,0,0><0>には効果が低い</co>");
					}else
					if(effective>110) {
						str = LT("<co=0,0,255><0>の弱点を突いた!!</co>");
					}
					passiveLogMsg1_ = true;
				}
				if(str!=null) {
					// 既に登録したことを示すフラグ 
					m[4] = 1;
					cmdBox_.AddScriptMessage(StringUtil.Replace(str,unit.GetName()));
				}
			}
		}
		
		/// <summary>
		/// Sums the values of type-0 entries only. Example: logs [0,30], [2,0], [0,12] give 42; a
		/// unit with no log gives 0.
		/// </summary>
		public int GetTotalDamage(FieldUnit unit) {
			Vector v = GetPassiveUnitLog(unit);
			if(v==null) return 0;
			int r = 0;
			for(int i=0; i<v.Size(); i++) {
				int[] m = (int[])v.ElementAt(i);
				if(m[0]==0) {
					r += m[1];
				}
			}
			return r;
		}
		
		/// <summary>
		/// passiveUnit_ and passiveUnitLog_ are parallel arrays, matched on the first
		/// reference-equal unit.
		/// </summary>
		public Vector GetPassiveUnitLog(FieldUnit unit) {
			int indexOf = -1;
			for(int i=0; i<passiveUnit_.Length; i++) {
				if(passiveUnit_[i]==unit) {
					indexOf = i;
					break;
				}
			}
			if(indexOf==-1) {
				return null;
			}
			return passiveUnitLog_[indexOf];
		}
		
		private Image GetUnitOrderImage(FieldUnit unit) {
			return GetUnitOrderImage(unit, false);
		}

		/// <summary>
		/// unitOrderImages_ caches [unit, image] pairs. A null result from MakeUnitOrderImage is
		/// cached as well, so the unit gets no second attempt.
		/// </summary>
		private Image GetUnitOrderImage(FieldUnit unit, bool create) {
			for(int i=0; i<unitOrderImages_.Size(); i++) {
				object[] v = (object[])unitOrderImages_.ElementAt(i);
				if(unit==v[0]) return (Image)v[1];
			}
			if(create) {
				Image r = MakeUnitOrderImage(unit);
				unitOrderImages_.AddElement(new object[]{unit, r});
				return r;
			}
			return null;
		}
		
		/// <summary>
		/// Temporarily overrides the token's shadow, scale, frame, silhouette and alpha for a
		/// neutral snapshot. The finally block restores these fields and coordType_ even when
		/// rendering throws, and in that case the image may be null or partly drawn.
		/// </summary>
		private Image MakeUnitOrderImage(FieldUnit unit) {
			Fighter fighter = unit.token_;
			Image live = null;
			int tCoordType = fighter.coordType_;
			int tFrame = fighter.frame_;
			bool tShadow = fighter.shadow_;
			bool tSilhouette = fighter.silhouette_;
			int tAlpha = fighter.alpha_;
			int tScale = fighter.scale_;
			try {
				fighter.shadow_ = false;
				fighter.scale_ = 100;
				fighter.frame_ = 0;
				fighter.silhouette_ = false;
				fighter.alpha_ = 255;
				int uof = 0;
				// The frame variant follows type_: type 2 uses sprite 1, type 1 uses sprite 2, and
				// every other type uses sprite 0. The image is sized to that sprite's bounding
				// rect.
				if(unit.type_==2) uof = 1;
				if(unit.type_==1) uof = 2;
				short[] rect = apdat_.resBattle_.seb[4].GetBoundingRect(uof);
				int width = rect[2];
				int height = rect[3];
				live = Image.CreateImage(width, height, Image.Format.ARGB8888, Image.Filter.NONE);
				Offscreen.Render(live, delegate(Graphics g, Offscreen offscreen) {
					apdat_.resBattle_.DrawSeb(g, 0, 0, 4, uof);
					// A piloted aircraft shows its pilot instead of the machine. The pilot's three
					// aura fields are set to -1 only for this draw and then put back.
					if(fighter.airplane_!=null && fighter.pilot_!=null) {
						Character ch = fighter.pilot_;
						int auraLevel = ch.auraLevel_;
						int useAuraType = ch.useAuraType_;
						int useAuraLevel = ch.useAuraLevel_;
						ch.auraLevel_ = -1;
						ch.useAuraType_ = -1;
						ch.useAuraLevel_ = -1;
						apdat_.DrawHuman(g, width/2,height+12, 2, 0, ch, 0,0, -1);
						ch.auraLevel_ = auraLevel;
						ch.useAuraType_ = useAuraType;
						ch.useAuraLevel_ = useAuraLevel;
					}else{
						fighter.SetPosition(width/2,height/2,0);
						// Keeps an aircraft's render rect inside the image horizontally, on the
						// side given by its facing direction.
						if(fighter.airplane_!=null) {
							int[] g2 = fighter.GetRenderRect();
							if(fighter.dir_==0) {
								fighter.x_ = AppData.ClampMax(fighter.x_, width-(g2[0]+g2[2]));
							}else{
								fighter.x_ = AppData.ClampMin(fighter.x_, -g2[0]);
							}
						}else{
							fighter.coordType_ = 5;
						}
						apdat_.ClearZSortObjects(0);
						fighter.Render(0, 0);
						apdat_.DrawZSortObjects(g, 0, false);
					}
					return true;
				});
				int[] negative = Util.ArrayCopy(apdat_.resBattle_.seb[4].GetSprite(uof,0));
				int[] cutout = Util.ArrayCopy(apdat_.resBattle_.seb[4].GetSprite(4,0));
				// Wherever sprite 4's pixel is at least half opaque, the portrait pixel is
				// replaced by the frame sprite's pixel at the same offset. The frame is therefore
				// drawn over the unit inside that mask.
				for(int y=0; y<cutout[5]; y++) {
					for(int x=0; x<cutout[4]; x++) {
						UnityEngine.Color pixel = apdat_.resBattle_.img[cutout[1]].GetPixel(cutout[2]+x, cutout[3]+y);
						if(pixel.a<0.5f) continue;
						pixel = apdat_.resBattle_.img[negative[1]].GetPixelBilinear(negative[2]+x, negative[3]+y);
						live.SetPixel(x, y, pixel);
					}
				}
			}
			catch(System.Exception e) {
				Log.Info(e);
			}
			finally {
				fighter.shadow_ = tShadow;
				fighter.coordType_ = tCoordType;
				fighter.frame_ = tFrame;
				fighter.silhouette_ = tSilhouette;
				fighter.alpha_ = tAlpha;
				fighter.scale_ = tScale;
			}
			return live;
		}
		
		private void SetActiveUnit(FieldUnit unit) {
			// Readies the new unit, sets up vapour for aircraft, and zeroes its active gauge.
			// Passing null only clears the active unit and the vapour.
			if(unit!=null) {
				unit.Ready();
				if(unit.fighter_.airplane_!=null) {
					unit.fighter_.SetVapour(unit.fighter_.airplane_.GetData().Check(4));
					unit.fighter_.InitVapour();
				}
				unit.activeGauge_ = 0;
			}
			activeUnit_ = unit;
			Viewport viewport = commandView_[0];
			
			// reset viewport objects
			apdat_.ClearVapour();
			
			// 味方をコマンド画面に表示する 
			if(activeUnit_!=null) {
				// Allies (group type 0) are reset to a fixed pose for the command screen: scale
				// 100, base rotation, direction 0, position (0,0,3000) and zero velocity.
				if(unit.GetGroupType()==0) {
					Fighter fighter = unit.fighter_;
					fighter.scale_ = 100;
					fighter.shadow_ = false;
					fighter.rotate_ = fighter.GetBaseRotate();
					fighter.SetDirection(0);
					fighter.SetPosition(0,0,3000);
					fighter.vx_ = 0;
					fighter.vy_ = 0;
					fighter.vh_ = 0;
					fighter.speed_ = 0;
				}
			}
		}

		public void ExecuteSkill(FieldUnit from, SkillData skill, game.Parts parts, BattleTarget target, int skillLevel, data.ItemData item) {
			AddScriptCommandBox(4,-1,-1);
			// 最初はパイロット 
			int auraLevel = -1;
			Character ch = null;
			if(from!=null) {
				ch = from.fighter_.pilot_;
			}
			// The aura level is forwarded only when the skill uses aura and the pilot has one (not
			// -1); otherwise -1 is passed.
			if(skill.IsUseAura() && ch!=null && ch.auraLevel_!=-1) {
				// オーラ発動メッセージとエフェクトを出す 
				AddScriptMessage(LT("<co=0,0,255>オーラ発動!!</co>"));
				AddScriptUseAura(from);
				AddScriptWait(5);
				auraLevel = ch.auraLevel_;
			}
			// One opening skill call with the sixth argument true, then one call with false,
			// either untargeted or once per target.
			AddScriptSkill(from, skill, parts, (FieldUnit)null, false, true, skillLevel, auraLevel, item);
			if(target.units_.Size()==0) {
				AddScriptSkill(from, skill, parts, (FieldUnit)null, false, false, skillLevel, auraLevel, item);
			}else{
				Vector parallel = BeginParallelScript();
				// 少しずれて各ターゲットに実行する 
				for(int i=0; i<target.units_.Size(); i++) {
					FieldUnit unit = (FieldUnit)target.units_.ElementAt(i);
					PushParallelScript();
					// Targets run in parallel, each starting 4 frames after the previous one (0,
					// 4, 8, ...). Each is also told whether there is more than one target.
					AddScriptWait(i*4);
					AddScriptSkill(from, skill, parts, unit, false, false, skillLevel, auraLevel, target.units_.Size()>1, item);
				}
				EndParallelScript();
			}
		}
		
		public int[] GetEffectPosition(FieldUnit unit) {
			return GetEffectPosition(unit, false);
		}
		
		public int[] GetEffectPosition(FieldUnit unit, bool statusBox) {
			// Returns one shared [x, y, height, depth] buffer, zeroed at each call. A null unit
			// gets all zeros.
			Util.ArrayInit(getEffectPosition_result,0);
			if(unit==null) {
				return getEffectPosition_result;
			}
			bool isEnemy = unit.GetGroupType()==1;
			if(state_==5) {
				// fighter
				Fighter fighter = unit.fighter_;
				int[] rect = fighter.GetDomainRect();
				getEffectPosition_result[0] = (int)fighter.x_ + rect[0]+rect[2]/2;
				getEffectPosition_result[1] = (int)(fighter.y_);
				getEffectPosition_result[2] = (int)(fighter.h_);
				// Flying fighters get the effect at the vertical middle of their domain rect.
				// Others get half the rect's top offset.
				if(fighter.IsFlying()) {
					getEffectPosition_result[2] += -rect[1]-rect[3]/2;
				}else{
					getEffectPosition_result[2] += -rect[1]/2;
				}
				getEffectPosition_result[3] = fighter.GetFrontDepth();
			}else{
				// battleMap
				int[] battleMapRect = unit.battleMapRect_;
				int[] pos = GetBattleMapUnitPosition(unit);
				// Enemies on the map use their animated map position plus the centre of
				// battleMapRect.
				if(isEnemy) {
					getEffectPosition_result[0] += (pos[0] + battleMapRect[0]+battleMapRect[2]/2);
					getEffectPosition_result[1] += (pos[1]);
					if(unit.fighter_.IsFlying()) {
						getEffectPosition_result[2] += (pos[2] - (battleMapRect[1]+battleMapRect[3]/2));
					}else{
						getEffectPosition_result[2] += (pos[2] - battleMapRect[1]/2);
					}
					getEffectPosition_result[3] = pos[3];
				}else
				if(activeUnit_==unit && !statusBox) {
					// fighter viewport
					getEffectPosition_result[0] += (pos[0]);
					getEffectPosition_result[1] += (pos[1]);
					getEffectPosition_result[2] += (pos[2]);
					getEffectPosition_result[3] = pos[3];
				}else{
					// statusBox viewport
					StatusBox box = unit.GetStatusBox();
					getEffectPosition_result[0] += (box.x_ + box.GetWidth()/2);
					getEffectPosition_result[1] += (box.GetHeight()/2);
					getEffectPosition_result[2] += (0);
					getEffectPosition_result[3] = 200000; // box depth
				}
			}
			return getEffectPosition_result;
		}

		public Viewport GetEffectView(FieldUnit unit) {
			return GetEffectView(unit, false);
		}
		
		/// <summary>
		/// Chooses the viewport that matches the same case in GetEffectPosition; null means the
		/// active ally's own view.
		/// </summary>
		public Viewport GetEffectView(FieldUnit unit, bool statusBox) {
			bool isEnemy = unit.GetGroupType()==1;
			// fighter
			if(state_==5) {
				return unit.fighter_.GetViewport();
			}
			if(isEnemy) {
				return commandView_[1];
			}
			if(activeUnit_==unit && !statusBox) {
				return null;
			}else{
				return commandView_[2];
			}
		}
		
		public Fighter GetRenderFighter(FieldUnit unit) {
			if(unit==null) {
				return null;
			}
			// On the map, enemies are drawn from token_ and allies from fighter_. In fighter mode,
			// fighter_ is used for both.
			if(state_==5) { // fighter carryout
				return unit.fighter_;
			}else{
				bool isEnemy = unit.GetGroupType()==1;
				if(isEnemy) {
					return unit.token_;
				}else{ // 味方
					return unit.fighter_;
				}
			}
		}
		
		public Viewport GetRenderView(FieldUnit unit) {
			if(!CheckRenderUnit(unit)) {
				return null;
			}
			if(state_==5) { // fighter carryout
				return unit.fighter_.GetViewport();
			}else{
				bool isEnemy = unit.GetGroupType()==1;
				if(isEnemy) {
					return commandView_[1];
				}else{ // 味方
					// token を指定すると0のビューポートとして描画されてしまう
					return null;
				}
			}
		}
		
		public bool CheckRenderUnit(FieldUnit unit) {
			if(unit==null) {
				return false;
			}
			// In fighter mode a unit is drawn only if its fighter's viewport lists it. On the map,
			// only enemies and the active unit are drawn.
			if(state_==5) { // fighter carryout
				Viewport view = unit.fighter_.GetViewport();
				if(view!=null && view.units_.Contains(unit)) return true;
			}else{ // battleMap状態
				if(unit.GetGroupType()==1) return true; // 敵は常に表示
				if(unit==activeUnit_) return true; // 行動中のユニット 
			}
			return false;
		}
		
		// 行動を終了して待機する
		public void UnitActionIdle() {
			UnitActionIdle(null);
		}
		
		public void UnitActionIdle(string msg) {
			ChangeState(4);
			cmdBox_.SetMode(4);
			string format = msg;
			// The default idle text differs for units with an aircraft and units without one.
			Airplane airplane = activeUnit_.fighter_.airplane_;
			if(format==null) {
				if(airplane!=null) {
					format = LT("<0>は待機");
				}else{
					format = LT("<0>は身構えている");
				}
			}
			AddScriptMessage(LT(format, activeUnit_.GetNameP()), 32);
			// The default idle message waits for 15; a custom one waits until the player
			// closes it.
			if(msg==null) {
				// メッセージを読むクイックスキップ待ち 
				AddScriptMessageWait(15);
			}else{
				// メッセージを読んで閉じるクイックスキップ待ち 
				AddScriptMessageWait();
			}
		}
		
		public void UnitActionParalysis() {
			int skillId = activeUnit_.fighter_.GetParalysisEnchant();
			AddScriptCommandBox(4,-1,-1);
			// Both placeholders are filled from one tab-separated argument: the unit name and the
			// paralysing skill's name.
			AddScriptMessage(LT("<0>は<co=255,0,0><1></co>で動けない!!", activeUnit_.GetName()+"\t"+apdat_.skillData_[skillId].name_), 32);
			AddScriptSe(36);
			AddScriptEffect(activeUnit_, 0, 0,0, 348, 34, 0,null);
			AddScriptWait(15);
			ChangeState(4);
		}
		
		public void UnitActionEscape() {
			UnitActionEscape(null);
		}
		
		public void UnitActionEscape(string msg) {
			if(msg==null) {
				if(activeUnit_.fighter_.airplane_!=null) {
					msg = LT("<0>が離脱しました");
				}else{
					msg = LT("<0>が逃げ出した!!");
				}
			}
			cmdBox_.SetMode(4);
			// Queued order: message, leave, turn end, then a 20-frame message wait.
			AddScriptMessage(LT(msg,activeUnit_.GetNameP()), 32);
			AddScriptLeave();
			AddScriptTurnEnd();
			AddScriptMessageWait(20);
		}
		
		public void OnPutPotence(FieldUnit unit, Vector skills, int[] impactPoint) {
			// Returns early when stopOnPutPotence_ is set, or when the unit is gone or not
			// currently drawn.
			if(stopOnPutPotence_) {
				return;
			}
			// defender effect
			if(unit==null || !unit.IsExistFront()) {
				return;
			}
			if(!CheckRenderUnit(unit)) {
				return;
			}
			Fighter fighter = GetRenderFighter(unit);
			Viewport view = GetRenderView(unit); // カウンターなどの処理で敵ファイターがカーリーアウトしていてビューポートはbattleMapになっている場合に防ぐ
			for(int i=0; i<skills.Size(); i++) {
				SkillData skill = (SkillData)skills.ElementAt(i);
				if(state_==5) {
					if(skill.Check(4)) {
						// カード発動 スキルなど 
						cmdBox_.AddScriptMessage(LT("<0>の<co=0,112,192><1></co>が発動", fighter.GetNameP()+"\t"+skill.name_));
					}
					for(int k=0; k<skill.textEnchantPotence_.Length; k++) {
						// （盗む）などパーツを効果によって盗むといった処理が、エフェクトが表示できなくて、メッセージも出なかったので 
						cmdBox_.AddScriptMessage(LT(skill.textEnchantPotence_[k], fighter.GetNameP()+"\t"+skill.name_));
					}
				}
				if(skill.enchantSeApply_!=-1) {
					apdat_.PlaySe(skill.enchantSeApply_);
				}
				if(skill.enchantStatusBoxApply_!=-1) {
					StatusBox box = unit.GetStatusBox();
					if(box!=null)
						box.Effect(skill.enchantStatusBoxApply_, null);
				}
				if(skill.enchantEffectApply_!=-1) {
					int[] offset = GetEffectPosition(fighter.unit_);
					// When the skill has flag 8 and an impact point is given, its first three
					// values replace x, y and height in the shared position buffer. The depth is
					// kept.
					if(impactPoint!=null && skill.Check(8)) {
						JSystem.Arraycopy(impactPoint, 0, offset, 0, 3);
					}
					// Effects use layer 0 in fighter mode and layer 4 on the map.
					int layer = (state_==5)?0:4;
					Effect effect = apdat_.AddEffectObject(GetEffectView(unit), fighter, skill.enchantEffectApply_, offset[0], offset[1], offset[2], offset[3], layer);
					effect.arg_ = skill;
				}
			}
		}

		public bool OnEffectEvent(Effect.Event evt) {
			FieldUnit unit = (evt.fighter_==null)?null:evt.fighter_.unit_;
			if(evt.id_==2) {
				if(!CheckRenderUnit(unit)) {
					return false;
				}
				Fighter fighter = GetRenderFighter(unit);
				int form = 2;
				int[] list = new int[]{255};
				bool neo = false;
				// Silhouette event: colour from arg 0-2, form from arg 3 unless it is -1 (default
				// 2), level list from arg 4 onward (default {255}). Example: {0,0,0,1,128} gives
				// form 1, list {128}, neo true. Only this event returns true.
				if(3<evt.arg_.Length && evt.arg_[3]!=-1) {
					form = evt.arg_[3];
				}
				if(4<evt.arg_.Length) {
					list = new int[evt.arg_.Length-4];
					JSystem.Arraycopy(evt.arg_, 4, list, 0, list.Length);
				}
				if(list.Length>=2 || list[0]!=255) neo = true;
				fighter.SetSilhouette(Graphics.GetColorOfRGB(evt.arg_[0],evt.arg_[1],evt.arg_[2]), form, list, neo);
				return true;
			}
			if(evt.id_==3) {
				// The status box shock happens even when the unit itself is not drawn.
				StatusBox box = (unit==null)?null:unit.GetStatusBox();
				if(box!=null) {
					box.Shock();
				}
				if(!CheckRenderUnit(unit)) {
					return false;
				}
				Fighter fighter = GetRenderFighter(unit);
				fighter.Shake();
			}
			if(evt.id_==4) {
				if(!CheckRenderUnit(unit)) {
					return false;
				}
				Fighter fighter = GetRenderFighter(unit);
				fighter.Reaction(evt.arg_[0]);
			}
			return false;
		}

		
		// 戦闘マップの座標を返す 
		public int[] GetBattleMapUnitPosition(FieldUnit unit) {
			// Returns a shared [x, y, height, depth] buffer, or null when the unit is not drawn.
			Util.ArrayInit(getBattleMapUnitPosition_result,0);
			if(unit==null || !CheckRenderUnit(unit)) {
				return null;
			}
			if(unit.GetGroupType()==1) {
				int index = unit.index_;
				int[] cells = unitCells_[index];
				Fighter fighter = GetRenderFighter(unit);
				Fighter token = unit.fighter_;
				int baseX = cells[0];
				int baseY = cells[1];
				// The base point is the cell's horizontal centre and bottom edge, shifted by how
				// far the game area exceeds 240.
				int mapX = cells[0]+CELL_W/2+((view_.GetGameWidth()-240));
				int mapY = cells[1]+CELL_H+((view_.GetGameHeight()-240));
				// Flying fighters float 20 above the ground unless their area is 2.
				int height = ((fighter.GetArea()!=2)&&fighter.IsFlying())?20:0; // ファイターの浮き高度としても使う 
				if(state_==1 && startMoveUnit_ && fighter.GetBattleMoveSpeedRevise()>0) {
					// 移動init
					int mapMoveOffset = mapX+220;
					// Entry slide: each enemy starts 3 frames after the previous one and waits 300
					// to the right until then. It then eases in from 220 right of its cell, either
					// over 25 frames, or when the view scrolls, over 18 frames to 8 past the
					// target and then back.
					int alpha = frame_-(index*3);
					if(commandView_[1].scrollSpeed_==0) {
						if(alpha<0) {
							mapX += 300;
						}else{
							mapX = Graph.Easing(mapMoveOffset, mapX, 25, alpha, 80);
						}
					}else{
						if(alpha<0) {
							mapX += 300;
						}else
						if(alpha<18) {
							mapX = Graph.Easing(mapMoveOffset, mapX-8, 18, alpha, 80);
						}else{
							mapX = Graph.Easing(mapX-8, mapX, 8, alpha-19, 0);
						}
					}
				}
				if(state_==7) {
					for(int i=0; i<reinforseMoveUnits_.Size(); i++) {
						int[] v = (int[])reinforseMoveUnits_.ElementAt(i);
						if(v[0]!=unit.index_) {
							continue;
						}
						int mapMoveOffset = mapX+220;
						// Reinforcements use their own frame counter from reinforseMoveUnits_. A
						// negative counter hides the fighter by setting its alpha to 0.
						int alpha = v[1];
						if(alpha<0) {
							fighter.alpha_ = 0;
						}else
						if(commandView_[1].scrollSpeed_==0) {
							if(alpha<0) {
								mapX += 300;
							}else{
								mapX = Graph.Easing(mapMoveOffset, mapX-8, 25, alpha, 80);
							}
						}else{
							if(alpha<0) {
								mapX += 300;
							}else
							if(alpha<18) {
								mapX = Graph.Easing(mapMoveOffset, mapX-8, 18, alpha, 80);
							}else{
								mapX = Graph.Easing(mapX-8, mapX, 8, alpha-19, 0);
							}
						}
						break;
					}
				}
				
				// 敵が逃走した場合
				if(activeUnit_==unit && GetFirstScriptId()==(SCR_LEAVE)) {
					int[] script = GetFirstScript();
					// Escape animation: from script frame 3 the enemy moves 10 right per frame and
					// eases 10 down over 5 frames. Example: frame 5 adds 20 to x.
					if(script[1]>=3) {
						mapX += (script[1]-3)*10;
						mapY += Graph.Easing(0,10, 5, script[1]-3,30);
					}
				}
				
				// 攻撃を受けた場合
				if(token.state_==2 && token.crashEffect_==1) {
					// After crash frame 5 the float height sinks. Example: crash frame 8 gives 20
					// - 3/1.5 = 18.
					int tmp = token.crashFrame_-5;
					if(tmp>=0) {
						height = (int)(height - tmp/1.5f);
					}
				}
				// ファイター側が地上の場合は下辺を合わせる 
				if(fighter.GetArea()==2) {
					int[] rect = fighter.GetRenderRect();
					// For ground fighters, y is chosen so that rect[1] + rect[3]/2 falls on the
					// cell's vertical middle.
					mapY = baseY+(int)(CELL_H/2-rect[1]-rect[3]/2) + (view_.GetGameHeight()-240);
				}
				getBattleMapUnitPosition_result[0] = mapX;
				getBattleMapUnitPosition_result[1] = mapY;
				getBattleMapUnitPosition_result[2] = height;
				getBattleMapUnitPosition_result[3] = fighter.GetFrontDepth();
			}else{
				Fighter fighter = GetRenderFighter(unit);
				getBattleMapUnitPosition_result[0] = (int)fighter.x_;
				getBattleMapUnitPosition_result[1] = (int)fighter.y_;
				getBattleMapUnitPosition_result[2] = (int)fighter.h_;
				getBattleMapUnitPosition_result[3] = fighter.GetFrontDepth();
			}
			return getBattleMapUnitPosition_result;
		}
	}
}
