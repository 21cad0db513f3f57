/*
 * Interprets compact integer scripts and evaluates the condition scripts that gate them. A script
 * line is an int array whose first element selects an action and whose later elements are
 * operands. ExecuteScript first swaps argument placeholders for values from argi. It then
 * dispatches on the action, changing shared game state such as money, flags, items, characters,
 * shop goods and floors, and pushes forms with Push. GetDelayId and GetScriptChara work back from
 * a script array to the data record that holds it, to pick a speaking character. CheckTermScript
 * tests one condition, or a set that must all hold, with optional negation and min/max bounds.
 */
namespace main
{
	using System;
	using kairo.common.cfg;
	using kairo.unity.form;
	using kairo.unity.ui;
	using kairo.unity.util;
	using java.lang;
	using java.util;
	using data;
	using game;
	using game.room;
	using game.field;
	using system;
	using form;
	
	/// <summary>
	/// ゲームデータのクラス
	/// </summary>
	public partial class AppData : SaveRecorder
	{
		/// <summary>
		/// 指定したスクリプトを実行する
		/// </summary>
		/// <param name="scr">スクリプト</param>
		public FormBase ExecuteScript(int[] scr, bool popup, string args, int[] argi, int[][] script)
		{
			// A null or empty script does nothing and returns null.
			if (scr == null || scr.Length == 0) {
				return null;
			}

			ItemData item;

			FormBase form = null;
			int scrId = scr[0];
			// The substitution works on a copy, so the caller's array, which may be a shared
			// data-table script, keeps its placeholders for later runs.
			int[] oScr = new int[scr.Length];
			JSystem.Arraycopy(scr, 0, oScr, 0, oScr.Length);
			for (int i = 1; i < oScr.Length; i++) {
				// Operands at or below int.MinValue + 99 are placeholders into argi; idx = value -
				// int.MinValue lies in 0..99, so int.MinValue + 2 becomes argi[2]. The loop starts
				// at 1, so the action id itself is never substituted.
				if (oScr[i] <= int.MinValue + 99) {
					int idx = oScr[i] - int.MinValue;
					// The debug dialogs only report a missing argi or an index out of range; the
					// assignment below still runs either way.
					if (Config.DEBUG) {
						if (argi == null) {
							Dialog dlg = new Dialog(0, Language.LT("ｴﾗｰ", string.Empty));
							dlg.SetText(Language.LT("ｽｸﾘﾌﾟﾄの実行に失敗しました。整数引数が指定されていません。(scr=" + oScr [0] + " argi=" + argi + ")", (long)scrId));
							dlg.Show();
						} else if (argi.Length <= idx) {
							Dialog dlg = new Dialog(0, Language.LT("ｴﾗｰ", string.Empty));
							dlg.SetText(Language.LT("スクリプトの実行に失敗しました。整数引数への参照番号が範囲外です。<0>/<1> (scrId=<2>)", idx + "\t" + argi.Length + "\t" + scrId));
							dlg.Show();
						}
					}
					oScr [i] = argi [idx];
				}
			}
			scr = oScr;

			// Operands are read by position; most cases require scr[1], and later operands are
			// optional, guarded by length checks with defaults.
			switch (scrId) {
			case 0:
			{
				// The category defaults to 6 unless a third element is given. The sign of scr[1]
				// selects the call and only the magnitude is passed, so [0,-500] calls
				// SubMoney(500, 6).
				int cate = 6;
				if (2 < scr.Length) {
					cate = scr[2];
				}
				if (scr [1] < 0) {
					SubMoney(-scr [1], cate);
				} else {
					AddMoney(scr [1], cate);
				}
				break;
			}
			case 1:
				// The form comes from ExecEvent and is returned without being pushed here.
				form = ExecEvent(scr [1], args, argi);
				break;
			case 2:
				// Each element from index 2 on is a string-table id; each string gets args
				// substituted, and the results are joined with tabs to replace args. For example,
				// [2,5,10,11] gives args = s10 + "\t" + s11. Cases 3, 5, 24 (from index 3) and 40
				// (from index 1) build args the same way.
				if (2 < scr.Length) {
					String eventName = "";
					for (int i = 2; i < scr.Length; i++) {
						if (i != 2) {
							eventName = eventName + "\t";
						}
						String s = EventData.stringTable_[scr [i]];
						eventName = eventName + StringUtil.Replace(s, args);
					}
					args = eventName;
				}
				form = SubForm.MakeTalkForm((int)scr [1], args);
				Push(form);
				break;
			case 3:
			{
				if (2 < scr.Length) {
					String eventName = "";
					for (int i = 2; i < scr.Length; i++) {
						if (i != 2) {
							eventName = eventName + "\t";
						}
						String s = EventData.stringTable_[scr [i]];
						eventName = eventName + StringUtil.Replace(s, args);
					}
					args = eventName;
				}
				// The talk entry is split on tabs and its first four fields are skipped, so it
				// needs at least four fields. Each remaining field becomes its own dialog, pushed
				// in order; only the last one is returned.
				String[] temp = StringUtil.Split(StringUtil.Replace(talks_[scr [1]], args), "\t");
				String[] talks = new String[temp.Length - 4];
				JSystem.Arraycopy(temp, 4, talks, 0, temp.Length - 4);
				for (int i = 0; i < talks.Length; i++) {
					form = SubForm.MakeDialog(talks[i]);
					Push(form);
				}
				break;
			}
			case 4:
				// Each news item is kept as an [id, args] pair.
				backnumber_.AddElement(new object[]{
					new JInteger(scr [1]), args
				});
				// The mail in the pub (room object 23) shows while news is unread.
				save_.ints[149]++;
				// A news type of 0 pushes an extra NEWS_NAME dialog ahead of the news form, so
				// that dialog is shown in front of it on the stack.
				if (newsTypes_ [scr [1]] == 0) {
					Push(SubForm.MakeDialog(Language.LT(NEWS_NAME, NEWS_NAME)));
				}
				form = SubForm.MakeNews((int)scr [1], args);
				Push(form);
				break;
			case 5:
				if (2 < scr.Length) {
					String eventName = "";
					for (int i = 2; i < scr.Length; i++) {
						if (i != 2) {
							eventName = eventName + "\t";
						}
						String s = EventData.stringTable_[scr [i]];
						eventName = eventName + StringUtil.Replace(s, args);
					}
					args = eventName;
				}
				form = SubForm.MakeEvent(eventMsgs_ [scr [1]], args);
				Push(form);
				break;
			case 7:
				// A third operand of 1 sets waitArg_ on the wait form; any other value leaves it
				// unset.
				form = SubForm.MakeWait(scr [1]);
				if (2 < scr.Length && scr [2] == 1) {
					((SubForm)form).waitArg_ = 1;
				}
				Push(form);
				break;
			case 8:
				{
					// A flag id is a long: scr[1] gives the low bits and the optional scr[2] is
					// shifted left by 31. For example, [8,5,1] gives 5 | (1L << 31) = 2147483653.
					// Case 9 and CheckTermScript category 7 use the same encoding.
					long flag = scr [1];
					if (2 < scr.Length) {
						flag = flag | ((long)scr [2] << 31);
					}
					On(flag);
					break;
				}
			case 9:
				{
					long flag = scr [1];
					if (2 < scr.Length) {
						flag = flag | ((long)scr [2] << 31);
					}
					Off(flag);
					break;
				}
			case 10:
				// When scr[3] == 1, the item is announced with a popup and marked new if unseen
				// (state_ 0); otherwise Find(true) runs, because scrId is always 10 in this
				// branch. Either way one unit of stock is added.
				item = itemData_ [scr [1]];
				if (3 < scr.Length && scr [3] == 1) {
					AddPopupMessage(0, Language.LT("『<co=0,0,200><0></co>』を入手しました", item.name_));
					if (item.state_ == 0) {
						item.new_ = true;
					}
				} else {
					item.Find(scrId == 10);
				}
				item.AddStock(1);
				// Category 8 items also push a TYPE_NEW_LUNCH form that carries the item.
				if (item.category_ == 8) {
					form = new SubForm(SubForm.TYPE_NEW_LUNCH);
					((SubForm)form).itemData_ = item;
					Push(form);
				}
				break;
			case 27:
				{
					int num = 1;
					if (2 < scr.Length) {
						num = (int)scr [2];
					}
					// The id is first unpacked as a pack; when that yields null, it falls back to
					// a plain Item built from itemData_ with the same id.
					DataPack data = UnpackElements(scr [1]);
					if (data == null) {
						data = new DataPack(new Item(itemData_ [scr [1]]));
					}
					// For type 10, num can be any value, but the item is only marked found when
					// num is positive and it is still unseen.
					if (data.type_ == 10) {
						Item d = data.GetItem();
						d.AddStock(num);
						item = d.GetData();
						if (num > 0 && item.state_ == 0) {
							item.Find(true);
						}
					} else if (data.type_ == 0) {
						// On the first pass, one Parts is built from the pack's data, and that
						// same object is passed to AddStockParts num times. A num of 0 or less
						// adds nothing.
						Parts partsData = data.GetParts();
						for (int i = 0; i < num; i++) {
							if (i == 0) {
								partsData = new Parts(partsData.GetData());
							}
							AddStockParts(partsData);
						}
					}
					break;
				}
			case 11:
				characters_ [scr [1]].Find();
				break;
			case 12:
			{
				Quest quest = GetQuest(scr [1]);
				if (quest != null) {
					quest.AcquirePrize();
				}
				break;
			}
			case 13:
			{
				// Recruits the character: it is marked found, employed, given a sortie max of 12,
				// and shown in a TYPE_EMPLOY form.
				Character chara = characters_ [scr [1]];
				chara.Find();
				Employ(chara);

				chara.mercenarySortieMax_ = 12;
				form = new SubForm(SubForm.TYPE_EMPLOY);
				((SubForm)form).chara_ = characters_ [scr [1]];
				if (form != null) {
					Push(form);
				}
			
				// When the form at index 0 is the field form, the recruit is placed at once in the
				// first empty battleTeam_ slot. The loop ends after that slot, or without placing
				// anyone when no default airplane can be made.
				FormBase fb = FormManager.GetInstance().GetForm(0);
				if (fb == frmField_) {
					for (int i = 0; i < battleTeam_.Length; i++) {
						if (battleTeam_[i] != null) {
							continue;
						}
						Airplane plane = chara.MakeDefaultAirplane(false);
						if (plane == null) {
							break;
						}
						AddAirplane(plane);
						chara.plane_ = plane;
						
						battleTeam_[i] = chara;
						Fighter fighter = new Fighter();
						fighter.Init(2, plane, 1, chara, 0, 100, 100, false, 0);
						fighter.SetShapeParts();
						fighter.SetPosition(0f, 0f, 3000f);
						// Every slot in parts group 1 of the new plane is refilled to its use
						// maximum before the unit is readied.
						for (int j = 0; j < plane.parts_[1].Length; j++) {
							if (plane.parts_[1][j] == null) {
								continue;
							}
							plane.parts_[1][j].useNum_ = plane.parts_[1][j].GetUseMax();
						}
				
						FieldUnit unit = new FieldUnit();
						unit.Init(0, fighter);
						frmField_.myGroup_.SetFrontUnit(unit, i);
						unit.Ready();
						statusBox_[i].SetUnit(unit);
						break;
					}
				}
				break;
			}
			case 14:
				questData_ [scr [1]].Find();
				break;
			case 15:
			case 22:
			{
				// Looks for an existing room object: with scr[2], the one whose character id
				// matches it, otherwise the first object in the room.
				RoomObject obj = null;
				RoomObject[] objects = frmGame_.GetRoomObjects((int)scr [1], 0);
				if (2 < scr.Length) {
					int id = (int)scr [2];
					for (int i = 0; i < objects.Length && obj == null; i++) {
						RoomObject ro = objects  [i];
						if (ro.GetChara() != null && ro.GetChara().id_ == id) {
							obj = ro;
						}
					}
				} else if (0 < objects.Length) {
					obj = objects [0];
				}
				// If none exists, an emphasised object is added, carrying the character when
				// scr[2] is given; room 8 with a character also sets that character as guest.
				if (obj == null) {
					DataPack data = null;
					if (2 < scr.Length) {
						data = new DataPack(characters_ [scr [2]]);
					}
					AddRoomObjectEmphasis(0, scr [1], data);
					if (scr [1] == 8 && 2 < scr.Length) {
						SetGuestChara((int)scr[2], true);
					}
				}  else {
					// For an existing object, case 15 sets its flag 4 and case 22 removes it from
					// pubObjects_.
					if (scrId == 15) {
						obj.FlagOn(4);
					} else {
						pubObjects_.RemoveElement(obj);
					}
					break;  //ｶﾌﾞﾚてもｲｲのでぬける
				}
				break;
			}
			case 16: //★昇進時
			{
				// The step defaults to 1. The form reads save_.ints[24] and that value plus the
				// step before RankUp is called.
				int value = 1;
				if (1 < scr.Length) {
					value = scr [1];
				}
				form = new SubForm(SubForm.TYPE_RANKUP);
				((SubForm)form).value1_ = (int)save_.ints[24];
				((SubForm)form).value2_ = (int)save_.ints[24] + value;
				Push(form);
				RankUp(value);
				break;
			}
			case 17:
				// Stamina is set to its maximum.
				save_.ints[25] = (SecureInt)GetStaminaMax();
				save_.lngs[3] = (SecureLong)GetTimeMillis(); /* 経過時間を0にする */
				// Event 166 runs for [17] or [17,1]; any other scr[1], such as [17,0], skips it.
				if (scr.Length == 1 || scr [1] == 1) {
					ExecEvent(166);
				}
				break;
			case 18:
				// Only an area still in state 0 is found and announced; otherwise nothing happens.
				if (areaData_ [scr [1]].state_ == 0) {
					areaData_ [scr [1]].Find(popup);
					form = new SubForm(SubForm.TYPE_NEW_FIELD);
					((SubForm)form).area_ = areaData_ [scr [1]];
					Push(form);
				}
				break;
			case 19:
				if (stageData_ [scr [1]].state_ == 0) {
					stageData_ [scr [1]].ChangeState(1);
					if (popup) {
						AddPopupMessage(0, MyFormBase.LT("探検先『<co=60,100,200><0></co>』が追加", stageData_ [scr [1]].name_));
					}
				}
				break;
			case 20:
			{
				// scr[1] packs category*1000 + data id. For example, 1023 gives category 1 (parts)
				// and id 23. scr[2] is the quantity, defaulting to 1. For parts, scr[3] overrides
				// the random attribute; quality is randomized after it.
				int category = scr [1] / 1000;
				int dataid = scr [1] % 1000;
				int num = 1;
				if (2 < scr.Length) {
					num = scr [2];
				}
				if (category == 0) {
					Item item2 = new Item(itemData_ [dataid]);
					item2.SetRandomQuality(0);
					AddShopGoods(new DataPack(item2), num);
				} else if (category == 1) {
					Parts partsData = new Parts();
					partsData.Init(partsData_ [dataid]);
					partsData.SetRandomAttribute();
					if (3 < scr.Length) {
						partsData.attribute_ = scr [3];
					}
					partsData.SetRandomQuality();
					AddShopGoods(new DataPack(partsData), num);
				} else if (category == 2) {
					AddShopGoods(new DataPack(airplaneData_ [dataid]), num);
				}
				break;
			}
			case 21:
			{
				// Uses the same category*1000 + id packing as case 20, and acts only on records
				// still in state 0.
				int category = scr [1] / 1000;
				int dataid = scr [1] % 1000;
				if (category == 0 && itemData_[dataid].state_ == 0) {
					itemData_ [dataid].Find(popup);
					itemData_ [dataid].StartShopSale(popup);
				} else if (category == 1 && partsData_[dataid].state_ == 0) {
					partsData_ [dataid].Find(popup);
					partsData_ [dataid].StartShopSale(popup);
				} else if (category == 2 && airplaneData_[dataid].state_ == 0) {
					airplaneData_ [dataid].Find(popup);
					airplaneData_ [dataid].StartShopSale(popup);
				}
				break;
			}
			case 23:
			{
				FloorData floorData = floorData_ [scr [1]];
				int num = 1;
				if (2 < scr.Length) {
					num = (int)scr [2];
				}
				// The floor is built at once when Check(8) holds on an unseen floor, or when
				// scr[3] == 1 forces it. One unit of num goes to that build.
				if ((floorData.Check(8) && floorData.state_ == 0) || (3 < scr.Length && scr [3] == 1)) {
					hangar_.ExpandFloor();
					hangar_.BuildFloor((int)scr [1], null, true, 0);
					num--;
				} else if (floorData.state_ == 0) {
					form = new SubForm(SubForm.TYPE_ADD_FLOOR);
					((SubForm)form).floorData_ = floorData;
				} else {
					form = new SubForm(SubForm.TYPE_NEW_FLOOR);
					((SubForm)form).floorData_ = floorData;
				}
				if (floorData.state_ == 0) {
					floorData.Find(popup);
				}
				// Unique floors add the rest of num to haveNum_. For example, [23,5,3] with an
				// immediate build adds 2.
				if (floorData.IsUnique()) {
					floorData.haveNum_ += num;
				}
				if (form != null) {
					Push(form);
				}
				break;
			}
			case 24:
			{
				// The dialog id comes from scr[2]; an absent value or -1 becomes 8001.
				int dialogId = -1;
				if (2 < scr.Length) {
					dialogId = (int)scr [2];
				}
				if (dialogId == -1) {
					dialogId = 8001;
				}
				if (3 < scr.Length) {
					String eventName = "";
					for (var i = 3; i < scr.Length; i++) {
						if (i != 3) {
							eventName = eventName + "\t";
						}
						String s = EventData.stringTable_[scr [i]];
						eventName = eventName + StringUtil.Replace(s, args);
					}
					args = eventName;
				}
				// Only the first talk field after the four skipped ones is shown, as a yes/no
				// dialog.
				String[] temp = StringUtil.Split(StringUtil.Replace(talks_[scr [1]], args), "\t");
				String[] talks = new String[temp.Length - 4];
				JSystem.Arraycopy(temp, 4, talks, 0, temp.Length - 4);
				SubForm f = (SubForm)SubForm.MakeDialog(talks [0], Language.LT("はい\tいいえ", string.Empty));
				f.dialogId_ = dialogId;
				// When the form at index 0 has id 2, 3 or 4, the dialog is also stored in its
				// dialog_.
				FormBase fb = FormManager.GetInstance().GetForm(0);
				if (fb.GetId() == 4 || fb.GetId() == 3 || fb.GetId() == 2) {
					((MyFormBase)fb).dialog_ = f;
				}
				form = f;
				Push(form);
				break;	
			}
		case 25:
		{
			// Calls ChangeResult(2) only on a form with id 4 (battle) or 3 (field); any other form
			// is left unchanged.
			FormBase act = FormManager.GetInstance().GetForm(0);
			if (act.GetId() == 4) {
				((BattleForm)act).ChangeResult(2);
			} else if (act.GetId() == 3) {
				((FieldForm)act).ChangeResult(2);
			}
			break;
		}
		case 26:
		{
			// The level is raised before the form is built, so the form shows the new level. The
			// guild rank/technology update starts afterwards.
			TechnologyData technology = technologyData_ [scr [1]];
			technology.level_++;
			form = new SubForm(SubForm.TYPE_TECHNOLOGY_LVUP);
			((SubForm)form).technology_ = technology;
			Push(form);
			StartUpdateGuildRankOrTechnology();
			break;
		}
		case 28:			
			// Adds the gap between maximum and current stamina; this is negative when the stored
			// stamina is above the maximum.
			AddStamina(GetStaminaMax() - (int)save_.ints[25]);
			break;
		case 29:
			// Restores energy to maximum for every non-null character.
			for (int i = 0; i < characters_.Length; i++) {
				Character chara = characters_ [i];
				if (chara != null) {
					chara.energy_ = chara.GetEnergyMax();
				}
			}
			break;
		case 30:
			AddPoint(scr [1]);
			break;
		case 31:
		{
			int kind = 4;
			if (2 < scr.Length) {
				kind = (int)scr [2];
			}
			// The medal kind defaults to 4 when no third operand is given.
			AddMedal((int)scr [1], kind, new int[0]);
			break;
		}
		case 32:
			item = itemData_ [scr [1]];
			ExecEvent(315, item.name_, new int[]{item.id_});
			break;
		case 33:
		{
			TrainingData training = trainingData_ [scr [1]];
			training.Find();
			form = new SubForm(SubForm.TYPE_NEW_TRAINING);
			((SubForm)form).training_ = training;
			Push(form);
			break;
		}
		case 34:
		case 38:
		case 47:
		case 43:
		{
			int dataid = (int)scr [1];
			if (scrId == 47){
				// Case 47 uses an operand picked with Util.Random(scr.Length - 1); the offset of
				// one keeps scr[0] out of the choice.
				dataid = (int)scr [1 + Util.Random(scr.Length - 1)];
			}
			DataPack data = UnpackElements(dataid);
			// Pack types 2 and 5 are airplanes: the airplane is registered, added and shown; every
			// other type goes to a gift-style form chosen by the action id.
			if (data.type_ == 2 || data.type_ == 5) {
				Airplane plane = data.GetPlane();
				plane.GetData().SetAcquire();
				plane.Regist();
				AddAirplane(plane);
				form = new SubForm(22);
				((SubForm)form).airplane_ = plane;
				Push(form);
			} else {
				SubForm sub = null;
				if (scrId == 34) {
					sub = new SubForm(SubForm.TYPE_GIFT);
				} else if (scrId == 43) {
					sub = new SubForm(SubForm.TYPE_WAIRO_GIFT);
				} else if (scrId == 38) {
					sub = new SubForm(SubForm.TYPE_PHOTO_BONUS);
				} else if (scrId == 47) {
					sub = new SubForm(SubForm.TYPE_GIFT);
				}
				// data_ is unpacked again, so the form gets its own pack separate from data.
				sub.data_ = UnpackElements(dataid);
				// Case 47 always takes its character from GetScriptChara. The others take an
				// option from scr[2] and a character from scr[3], falling back to GetScriptChara.
				if (scrId == 47) {
					sub.chara_ = GetScriptChara(scr, script);
				} else {
					if (2 < scr.Length) {
						sub.data_.SetOption(scr [2]);
					}
					if (3 < scr.Length) {
						sub.chara_ = characters_ [ scr [3] ];
					} else {
						sub.chara_ = GetScriptChara(scr, script);
					}
				}
				form = sub;
				Push(form);
			}
			break;
		}
		case 35:
		{
			DecorationData dData = decorationData_ [scr [1]];
			// acquireOk_ is set true on both branches; scr[2] == 0 only suppresses the acquisition
			// form.
			if (dData.state_ == 0) {
				dData.ChangeState(1);
			}
			if (2 < scr.Length && scr [2] == 0) {
				dData.acquireOk_ = true;
			} else {
				dData.acquireOk_ = true;
				form = new SubForm(SubForm.TYPE_ACQUIRE_DECORATION);
				((SubForm)form).decoration_ = dData;
				Push(form);
			}
			break;
		}
		case 36:
			form = new SubForm(SubForm.TYPE_RATING_UP);
			Push(form);
			break;
		case 37:
			SetGuestChara((int)scr [1], true);
			// The guest is always set; the TYPE_GUEST form appears only when scr[2] == 1.
			if (2 < scr.Length && scr [2] == 1) {
				form = new SubForm(SubForm.TYPE_GUEST);
				((SubForm)form).chara_ = characters_ [scr [1]];
				Push(form);
			}
			break;
		case 39:
		{
			ResidentTalkData residentTalk = residentTalkData_ [scr [1]];
			residentTalk.Find();
			break;
		}
		case 44:
			// With scr[2] == 1, the guide is skipped once touchGuide_[id][1] is nonzero, so it
			// shows only the first time.
			if (2 < scr.Length && scr [2] == 1 && touchGuide_ [scr [1]][1] != 0) {
				break;
			}
			SetTouchGuide((int)scr [1]);
			break;
		case 45:
		{
			// MakeInstallDialog may return null, in which case nothing is pushed and null is
			// returned.
			SubForm f = SubForm.MakeInstallDialog(EventData.stringTable_ [scr [1]], EventData.stringTable_ [scr [2]]);
			if (f != null) {
				form = f;
				Push(form);
			}
			break;
		}
		case 40:
			{
				// GetDelayId tells which record owns this script. id = tyId % 1000 and cate = tyId
				// / 10000 * 10000; for example, 10012 gives cate 10000 and id 12. Only a
				// character's execs script (cate 10000) supplies talk text here.
				int tyId = GetDelayId(script);
				int id = tyId % 1000;
				int cate = tyId / 10000 * 10000;
				int talkId = tyId % 10000 / 1000;
				int si = 1;
				String talks1 = null;
				String[] talks1_array = null;

				int chara = -1;
				if (cate == 10000) {
					chara = characters_ [id].execTalkChara_;
					talks1_array = characters_ [id].execTalkText_;
					// An execTalkChara_ of -1 makes the owning character the speaker.
					if (chara == -1) {
						chara = id;
					}
				}

				if (si < scr.Length) {
					String ExName = "";
					for (int i = si; i < scr.Length; i++) {
						if (i != si) {
							ExName = ExName + "\t";
						}
						String s = EventData.stringTable_ [scr [i]];
						ExName = ExName + StringUtil.Replace(s, args);
					}
					args = ExName;
				}

				// Without talk text, nothing is pushed and null is returned; PRINT builds also log
				// the id.
				if (talks1 != null) {
					form = SubForm.MakeTalkForm(talks1, args);
				} else if (talks1_array != null) {
					form = SubForm.MakeTalkForm(chara, talks1_array, args);
				} else {
					if (Config.PRINT) Log.Info("特殊会話の実行に失敗:" + tyId + " が見つからない", null);
				}
				if (form != null) {
					Push(form);
				}
				break;
			}

		case 41:
		{
			// scr[1] is the speaker and scr[2] is the string-table id of the text.
			String eventName = StringUtil.Replace(EventData.stringTable_ [scr [2]], args);
			form = SubForm.MakeTalkForm((int)scr [1], eventName, null);
			if (form != null) {
				Push(form);
			}
			break;
		}
		case 46:
		{
			// The level cap only ever rises: with a cap of 30, [46,25] leaves it at 30.
			if ((int)save_.ints[SAVEI_LEVELCAP] < scr[1]) {
				save_.ints[SAVEI_LEVELCAP] = (SecureInt)scr[1];
			}
			break;
		}
		case 42:
            // Subcommand 0 initializes the plane from the first airplane data whose rare_ is 1.
            if (scr[1] == 0) {
                Airplane plane = new Airplane();
                for (int i = 0; i < airplaneData_.Length; i++) {
                    AirplaneData planeData = airplaneData_[i];
                    if (planeData != null && planeData.rare_ == 1) {
                        plane.Init(airplaneData_[i]);
                        break;
                    }
                }
                plane.Regist();
                AddAirplane(plane);
                form = new RunwayForm(0);
                ((RunwayForm)form).airplane_ = plane;
                Push(form);
            } else if (scr[1] == 2) {
                Airplane plane = new Airplane();
                // Subcommand 2 uses the airplane data index stored in save_.ints[31].
                plane.Init(airplaneData_[(int)save_.ints[31]]);
                plane.Regist();
                AddAirplane(plane);
                plane.GetData().SetAcquire();
                form = new RunwayForm(0);
                ((RunwayForm)form).airplane_ = plane;
                Push(form);
            } else if (scr[1] == 3) {
                form = new SubForm(SubForm.TYPE_TEAM_REGIST);
                Push(form);
            } else if (scr[1] == 4) {
                // Each plane's durability percentage is captured before FLAG_DURABILITY_UP is
                // turned on, because GetDurabilityMax(true) depends on the flags.
                int[] rate = new int[airplanes_.Size()];
                for (int i = 0; i < airplanes_.Size(); i++) {
                    Airplane plane = (Airplane) airplanes_.ElementAt(i);
                    rate[i] = plane.durability_ * 100 / plane.GetDurabilityMax(true);
                }
                On(FLAG_DURABILITY_UP);
                // The max rises to at least 30% of the base value, and durability goes back to the
                // same percentage without ever dropping and capped at the new max. For example,
                // 50/100 with a new max of 130 becomes 65. Integer division truncates.
                for (int i = 0; i < airplanes_.Size(); i++) {
                    Airplane plane = (Airplane) airplanes_.ElementAt(i);
                    plane.durabilityMax_ = Math.Max(plane.durabilityMax_, plane.GetDurabilityMax(false) * 30 / 100);
                    plane.durability_ = Math.Max(rate[i] * plane.GetDurabilityMax(true) / 100, plane.durability_);
                    plane.durability_ = Math.Min(plane.durability_, plane.GetDurabilityMax(true));
                }
            } else if (scr[1] == 5) {
                form = new SubForm(210);
                Push(form);
            } else if (scr[1] == 6) {
                Push(new SubForm(SubForm.TYPE_MEDAL_SHOP));
            }
            break;
		}
		// When several forms are pushed, only the last assigned one is returned.
		return form;
		}

