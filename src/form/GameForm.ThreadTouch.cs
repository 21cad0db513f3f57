/*
 * This part of GameForm runs its background work and its touch handling. Run is the thread body,
 * chosen by thMode_. Mode 0 reads the pupil's login values from the server and turns gifts,
 * helpers and invites into login rewards kept in apdat_. Mode 1 waits for the initialisation it
 * starts on the UI thread, and mode 3 sends the arena data and brings it in line with the server.
 * Each run ends with thState_ 2 or 3 and clears th_. UpdateStamina and UpdateBootDays advance save
 * values that depend on time, while OnTouchCamera, SetCameraPosition and the size helpers move the
 * camera and cursor of the current scene in cam_ and cursor_.
 */
using System.Text;
using System;
using java.io;
using java.util;
using java.lang;

using kairo.common.cfg;
using kairo.unity.graphics;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity.form;
using kairo.unity.m3d4.util3d;
using kairo.unity.system;
using system.friend;
using main;
using Graphics = kairo.unity.ui.Graphics;
using Font = kairo.unity.ui.Font;

namespace form
{

    public partial class GameForm : MyFormBase, JRunnable
    {
		public void Run()
		{
			try
			{
				try
				{
					// Every mode but 1 first runs the pending asynchronous connects. Mode 1 makes
					// its own Connect after it has started the initialisation.
					if (thMode_ != 1)
					{
                        KairoBase.ExecuteAsyncConnects();
					}

					if (thMode_ == 0)
					{
						// Mode 0 reads one record of the pupil's login values and writes its gift
						// fields back as zero. It turns the values into pupilLoginInfo_
						// {mercenaries, helpers, gold, points, medals} and the pupilLoginItems_
						// rows. tm marks the start, so the task can be padded to 500 ms at the
						// end.
						system.KairoService kairo = system.KairoService.GetInstance();
						MyFriend friend = MyFriend.GetInstance();
						long tm = java.lang.JSystem.CurrentTimeMillis();
						long mercenaryNum = 0;
						long helperNum = 0;
						
						long giftGold = 0;
						long giftPoint = 0;
						long giftMedal = 0;
						string giftItems = null;
						
						long est1 = 0;
						long est2 = 0;
						long est3 = 0;

						GameDataRecord r = null;
						data.Character ch = apdat_.GetPupil();
						
						// Without a pupil every value stays 0 and r stays null. Every later step
						// that touches r or ch is guarded by the same null test.
						if (ch != null)
						{
							r = new GameDataRecord(java.lang.JInteger.ParseInt(friend.GetFriendID()), ch.pupilNumber_, true);
							r.Add("mercenary");
							r.Add("helper");
							
							r.Add("gift_gold");
							r.Add("gift_point");
							r.Add("gift_medal");
							r.Add("s_gift_items");
							
							r.Add("es1");
							r.Add("es2");
							r.Add("es3");
							
							// ConnectGameData returns the record with the requested fields filled
							// in. The nine fields added above are exactly the ones read back
							// below.
							r = kairo.ConnectGameData(r);
							
							mercenaryNum = r.GetValue("mercenary");
							helperNum = r.GetValue("helper");
							
							giftGold = r.GetValue("gift_gold");
							giftPoint = r.GetValue("gift_point");
							giftMedal = r.GetValue("gift_medal");
							giftItems = r.GetString("s_gift_items");
							
							est1 = r.GetValue("es1");
							est2 = r.GetValue("es2");
							est3 = r.GetValue("es3");
						}
						
						// The same record goes back with the four gift fields set to 0 after they
						// were read, so each gift amount is taken from the server once.
						if (ch != null)
						{
							r.Add("gift_gold", 0L);
							r.Add("gift_point", 0L);
							r.Add("gift_medal", 0L);
							r.Add("s_gift_items", string.Empty);
							
							kairo.ConnectGameData(r);
						}

						int giftMedalNum = 0;
						if (ch != null)
						{
							// Gift medals arrive in hundredths. They add to ch.giftMedal_, every
							// full 100 gives one medal (capped at 50 minus save slot 132, and
							// below by GetLoginMedalMax), and only the remainder below 100 stays.
							// Example: 30 kept plus 250 received is 280, giving 2 medals and
							// keeping 80.
							ch.giftMedal_ += (int) giftMedal;
							giftMedalNum = AppData.ClampMax(ch.giftMedal_ / 100, 50 - (int) apdat_.save_.ints[132]);
							ch.giftMedal_ = ch.giftMedal_ % 100;
						}

						int loginGoldMax = apdat_.GetLoginGoldMax();
						int loginPointMax = apdat_.GetLoginPointMax();
						// Gift gold counts 100 a unit, and the part above half the daily maximum
						// counts half. Example: loginGoldMax 1000 and giftGold 8 give 800, which
						// is above 500, so the amount is 500 + 300 / 2 = 650. The write to
						// pupilLoginInfo_[2] still caps it at loginGoldMax.
						long plusGold = giftGold * 100;
						
						if (plusGold > loginGoldMax / 2) { plusGold = (loginGoldMax / 2) + (plusGold - loginGoldMax / 2) / 2; }
						
						giftMedalNum = AppData.ClampMax(giftMedalNum, apdat_.GetLoginMedalMax());

                        // The first three calendar fields of the server time are packed into one
                        // number, f0 * 10000 + f1 * 100 + f2, to compare with save slot 138.
                        int[] serverTime = Util.ArrayCopy(apdat_.GetCalendar(ClockTime.GetTime(), false));
                        int calendarDate = serverTime[0] * 10000 + serverTime[1] * 100 + serverTime[2];

						// A packed date different from save slot 138 means a new day has begun.
						// Slot 138 takes the date, and the day's counters start over at 0: slot
						// 139 (points already paid) and slot 140 (points received).
						if ((int)apdat_.save_.ints[138] != calendarDate)
						{
							apdat_.save_.ints[138] = calendarDate;
							apdat_.save_.ints[139] = 0;
							apdat_.save_.ints[140] = 0;
						}

						// Slot 140 adds up the gift points received today, capped at 9999. The
						// payout below is worked out from this day total, so several gifts in one
						// day are damped together rather than one by one.
						apdat_.save_.ints[140] = (int)AppData.ClampMax(
							(int) apdat_.save_.ints[140] + giftPoint, 9999L);
						int plusPoint = (int)apdat_.save_.ints[140];
						int plusPointMax = loginPointMax / 2;

						//連続ギフト節制
						while (plusPoint > plusPointMax)
						{
							// Each pass halves what lies above the current threshold and raises
							// the threshold by half of loginPointMax. Example: with loginPointMax
							// 100 and a day total of 120, 120 > 50 gives 50 + 70 / 2 = 85 and the
							// threshold becomes 100. 85 does not exceed 100, so the day is worth
							// 85.
							plusPoint = (plusPointMax) + (plusPoint - plusPointMax) / 2;
							plusPointMax = plusPointMax + loginPointMax / 2;
						}

						// Only the part of the day's worth not yet paid is given now, at most
						// loginPointMax, and slot 139 remembers the new worth. Example: 85 was
						// paid earlier and 30 more points make the day total 150. One pass gives
						// 50 + 100 / 2 = 100, so 15 more are paid now.
						int plusPoint2 = AppData.ClampMax(
							plusPoint - (int) apdat_.save_.ints[139],
							loginPointMax);
						apdat_.save_.ints[139] = plusPoint;

						// pupilLoginInfo_ is what the login bonus reads. Its items 2 to 4 become
						// the money, point and medal rows of SubForm.InitLoginBonus.
						apdat_.pupilLoginInfo_[0] = (int) mercenaryNum;
						apdat_.pupilLoginInfo_[1] = (int) helperNum;
						apdat_.pupilLoginInfo_[2] = (int) AppData.ClampMax(plusGold, (long) loginGoldMax);
						apdat_.pupilLoginInfo_[3] = plusPoint2;
						apdat_.pupilLoginInfo_[4] = giftMedalNum;

						if (ch != null)
						{
							// The server values are longs, and ClampMax to int.MaxValue keeps the
							// casts from wrapping to negative numbers.
							ch.estimation_[0] = (int) AppData.ClampMax(est1, (long) int.MaxValue);
							ch.estimation_[1] = (int) AppData.ClampMax(est2, (long) int.MaxValue);
							ch.estimation_[2] = (int) AppData.ClampMax(est3, (long) int.MaxValue);

							helperNum = (int) AppData.ClampMax(helperNum, (long) int.MaxValue);
							mercenaryNum = (int) AppData.ClampMax(mercenaryNum, (long) int.MaxValue);

							// Slots 53 and 54 keep the counts from before this login, so the test
							// below can tell whether mercenaries or helpers were added.
							apdat_.save_.ints[53] = ch.mercenaryCount_;
							apdat_.save_.ints[54] = ch.helperCount_;

							ch.helperCount_ = (int) helperNum;
							ch.mercenaryCount_ = (int) mercenaryNum;

							if (mercenaryNum > (int) apdat_.save_.ints[53] || helperNum > (int) apdat_.save_.ints[54] )
							{
								// Only a login that gave no gold, points or medals turns the
								// growth in helpers and mercenaries into gold.
								if (apdat_.pupilLoginInfo_[2] == 0 &&
									apdat_.pupilLoginInfo_[3] == 0 &&
									apdat_.pupilLoginInfo_[4] == 0)
								{
									// Ten gold is paid for each new helper or mercenary. The part
									// above half the gold maximum is halved, the total is capped
									// at the maximum, and it is rounded down to tens. Example: 3
									// new helpers and 2 new mercenaries give 50. With loginGoldMax
									// 60, 50 > 30 becomes 30 + 20 / 2 = 40.
									plusGold = ((helperNum - (int) apdat_.save_.ints[54] +
												(mercenaryNum - (int) apdat_.save_.ints[53])) * 10);

									if (plusGold > loginGoldMax / 2)
									{
										plusGold = AppData.ClampMax(
											(loginGoldMax / 2) + (plusGold - loginGoldMax / 2) / 2,
											(long) loginGoldMax);
									}

									plusGold = plusGold / 10 * 10;
									if (plusGold > 0)
									{
										apdat_.pupilLoginInfo_[2] = (int) plusGold;
									}
								}
							}
						}
						
						if (!string.IsNullOrEmpty(giftItems))
						{
							// Gift items come as "id,count" entries joined by '&'. Each entry adds
							// to the row of pupilLoginItems_ with the same id, or appends a new
							// row. Example: "5,2&7,1&5,3" leaves {5, 5} and {7, 1}.
							string[] entries = StringUtil.Split(giftItems, "&");
							int i;
							for (i = 0; i < entries.Length; i++)
							{
								string[] itemSrc = StringUtil.Split(entries[i], ",");
								int itemId = JInteger.ParseInt(itemSrc[0]);
								int itemNum = JInteger.ParseInt(itemSrc[1]);

								bool already = false;
								int j;
								for (j = 0; j < apdat_.pupilLoginItems_.Size(); j++)
								{
									int[] item = (int[])apdat_.pupilLoginItems_.ElementAt(j);
									if (item[0] == itemId)
									{
										item[1] += itemNum;
										already = true;
										break;
									}
								}

								if (! already)
								{
									apdat_.pupilLoginItems_.AddElement(new int[]{itemId, itemNum});
								}
							}
						}

						try
						{
							// Friend invites are read from the challenge table. Slot 153 follows
							// the server's f_invite even when it falls. A rise adds to slots 154
							// and 155, and slot 155 is capped at GetFriendInviteMax. Any failure
							// here is ignored, so the rest of the login still counts as a success.
							GameDataRecord g_rec = new GameDataRecord(kairo.GetFriendIdInt(), 0, true);
							g_rec.Add("f_invite");
							g_rec = kairo.ConnectGameData("t_gamedata_chal", g_rec);
							if (g_rec.Exist())
							{
								
								int dif = g_rec.GetInteger("f_invite") - (int) apdat_.save_.ints[153];
								if (dif != 0)
								{
									apdat_.save_.ints[153] += dif;
									if (dif > 0)
									{
										int add = AppData.ClampMax(
											dif,
											apdat_.GetFriendInviteMax() - (int) apdat_.save_.ints[155]);
										apdat_.save_.ints[155] += add;
										apdat_.save_.ints[154] += add;
									}
								}
							}
						}
						catch (Exception)
						{}
						// Pads mode 0 to at least 500 ms after tm. Example: work that took 120 ms
						// sleeps 380 ms, and work over 500 ms does not sleep.
						long sleepTime = AppData.Clamp(500L - (java.lang.JSystem.CurrentTimeMillis() - tm), 0L, 500L);
						if (sleepTime > 0)
						{
							JThread.Sleep(sleepTime);
						}
					}
					else if (thMode_ == 1)
					{
						// Mode 1 starts _init on the UI thread through RunInit and connects with a
						// null argument meanwhile, ignoring a failure. It then polls every 10 ms
						// until initFrame_ reaches 10.
						IApplication.GetCurrentApp().RunOnUiThread(RunInit, true);
						
						try
						{
                            KairoBase.Connect((string) null);
						}
						catch (Exception)
						{}
						
						while (initFrame_ < 10)
						{
							JThread.Sleep(10);
						}
						// The field is emptied first and the image is disposed through a local
						// reference.
						if (imgFieldForm_ != null)
						{
							kairo.unity.ui.Image img = imgFieldForm_;
							imgFieldForm_ = null;
							img.Dispose();
						}
					}
					else if (thMode_ == 2)
					{
						//none
					}
					else if (thMode_ == 3)
					{
						// Mode 3 sends the arena data, trying up to three times. The third failure
						// is rethrown, and the outer catch turns it into thState_ 3.
						system.KairoService kairo = system.KairoService.GetInstance();

						apdat_.UpdateArenaLog();
						for (int tryCount = 0; tryCount < 3; tryCount++)
						{
							try
							{
								apdat_.SendArena();
								break;
							}
							catch (Exception ex)
							{
								if (Config.PRINT) { Log.Info(ex); }
								if (tryCount == 2)
								{
									throw ex;
								}
							}
						}

						// The server log and score steps run once, until ProcessEvent clears
						// initialArenaUpdate_ on a pause. The flag is set only after both steps
						// succeed, so a throw leaves it false and the next run repeats them.
						if (! initialArenaUpdate_)
						{
							for (int tryCount = 0; tryCount < 3; tryCount++)
							{
								try
								{
									apdat_.UpdateServerArenaLog();
									break;
								}
								catch (Exception ex)
								{
									if (Config.PRINT) { Log.Info(ex); }
									if (tryCount == 2)
									{
										throw ex;
									}
								}
							}

							for (int tryCount = 0; tryCount < 3; tryCount++)
							{
								try
								{
									GameDataRecord r = new GameDataRecord(kairo.GetFriendIdInt(), 0, true);
									r.Add("v0");
									r = kairo.ConnectGameData("t_gamedata_arena", r);
									
									if (r.Exist())
									{
										// Slot 160 takes the server's v0 minus the myScore_ of
										// every log in arenaLog_[0] not yet decided, which is the
										// score without the pending results.
										int score = r.GetInteger("v0");
										apdat_.save_.ints[160] = score;

										for (int i = 0; i < apdat_.arenaLog_[0].Count; i++)
										{
											game.ArenaLog log = apdat_.arenaLog_[0][i];
											if (! log.decision_)
											{
												apdat_.save_.ints[160] -= log.myScore_;
											}
										}

										int add1 = apdat_.GetArenaScore();
										int add2 = 0;

										// add2 is the correction that brings GetArenaScore back
										// into 0 to 5000. Example: 5200 gives -200 and -30 gives
										// +30. The correction goes into slot 160 and, when it is
										// not zero, to the server.
										if (add1 < 0) { add2 = -add1; }
										if (add1 > 5000) { add2 = 5000 - add1; }
										
										apdat_.save_.ints[160] += add2;
										if (add2 != 0)
										{
											// The server field is updated with an expression on
											// its own value, such as "v0-200", rather than with a
											// plain number.
											r.Add("v0", "v0" + (add2 >= 0 ? "+" : "-") + System.Math.Abs(add2));
											kairo.ConnectGameData("t_gamedata_arena", r);
										}
									}
									break;
								}
								catch (Exception ex)
								{
									if (Config.PRINT) { Log.Info(ex); }
									if (tryCount == 2)
									{
										throw ex;
									}
								}
							}
							
							initialArenaUpdate_ = true;
						}
					}
					// Reached only when the chosen mode finished without throwing. State 2 is
					// success; the catch below gives state 3 with thExp_ set.
					thState_ = 2;
				}
				catch (Exception ex)
				{
					if (Config.DEBUG) { Log.Info(ex); }
					thExp_ = ex;
					thState_ = 3;
				}
			}
			finally
			{
				// th_ is cleared whatever happened, so a new task can be started.
				th_ = null;
			}
		}
        
