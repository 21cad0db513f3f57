/*
 * Part of the AppData class that gathers game-wide helpers over saved state. It holds a staged,
 * resumable scan that calls Find on airplanes, parts, items and quests whose appear terms are met;
 * quest creation with posting windows and client picking; mercenary and helper usage logs; emblem,
 * compatibility and enchant drawing; and the aura gauge. The aura gauge lives in save_.ints: slot
 * 59 is the fill, slot 60 a pending amount, slot 61 a step counter that delays the transfer while
 * negative, and slot 62 the id of a favored character. AddAuraGauge only queues an amount into
 * slot 60, and UpdateAuraGauge moves it into the fill one step per call, or all at once with
 * flush. Most lookups scan a Vector and return the first match, or -1 or null.
 */
using System;
using kairo.common.cfg;
using kairo.unity.form;
using kairo.unity.ui;
using kairo.unity.util;
using game;
using game.room;
using form;
using data;
using system.friend;
using system.friend.ui;
using java.util;
using java.lang;


namespace main
{
	/// <summary>
	/// ゲームのグローバル変数クラス。
	/// </summary>
	public partial class AppData : SaveRecorder
	{
		/// <summary>
		/// ルームオブジェクトの強調内容を調べます。
		/// </summary>
		public int SearchRoomObjectEmphasis(RoomObject obj)
		{
			// Forwards the object's scene, type and data to the overload below.
			return SearchRoomObjectEmphasis(obj.scene_, obj.type_, obj.data_);
		}
		/// <summary>
		/// ルームオブジェクトの強調内容を調べます。
		/// </summary>
		public int SearchRoomObjectEmphasis(int scene, int type, DataPack data)
		{
			// Each entry is an object[] holding a boxed scene, a boxed type and a DataPack; the
			// result is the index of the first entry matching all three, with DataPack.Equals used
			// for the data, or -1 when none matches.
			for (int i=0; i < roomObjectEmphasis_.Size(); i++)
			{
				object[] val=(object[])roomObjectEmphasis_.ElementAt(i);
				if (scene == ((JInteger)val[0]).IntValue() &&
					type == ((JInteger)val[1]).IntValue() &&
						DataPack.Equals(data, (DataPack)val[2]))
				{
					return i;
				}
			}
			return -1;
		}
		/// <summary>
		/// ギルドランク、研究項目の検索アルゴリズムをリセットし、即時検索をします。
		/// </summary>
		public void StartUpdateGuildRankOrTechnology()
		{
			// Setting stage 0 makes the next pass start again from airplanes; at -1
			// UpdateGuildRankOrTechnology returns at once.
			save_.ints[49]=0;
			UpdateGuildRankOrTechnology();
		}
		/// <summary>
		/// ギルドランク、研究項目の検索ロジックを更新します。
		/// </summary>
		public void UpdateGuildRankOrTechnology()
		{
			// save_.ints[49] is a stage counter: 0 airplanes, 1 parts, 2 items, 3 quests, 4 done,
			// -1 idle. Because it sits in save data, a pass stopped part way resumes at the same
			// stage on a later call.
			if (save_.ints[49] == -1)
			{
				return;
			}
			if (save_.ints[49] == 0)
			{
				// The stage checks are not exclusive, so after this loop sets stage 1 the parts
				// loop runs in the same call; one call can go from 0 through 3 unless the quest
				// stage stops early.
				for (int i=0; i < airplaneData_.Length; i++)
				{
					AirplaneData val=airplaneData_[i];
					// Only entries in state 0 with the appear flag set are tested, and each Find
					// is wrapped so one failing entry does not stop the scan.
					if (val == null || val.state_ != 0 || !val.isAppearTerm_)
					{
						continue;
					}
					if (val.CheckAppearTerm())
					{
						try
						{
							val.Find(true);
						}
						catch (System.Exception)
						{
						}
					}
				}
				save_.ints[49]=1;
			}
			if (save_.ints[49] == 1)
			{
				for (int j=0; j < partsData_.Length; j++)
				{
					PartsData val2=partsData_[j];
					// Parts must also pass CheckAcquirePossible before their appear term is
					// checked.
					if (val2 == null || val2.state_ != 0 || !val2.isAppearTerm_ ||
						!val2.CheckAcquirePossible())
					{
						continue;
					}
					if (val2.CheckAppearTerm())
					{
						try
						{
							val2.Find(true);
						}
						catch (System.Exception)
						{
						}
					}
				}
				save_.ints[49]=2;
			}
			if (save_.ints[49] == 2)
			{
				for (int k=0; k < itemData_.Length; k++)
				{
					ItemData val3=itemData_[k];
					if (val3 == null || val3.state_ != 0 || !val3.isAppearTerm_)
					{
						continue;
					}
					if (val3.CheckAppearTerm())
					{
						try
						{
							val3.Find(true);
						}
						catch (System.Exception)
						{
						}
					}
				}
				save_.ints[49]=3;
			}
			if (save_.ints[49] == 3)
			{
				for (int l=0; l < questData_.Length; l++)
				{
					QuestData val4=questData_[l];
					if (val4 == null || val4.state_ != 0 || !val4.isAppearTerm_)
					{
						continue;
					}
					if (val4.CheckAppearTerm())
					{
						// A quest is not found while popup messages or popup scripts are queued;
						// the method returns with the stage still 3, so a later call runs the
						// quest loop again from index 0.
						if (popupMessages_.Size() > 0 ||
							popupScriptBuffer_.Size() > 0)
						{
							return;
						}
						try
						{
							val4.Find(true);
						}
						catch (System.Exception)
						{
						}
					}
				}
				// Returning here means stage 4 is turned into -1 only on the next call.
				save_.ints[49]=4;
				return;
			}
			if (save_.ints[49] == 4)
			{
				save_.ints[49]=-1;
			}
		}
		/// <summary>
		/// 機体のパイロット向き幅描画MC
		/// </summary>
		public void DrawWideAreaCompati(Graphics g, int x, int y, Airplane airplane, int speckId)
		{
			// Spec id 6 selects the sky frame; the spec value is turned into the index of the mark
			// drawn from sprite set 150.
			int number=AirplaneData.GetCompatiFromValue(airplane.GetSpeck(speckId));
			DrawWideAreaCompati(g, x, y, speckId == 6, number);
		}
		/// <summary>
		/// 機体のパイロット向き幅描画MC
		/// </summary>
		public void DrawWideAreaCompati(Graphics g, int x, int y, bool sky, int compati)
		{
			// Frame sprite 0 for sky or 1 otherwise, with the mark offset 8 right and 2 down.
			resCom_.DrawSeb(g, x, y, 149, (sky ? 0 : 1));
			resCom_.DrawSeb(g, (float)(x + 8), (float)(y + 2), 150, compati);
		}
		/// <summary>
		/// 機体のパイロット向き幅描画MC
		/// 幅指定
		/// </summary>
		public void DrawWideAreaCompati(Graphics g, int x, int y, Airplane airplane, int speckId, int width)
		{
			int number=AirplaneData.GetCompatiFromValue(airplane.GetSpeck(speckId));
			DrawWideAreaCompati(g, x, y, speckId == 6, number, width);
		}
		/// <summary>
		/// 機体のパイロット向き幅描画MC
		/// 幅指定
		/// </summary>
		public void DrawWideAreaCompati(Graphics g, int x, int y, bool sky, int compati, int width)
		{
			// A three-piece frame: sprite baseY as the left cap, baseY+1 repeated over width-2
			// pixels, and baseY+2 at x+width-1, so sky uses 10, 11, 12 and ground 20, 21, 22. The
			// mark goes at x+width/2 with anchor 2, e.g. width 40 at x 100 puts it at 120.
			int baseY=(sky ? 10 : 20);
			resCom_.DrawSeb(g, (float)x, (float)y, 149, baseY);
			DrawSebRepeat(g, resCom_, x + 1, y, 149, baseY + 1, width - 2);
			resCom_.DrawSeb(g, (float)(x + width - 1), (float)y, 149, baseY + 2);
			resCom_.DrawSebAnchor(g, (float)(x + width / 2), (float)(y + 2), 150, compati, 2);
		}
		/// <summary>
		/// 指定ＩＤのメンバーで傭兵になっているメンバーがいるかのチェック。
		/// </summary>
		public bool CheckMercenaryFriend(long friendId, int number, int belongCharaId)
		{
			// Matches a member of type 2 whose team id, number and character id all equal the
			// arguments.
			for (int i=0; i < members_.Size(); i++)
			{
				Character val=(Character)members_.ElementAt(i);
				if (val.type_ == 2 && val.belongTeamId_ == friendId &&
					val.belongNumber_ == number &&
						val.belongCharaId_ == belongCharaId)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// 指定ＩＤのメンバーで傭兵になっているメンバーがいるかのチェック。
		/// </summary>
		public bool CheckMercenaryFriend(long friendId)
		{
			// Looser form: any type 2 member from that team is enough.
			for (int i=0; i < members_.Size(); i++)
			{
				Character val=(Character)members_.ElementAt(i);
				if (val.type_ == 2 && val.belongTeamId_ == friendId)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// フレンドIDと一致するフレンドリストが含まれているかどうか調べる。
		/// </summary>
		public bool CheckFriend(long friendId)
		{
			// Friend ids are stored as strings and parsed to long for each comparison.
			MyFriend instance=MyFriend.GetInstance();
			for (int i=0; i < instance.friendList_.Size(); i++)
			{
				Friend friend=(Friend)instance.friendList_.ElementAt(i);
				if (JLong.ParseLong(friend.friendId_.Get()) == friendId)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// 傭兵利用履歴に履歴を追加する。
		/// </summary>
		public void AddMercenaryLog(int friendId, int number, int belongCharaId)
		{
			// Each log entry is an int[5]: friend id, number, character id, last use date from
			// GetDate, and use count. An existing entry is updated in place, so each key has at
			// most one entry.
			int[] val=GetMercenaryLog(friendId, number, belongCharaId);
			if (val == null)
			{
				val=new int[5];
				val[0]=friendId;
				val[1]=number;
				val[2]=belongCharaId;
				mercenaryLog_.AddElement(val);
			}
			// Runs for new and old entries alike; a new entry starts its count at 0, so its first
			// use leaves it at 1.
			val[3]=GetDate();
			val[4]++;
		}
		/// <summary>
		/// 傭兵利用履歴へのアクセス。
		/// </summary>
		public int[] GetMercenaryLog(int friendId, int number, int belongCharaId)
		{
			// Returns the stored array itself, so a caller writing to it changes the log.
			for (int i=0; i < mercenaryLog_.Size(); i++)
			{
				int[] val=(int[])mercenaryLog_.ElementAt(i);
				if (val[0] == friendId && val[1] == number &&
					val[2] == belongCharaId)
				{
					return val;
				}
			}
			return null;
		}
		/// <summary>
		/// ヘルパー利用履歴に履歴を追加する。
		/// </summary>
		public void AddHelperLog(int friendId, int number, int belongCharaId)
		{
			// Same layout and update rule as the mercenary log, kept in helperLog_.
			int[] val=GetHelperLog(friendId, number, belongCharaId);
			if (val == null)
			{
				val=new int[5] { friendId, number, belongCharaId, 0, 0 };
				helperLog_.AddElement(val);
			}
			val[3]=GetDate();
			val[4]++;
		}
		/// <summary>
		/// ヘルパー利用履歴へのアクセス。
		/// </summary>
		public int[] GetHelperLog(int friendId, int number, int belongCharaId)
		{
			for (int i=0; i < helperLog_.Size(); i++)
			{
				int[] val=(int[])helperLog_.ElementAt(i);
				if (val[0] == friendId && val[1] == number &&
					val[2] == belongCharaId)
				{
					return val;
				}
			}
			return null;
		}
		/// <summary>
		/// 現在の年月日を取得する。
		/// 年月日(YYYYMMDD)。
		/// </summary>
		public int GetDate()
		{
			// The zone id comes from sysSave_.strs[9] and the moment from GetTimeMillis. Calendar
			// fields 1, 2 and 5 are year, month and day of month, and the month field counts from
			// 0, so March gives 02 in the middle digits.
			JTimeZone timeZone=JTimeZone.GetTimeZone(sysSave_.strs[9]);
			JCalendar instance=JCalendar.GetInstance(timeZone);
			instance.SetTime(new JDate(GetTimeMillis()));
			int year=instance.Get(1);
			int month=instance.Get(2);
			int date=instance.Get(5);
			int num=year * 10000 + month * 100 + date;
			return num;
		}
		/// <summary>
		/// 紋章を描画する。
		/// </summary>
		public void DrawEmblem(Graphics g, int x, int y, int emblem, int size)
		{
			DrawEmblem(g, x, y, emblem, size, 17);
		}
		/// <summary>
		/// 紋章を描画する。
		/// </summary>
		public void DrawEmblem(Graphics g, int x, int y, int emblem, int size, int anchor)
		{
			// The emblem sheet is reached through sprite 0 of set 200, whose element 1 is the
			// image index. The ones digit picks a column in 17-pixel steps and the tens digit a
			// row in 7-pixel steps, e.g. emblem 23 reads from (51, 14).
			int[] val=resParts_.seb[200].GetSprite(0, 0);
			Image image=resParts_.img[val[1]];
			int num=emblem % 10;
			int num2=emblem / 10;
			int num3=num * 17;
			int num4=num2 * 7;
			int[] emblemSize=GetEmblemSize(size);
			int num5=emblemSize[0];
			int num6=emblemSize[1];
			// Size 1 cuts a 9 by 6 area, moved 4 right and down by half of the sprite's element 5.
			if (size == 1)
			{
				num3=num3 + 4;
				num4=num4 + val[5] / 2;
			}
			// The anchor is applied to the cut size before drawing the source rectangle at that
			// spot.
			int[] anchorPosition=Graphics.GetAnchorPosition(x, y, num5, num6, anchor);
			g.DrawImage(image, (float)anchorPosition[0], (float)anchorPosition[1], num3, num4, num5, num6);
		}
		/// <summary>
		/// 紋章画像を描画する。
		/// 指定された画像に フォーマット化された紋章画像を描画する。
		/// </summary>
		public void DrawEmblem(Image dstImg, int x, int y, int emblem, int size, int scaleX, int scaleY, bool rotate)
		{
			// Same source cut as the Graphics overload, but pixels are written into dstImg one at
			// a time.
			int[] val=resParts_.seb[200].GetSprite(0, 0);
			Image image=resParts_.img[val[1]];
			int num=emblem % 10;
			int num2=emblem / 10;
			int num3=num * 17;
			int num4=num2 * 7;
			int[] emblemSize=GetEmblemSize(size);
			int num5=emblemSize[0];
			int num6=emblemSize[1];
			if (size == 1)
			{
				num3=num3 + 4;
				num4=num4 + val[5] / 2;
			}
			int num7;
			int num8;
			float num9;
			float num10;
			UnityEngine.Color pixelBilinear;
			if (!rotate)
			{
				// scaleX and scaleY are percentages: a 17 by 6 emblem at 200 and 200 fills 34 by
				// 12 pixels, each sampled bilinearly at offset destination*100/scale. num and num2
				// are reused as loop counters once their emblem digits are no longer needed.
				num7=num5 * scaleX / 100;
				num8=num6 * scaleY / 100;
				num2=0;
				while (num2 < num8)
				{
					num=0;
					while (num < num7)
					{
						num9=(float)num * 100f / (float)scaleX;
						num10=(float)num2 * 100f / (float)scaleY;
						pixelBilinear=image.GetPixelBilinear((float)num3 + num9, (float)num4 + num10);
						dstImg.SetPixel(x + num, y + num2, pixelBilinear);
						num++;
					}
					num2++;
				}
			}
			else
			{
				// Rotated output swaps width and height: destination columns walk up the source
				// from its bottom row num4+num6-1, and destination rows walk across source
				// columns, turning the emblem a quarter turn.
				num7=num6 * scaleX / 100;
				num8=num5 * scaleY / 100;
				num2=0;
				while (num2 < num8)
				{
					num=0;
					while (num < num7)
					{
						float num11=(float)num * 100f / (float)scaleX;
						float num12=(float)num2 * 100f / (float)scaleY;
						pixelBilinear=image.GetPixelBilinear((float)num3 + num12, (float)(num4 + num6 - 1) - num11);
						dstImg.SetPixel(x + num, y + num2, pixelBilinear);
						num++;
					}
					num2++;
				}
			}
		}
		/// <summary>
		/// 紋章の表示サイズを取得する。
		/// </summary>
		public int[] GetEmblemSize(int size)
		{
			// Each call writes into the same getEmblemSize_result array, so its values must be
			// read before the next call.
			int num=17;
			int num2=6;
			if (size == 1)
			{
				num=9;
			}
			getEmblemSize_result[0]=num;
			getEmblemSize_result[1]=num2;
			return getEmblemSize_result;
		}
		/// <summary>
		/// ランクをあげる。
		/// </summary>
		public void RankUp()
		{
			RankUp(1);
		}
		/// <summary>
		/// ランクをあげる。
		/// </summary>
		public void RankUp(int up)
		{
			// ints[24] grows by up, and entry 6 of checkScriptIndex_ is reset to 0.
			save_.ints[24] += up;
			checkScriptIndex_[6]=0;
		}
		/// <summary>
		/// クエストを作成する。
		/// </summary>
		public Quest MakeQuest(QuestData data, bool popup)
		{
			// The current time is the start of the posting window.
			return MakeQuest(data, GetTimeMillis(), popup);
		}
		/// <summary>
		/// クエストを作成する。
		/// </summary>
		public Quest MakeQuest(QuestData data, long date, bool popup)
		{
			return MakeQuest(data, date, popup, null);
		}
		/// <summary>
		/// クエストを作成する。
		/// (連鎖クエスト専用)
		/// </summary>
		public Quest MakeQuest(QuestData data, long date, bool popup, Quest src)
		{
			// Creation returns null when data.Check(4) holds, when _makeQuest gives null, or when
			// a timed quest has 15 seconds or less left, e.g. a 3600000 ms window begun 3590000 ms
			// ago leaves 10000 and is dropped.
			if (data.Check(4))
			{
				return null;
			}
			Quest quest=_makeQuest(data, date, popup, src);
			if (quest == null)
			{
				return null;
			}
			if (quest.postTimeLength_ != -1)
			{
				long num=quest.postTimeLength_ - (GetTimeMillis() - quest.postTimeBegin_);
				if (num <= 15_000)
				{
					return null;
				}
			}
			// The notice script is queued only when it is not already pending, so several quests
			// made together give one notice.
			int num2=98810;
			// Ids come from counter ints[55], read before it is incremented.
			quest.id_=save_.ints[55]++;
			if (data.findsScript_.Length > 0)
			{
				try
				{
					// The client goes into ints[6] before the find script runs; a failing script
					// is ignored and the quest is still added.
					save_.ints[6]=quest.client_;
					ExecuteScript(data.findsScript_, popup, quest.GetScriptArgument(), null, 0);
				}
				catch (System.Exception)
				{
				}
			}
			// Only non-random quest data is set to state 2.
			if (!data.IsRandomQuest())
			{
				data.ChangeState(2);
			}
			questList_.AddElement(quest);
			if (!CheckPopupMessageAndScript(num2))
			{
				AddPopupScriptBuffer(num2, null, 0, Language.LT("新しい依頼が届きました", ""));
			}
			return quest;
		}
		/// <summary>
		/// クエストを作成します。(基礎部分)
		/// </summary>
		private Quest _makeQuest(QuestData data, long date, bool popup, Quest src)
		{
			// The window is postHour_[0] hours, plus Util.Random of the minutes between the two
			// bounds when a larger second bound exists, e.g. {2, 4} gives 7200000 ms plus
			// Util.Random(120) minutes. -1 means no limit, and random quests are set to 36 hours.
			Quest quest=new Quest();
			quest.Init(data);
			quest.postTimeBegin_=date;
			quest.postTimeLength_=-1;
			if (data.postHour_.Length > 0)
			{
				quest.postTimeLength_=data.postHour_[0] * 60 * 60 * 1000;
				int num=0;
				if (1 < data.postHour_.Length)
				{
					num=(data.postHour_[1] - data.postHour_[0]) * 60;
				}
				if (num > 0)
				{
					quest.postTimeLength_=quest.postTimeLength_ + Util.Random(num) * 60 * 1000;
				}
			}
			if (quest.IsRandomQuest())
			{
				quest.postTimeLength_=36 * 60 * 60 * 1000;
			}
			// Chained quests take boss, leader, level, prizes and quest data from the source
			// quest.
			if (src != null)
			{
				quest.boss_=src.boss_;
				quest.bossLeader_=src.bossLeader_;
				quest.level_=src.level_;
				quest.prizeItems_=src.prizeItems_;
				quest.questData_=src.questData_;
			}
			// A client value of 1000 or above encodes a group index as client %
			// 1000. It is replaced by a weighted pick of group members: weight 100, or
			// 1 for characters who are already a client of a listed quest.
			if (quest.client_ >= 1000)
			{
				int num2=quest.client_ % 1000;
				int[] array=new int[characters_.Length];
				for (int i=0; i < characters_.Length; i++)
				{
					Character character=characters_[i];
					if (character != null)
					{
						if (BitUtil.Check(character.groupBits_, 1 << num2))
						{
							int num3=100;
							for (int j=0; j < questList_.Size(); j++)
							{
								Quest quest2=(Quest)questList_.ElementAt(j);
								if (quest2.client_ == i)
								{
									num3=1;
									break;
								}
							}
							array[i]=num3;
						}
					}
				}
				// Characters outside the group keep weight 0; a result of -1 falls back to client
				// 5, with a debug log.
				quest.client_=Util.RandomChoice(array);
				if (quest.client_ == -1)
				{
					if (Config.DEBUG)
					{
						Log.Info("依頼人のグループが0人です:" + num2, null);
					}
					quest.client_=5;
				}
			}
			return quest;
		}
		/// <summary>
		/// パーツか機体の中で一番高いランキング値を取得する。
		/// </summary>
		public int GetHighValueFromPartsAndPlane()
		{
			// Starts at 1 and folds in the values of state 1 airplanes and acquirable state 1
			// parts through ClampMin.
			int num=1;
			for (int i=0; i < airplaneData_.Length; i++)
			{
				AirplaneData val=airplaneData_[i];
				if (val != null && val.state_ == 1)
				{
					num=ClampMin(num, val.GetValue());
				}
			}
			for (int j=0; j < partsData_.Length; j++)
			{
				PartsData val2=partsData_[j];
				if (val2 != null && val2.state_ == 1 && val2.CheckAcquirePossible())
				{
					num=ClampMin(num, val2.GetValue());
				}
			}
			return num;
		}
		/// <summary>
		/// 検索するクエストを取得する。
		/// </summary>
		public Quest GetQuest(int id)
		{
			for (int i=0; i < questList_.Size(); i++)
			{
				Quest quest=(Quest)questList_.ElementAt(i);
				if (quest.id_ == id)
				{
					return quest;
				}
			}
			return null;
		}
		/// <summary>
		/// 受注できるクエストの最大数を取得する。
		/// </summary>
		public int GetAcceptQuestMax()
		{
			// A fixed limit of 5.
			return 5;
		}
		/// <summary>
		/// 受注したクエストの数を取得する。
		/// </summary>
		public int GetAcceptQuestNum()
		{
			int num=0;
			for (int i=0; i < questList_.Size(); i++)
			{
				Quest quest=(Quest)questList_.ElementAt(i);
				// Quests in state 1 or 2 count as accepted.
				if (quest.state_ == 1 || quest.state_ == 2)
				{
					num++;
				}
			}
			return num;
		}
		/// <summary>
		/// サルベージに失敗した機体の表示対象一覧を取得する。
		/// </summary>
		public Vector GetSalvageLostAirplanes()
		{
			// Returns null rather than an empty Vector when no airplane has a time limit of 0 or
			// less.
			Vector vector=null;
			for (int i=0; i < salvageAirplanes_.Size(); i++)
			{
				Airplane airplane=(Airplane)salvageAirplanes_.ElementAt(i);
				if (!(airplane.GetSalvageTimeLimit() > 0))
				{
					if (vector == null)
					{
						vector=new Vector();
					}
					vector.Add(airplane);
				}
			}
			return vector;
		}
		/// <summary>
		/// オーラスゲージを描画する。
		/// </summary>
		public void DrawAuraGauge(Graphics g, int x, int y, bool pub)
		{
			ResourceManager resourceManager=null;
			int num;
			// pub picks the frame sprite set, 162 from resCom_ or 44 from resField_; the same set
			// supplies fill sprite 1.
			if (pub)
			{
				num=162;
				resourceManager=resCom_;
			}
			else
			{
				num=44;
				resourceManager=resField_;
			}
			resourceManager.DrawSeb(g, (float)x, (float)y, num, 0);
			int num2=1;
			// While an amount is pending in ints[60], a second pass is drawn under
			// SetRenderMode(1, 50, 255), and the mode is reset after it.
			if (save_.ints[60] != 0)
			{
				num2=2;
			}
			// The fill starts 27 pixels in for pub and 26 otherwise.
			int num3=x + (pub ? 27 : 26);
			for (int i=0; i < num2; i++)
			{
				if (i != 0)
				{
					g.SetRenderMode(1, 50, 255);
				}
				resCom_.DrawSeb(g, (float)(x + 5), (float)(y + 2), 158);
				// ints[59] is the fill on a 0 to 10000 scale; it is rescaled to 1000
				// units for drawing.
				DrawSeb(g, num3, y + 4, resourceManager.seb[num], resourceManager.img, 1, save_.ints[59] * 1000 / 10000, 1000);
				if (i != 0)
				{
					g.SetRenderMode();
				}
			}
		}
		/// <summary>
		/// オーラスゲージの状態遷移。
		/// </summary>
		public bool UpdateAuraGauge(bool flush)
		{
			if (flush)
			{
				// Loops until nothing is pending, then returns true.
				while (!UpdateAuraGauge())
				{
				}
				return true;
			}
			return UpdateAuraGauge();
		}
		/// <summary>
		/// オーラスゲージの状態遷移。
		/// </summary>
		public bool UpdateAuraGauge()
		{
			// A positive pending amount moves a fifth of itself, held by the clamps to at least
			// min(100, pending) and capped at the room below 10000, e.g. pending 2000 moves 400
			// and pending 50 moves 50. A negative amount drains the same way, and a fill at 0 or
			// below clears both slots.
			int num=10000;
			if (save_.ints[61] >= 0)
			{
				if (save_.ints[60] > 0)
				{
					int num2=ClampMin(save_.ints[60] / 5, ClampMax(100, save_.ints[60]));
					num2=ClampMax(num2, num - save_.ints[59]);
					save_.ints[60] -= num2;
					save_.ints[59] += num2;
				}
				else if (save_.ints[60] < 0)
				{
					int num3=ClampMax(save_.ints[60] / 5, ClampMin(-100, save_.ints[60]));
					save_.ints[60] -= num3;
					save_.ints[59] += num3;
					if (save_.ints[59] <= 0)
					{
						save_.ints[59]=0;
						save_.ints[60]=0;
					}
				}
			}
			// ints[61] is 0 when nothing is pending and counts steps otherwise; from the card
			// value -3 it takes three calls to reach 0, and those calls move nothing.
			if (save_.ints[60] == 0)
			{
				save_.ints[61]=0;
			}
			else
			{
				save_.ints[61]++;
			}
			// A full gauge wraps and gives aura to one candidate. Scores are 100 for the character
			// in ints[62] or 0, minus 1 for companions and minus 10 for those already holding
			// aura, e.g. a favored pilot with aura scores 90 and any other without aura 0.
			// Candidates are party members in the game form, otherwise units present on the field
			// or front; those at aura level 9 or above are excluded.
			if (save_.ints[59] >= num)
			{
				save_.ints[59] %= num;
				FormBase currentForm=FormManager.GetInstance().GetCurrentForm();
				Vector vector=new Vector();
				if (currentForm == frmGame_)
				{
					for (int i=0; i < members_.Size(); i++)
					{
						Character character=(Character)members_.ElementAt(i);
						if (character.auraLevel_ >= 9)
						{
							continue;
						}
						int num4=((character.id_ == save_.ints[62]) ? 100 : 0);
						if (character.auraLevel_ != -1)
						{
							num4 -= 10;
						}
						vector.AddElement(new int[2] { character.id_, num4 });
					}
				}
				else
				{
					for (int j=0; j < field_.myGroup_.units_.Length; j++)
					{
						game.field.FieldUnit fieldUnit=field_.myGroup_.units_[j];
						if (fieldUnit == null || fieldUnit.IsEscort())
						{
							continue;
						}
						if (currentForm == frmField_)
						{
							if (!fieldUnit.IsExistField())
							{
								continue;
							}
						}
						else if (!fieldUnit.IsExistFront())
						{
							continue;
						}
						Character pilot_=fieldUnit.fighter_.pilot_;
						if (pilot_.auraLevel_ >= 9 || pilot_.Check(2))
						{
							continue;
						}
						int num5=((pilot_.id_ == save_.ints[62]) ? 100 : 0);
						if (fieldUnit.IsCompanion())
						{
							num5--;
						}
						if (pilot_.auraLevel_ != -1)
						{
							num5 -= 10;
						}
						vector.AddElement(new int[2] { pilot_.id_, num5 });
					}
				}
				if (vector.Size() > 0)
				{
					int num6=int.MinValue;
					for (int k=0; k < vector.Size(); k++)
					{
						int[] array=(int[])vector.ElementAt(k);
						if (num6 < array[1])
						{
							num6=array[1];
						}
					}
					Vector vector2=new Vector();
					for (int l=0; l < vector.Size(); l++)
					{
						int[] array2=(int[])vector.ElementAt(l);
						if (num6 == array2[1])
						{
							// The top scorers are looked up in characters_ by id, and one is
							// picked at random.
							vector2.AddElement(characters_[array2[0]]);
						}
					}
					if (vector2.Size() > 0)
					{
						int num7=Util.Random(vector2.Size());
						Character character2=(Character)vector2.ElementAt(num7);
						// A character without aura receives it, and one that has it goes up a
						// level.
						if (character2.auraLevel_ == -1)
						{
							character2.PutAura(false, false);
						}
						else
						{
							character2.PutAura(character2.auraLevel_ + 1, true, false);
						}
						PutAuraFukidashi(character2);
					}
				}
				// The favored id is cleared after each wrap, even when no one was picked.
				save_.ints[62]=-1;
			}
			// True once nothing is pending, which ends the flush loop.
			return save_.ints[60] == 0;
		}
		/// <summary>
		/// オーラ演出
		/// </summary>
		public void PutAuraFukidashi(Character pilot)
		{
			// Outside the game form, the unit flown by the pilot plays status box effect 5, and a
			// speech bubble numbered 1 is set up again.
			FormBase currentForm=FormManager.GetInstance().GetCurrentForm();
			if (currentForm != frmGame_)
			{
				game.field.FieldUnit fieldUnit=null;
				for (int i=0; i < field_.myGroup_.units_.Length; i++)
				{
					game.field.FieldUnit fieldUnit2=field_.myGroup_.units_[i];
					if (fieldUnit2 != null && fieldUnit2.fighter_.pilot_ == pilot)
					{
						fieldUnit=fieldUnit2;
						break;
					}
				}
				if (fieldUnit != null)
				{
					StatusBox statusBox=fieldUnit.GetStatusBox();
					if (statusBox != null)
					{
						statusBox.Effect(5, null);
						if (fieldUnit.fukidashiNo_ == 1)
						{
							fieldUnit.InitFukidashi();
						}
					}
				}
			}
		}
		/// <summary>
		/// オーラスゲージを増減させます。
		/// </summary>
		public void AddAuraGauge(float add)
		{
			AddAuraGauge(null, add, false);
		}
		/// <summary>
		/// オーラスゲージを増減させます。
		/// </summary>
		public void AddAuraGauge(Character chara, float add)
		{
			AddAuraGauge(chara, add, false);
		}
		/// <summary>
		/// オーラスゲージを増減させます。
		/// </summary>
		public void AddAuraGauge(Character chara, float add, bool flush)
		{
			// Scaled by 100, with 0.1 added before truncation, e.g. -0.5 gives -49.9 and so -49.
			int num=(int)(add * 100f + 0.1f);
			save_.ints[60] += num;
			// A null character clears the favored id.
			save_.ints[62]=((chara != null) ? chara.id_ : (-1));
			if (flush)
			{
				UpdateAuraGauge(true);
			}
		}
		/// <summary>
		/// オーラスゲージを増減させます。
		/// (カード限定)
		/// </summary>
		public void AddAuraGauge(Character chara, float add, bool flush, Card card)
		{
			int num=(int)(add * 100f + 0.1f);
			save_.ints[60] += num;
			save_.ints[62]=((chara != null) ? chara.id_ : (-1));
			// The card info is cleared first and rebuilt only for a card: 0, the unscaled add
			// truncated, the card type and value, then one type and value pair from GetCardLog for
			// each combo level.
			auraGaugeUpCardInfo_=null;
			if (flush)
			{
				UpdateAuraGauge(true);
			}
			if (card != null)
			{
				int[] cardComboLevel=GetCardComboLevel(card.type_, card.value_);
				int[][] cardLog=GetCardLog();
				Vector vector=new Vector();
				vector.AddElement(new JInteger(card.type_));
				vector.AddElement(new JInteger(card.value_));
				for (int i=0; i < cardComboLevel[0]; i++)
				{
					vector.AddElement(new JInteger(cardLog[i][0]));
					vector.AddElement(new JInteger(cardLog[i][1]));
				}
				auraGaugeUpCardInfo_=new int[2 + vector.Size()];
				auraGaugeUpCardInfo_[0]=0;
				auraGaugeUpCardInfo_[1]=(int)add;
				for (int j=0; j < vector.Size(); j++)
				{
					auraGaugeUpCardInfo_[2 + j]=((JInteger)vector.ElementAt(j)).IntValue();
				}
				// -3 holds off the transfer for three update calls.
				save_.ints[61]=-3;
			}
			// In forms with id 3 or 4, each front pilot already holding aura rolls
			// Util.Random(100) against its spirit ratio, and on success receives aura again with
			// its effect.
			FormManager instance=FormManager.GetInstance();
			FormBase form=instance.GetForm(0);
			if (field_ != null && field_.myGroup_ != null && (form.GetId() == 3 || form.GetId() == 4))
			{
				for (int k=0; k < field_.myGroup_.units_.Length; k++)
				{
					game.field.FieldUnit fieldUnit=field_.myGroup_.units_[k];
					if (fieldUnit != null && fieldUnit.IsExistFront())
					{
						Character pilot_=fieldUnit.fighter_.pilot_;
						if (pilot_ != null && pilot_.auraLevel_ != -1)
						{
							int spiritAuraRatio=pilot_.GetSpiritAuraRatio();
							if (spiritAuraRatio > 0 && Util.Random(100) < spiritAuraRatio)
							{
								pilot_.PutAura(false, true);
								PutAuraFukidashi(pilot_);
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// 使用中のランチボックスのアイテムデータを取得。
		/// </summary>
		public ItemData GetUsingLunch()
		{
			// ints[63] holds the lunch item index, with -1 for none.
			if (save_ == null || itemData_ == null)
			{
				return null;
			}
			if (save_.ints[63] != -1)
			{
				return itemData_[save_.ints[63]];
			}
			return null;
		}
		/// <summary>
		/// ローマ字部分が表示しきれなかったものを削る。
		/// </summary>
		public static string GetOmitName(string name)
		{
			// Characters are cut from the end until the width fits 24, or 30 when the first
			// character is narrower than 8; an empty name comes back unchanged.
			Font font=new Font();
			if (name.Length > 0)
			{
				bool b=font.StringWidth(name.SubstringJ(0, 1)) >= 8;
				int num=24;
				if (!b)
				{
					num += 6;
				}
				while (font.StringWidth(name) > num)
				{
					name=name.SubstringJ(0, name.Length - 1);
				}
			}
			return name;
		}
		/// <summary>
		/// エンチャントのアイコンを描画します。
		/// </summary>
		public void DrawEnchantIcon(Graphics g, int x, int y, Fighter.Enchant enchant)
		{
			// No enchant draws frame 0; an item enchant draws frame 1 and its icon from set 9; a
			// skill enchant draws only its icon from set 70.
			if (enchant == null)
			{
				resCom_.DrawSeb(g, (float)x, (float)y, 104, 0);
			}
			else if (enchant.itemId_ != -1)
			{
				resCom_.DrawSeb(g, (float)x, (float)y, 104, 1);
				resCom_.DrawSeb(g, (float)x, (float)y, 9, itemData_[enchant.itemId_].icon_);
			}
			else if (enchant.skillId_ != -1)
			{
				resCom_.DrawSeb(g, (float)x, (float)y, 70, skillData_[enchant.skillId_].icon_);
			}
		}
		/// <summary>
		/// エンチャントのミニアイコンを描画します。
		/// </summary>
		public void DrawEnchantMiniIcon(Graphics g, int x, int y, Fighter.Enchant enchant)
		{
			// The mini background is drawn for item enchants unless the skill id is set to a skill
			// that is not a bad enchant.
			if (!(enchant.skillId_ != -1 && !skillData_[enchant.skillId_].IsBadEnchant()) && enchant.itemId_ != -1)
			{
				resCom_.DrawSeb(g, (float)x, (float)y, RESCOM_ICON_BG_MINI, 1);
			}
			int[][] array=null;
			int num=0;
			if (enchant.itemId_ != -1)
			{
				// Each item icon part with an image index of 0 or more is drawn from 14 by 14 to 7
				// by 7, its source moved by 1 when element 2 is above 14.
				array=resCom_.seb[9].GetSprites(itemData_[enchant.itemId_].icon_);
				for (int i=num; i < array.Length; i++)
				{
					int[] array2=array[i];
					if (array2[1] >= 0)
					{
						int num2=((array2[2] > 14) ? 1 : 0);
						g.DrawScaledImage(resCom_.img[array2[1]], (float)x, (float)y, 7f, 7f, array2[2] + num2, array2[3] + num2, 14, 14);
					}
				}
			}
			else if (enchant.skillId_ != -1)
			{
				// Skills 10 to 14 draw a one-character label picked by icon_ minus 10 and sprite
				// icon_-10+22 from set 70; parts from index 1 are drawn when the enchant is not
				// bad, and from index 0 when it is. Font 4 is used for en-US and 9 otherwise.
				if (enchant.skillId_ >= 10 && enchant.skillId_ <= 14)
				{
					string[] array3=new string[5] { "攻", "速", "命", "回", "防" };
					array=resCom_.seb[70].GetSprites(skillData_[enchant.skillId_].icon_ - 10 + 22);
					if (!skillData_[enchant.skillId_].IsBadEnchant())
					{
						num=1;
					}
					for (int j=num; j < array.Length; j++)
					{
						int[] array4=array[j];
						if (array4[1] >= 0)
						{
							g.PushFont((Language.GetLanguageCode() != "en-US") ? 9 : 4);
							g.SetColor(255, 255, 255);
							Graphics.SetOutlineWidth(0.5f);
							string text=Language.LT(array3[skillData_[enchant.skillId_].icon_ - 10], "");
							g.DrawStringBold(text, (float)x, (float)y, -16777216);
							Graphics.SetOutlineWidth(1f);
							g.PopFont();
							g.DrawImage(resCom_.img[array4[1]], (float)(x + 6), (float)(y + 2), 62, 140, 5, 6);
						}
					}
				}
				else
				{
					// Other skills draw every part of their icon at half size, offset 6 right and
					// 2 down.
					array=resCom_.seb[70].GetSprites(skillData_[enchant.skillId_].icon_);
					for (int k=num; k < array.Length; k++)
					{
						int[] array5=array[k];
						if (array5[1] >= 0)
						{
							int num4=((array5[2] > 14) ? 1 : 0);
							g.DrawScaledImage(resCom_.img[array5[1]], (float)(x + 6), (float)(y + 2), 7f, 7f, array5[2] + num4, array5[3] + num4, 14, 14);
						}
					}
				}
			}
		}
	}
}