		/// <summary>
		/// 特殊会話の話者を取得する
		/// </summary>
		/// <param name="scr">スクリプト</param>
		public Character GetScriptChara(int[] scr, int[][] script)
		{
			// Finds who speaks for a script line: the owning character for character scripts, the
			// last speaker seen before the matching line in event, quest or campaign scripts, else
			// save_.ints[6].
			Character chara = null;
			int tyId = GetDelayId(script);
			if (tyId != -1) {
				int id = tyId % 1000;
				int cate = tyId / 10000 * 10000;
				// Scans lines in order up to the first one equal in content to scr. Each talk line
				// (action 2) whose talk text starts with a character index updates the speaker; -1
				// there means save_.ints[6].
				if (cate == 0) {
					for (int i = 0; i < script.Length; i++) {
						if (script [i][0] == 2) {
							String[] t = StringUtil.Split(talks_ [script [i][1]], "\t");
							int n = JInteger.ParseInt(t [0]);
							if (n == -1) {
								n = (int)save_.ints[6];
							}
							if (n != -1) {
								chara = characters_ [n];
							}
						}
						
						bool ok = (script [i].Length == scr.Length);
						if (ok) {
							for (int j = 0; j < scr.Length; j++) {
								if (script [i][j] != scr [j]) {
									ok = false;
								}
							}
						}
						if (ok) {
							break;
						}
					}
				}
				// cate is rounded to ten-thousands, so every quest slot (50000–57999) and every
				// campaign slot (60000–63999) lands here. In these, action-41 lines name their
				// speaker in operand 1.
				if (cate == 50000 || cate == 60000) {
					for (int i = 0; i < script.Length; i++) {
						if (script [i][0] == 2) {
							String[] t = StringUtil.Split(talks_ [script [i][1]], "\t");
							int n = JInteger.ParseInt(t [0]);
							if (n == -1) {
								n = (int)save_.ints[6];
							}
							if (n != -1) {
								chara = characters_ [n];
							}
						}
						if (script [i][0] == 41) {
							int n = script [i][1];
							if (n == -1) {
								n = (int)save_.ints[6];
							}
							if (n != -1) {
								chara = characters_ [n];
							}
						}

						bool ok = (script [i].Length == scr.Length);
						if (ok) {
							for (int j = 0; j < scr.Length; j++) {
								if (script [i][j] != scr [j]) {
									ok = false;
								}
							}
						}
						if (ok) {
							break;
						}
					}
				}
				if (cate == 10000) {
					chara = characters_ [id];
				}
			}
			// Falls back to save_.ints[6] when no speaker was found and that value is not -1;
			// otherwise null is returned.
			if (chara == null && (int)save_.ints[6] != -1) {
				chara = characters_ [(int)save_.ints[6]];
			}
			return chara;
		}