        /// <summary>
        /// Stamina refills with time. The milliseconds since the last update (save lngs[3]), plus
        /// extra time from items in use, collect in lngs[29]. Each whole GetStaminaTime() seconds
        /// of it gives one stamina point.
        /// </summary>
        public void UpdateStamina()
		{
			long tm = main.AppData.GetTimeMillis();
			long timeSpent = tm - apdat_.save_.lngs[3];
			
			for (int i = 0; i < apdat_.usingItems_.Count; i++)
			{
				long[] arr = apdat_.usingItems_[i];
				data.ItemData item = apdat_.itemData_[(int) arr[0]];
				// Only items whose first use effect is 9 count. Each adds toolUseEffect_[1]
				// percent of the time its use overlaps the span since the last update. Example: a
				// 50 percent item overlapping 60000 ms adds 30000 ms.
				if (item.toolUseEffect_[0] != 9)
				{
					continue;
				}
				long beginTime = arr[1];
				long endTime = beginTime + arr[2];
				
				// The overlap is clipped to start no earlier than the last update and end no later
				// than now. An item used up before the last update gives a span of 0 or less and
				// is skipped.
				if (beginTime < apdat_.save_.lngs[3])
				{
					beginTime = apdat_.save_.lngs[3];
				}
				if (tm < endTime)
				{
					endTime = tm;
				}
				long timeHit = endTime - beginTime;
				if (timeHit <= 0)
				{
					continue;
				}
				long add = timeHit * item.toolUseEffect_[1] / 100;
				timeSpent += add;
			}

			apdat_.save_.lngs[29] += timeSpent;
			apdat_.save_.lngs[3] = tm;
			
			// Example: a stamina time of 300 s is 300000 ms, so 700000 ms collected gives 2 points
			// and leaves 100000 ms for the next update.
			long time = apdat_.GetStaminaTime() * 1000;
			int staminaAdd = (int) (apdat_.save_.lngs[29] / time);
			apdat_.save_.lngs[29] = apdat_.save_.lngs[29] % time;

			if (staminaAdd > 0)
			{
				apdat_.save_.ints[25] = AppData.Clamp(
					apdat_.save_.ints[25] + staminaAdd, 0, apdat_.GetStaminaMax());
			}

			// At the maximum the leftover time is dropped, so a refill after spending starts from
			// zero.
			if (apdat_.save_.ints[25] >= apdat_.GetStaminaMax())
			{
				apdat_.save_.lngs[29] = 0;
			}
		}

