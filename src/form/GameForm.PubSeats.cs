/*
 * Keeps the pub scene's object list, seat occupancy and chair and table looks in step with the
 * game state on each update. UpdatePubObjects first drops stale characters and frees chairs whose
 * occupant object has gone. On a first build, when the object list was empty, it also lays out
 * fixed scenery, distant vehicles, tables, chairs and sitting residents. Characters are seated
 * through SetSeatChara, which chooses a chair from seatTable_ entries of the form [x, y, height,
 * dir, occupant id or -1] and may push out the current occupant. SearchSeatChara, GetViewScreen
 * and GetScreenPosition return shared static arrays, so each call overwrites the last result.
 */
using System;

using kairo.unity.math;

using data;
using form;
using game;
using game.room;
using main;

using UnityEngine;


namespace form
{
	public partial class GameForm : MyFormBase, java.lang.JRunnable
	{
		/// <summary>
		/// On a first build (empty list on entry) this lays out scenery, tables, chairs and sitting
		/// residents once; passers-by spawn only on later calls. Seat cleanup runs before any
		/// seating, so chairs freed here can be handed out again in the same call.
		/// </summary>
		public void UpdatePubObjects()
		{
			// This is read before pruning, so a list that only becomes empty through the removal
			// below does not count as a first build.
			bool flag = apdat_.pubObjects_.Size() == 0;
			// The loop runs backward so RemoveElementAt(i) never shifts an element that has not
			// been visited yet. Character objects whose character type is 1, 2 or 4 are dropped
			// unless their state_ is 2.
			for (int i = apdat_.pubObjects_.Size() - 1; i >= 0; i--)
			{
				RoomObject roomObject = (RoomObject)apdat_.pubObjects_.ElementAt(i);
				if (roomObject.type_ == 0)
				{
					Character chara = roomObject.GetChara();
					if (chara.type_ == 1 || chara.type_ == 2 || chara.type_ == 4)
					{
						if (chara.state_ != 2)
						{
							apdat_.pubObjects_.RemoveElementAt(i);
						}
					}
				}
			}
			// A chair keeps its occupant id only while some object sits at that table and chair
			// with a type-3 data pack for that same character id. For example, an occupant pruned
			// above leaves no match, so the chair is reset to -1.
			for (int j = 0; j < seatTable_.Length; j++)
			{
				for (int k = 0; k < seatTable_[j].Length; k++)
				{
					int num = seatTable_[j][k][4];
					if (num != -1)
					{
						bool flag2 = false;
						for (int l = 0; l < apdat_.pubObjects_.Size(); l++)
						{
							RoomObject roomObject2 = (RoomObject)apdat_.pubObjects_.ElementAt(l);
							if (roomObject2.sitTableIndex_ == j && roomObject2.sitChairIndex_ == k && roomObject2.data_ != null && roomObject2.data_.type_ == 3 && roomObject2.data_.GetChara().id_ == num)
							{
								flag2 = true;
								break;
							}
						}
						if (!flag2)
						{
							//着席フラグを削除
							seatTable_[j][k][4] = -1;
						}
					}
				}
			}
			RoomObject roomObject3;
			if (flag)
			{
				AddRoomObject(2, new DataPack(23), 0, VIEW_H, 0, 0, 0, null);
				AddRoomObject(2, new DataPack(23), 120, 176, 9, 0, 0, null);
				AddRoomObject(2, new DataPack(23), 88, 90, 36, 0, 0, null);
				AddRoomObject(2, new DataPack(23), 170, 90, 36, 0, 0, null);
				AddRoomObject(2, new DataPack(23), 54, 127, 35, 0, 0, null);
				AddRoomObject(2, new DataPack(23), 184, 127, 35, 0, 0, null);
				AddRoomObject(2, new DataPack(23), 7, 127, 36, 0, 0, null);
				AddRoomObject(2, new DataPack(23), 231, 127, 36, 0, 0, null);
				AddRoomObject(20, new DataPack(23), 119, 124, 38, 0, 0, null);
				AddRoomObject(2, new DataPack(23), 119, 124, 37, 0, 0, null);
			}
			// y and num2 start from DISTVIEW_INFO[0]; num2 is the final argument to every
			// distant-view object. Both are reused later as plain x/y coordinates.
			int[] array = GameForm.DISTVIEW_INFO[0];
			int y = array[0];
			int num2 = array[1];
			if (flag)
			{
				distViewHeli_ = null;
				distViewPlane_ = null;
				distViewBoat_ = null;
				distViewEtc_ = new java.util.Vector();
				distViewPlaneCount_ = new int[2];
				//車を配置
				int num3 = 2 + Util.Random(3);
				for (int m = 0; m < num3; m++)
				{
					int num4 = 155;
					int num5 = y - 50;
					int num6 = 60;
					int num7 = 18;
					for (int n = 0; n < 10; n++)
					{
						int x = num4 + Util.Random(num6);
						int num8 = num5 + Util.Random(num7);
						bool flag2 = true;
						for (int num9 = 0; num9 < distViewEtc_.Size(); num9++)
						{
							RoomObject roomObject4 = (RoomObject)distViewEtc_.ElementAt(num9);
							if (KairoMath.CheckHitRect(x - 6, num8 - 3, 12, 6, (int)roomObject4.x_ - 6, (int)roomObject4.y_ - 3, 12, 6))
							{
								flag2 = false;
								break;
							}
						}
						//２つ以上くらい車が重なると順序が見える
						if (!flag2)
						{
							continue;
						}
						//車のオブジェクトID指定
						int num10 = 0;
						// Chooses object id 7 or 8 through a single roll against 50, and gives
						// count_ a random start value.
						int num11 = Util.Random(100);
						if (num11 < 50)
						{
							num10 = 7;
						}
						else{
							num10 = 8;
						}
						roomObject3 = AddRoomViewObject(num10, x, num8, 0, (Util.Random(2) == 0) ? 1 : 3, num2);
						roomObject3.count_ = Util.Random(1000);
						distViewEtc_.AddElement(roomObject3);
						break;
					}
				}
				//ヘリのランダム配置
				if (Util.Random(3) == 0)
				{
					int[] takeoffPosition = RoomObject.GetTakeoffPosition(1);
					int type_id = 1 + Util.Random(3);
					distViewHeli_ = AddRoomViewObject(type_id, takeoffPosition[0], takeoffPosition[1], 0, (Util.Random(2) == 0) ? 3 : 1, num2);
					distViewHeli_.AddCommandWait(60 + Util.Random(200));
					distViewHeli_.AddCommandTakeOff();
					distViewHeli_.AddCommandRemove();
				}
				//ボートのランダム配置
				if (Util.Random(3) == 0)
				{
					int[] takeoffPosition = RoomObject.GetTakeoffPosition(0);
					distViewBoat_ = AddRoomViewObject(0, takeoffPosition[0], takeoffPosition[1], 0, 3, num2);
					distViewBoat_.AddCommandWait(60 + Util.Random(200));
					distViewBoat_.AddCommandTakeOff();
					distViewBoat_.AddCommandRemove();
				}
			}
			/** 旅客機：発動条件。 **/
			if (distViewPlane_ != null
				&& distViewPlane_.state_ == 1) {
				distViewPlane_ = null;
			}
			// okuya selects the plane direction: 0 starts at x -20 and takes off, 1 starts at x
			// 260, height 15, and lands. While a plane flies, a follow-up is possible only when
			// its first script is 9 or 10 and state[9] is at least 6. distViewPlaneCount_ counts
			// consecutive spawns per direction, and a spawn resets the other count. After three
			// takeoffs in a row, count[0] is 3, so a further takeoff is refused until a landing
			// sets it back to 0.
			if( Util.Random(100)==0 ) {
				int okuya = -1;
				if( distViewPlane_==null ) {
					okuya = Util.Random(2);
				} else {
					int process = distViewPlane_.GetFirstScriptId();
					if((process==10)||(process==9)) {
						object[] tmp = distViewPlane_.GetFirstScript();
						int[] state = (int[])tmp[0];
						if(state[9]>=6 && Util.Random(5)==0) {
							okuya = ( process == 10 ) ? 1 : 0;
						}
					}
				}
				if((okuya!=-1 ) && (distViewPlaneCount_[okuya]<3) ) {
					distViewPlaneCount_[okuya]++;
					distViewPlaneCount_[(okuya+1)%2]=0;
					int[] takeoffPosition = RoomObject.GetTakeoffPosition(4);
					if( okuya==0 ) {
						distViewPlane_=AddRoomViewObject(4+Util.Random(3),-20,takeoffPosition[1],0,1,num2);
						distViewPlane_.AddCommandTakeOff();
					} else {
						distViewPlane_=AddRoomViewObject(4+Util.Random(3),260,takeoffPosition[1],15,3,num2);
						distViewPlane_.AddCommandLanding();
					}
					distViewPlane_.AddCommandRemove();
				}
			}
			// The helicopter slot is also released once its first script id is 9, so a new one can
			// appear while the old one is still finishing.
			if (distViewHeli_ != null)
			{
				if ( distViewHeli_.state_ == 1 || 
					distViewHeli_.GetFirstScriptId() == 9 )
				{
					distViewHeli_ = null;
				}
			}
			// A new helicopter has a 1-in-80 chance per update. It enters from the left (x -20,
			// dir 1) or the right (x 260, dir 3) at height 15, then lands, waits, takes off and is
			// removed.
			if (distViewHeli_ == null && Util.Random(80) == 0)
			{
				int[] takeoffPosition;
				takeoffPosition = RoomObject.GetTakeoffPosition(1);
				if (Util.Random(2) == 0)
				{
					distViewHeli_ = AddRoomViewObject(1 + Util.Random(3), -20, takeoffPosition[1], 15, 1, num2);
				}
				else
				{
					distViewHeli_ = AddRoomViewObject(1 + Util.Random(3), 260, takeoffPosition[1], 15, 3, num2);
				}
				distViewHeli_.AddCommandLanding();
				distViewHeli_.AddCommandWait(40 + Util.Random(80));
				distViewHeli_.AddCommandTakeOff();
				distViewHeli_.AddCommandRemove();
			}
			if (distViewBoat_ != null)
			{
				if (distViewBoat_.state_ == 1)
				{
					distViewBoat_ = null;
				}
			}
			// The boat always enters from x 260 facing dir 3. It runs the same land, wait, take
			// off, remove script.
			if (distViewBoat_ == null && Util.Random(80) == 0)
			{
				int[] takeoffPosition = RoomObject.GetTakeoffPosition(0);
				distViewBoat_ = AddRoomViewObject(0, 260, takeoffPosition[1], 0, 3, num2);
				distViewBoat_.AddCommandLanding();
				distViewBoat_.AddCommandWait(60 + Util.Random(200));
				distViewBoat_.AddCommandTakeOff();
				distViewBoat_.AddCommandRemove();
			}
			// The type-5 object is created once. boundRect_ {-25, 0, 50, 26} is a 50x26 box
			// centred horizontally on its x.
			if (!ExistRoomObject(5, 0))
			{
				int num11 = 122;
				int y2 = 177;
				int num12 = 39;
				int num13 = 50;
				int num14 = 26;
				roomObject3 = AddRoomObject(5, null, num11, y2, num12, -1, 0, 0, null);
				roomObject3.boundRect_ = new int[]
				{
					-num13 / 2,
					0,
					num13,
					num14
				};
			}
			roomObject3 = GetRoomObject(5, 0);
			if (roomObject3 != null && apdat_.Check(16L))
			{
				roomObject3.FlagOn(1);
			}
			//フロアショップ
			for (int num15 = 0; num15 < AppData.SHOPCHARAS.Length; num15++)
			{
				int num16 = (int)AppData.SHOPCHARAS[num15][0];
				if (AppData.SHOPCHARAS[num15][1] != 0L && !apdat_.Check(AppData.SHOPCHARAS[num15][1]))
				{
					continue;
				}
				if (CheckSeatSpace() && !ExistRoomObject(4, apdat_.characters_[num16], 0))
				{
					AddRoomObject(4, new DataPack(apdat_.characters_[num16]), 0, 0, 0, 2, 0, 1, null);
				}
				SetSeatChara(apdat_.characters_[num16]);
			}
			//本部
			if (apdat_.Check(4398046511104L))
			{
				RoomObject roomObject5 = GetRoomObject(22, 0);
				if (roomObject5 != null)
				{
					
					apdat_.pubObjects_.RemoveElement(roomObject5);
				}
				if (!ExistRoomObject(21, 0))
				{
					AddRoomObject(21, new DataPack(apdat_.characters_[9]), 155, 129, 11, 39, 0, 1, null);
				}
			}
			else
			{
				if (!ExistRoomObject(22, 0))
				{
					AddRoomObject(22, new DataPack(apdat_.characters_[31]), 160, 134, 0, 41, 0, 1, null);
				}
			}
			//メールがきたか
			RoomObject roomObject6 = GetRoomObject(23, 0);
			if ((int)apdat_.save_.ints[149] == 0)
			{
				if (roomObject6 != null)
				{
					apdat_.pubObjects_.RemoveElement(roomObject6);
				}
			}
			else
			{
				if (roomObject6 == null)
				{
					roomObject6 = AddRoomObject(23, new DataPack(apdat_.characters_[33]), 0, 0, 0, 0, 0, 1, null);
				}
				roomObject6.x_ = 43f;
				roomObject6.y_ = 176f;
			}
			//キャンペーンきょかあるか
			if (apdat_.Check(4L))
			{
				RoomObject roomObject7 = GetRoomObject(24, 0);
				if (!apdat_.IsCampaign())
				{
					if (roomObject7 != null)
					{
						apdat_.pubObjects_.RemoveElement(roomObject7);
					}
				}
				else
				{
					if (roomObject7 == null)
					{
						roomObject7 = AddRoomObject(24, new DataPack(apdat_.characters_[30]), 0, 0, 0, 0, 0, 1, null);
					}
					roomObject7.x_ = 85f;
					roomObject7.y_ = 95f;
				}
			}
			//ふらわとけ／
			if (apdat_.Check(8589934592L))
			{
				Character chara = apdat_.characters_[16];
				if (CheckSeatSpace() && !ExistRoomObject(18, chara, 0))
				{
					AddRoomObject(18, new DataPack(chara), 0, 0, 0, 2, 0, 1, null);
				}
				SetSeatChara(chara);
			}
			//のどか、とけ
			if (apdat_.Check(70368744177664L))
			{
				Character chara = apdat_.characters_[34];
				if (CheckSeatSpace() && !ExistRoomObject(25, chara, 0))
				{
					AddRoomObject(25, new DataPack(chara), 0, 0, 0, 2, 0, 1, null);
				}
				SetSeatChara(chara);
			}
			//みこ、とける／
			if ((long)apdat_.save_.lngs[34] != -1L)
			{
				Character chara = apdat_.characters_[35];
				if (CheckSeatSpace() && !ExistRoomObject(26, chara, 0))
				{
					AddRoomObject(26, new DataPack(chara), 0, 0, 0, 2, 0, 1, null);
				}
				SetSeatChara(chara);
			}
			else
			{
				roomObject3 = GetRoomObject(26, apdat_.characters_[35], 0);
				if (roomObject3 != null)
				{
					apdat_.pubObjects_.RemoveElement(roomObject3);
				}
			}
			//シャロンとけ／
			if (!apdat_.CheckAlreadyEvent(175) && apdat_.Check(256L))
			{
				if (CheckSeatSpace() && !ExistRoomObject(0, apdat_.characters_[6], 0) && CheckSeatSpace())
				{
					AddRoomObject(0, new DataPack(apdat_.characters_[6]), 0, 0, 0, 2, 0, 5, null);
				}
				SetSeatChara(apdat_.characters_[6]);
			}
			//撤退兵とけ／
			if (apdat_.Check(68719476736L))
			{
				if (!ExistRoomObject(0, apdat_.characters_[27], 0))
				{
					AddRoomObject(0, new DataPack(apdat_.characters_[27]), 24, 168, 0, 2, 0, 5, null);
				}
			}
			else
			{
				roomObject3 = GetRoomObject(0, apdat_.characters_[27], 0);
				if (roomObject3 != null)
				{
					apdat_.pubObjects_.RemoveElement(roomObject3);
				}
			}
			//見張りとけ
			roomObject3 = GetRoomObject(14);
			if (roomObject3 != null)
			{
				Character chara2 = roomObject3.data_.GetChara();
				if (chara2.state_ == 2 || chara2.id_ != (int)apdat_.save_.ints[91])
				{
					apdat_.pubObjects_.RemoveElement(roomObject3);
				
					for (int num17 = 0; num17 < form.GameForm.SEATTABLE_NPC.Length; num17++)
					{
						for (int num18 = 0; num18 < seatTable_[form.GameForm.SEATTABLE_NPC[num17]].Length; num18++)
						{
							if (seatTable_[form.GameForm.SEATTABLE_NPC[num17]][num18][4] == chara2.id_)
							{
								seatTable_[form.GameForm.SEATTABLE_NPC[num17]][num18][4] = -1;
							}
						}
					}
				}
			}
			//見張り
			if (CheckSeatSpace() && (int)apdat_.save_.ints[91] != -1)
			{
				Character chara3 = apdat_.characters_[(int)apdat_.save_.ints[91]];
				if (chara3.state_ != 2)
				{
					if (CheckSeatSpace() && !ExistRoomObject(14, chara3, 0))
					{
						AddRoomObject(14, new DataPack(chara3), 0, 0, 0, 2, 0, 1, null);
					}
					SetSeatChara(chara3);
				}
			}
			// First build only. Candidates are sitResidents_ ids that no object represents yet.
			// One resident is seated, or one or two when tables 0 and 1 have three or more free
			// chairs. Picks are made without replacement, and the loop stops early when no NPC
			// chair is free.
			if (flag)
			{
				java.util.Vector vector = new java.util.Vector();
				bool[] existResidentList = GetExistResidentList();
				for (int num19 = 0; num19 < apdat_.sitResidents_.Length; num19++)
				{
					int num20 = apdat_.sitResidents_[num19];
					if (existResidentList[num20])
					{
						continue;
					}
					vector.AddElement(new java.lang.JInteger(num20));
				}
				int seatSpace = GetSeatSpace();
				bool flag3 = false;
				int num21 = 1;
				//一人だけだと寂しいから
				if (seatSpace >= 3)
				{
					//50%くらいかなあ／
					num21 += Util.Random(2);
				}
				for (int num22 = 0; num22 < num21 && vector.Size() > 0; num22++)
				{
					int index = Util.Random(vector.Size());
					int num23 = ((java.lang.JInteger)vector.ElementAt(index)).IntValue();
					vector.RemoveElementAt(index);
					if (!CheckSeatSpace())
					{
						break;
					}
					roomObject3 = AddRoomObject(16, new DataPack(apdat_.characters_[num23]), 0, 0, 0, 5, 0, 1, null);
					// present_ is set before SetSeatChara, which reads it to skip picking a drink
					// for this resident.
					if (!flag3 && (int)apdat_.save_.ints[97] != -1)
					{
						roomObject3.present_ = true;
						flag3 = true;
					}
					SetSeatChara(apdat_.characters_[num23]);
				}
			}
			UpdateGuestObject();
			//かわいいねこ。
			if (apdat_.Check(536870912L))
			{
				y = 154;
				num2 = 176;
				Character chara = apdat_.characters_[21];
				roomObject3 = GetRoomObject(13, 0);
				if (roomObject3 == null)
				{
					roomObject3 = AddRoomObject(13, new DataPack(chara), y, num2, 0, 0, 0, 1, null);
				}
				if (apdat_.CheckAcquireDecoration())
				{
					roomObject3.FlagOn(4);
				}
			}
			//女将
			y = 21;
			num2 = 42;
			if (!ExistRoomObject(3, 0))
			{
				AddRoomObject(3, new DataPack(apdat_.characters_[5]), y, num2, 0, 2, 0, 0, null);
			}
			roomObject3 = GetRoomObject(3, 0);
			if (roomObject3 != null && apdat_.Check(64L))
			{
				roomObject3.FlagOn(1);
			}
			// Each PUB_TABLE row holds kind, x, y and one more value. Only kind-1 rows get a table
			// object in objTables_. Every row's chairs sit at the table position plus the
			// PUB_TABLE_CHAIRS offset. The fifth argument is 5 for kind 0 and 2 for kind 1.
			if (flag)
			{
				for (int num24 = 0; num24 < form.GameForm.PUB_TABLE.Length; num24++)
				{
					int num25 = form.GameForm.PUB_TABLE[num24][0];
					y = form.GameForm.PUB_TABLE[num24][1];
					num2 = form.GameForm.PUB_TABLE[num24][2];
					int num26 = form.GameForm.PUB_TABLE[num24][3];
					if (num25 == 1)
					{
						objTables_[num24] = AddRoomObject(2, new DataPack(23), y, num2, 4, num26, 0, null);
					}
					for (int num27 = 0; num27 < form.GameForm.PUB_TABLE_CHAIRS[num24].Length; num27++)
					{
						if (num25 == 0)
						{
							objChairs_[num24][num27] = AddRoomObject(2, new DataPack(23), y + form.GameForm.PUB_TABLE_CHAIRS[num24][num27][0], num2 + form.GameForm.PUB_TABLE_CHAIRS[num24][num27][1], 5, form.GameForm.PUB_TABLE_CHAIRS[num24][num27][2], 0, null);
						}
						else
						{
							objChairs_[num24][num27] = AddRoomObject(2, new DataPack(23), y + form.GameForm.PUB_TABLE_CHAIRS[num24][num27][0], num2 + form.GameForm.PUB_TABLE_CHAIRS[num24][num27][1], 2, form.GameForm.PUB_TABLE_CHAIRS[num24][num27][2], 0, null);
						}
					}
				}
			}
			//住人配置
			for (int num28 = 0; num28 < apdat_.members_.Size(); num28++)
			{
				Character chara4 = (Character)apdat_.members_.ElementAt(num28);
				if (chara4.type_ == 3)
				{
					y = form.GameForm.PLAYER_X;
					num2 = form.GameForm.PLAYER_Y;
					if (!ExistRoomObject(0, chara4, 0))
					{
						AddRoomObject(0, new DataPack(chara4), y, num2, 0, 3, 0, 1, null);
					}
					roomObject3 = GetRoomObject(0, chara4, 0);
					roomObject3.x_ = (float)y;
					roomObject3.y_ = (float)num2;
					roomObject3.seb_ = 10;
				}
				else
				{
					if (!ExistRoomObject(0, chara4, 0))
					{
						AddRoomObject(0, new DataPack(chara4), y, num2, 0, 3, 0, 1, null);
					}
					SetSeatChara(chara4);
				}
			}
			
			// objTables_ shares its index with seatTable_. The frame's units digit is kept and the
			// tens digit shows occupancy: frame 3 becomes 13 when any chair is taken and goes back
			// to 3 when all are empty.
			for (int num29 = 0; num29 < objTables_.Length; num29++)
			{
				if (objTables_[num29] == null)
				{
					continue;
				}
				bool flag4 = false;
				for (int num30 = 0; num30 < seatTable_[num29].Length && !flag4; num30++)
				{
					if (seatTable_[num29][num30][4] != -1)
					{
						flag4 = true;
					}
				}
				if (flag4)
				{
					//飲んでるテーブル
					objTables_[num29].frame_ = 10 + objTables_[num29].frame_ % 10;
				}
				else
				{
					//誰もいないとき
					objTables_[num29].frame_ = objTables_[num29].frame_ % 10;
				}
			}
			// Chairs snap back to table position plus offset on every update. Empty kind-0 chairs
			// move up 1. Empty kind-1 chairs move 6 horizontally and 1 vertically toward the
			// table: offset (10, -4) gives x-6 and y+1.
			for (int num31 = 0; num31 < objChairs_.Length; num31++)
			{
				for (int num32 = 0; num32 < objChairs_[num31].Length; num32++)
				{
					roomObject3 = objChairs_[num31][num32];
					roomObject3.x_ = (float)(GameForm.PUB_TABLE[num31][1] + GameForm.PUB_TABLE_CHAIRS[num31][num32][0]);
					roomObject3.y_ = (float)(GameForm.PUB_TABLE[num31][2] + GameForm.PUB_TABLE_CHAIRS[num31][num32][1]);
					if (seatTable_[num31][num32][4] == -1)
					{
						if (GameForm.PUB_TABLE[num31][0] == 0)
						{
							roomObject3.y_ -= 1f;
						}
						else
						{
							roomObject3.x_ += (float)((GameForm.PUB_TABLE_CHAIRS[num31][num32][0] > 0) ? -6 : 6);
							roomObject3.y_ += (float)((GameForm.PUB_TABLE_CHAIRS[num31][num32][1] > 0) ? -1 : 1);
						}
					}
				}
			}
			//偶然な通行者
			if (!flag)
			{
				int num33 = 50;
				if (passersCount_ == 0)
				{
					num33 = 50;
				}
				else if (passersCount_ == 1)
				{
					num33 = 100;
				}
				else if (passersCount_ == 2)
				{
					num33 = 150;
				}
				else if (passersCount_ == 3)
				{
					num33 = 200;
				}
				else if (passersCount_ == 4)
				{
					num33 = 250;
				}
				else if (passersCount_ >= 5)
				{
					num33 = 300;
				}
				if (Util.Random(num33) == 0)
				{
					bool[] existResidentList2 = GetExistResidentList();
					java.util.Vector vector2 = new java.util.Vector();
					for (int num34 = 0; num34 < apdat_.walkResidents_.Length; num34++)
					{
						int num35 = apdat_.walkResidents_[num34];
						if (existResidentList2[num35])
						{
							continue;
						}
						vector2.AddElement(new java.lang.JInteger(num35));
					}
					// The passer-by starts 20 pixels outside one edge and moves to the opposite
					// edge. It then waits 200 and is removed. passersCount_ grows only when one is
					// actually spawned.
					if (vector2.Size() > 0)
					{
						int num36 = ((java.lang.JInteger)vector2.ElementAt(Util.Random(vector2.Size()))).IntValue();
						roomObject3 = AddRoomObject(15, new DataPack(apdat_.characters_[num36]), 0, 0, 0, 12, 0, 0, null);
						if (Util.Random(2) == 0)
						{
							roomObject3.dir_ = 1;
							roomObject3.x_ = -20f;
							roomObject3.y_ = (float)(form.GameForm.VIEW_H - 115 - 50);
						}
						else
						{
							roomObject3.dir_ = 3;
							roomObject3.x_ = (float)(view_.GetGameWidth() + 20);
							roomObject3.y_ = (float)(form.GameForm.VIEW_H - 122 - 50);
						}
						roomObject3.seb_ = apdat_.GetResidentRotateBody(11, roomObject3.dir_);
						if (roomObject3.dir_ == 1)
						{
							roomObject3.AddCommandMove(view_.GetGameWidth() + 20, int.MaxValue);
						}
						else
						{
							roomObject3.AddCommandMove(-20, int.MaxValue);
						}
						roomObject3.AddCommandWait(200);
						roomObject3.AddCommandRemove();
						passersCount_++;
					}
				}
			}
		}
		/// <summary>
		/// A single 256-entry array is reused and cleared on each call, so the result from one call
		/// is overwritten by the next. It marks the character id of every object whose data pack
		/// type is 3, and ids outside 0–255 are ignored.
		/// </summary>
		public bool[] GetExistResidentList()
		{
			if (residentCheckTable_ == null)
			{
				residentCheckTable_ = new bool[256];
			}
			Util.ArrayInit(residentCheckTable_, false);
			for (int i = 0; i < apdat_.pubObjects_.Size(); i++)
			{
				RoomObject roomObject = (RoomObject)apdat_.pubObjects_.ElementAt(i);
				if (roomObject.data_ != null && roomObject.data_.type_ == 3)
				{
					Character chara = roomObject.data_.GetChara();
					if (0 <= chara.id_ && chara.id_ < residentCheckTable_.Length)
					{
						residentCheckTable_[chara.id_] = true;
					}
				}
			}
			return residentCheckTable_;
		}
		/// <summary>
		/// Characters with talk_ set and motions_[0] equal to 0 are never seated. State-2
		/// characters may use only SEATTABLE_MEMBER tables, and others use SEATTABLE_NPC. A
		/// character sitting at a table it may not use is released first. RemoveSeatChara clears
		/// sitChairIndex_, so the check below lets the search continue.
		/// </summary>
		public void SetSeatChara(Character chara)
		{
			RoomObject roomObject = GetRoomObject(chara, 0);
			if (roomObject == null)
			{
				return;
			}
			if (chara.talk_ != -1 && chara.motions_[0] == 0)
			{
				return;
			}
			int[] array = null;
			if (chara.state_ == 2)
			{
				//会員のひとだけ座れる席
				array = form.GameForm.SEATTABLE_MEMBER;
			}
			else
			{
				array = form.GameForm.SEATTABLE_NPC;
			}
			//自分の席を確認
			int[] array2 = SearchSeatChara(chara);
			if (array2 != null && Util.Search(array, array2[0], 0, -1) == -1)
			{
				//座れないテーブルに着席していた場合解除
				RemoveSeatChara(chara);
			}
			//すでに席をもってた場合
			if (roomObject.sitChairIndex_ != -1)
			{
				return;
			}
			// The chair lists are: vector, every empty chair; vector2, empty chairs facing dir 1
			// or 2; vector3, taken chairs facing dir 1 or 2. A type-14 object uses vector2, or
			// vector3 when vector2 is empty, so it can push someone out.
			java.util.Vector vector = new java.util.Vector();
			java.util.Vector vector2 = new java.util.Vector();
			java.util.Vector vector3 = new java.util.Vector();
			for (int i = 0; i < array.Length; i++)
			{
				int num = array[i];
				for (int j = 0; j < seatTable_[num].Length; j++)
				{
					int[] array3 = seatTable_[num][j];
					if (array3[3] == 2 || array3[3] == 1)
					{
						if (array3[4] == -1)
						{
							vector2.AddElement(new int[]
							{
								num,
								j
							});
						}
						else
						{
							vector3.AddElement(new int[]
							{
								num,
								j
							});
						}
					}
					//誰も座っていない場合
					if (array3[4] == -1)
					{
						vector.AddElement(new int[]
						{
							num,
							j
						});
					}
				}
			}
			if (roomObject != null && roomObject.type_ == 14)
			{
				//もし見張りの座りなら
				vector = vector2;
				if (vector.Size() == 0)
				{
					vector = vector3;
				}
			}
			// Equal weights of 100 give each candidate the same chance. With no candidates,
			// RandomChoice returns -1 and the character stays unseated.
			int[] array4 = new int[vector.Size()];
			Util.ArrayInit(array4, 100);
			int num2 = Util.RandomChoice(array4);
			if (num2 == -1)
			{
				//座れる席なし
				return;
			}
			int[] array7 = (int[])vector.ElementAt(num2);
			int[] array8 = seatTable_[array7[0]][array7[1]];
			if (roomObject != null)
			{
				//もし他のひとが座っている場合追い出し
				int num3 = array8[4];
				if (num3 != -1)
				{
					//先にいるひと
					RemoveSeatChara(apdat_.characters_[num3]);
				}
				roomObject.x_ = (float)array8[0];
				roomObject.y_ = (float)array8[1];
				roomObject.h_ = (float)array8[2];
				roomObject.dir_ = array8[3];
				roomObject.sitTableIndex_ = array7[0];
				roomObject.sitChairIndex_ = array7[1];
				// The new occupant id is written before the displaced character is re-seated. The
				// taken chair is then no longer in that character's empty-chair candidates.
				array8[4] = chara.id_;
				if (chara.talk_ != -1)
				{
					//視線あわせ
					roomObject.seb_ = apdat_.GetResidentRotateBody(3, roomObject.dir_);
				}
				else
				{
					// The body rotation depends on talk_. baseSeb_ keeps a copy of the chosen
					// value.
					roomObject.seb_ = apdat_.GetRotateBody(10, roomObject.dir_);
				}
				roomObject.baseSeb_ = roomObject.seb_;
				if (roomObject.present_)
				{
					//ここにいるひとは飲み物を飲んでいない。
				}
				else
				{
					//どの飲み物を飲んでいるのか
					chara.drink_ = Util.Random(4);
				}
				if (num3 != -1)
				{
					//先にいるひとの席
					SetSeatChara(apdat_.characters_[num3]);
				}
			}
		}
		/// <summary>
		/// Frees the chair in seatTable_ and clears the sit indices of every object recorded at
		/// that chair. A character that is not seated is ignored.
		/// </summary>
		public void RemoveSeatChara(Character chara)
		{
			int[] array = SearchSeatChara(chara);
			if (array != null)
			{
				seatTable_[array[0]][array[1]][4] = -1;
			}
			if (array == null)
			{
				return;
			}

			for (int i = 0; i < apdat_.pubObjects_.Size(); i++)
			{
				RoomObject roomObject = (RoomObject)apdat_.pubObjects_.ElementAt(i);
				if (roomObject.sitTableIndex_ == array[0] && roomObject.sitChairIndex_ == array[1])
				{
					roomObject.sitTableIndex_ = -1;
					roomObject.sitChairIndex_ = -1;
				}
			}
		}
		/// <summary>
		/// Searches tables in order, then chairs, and returns the first chair whose occupant id
		/// matches. The result is the shared searchSeatChara_result array, so its contents must be
		/// used before the next call.
		/// </summary>
		public int[] SearchSeatChara(Character chara)
		{
			for (int i = 0; i < seatTable_.Length; i++)
			{
				for (int j = 0; j < seatTable_[i].Length; j++)
				{
					if (chara.id_ == seatTable_[i][j][4])
					{
						int[] array = form.GameForm.searchSeatChara_result;
						array[0] = i;
						array[1] = j;
						return array;
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Returns true when any chair at any SEATTABLE_NPC table is empty.
		/// </summary>
		public bool CheckSeatSpace()
		{
			for (int i = 0; i < form.GameForm.SEATTABLE_NPC.Length; i++)
			{
				for (int j = 0; j < seatTable_[form.GameForm.SEATTABLE_NPC[i]].Length; j++)
				{
					if (seatTable_[form.GameForm.SEATTABLE_NPC[i]][j][4] == -1)
					{
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Counts empty chairs only at tables 0 and 1, whatever SEATTABLE_NPC lists.
		/// </summary>
		public int GetSeatSpace()
		{
			int num = 0;
			for (int i = 0; i < 2; i++)
			{
				for (int j = 0; j < seatTable_[i].Length; j++)
				{
					if (seatTable_[i][j][4] == -1)
					{
						num++;
					}
				}
			}
			return num;
		}
		public game.@field.Viewport GetViewport()
		{
			return GetViewport(GetSceneType());
		}
		public game.@field.Viewport GetViewport(int scene)
		{
			return viewports_[scene];
		}
		/// <summary>
		/// The returned array is shared: [0, 0, game width, game height].
		/// </summary>
		public int[] GetViewScreen()
		{
			int[] array = form.GameForm.getViewScreen_result;
			array[0] = 0;
			array[1] = 0;
			array[2] = view_.GetGameWidth();
			array[3] = view_.GetGameHeight();
			return array;
		}
		/// <summary>
		/// Converts a world position to a screen position using the current scene's camera. For
		/// example, with the camera x at 100, world x 130 maps to VIEW_X + 30. The result array is
		/// shared between calls.
		/// </summary>
		public int[] GetScreenPosition(int x, int y)
		{
			int[] array = form.GameForm.getScreenPosition_result;
			int sceneType = GetSceneType();
			array[0] = GameForm.VIEW_X - cam_[sceneType][0] + x;
			array[1] = GameForm.VIEW_Y - cam_[sceneType][1] + y;
			return array;
		}
		/// <summary>
		/// thMode_ and thState_ are set before Start(), so the new thread running this form sees
		/// them already in place.
		/// </summary>
		public void ThreadStart(int thMode)
		{
			SetSoftLabel(0, 0, -1, -1);
			thExp_ = null;
			thMode_ = thMode;
			thState_ = 1;
			th_ = new java.lang.JThread(this);
			th_.Start();
		}
	}
}