		/// <summary>
		/// 条件スクリプトの検査
		/// </summary>
		/// <param name="terms">条件スクリプト</param>
		/// <returns>結果</returns>
		public bool CheckTermScript(int[][] terms)
		{
			// A null set passes, an empty set passes, and otherwise every condition must pass;
			// checking stops at the first failure.
			bool b = true;

			if (terms == null) {
				return true;
			}

			for (int i = 0; i < terms.Length; i++) {
				b = CheckTermScript(terms [i]);
				if (!b)
					break;
			}
			return b;
		}

		/// <summary>
		/// 条件スクリプトの検査
		/// </summary>
		/// <param name="terms">条件スクリプト</param>
		/// <returns>結果</returns>
		public bool CheckTermScript(int[] terms)
		{
			// Layout: a[0] == 1 negates the result, a[1] is the category, and its operands start
			// at a[2]. Any elements left after them are a minimum and an optional maximum for val.
			long val = 0;

			bool mi = false;

			Character chara;
			int[] a = terms;
			int cate = a [1];
			int ai = 2;
			bool b = true;
			switch (cate) {
			// Category 0 always fails, so negated it always passes. Categories 3 to 5 compare the
			// stored counters plus one.
			case 0:
				b = false;
				break;
			case 1:
				val = (long)save_.lngs[1];
				break;
			case 2:
				b = CheckAlreadyEvent(a [ai++]);
				break;
			case 3:
				val = (int)save_.ints[0] + 1;
				break;
			case 4:
				val = (int)save_.ints[1] + 1;
				break;
			case 5:
				val = (int)save_.ints[2] + 1;
				break;
			case 6:
				val = GetHour();
				break;
			case 7:
				{
					long flag = a [ai++];
					if (ai < a.Length) {
						flag = flag | ((long)a [ai++] << 31);
					}
					b = Check(flag);
					break;
				}
			case 8:
				b = characters_ [a [ai++]].state_ == 1;
				break;
			case 9:
				// The date packs fields as date / 10^7, (date % 10^7) / 10^5, one digit at 10^4,
				// two at 100 and two at 1. Only nonzero fields add the matching current value, at
				// the same scale, into dis. The test passes when date <= dis. For example, 300000
				// compares against (save_.ints[1] + 1) * 100000 alone.
				int date = a [ai++];
				int mon = date / 10000000;
				int day = date % 10000000 / 100000;
				int hh = date % 100000 / 10000;
				int mm = date % 10000 / 100;
				int ss = date % 100;
				int dis = 0;
				int nhh = (int)save_.ints[3] / TIME_HOUR;
				int nss = (int)save_.ints[3] % TIME_HOUR / 60;
				if (ss != 0) {
					dis += nss;
				}
				if (mm != 0) {
					dis += nhh * 100;
				}
				if (hh != 0) {
					dis += ((int)save_.ints[2] + 1) * 10000;
				}
				if (day != 0) {
					dis += ((int)save_.ints[1] + 1) * 100000;
				}
				if (mon != 0) {
					dis += ((int)save_.ints[0] + 1) * 10000000;
				}
				b = date <= dis;
				break;
			case 10:
				val = (int)save_.ints[24];
				break;
			case 11:
				b = questData_ [a [ai++]].state_ == 3;
				break;
			case 12:
				b = areaData_ [a [ai++]].state_ == 2;
				break;
			case 13:
				b = stageData_ [a [ai++]].state_ == 2;
				break;
			case 14:
				b = areaData_ [a [ai++]].state_ != 0;
				break;
			case 15:
				b = stageData_ [a [ai++]].state_ != 0;
				break;
			case 16:
				val = itemData_ [a [ai++]].GetStock();
				// With no bound operands, at least one unit in stock is required; with bounds, the
				// stock count is range-checked.
				if (ai >= a.Length) {
					b = val >= 1;
				}
				break;
			case 17:
				val = technologyData_ [a [ai++]].level_;
				break;
			case 18:
				val = hangar_.GetFloorNum(a [ai++], true);
				mi = true;
				break;
			case 19:
				val = (int)save_.ints[84];
				break;
			case 20:
				val = decorationData_ [a [ai++]].acquireRank_;
				break;
			case 21:
				val = (int)save_.ints[93];
				break;
			case 22:
				val = (int)save_.ints[57];
				break;
			case 23:
				break;
			case 24:
				// Requires the service argument at index a[2] to equal a[3]; any bounds then start
				// at a[4].
				KairoService service = KairoService.GetInstance();
				val = service.GetArgumentInt(a [ai++]);
				b = val == a [ai++];
				break;
			case 25:
				val = 1;
				// Highest level among members and pupils of type 3 or 4, never below 1.
				for (int i = 0; i < members_.Size(); i++) {
					chara = (Character)members_.ElementAt(i);
					if (chara.type_ == 3 || chara.type_ == 4) {
						if (chara.level_ > val) {
							val = chara.level_;
						}
					}
				}
				for (int j = 0; j < pupilList_.Size(); j++) {
					chara = (Character)pupilList_.ElementAt(j);
					if (chara.type_ == 3 || chara.type_ == 4) {
						if (chara.level_ > val) {
							val = chara.level_;
						}
					}
				}
				break;
			}

			// Bounds apply only while b is true. val must be >= a[ai] and, when a next element
			// exists, <= it. For example, [0,10,5,20] passes for values 5 through 20.
			if (b && ai < a.Length) {
				b = a [ai] <= val && (a.Length <= ai + 1 || !(val > a [ai + 1]));
			}
			if (a [0] == 1) {
				b = !b;
			}
			if (!b) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// スクリプトから遅延値を取得する
		/// </summary>
		/// <param name="script">スクリプト</param>
		/// <returns>遅延値（該当なしは-1）</returns>
		public int GetDelayId(int[][] script)
		{
			// Matches by reference, not by content, so only the exact array stored on a record is
			// found. The first match in scan order wins, returning base + index; the base encodes
			// the record kind and script slot. For example, questData_[7].bossScript_ gives 54007.
			// Decoding with % 1000 only recovers indices below 1000.
			for (int i = 0; i < eventData_.Length; i++) {
				if (eventData_ [i] != null && script == eventData_ [i].execsScript_) {
					return 0 + i;
				}
			}
			for (int i = 0; i < characters_.Length; i++) {
				if (characters_ [i] != null && script == characters_ [i].execsScript_) {
					return 10000 + i;
				}
			}
			for (int i = 0; i < itemData_.Length; i++) {
				if (itemData_ [i] != null && script == itemData_ [i].findsScript_) {
					return 20000 + i;
				}
				if (itemData_ [i] != null && script == itemData_ [i].getScript_) {
					return 21000 + i;
				}
				if (itemData_[i] != null && script == itemData_[i].execsScript_) {
					return 22000 + i;
				}
			}
			for (int i = 0; i < jobData_.Length; i++) {
				if (jobData_ [i] != null && script == jobData_ [i].findsScript_) {
					return 30000 + i;
				}
			}
			for (int i = 0; i < mapEventData_.Length; i++) {
				if (mapEventData_ [i] != null && script == mapEventData_ [i].execsScript_) {
					return 40000 + i;
				}
				if (mapEventData_ [i] != null && script == mapEventData_ [i].successScript_) {
					return 41000 + i;
				}
				if (mapEventData_ [i] != null && script == mapEventData_ [i].failureScript_) {
					return 42000 + i;
				}
				if (mapEventData_ [i] != null && script == mapEventData_ [i].battleScript_) {
					return 43000 + i;
				}
				if (mapEventData_ [i] != null && script == mapEventData_ [i].winScript_) {
					return 44000 + i;
				}
				if (mapEventData_ [i] != null && script == mapEventData_ [i].loseScript_) {
					return 45000 + i;
				}
			}
			for (int i = 0; i < questData_.Length; i++) {
				if (questData_ [i] != null && script == questData_ [i].findsScript_) {
					return 50000 + i;
				}
				if (questData_ [i] != null && script == questData_ [i].execsScript_) {
					return 51000 + i;
				}
				if (questData_ [i] != null && script == questData_ [i].successScript_) {
					return 52000 + i;
				}
				if (questData_ [i] != null && script == questData_ [i].failureScript_) {
					return 53000 + i;
				}
				if (questData_ [i] != null && script == questData_ [i].bossScript_) {
					return 54000 + i;
				}
				if (questData_ [i] != null && script == questData_ [i].bossWinScript_) {
					return 55000 + i;
				}
				if (questData_ [i] != null && script == questData_ [i].bossLoseScript_) {
					return 56000 + i;
				}
				if (questData_ [i] != null && script == questData_ [i].goalScript_) {
					return 57000 + i;
				}
			}
			for (int i = 0; i < campaignData_.Length; i++) {
				if (campaignData_ [i] != null && script == campaignData_ [i].successFirstScript_) {
					return 60000 + i;
				}
				if (campaignData_ [i] != null && script == campaignData_ [i].successNormalScript_) {
					return 61000 + i;
				}
				if (campaignData_ [i] != null && script == campaignData_ [i].failureFirstScript_) {
					return 62000 + i;
				}
				if (campaignData_ [i] != null && script == campaignData_ [i].failureNormalScript_) {
					return 63000 + i;
				}
			}
			// -1 means no record holds this array; callers treat that as having no owner.
			return -1;
		}
	}
}