		/// <summary>
		/// Inserts one background object per DISTVIEW_INFO row. Each row follows the camera's y
		/// scaled by 100 / data[1], so a row with data[1] 200 shifts 50 for a camera move of 100.
		/// Rows with a larger data[1] get a lower priority value: data[1] 100 gives -20000 and 50
		/// gives 80000, plus origin * 200.
		/// </summary>
		private void RenderDistantView()
		{
			int scene = GetSceneType();
			int[] camera = cam_[scene];
			
			for (int i = 0; i < DISTVIEW_INFO.Length; i++)
			{
				int[] data = DISTVIEW_INFO[i];
				int origin = data[0];
				int addY1 = VIEW_X - camera[0];
				int addY2 = VIEW_Y - (camera[1] * 100 / data[1]);
				int pri = (100 - data[1]) * 10 * 200 - 20000;
				apdat_.InsertGameObject(0, 23, -1, pri + origin * 200,
					data[2], 0, 0 + addY1, origin + addY2);
			}
		}

		/// <summary>
		/// Counts play days once per calendar day, in the time zone named by sysSave_.strs[9].
		/// Returns true only when a new day was counted. The very first call only starts the
		/// counters: slot 99 counts days and slot 100 the run of days.
		/// </summary>
		public bool UpdateBootDays()
		{
			if ((long) apdat_.save_.lngs[18] == -1)
			{
				apdat_.save_.lngs[18] = main.AppData.GetTimeMillis();
				apdat_.save_.ints[99] = 1;
				apdat_.save_.ints[100] = 1;
				return false;
			}

			// Nothing is counted until flag 4 is set.
			if (! apdat_.Check(4)) { return false; }

			JTimeZone zone = JTimeZone.GetTimeZone(apdat_.sysSave_.strs[9]);
			JCalendar cal = JCalendar.GetInstance(zone);
			// tomorrow is the midnight after the last counted login (lngs[18]) in that time zone.
			cal.SetTime(new JDate((long) apdat_.save_.lngs[18]));
			cal.Set(JCalendar.DATE, cal.Get(JCalendar.DATE) + 1);
			cal.Set(JCalendar.HOUR_OF_DAY, 0);
			cal.Set(JCalendar.MINUTE, 0);
			cal.Set(JCalendar.SECOND, 0);
			cal.Set(JCalendar.MILLISECOND, 0);
			long tomorrow = cal.GetTime().GetTime();
			
			long tm = main.AppData.GetTimeMillis();
			
			if (tm < tomorrow)
			{
				return false;
			}

			// progress is how far past that midnight it is now. Under 24 hours continues the run
			// in slot 100, more resets it to 1, and slot 99 counts every day. Example: from 23:00
			// to 09:00 the next day is 9 hours and continues the run; to 01:00 two days later is
			// 25 hours and resets it.
			long progress = tm - tomorrow;
			apdat_.save_.ints[99]++;

			if (progress < 24 * 3600 * 1000)
			{
				apdat_.save_.ints[100]++;
			}
			else
			{
				apdat_.save_.ints[100] = 1;
			}

			// The counters in slots 105 to 107 start over each new day.
			apdat_.save_.ints[107] = 0;
			apdat_.save_.ints[106] = 0;
			apdat_.save_.ints[105] = 0;

			int warMedalTotal = 0;
			for (int i = 0; i < apdat_.wappenData_.Length; i++)
			{
				if (apdat_.wappenData_[i] != null && apdat_.wappenData_[i].HasGet())
				{
					warMedalTotal += apdat_.wappenData_[i].GetMedal();
				}
			}

			// The login bonus opens on a run of 2 or more days, or when an acquired wappen gives
			// medals.
			if ((int) apdat_.save_.ints[100] >= 2 || warMedalTotal > 0)
			{
				SubForm s = new SubForm(SubForm.TYPE_LOGIN_BONUS);
				Push(s);
			}

			apdat_.UpdateTrialEvents();

			// The login is recorded as now, so the next count starts from the midnight after it.
			apdat_.save_.lngs[18] = tm;

			return true;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

        public override int GetTouchValue(int type, int index)
		{
			// Only the upper 16 bits name the value; the lower bits carry a row. So 0x20003 reads
			// select_.
			type = (int) (type & 0xffff0000);
			
			switch (type)
			{
				case 0x20000:
				{
					return select_;
				}
			}

			return base.GetTouchValue(type, index);
		}

		/// <summary>
		/// The row is written as given, without a range check. Other types go to the base.
		/// </summary>
		public override void SetTouchValue(int type, int value)
		{
			type = (int) (type & 0xffff0000);

			switch (type)
			{
				case 0x20000:
				{
					select_ = value;
					break;
				}

				default:
					base.SetTouchValue(type, value);
					break;
			}
		}

        /// <summary>
        /// Returns false when the touch was used here and true to let it go on. Component 20 is the
        /// camera area. Component 43 opens the arena screen on event type 1, after clearing touch
        /// guide 30.
        /// </summary>
        public override bool OnTouchEvent(TouchEvent e)
		{
			if (e.component.id == 20)
			{
				OnTouchCamera(e.type, e.component.value, e);
				return false;
			}

			if (e.component.id == 43)
			{
				if (e.type == 1)
				{
					apdat_.ClearTouchGuide(30);
					Push(new SubForm(SubForm.TYPE_ARENA));
				}
				return false;
			}

			return true;
		}

		/// <summary>
		/// Drags the camera of the current scene. Type 0 begins a drag and puts the cursor on the
		/// touch, type 8 scrolls by the move delta, and type 5 clicks key 0x100000 after a press
		/// without a drag. Type 1 ends the drag and sets the fling speed. With CELLSIZE 100 every
		/// scale is 1:1, so x is cam_[scene][0] plus e.x.
		/// </summary>
		public void OnTouchCamera(int type, int v, TouchEvent e)
		{
			kairo.unity.surface.TouchComponent c = e.component;
			int[] p = null;

			int CELLSIZE = 100;
			int scene = GetSceneType();
			int x = cam_[scene][0] + e.x * 100 / CELLSIZE;
			int y = cam_[scene][1] + (e.y - VIEW_Y) * 100 / CELLSIZE;
			float dx = e.dx * 100 / CELLSIZE;
			float dy = e.dy * 100 / CELLSIZE;

			switch (type)
			{
				case 0:
				{
					touchCameraPoint_.RemoveAllElements();
					touchCameraSpeed_.Set(0, 0, 0);
					touchDragCamera_ = true;
					cursorHideWait_ = CURSOR_HIDE_WAIT;

					// The press position lets type 8 ignore moves within 4 pixels of it while
					// buildLock_ holds.
					buildDownX_ = e.x;
					buildDownY_ = e.y;
					buildLock_ = true;

					// Outside state 0 the cursor jumps to the touch. A touch effect marks the
					// character (effect 1) or the plane (effect 9) under it.
					if (state_ != 0)
					{
						cursor_[scene][0] = x;
						cursor_[scene][1] = y;
						touchCursorRevision_ = true;

						game.room.RoomObject ro = GetTouchObject(false);
						if (ro != null)
						{
							if (ro.GetChara() != null)
							{
								surface.TouchEffect t = view_.AddEffect(1);
								t.arg_ = ro;
							}
							else if (ro.GetPlane() != null)
							{
								surface.TouchEffect t = view_.AddEffect(9);
								t.arg_ = ro;
							}
						}
					}
					break;
				}
				case 8:
				{
					// Moves of under 4 pixels on both axes from the press are ignored. The first
					// larger move drops the lock for the rest of the drag.
					if (buildLock_ &&
						(JMath.Abs(buildDownX_ - e.x) < 4 &&
						JMath.Abs(buildDownY_ - e.y) < 4))
					{
						break;
					}

					buildLock_ = false;

					if (touchDragCamera_)
					{
						// The press put the cursor on the touched cell. On the first real move it
						// returns to the middle of the view.
						if (touchCursorRevision_)
						{
							SetCursor(
								cam_[scene][0] + GetGameWidth() / 2,
								cam_[scene][1] + GetGameHeight() / 2);

							touchCursorRevision_ = false;
						}
						// A move longer than 25 pixels in one event (compared squared, with 625)
						// sets touchSkip_.
						if (dx * dx + dy * dy > 25 * 25)
						{
							touchSkip_ = true;
						}
						
						cursorHideWait_ = 0;

						// The camera moves against the finger: dragging right by 10 moves cam_ x
						// 10 left, clamped by SetCameraPosition.
						SetCameraPosition(cam_[scene][0] - (int) dx, cam_[scene][1] - (int) dy);
					}

					p = null;

					// touchCameraPoint_ keeps the last 5 deltas, newest first. When it is full,
					// the oldest array is taken off the end and reused for the new delta.
					if (touchCameraPoint_.Size() < 5)
					{
						p = new int[] {(int) dx, (int) dy};
					}
					else
					{
						p = (int[]) touchCameraPoint_.LastElement();
						p[0] = (int) dx;
						p[1] = (int) dy;
						touchCameraPoint_.RemoveElementAt(touchCameraPoint_.Size() - 1);
					}

					touchCameraPoint_.InsertElementAt(p, 0);

					break;
				}
				case 5:
				{
					// No delta was recorded since the press, so this was a tap. Outside state 0 it
					// becomes the key click.
					if (touchCameraPoint_.Size() == 0 && state_ != 0)
					{
						canvas_.KeyClick(0x100000);
					}
					break;
				}
				case 1:
				{
					// The fling speed is the release delta minus the newest recorded one. y goes
					// into the third component, and touchCameraDecimal_ starts again from 0.
					if (touchCameraPoint_.Size() > 0 && touchDragCamera_)
					{
						int[] f = (int[]) touchCameraPoint_.FirstElement();
						touchCameraSpeed_.Set((int) dx - f[0], 0, (int) dy - f[1]);
						touchCameraDecimal_.Set(0, 0, 0);
					}
					touchDragCamera_ = false;
					break;
				}
				case 12:
				{
					break;
				}
			}
		}

		/// <summary>
		/// Keeps the view inside the scene rectangle {x, y, width, height} from GetSceneView and
		/// centres the cursor in it. Example: with a scene at x 0, width 1000 and a game width of
		/// 240, x clamps into 0 to 760. For y the upper bound is applied last, so when the scene is
		/// shorter than the view the upper bound decides.
		/// </summary>
		public void SetCameraPosition(int x, int y)
		{
			int scene = GetSceneType();
			int[] sv = GetSceneView();
			int sw = sv[0] + sv[2];
			int sh = sv[1] + sv[3];

			cam_[scene][0] = AppData.Clamp(x, sv[0], sw - GetGameWidth());
			cam_[scene][1] = AppData.ClampMin(y, sv[1]);
			cam_[scene][1] = AppData.ClampMax(cam_[scene][1], sh - GetGameHeight());

			cursor_[scene][0] = cam_[scene][0] + GetGameWidth() / 2;
			cursor_[scene][1] = cam_[scene][1] + GetGameHeight() / 2;
		}

		/// <summary>
		/// The game area's width without the left margin VIEW_X.
		/// </summary>
		public int GetGameWidth()
		{
			return view_.GetGameWidth() - VIEW_X;
		}

		/// <summary>
		/// The height without the top margin VIEW_Y and the bottom info bar.
		/// </summary>
		public int GetGameHeight()
		{
			return view_.GetGameHeight() - BOTTOM_INFO_BAR - VIEW_Y;
		}

		/// <summary>
		/// When the view changes size, the cursor moves by half the change so it keeps its place
		/// relative to the centre. Example: a view 40 pixels wider moves the cursor 20 to the
		/// right.
		/// </summary>
		public void UpdateGameViewSize()
		{
			if (lastGameViewWidth_ == view_.GetGameWidth() &&
				lastGameViewHeight_ == view_.GetGameHeight())
			{
				return;
			}

			int moveX = view_.GetGameWidth() - lastGameViewWidth_;
			int moveY = view_.GetGameHeight() - lastGameViewHeight_;
			int scene = GetSceneType();
			
			SetCursor(
				cursor_[scene][0] + moveX / 2,
				cursor_[scene][1] + moveY / 2);

			lastGameViewWidth_ = view_.GetGameWidth();
			lastGameViewHeight_ = view_.GetGameHeight();
		}

		public void DrawMedalPoint(Graphics g)
		{
			apdat_.DrawMedalPoint(g, VIEW_Y, true, true);
		}

		/// <summary>
		/// Keeps the guest room object (kind 8, index 0) in step with save slot 64. A guest whose
		/// character id differs is removed from pubObjects_. When slot 64 is not -1 and no guest is
		/// present, its character is added.
		/// </summary>
		public void UpdateGuestObject()
		{
			game.room.RoomObject ro = GetRoomObject(8, 0);
			if (ro != null)
			{
				if (ro.GetChara().id_ != (int) apdat_.save_.ints[64])
				{
					apdat_.pubObjects_.RemoveElement(ro);
					ro = null;
				}
			}

			if (ro == null && (int) apdat_.save_.ints[64] != -1)
			{
				data.Character ch = apdat_.characters_[(int) apdat_.save_.ints[64]];
				int spawnBattle = 0;
				AddRoomObject(8, new game.DataPack(ch), 202, 46, 0, spawnBattle, 0, 1, null);
			}
		}

		/// <summary>
		/// On pause, suspend, terminate and focus loss, the game autosaves when this form is on top
		/// or when every live form above the bottom one is a menu SubForm (id 6). The loop starts
		/// at 1, so with nothing above onlyMenu stays true. These events return true.
		/// </summary>
		public override bool ProcessEvent(AppEvent evt)
		{
			switch (evt.Type)
			{
				case AppEventType.PAUSE:
				case AppEventType.SUSPEND:
				case AppEventType.TERMINATE:
				case AppEventType.FOCUS_LOST:
				{
					bool onlyMenu = true;
					for (int i = 1; i < formMan_.GetFormsNum(); i++)
					{
						kairo.unity.form.FormBase f = formMan_.GetForm(i);
						if (! f.IsAlive())
						{
							continue;
						}
						if (f.GetId() != 6 || ! ((SubForm) f).IsMenu())
						{
							onlyMenu = false;
						}
					}

					kairo.unity.form.FormBase topForm = formMan_.GetTopForm();
					if (this == topForm || onlyMenu)
					{
						apdat_.AutoSave();
					}
					
					if (evt.Type == AppEventType.PAUSE)
					{
						// A pause makes the next arena task repeat its server steps.
						initialArenaUpdate_ = false;
					}
					
					return true;
				}
			}
			return false;
		}

        /// <summary>
        /// Takes in notification values of the form "medal_N": each adds N medals, and every value
        /// is removed whatever its prefix. The loop runs from the end, so removing index i moves no
        /// value not yet read. Example: "medal_5" and "medal_20" add 25, then the game saves and an
        /// event tells the player.
        /// </summary>
        public void UpdateNotifyValue()
		{
			int apply = 0;
			
			system.notification.MyNotify doc = system.notification.MyNotify.GetInstance();
			for (int i = doc.GetValuesNum() - 1; i >= 0; --i)
			{
				string value = doc.GetValue(i);
				string[] pts = kairo.unity.util.StringUtil.Split(value, "_");

				if (pts[0] == "medal")
				{
					apply += int.Parse(pts[1]);
				}
				doc.RemoveValues(new int[]{i});
			}

			if (apply > 0)
			{
				apdat_.AddMedal(apply, 0);
				apdat_.SaveGame();
			
				system.billing.MyBilling.GetInstance().UpdateApplyTask(true);
				apdat_.Push(SubForm.MakeEvent("0&" + LT("ﾌﾟｯｼｭ通知により<br><0><1>ゲット", LT("ﾒﾀﾞﾙ") + "\t" + LT("", (long) apply)), string.Empty));
			}
		}

		/// <summary>
		/// Rebuilds offscreen_, passing DynamicRender and GetLayoutMethod as its callbacks.
		/// </summary>
		private void MakeOffscreen()
		{
			offscreen_ = Offscreen.CreateOffscreen(DynamicRender, null, GetLayoutMethod, 0);
		}

		/// <summary>
		/// Wraps _init as the callback RunOnUiThread takes in Run's mode 1.
		/// </summary>
		private void RunInit()
		{
			_init();
		}
    }
}
