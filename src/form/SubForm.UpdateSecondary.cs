/*
 * Runs one frame of a sub screen, choosing the branch by type_ and falling through to _update3 for
 * types not handled here. Each branch reads key pulses and repeats from canvas_ and soft labels
 * from apdat_, and changes state that lasts across frames, such as mode_, frame_, select_ and the
 * list and qlist arrays. It then returns true to stay open, pushes a child SubForm or a message,
 * or closes itself with Pop. A child screen reports back through dialog_ and its result_, which a
 * later frame reads and then clears. The animated screens use mode_ as the current phase and
 * frame_ to count frames within that phase.
 */
namespace form {
	/// <summary>
	/// サブ画面
	/// </summary>
	public partial class SubForm : MyFormBase, java.lang.JRunnable {
		/// <summary>
		/// 画面種別ごとの更新処理
		/// </summary>
		private bool _update2() {
			// In the adventure result, each qlist2_ row is a counter: column 0 is the shown total,
			// column 1 the amount still to add, column 3 the largest step per update, column 5 a
			// per-row step count and column 6 a bonus countdown. On commit, row 0 becomes the turn
			// record, row 1 goes to save slot 40, row 2 becomes achieveRatio_ and row 3 is added
			// as money.
			if (type_ == TYPE_ADVENTURE_RESULT) {
				// 冒険結果
				frame_++;
				// Once select_ has passed the last row, every count has finished. From then on, a
				// pulse of key 1048576 writes all the totals and closes the screen.
				if (mode_ == 1 && select_ >= qlist2_.Length) {
					switch1_ = true;
					if (canvas_.CheckKeyPulse(1048576)) {
						stage_.achieveRatio_ = qlist2_[2][0];
						apdat_.save_.ints[40] = (kairo.unity.util.SecureInt)qlist2_[1][0];
						// A result of -1 from GetNextRankPoint means there is no higher rank, so
						// no leftover rank points are kept.
						if (apdat_.GetNextRankPoint() == -1) {
							apdat_.save_.ints[40] = (kairo.unity.util.SecureInt)0;
						}
						// A highscoreTurn_ of -1 means no record yet, and a smaller turn count
						// beats the stored one. For example, a record of 30 and a result of 25
						// store 25.
						if (stage_.highscoreTurn_ == -1 || qlist2_[0][0] < stage_.highscoreTurn_) {
							stage_.highscoreTurn_ = qlist2_[0][0];
						}
						apdat_.AddMoney(qlist2_[3][0]);
						data.TownData town = stage_.GetTown();
						// The growth screen is pushed only for a town whose state_ is 1 and whose
						// growth_ is below 10000.
						if (town != null && town.state_ == 1 && town.growth_ < 10000) {
							SubForm growth = new SubForm(TYPE_TOWN_GROWTH);
							growth.town_ = town;
							growth.area_ = area_;
							growth.stage_ = stage_;
							base.Push(growth);
						}
						return base.Pop();
					}
				} else {
					// The pulse is read once, so every row step in this frame sees the same key
					// state.
					bool pushed = canvas_.CheckKeyPulse(1048576);
					if (mode_ == 0) {
						// Mode 0 is a 10-frame intro that a key pulse cuts short. frame_ is reset
						// to 0 when counting starts.
						if (frame_ >= 10 || pushed) {
							mode_ = 1;
							frame_ = 0;
						}
						formMan_.DrawAllForms();
					}
					if (mode_ == 1) {
						// While select_ is negative, no row counts. The first key pulse starts
						// counting at row 0.
						if (select_ < 0 && pushed) {
							select_ = 0;
						}
						// With no key pulse, the loop runs one step of the current row and stops.
						// With a pulse, it keeps stepping in the same frame while this form is on
						// top. A single press can therefore finish every row, stopping only where
						// a rank-up or bonus screen is pushed.
						while (0 <= select_ && select_ < qlist2_.Length) {
							int index = select_;
							int[] row = qlist2_[index];
							row[5]++;
							// A nonzero row[6] holds a bonus that is waiting. It goes up by one
							// each step and, on reaching 10, resets to 0 and pushes the
							// special-bonus screen. The row moves on only after that.
							if (row[6] > 0) {
								row[6]++;
								if (row[6] == 10) {
									row[6] = 0;
									SubForm bonus = new SubForm(TYPE_ADV_SPECIAL_BONUS);
									bonus.stage_ = stage_;
									// Row 3 gives the first prize (arg1_ 0) and row 2 the
									// achievement prize (arg1_ 1). The acquire flags are set so
									// the prize is armed only once.
									if (index == 3) {
										stage_.acquireFirstPrize_ = true;
										bonus.arg1_ = 0;
									} else if (index == 2) {
										stage_.acquireAchievePrize_ = true;
										bonus.arg1_ = 1;
									}
									return base.Push(bonus);
								}
							} else {
								// A pulse skips the 20-step wait before a row starts counting.
								if (pushed && row[5] < 20) {
									row[5] = 20;
								}
								if (row[5] >= 20 && row[1] != 0) {
									// Without a pulse, at most row[3] moves each step. For
									// example, a remainder of 250 with a step of 100 moves 100,
									// 100 and then 50. A pulse moves the whole remainder at once.
									int add = main.AppData.ClampMax(row[3], row[1]);
									if (pushed) {
										add = row[1];
									}
									row[1] -= add;
									row[0] += add;
									if (index == 1) {
										// ランクアップ判定
										if (apdat_.GetNextRankPoint() == -1) {
											row[0] = 0;
										}
										int oldRank = (int)apdat_.save_.ints[24];
										// Each threshold reached is subtracted and followed by one
										// RankUp, so a large gain can raise several ranks. For
										// example, with thresholds of 100 and then 200, a total of
										// 350 ranks up twice and keeps 50.
										while (true) {
											int next = apdat_.GetNextRankPoint();
											if (next == -1 || row[0] < next) {
												break;
											}
											row[0] -= next;
											apdat_.RankUp();
										}
										// Save slot 24 is compared before and after the loop, so
										// one rank-up screen shows both the old and the new rank.
										if (oldRank != (int)apdat_.save_.ints[24]) {
											SubForm rankup = new SubForm(TYPE_RANKUP);
											rankup.value1_ = oldRank;
											rankup.value2_ = (int)apdat_.save_.ints[24];
											return base.Push(rankup);
										}
									}
									// Row 2 stops at 10000 and drops any rest. Its prize is armed
									// only if it was not acquired yet and an item is set.
									if (index == 2 && row[0] >= 10000) {
										row[0] = 10000;
										row[1] = 0;
										if (!stage_.acquireAchievePrize_ && stage_.achievePrizeItem_ != -1) {
											row[6] = 1;
										}
									}
									// The first prize is armed only once row 3 has moved its full
									// amount.
									if (index == 3 && row[1] == 0 && !stage_.acquireFirstPrize_ && stage_.firstPrizeItem_ != -1) {
										row[6] = 1;
									}
								}
								// A row is finished after at least 10 steps, with nothing left to
								// move and no bonus waiting.
								if (row[5] >= 10 && row[1] == 0 && row[6] == 0) {
									select_++;
								}
							}
							if (pushed && select_ < qlist2_.Length && apdat_.IsTopForm(this)) {
								frame_++;
							} else {
								break;
							}
						}
					}
				}
			} else if (type_ == TYPE_SALVAGE) {
				// サルベージ
				if (kairo.common.cfg.Config.DEBUG_CMD && canvas_.CheckKeyState(64)) {
					frame_ = 17;
				}
				if (frame_ >= 17) {
					// From frame 17, sprite set 42 of resCom_ animates. Each pulse moves select_
					// to the next salvaged entry in ary1_, and after the last entry the screen
					// closes.
					apdat_.resCom_.seb[42].Frame();
					if (canvas_.CheckKeyPulse(1048576) || (kairo.common.cfg.Config.DEBUG_CMD && canvas_.CheckKeyState(64))) {
						select_++;
						if (select_ >= ary1_.Size()) {
							// Events 462 and 593 are each run only once, for the first salvaged
							// plane. Which one runs depends on whether event 98
							// has already happened.
							if (!apdat_.CheckAlreadyEvent(462) && !apdat_.CheckAlreadyEvent(593)) {
								game.Airplane plane = (game.Airplane)ary1_.FirstElement();
								if (apdat_.CheckAlreadyEvent(98)) {
									apdat_.ExecEvent(462, plane.GetName());
								} else {
									apdat_.ExecEvent(593, plane.GetName(), new int[] { plane.GetRepairCost() });
									apdat_.EndEvent(98);
								}
							}
							return base.Pop();
						}
					}
				}
			} else if (type_ == TYPE_LOTTERY_SELECT) {
				// くじ選択
				if (dialog_ != null) {
					dialog_ = null;
				}
				// A valueL1_ of 0 marks the first frame, which only stores the start time.
				if (valueL1_ == 0L) {
					valueL1_ = java.lang.JSystem.CurrentTimeMillis();
				} else {
					// Counting uses the clock in 50 ms steps, so frame_ catches up when frames are
					// slow. For example, 170 ms gives 3 steps: valueL1_ moves on 150 ms, keeping
					// 20 ms, and frame_ gains 2 here and 1 more below.
					long elapsed = java.lang.JSystem.CurrentTimeMillis() - valueL1_;
					long steps = elapsed / 50L;
					if (steps > 0L) {
						valueL1_ += steps * 50L;
						frame_ += (int)(steps - 1L);
					}
				}
				frame_++;
				if (frame_ >= 6) {
					mode_ = 1;
				}
				if (canvas_.CheckKeyRepeat(65536)) {
					// Adding the length before % keeps the index from going negative. With 4
					// columns, stepping back from 0 gives (0-1+4)%4 = 3. The column count is taken
					// from row 0, so every row is expected to have that length.
					selects_[0] = (selects_[0] - 1 + qlist1_[0].Length) % qlist1_[0].Length;
				} else if (canvas_.CheckKeyRepeat(262144)) {
					selects_[0] = (selects_[0] + 1 + qlist1_[0].Length) % qlist1_[0].Length;
				}
				if (canvas_.CheckKeyRepeat(131072)) {
					selects_[1] = (selects_[1] - 1 + qlist1_.Length) % qlist1_.Length;
				} else if (canvas_.CheckKeyRepeat(524288)) {
					selects_[1] = (selects_[1] + 1 + qlist1_.Length) % qlist1_.Length;
				}
				if (canvas_.CheckKeyPulse(1048576)) {
					// qlist1_ holds indices into lotData_, with the row in selects_[1] and the
					// column in selects_[0].
					data.LotData selected = apdat_.lotData_[qlist1_[selects_[1]][selects_[0]]];
					// A type_ 1 lot needs hangar space, so it is refused when GetAirplaneMax is 0
					// or less.
					if (selected.type_ == 1 && apdat_.GetAirplaneMax() <= 0) {
						return Push(MyFormBase.LT("格納庫が１つもありません"));
					}
					SubForm lottery = new SubForm(TYPE_LOTTERY);
					lottery.lot_ = selected;
					// The lottery screen gets this selection form as its dialog_. The lottery
					// screen pops it through formMan_ when its intro ends.
					lottery.dialog_ = this;
					base.Push(lottery);
					mode_ = 2;
					return true;
				}
				if (apdat_.IsPushSoftLabel(3)) {
					// Event 74 runs on leaving only when arg1_ is 0. resLottery_ is then disposed.
					if (arg1_ == 0) {
						apdat_.ExecEvent(74);
					}
					apdat_.resLottery_.Dispose();
					return base.Pop();
				}
			} else if (type_ == TYPE_LOTTERY) {
				// くじ
				data.LotData lot = lot_;
				// Mode 0 is the intro. At frame 14 a running th_ is asked to stop. The intro ends
				// only when frame_ is 15 or more and th_ is null, so it waits for the thread to
				// finish.
				if (mode_ == 0) {
					frame_++;
					formMan_.DrawAllForms();
					if (frame_ == 14 && th_ != null) {
						thInterrupt_ = true;
					}
					if (frame_ >= 15 && th_ == null) {
						if (dialog_ != null) {
							formMan_.Pop(dialog_);
						}
						dialog_ = null;
						MakeLotterySampleComplete();
						// Six preview slots start at -1 and are then filled. The preview starts
						// 250 ms later, from frame -5.
						lotSampleIndices_ = new int[6];
						main.Util.ArrayInit(lotSampleIndices_, -1);
						UpdateLotterySampleIndices();
						lotSampleBegin_ = java.lang.JSystem.CurrentTimeMillis() + 250L;
						lotSampleFrame_ = -5;
						frame_ = 0;
						mode_ = 1;
						// A free lot draws at once, with a count of 1 in column 1 of the chosen
						// qlist3_ row.
						if (lot.free_) {
							qlist3_[selects_[1]][1] = 1;
							lotteryDecide();
						}
					}
					return true;
				}
				// Mode 99 waits 15 frames and then closes the screen.
				if (mode_ == 99) {
					frame_++;
					if (frame_ >= 15) {
						return base.Pop();
					}
					return true;
				}
				apdat_.PlayBgm(20);
				bool finished = false;
				if (mode_ == 1) {
					bool decide = false;
					// A result_ of 0 from the confirmation dialog lets the draw go ahead without
					// the cost and space checks again.
					if (dialog_ != null) {
						if (dialog_.result_ == 0) {
							decide = true;
						}
						dialog_ = null;
					}
					// 景品サンプルの送り
					lotSampleFrame_ = (int)((java.lang.JSystem.CurrentTimeMillis() - lotSampleBegin_) / 50L);
					if (lotSampleFrame_ > 88) {
						lotSampleBegin_ = java.lang.JSystem.CurrentTimeMillis() + 250L;
						lotSampleFrame_ = -5;
						for (int i = 0; i < lotSampleIndices_.Length - 3; i++) {
							lotSampleIndices_[i] = lotSampleIndices_[i + 3];
						}
						for (int i = lotSampleIndices_.Length - 3; i < lotSampleIndices_.Length; i++) {
							lotSampleIndices_[i] = -1;
						}
						UpdateLotterySampleIndices();
					}
					if (!decide) {
						int maxCount = lot.GetMaxCount();
						// With pay type 2 (qlist3_ column 0), the count is capped at the ticket
						// stock but kept at least 1. For example, a maximum of 10 with 3 tickets
						// gives 3, and 0 tickets gives 1.
						if (qlist3_[selects_[1]][0] == 2) {
							maxCount = main.AppData.ClampMax(maxCount, main.AppData.ClampMin((int)lot.GetTicket().GetStock(), 1));
						}
						if (canvas_.CheckKeyRepeat(262144)) {
							// The count stays between 1 and maxCount.
							qlist3_[selects_[1]][1] = main.AppData.ClampMax(qlist3_[selects_[1]][1] + 1, maxCount);
						} else if (canvas_.CheckKeyRepeat(65536)) {
							qlist3_[selects_[1]][1] = main.AppData.ClampMin(qlist3_[selects_[1]][1] - 1, 1);
						}
						if (canvas_.CheckKeyPulse(1048576) && selects_[0] == 1) {
							int payType = qlist3_[selects_[1]][0];
							// Here the price is only checked: pay type 0 against save slot 15,
							// type 1 against medals and type 2 against ticket stock. Each cost is
							// the unit price times the count.
							if (payType == 0) {
								int pointCost = lot.GetPointCost() * qlist3_[selects_[1]][1];
								if ((int)apdat_.save_.ints[15] < pointCost) {
									return Push(MyFormBase.LT("<0>が足りません", "ﾏｲﾙﾎﾟｲﾝﾄ"));
								}
							} else if (payType == 1) {
								int medalCost = lot.GetMedalCost() * qlist3_[selects_[1]][1];
								if (apdat_.GetMedal() < medalCost) {
									return base.Push(MakeMedalDialogInfo(MyFormBase.LT("<0>が足りません", "青空ﾒﾀﾞﾙ"), medalCost, -1));
								}
							} else if (payType == 2) {
								int ticketCount = qlist3_[selects_[1]][1];
								if (lot_.GetTicket().GetStock() < ticketCount) {
									return Push(MyFormBase.LT("<0>が\n不足しています", lot_.GetTicket().GetName()));
								}
							}
							if (lot.type_ == 1) {
								// 格納庫の空き確認
								int planeCount = apdat_.airplanes_.Size() + qlist3_[selects_[1]][1];
								int planeMax = apdat_.GetAirplaneMax();
								if (apdat_.CheckAlreadyEvent(582)) {
									planeCount += apdat_.trunkAirplanes_.Size();
									planeMax += apdat_.GetTrunkMax();
								}
								if (planeCount > planeMax) {
									return Push(MyFormBase.LT("格納庫に空きがありません\n機体の売却が必要です"), MyFormBase.LT("続行\t戻る"));
								}
							}
							decide = true;
						} else if (apdat_.IsPushSoftLabel(3)) {
							// Soft label 3 leaves through the exit mode 99 and runs event 74.
							mode_ = 99;
							frame_ = 0;
							apdat_.frmGame_.ResetOffscreen();
							apdat_.ExecEvent(74);
						}
					}
					if (decide) {
						lotteryDecide();
					}
				} else if (mode_ == 2) {
					// Mode 2 waits 8 frames before mode 3. Soft label 3 goes back to mode 1, or to
					// exit mode 99 for a free lot.
					frame_++;
					if (frame_ >= 8) {
						mode_ = 3;
						frame_ = 0;
					} else if (apdat_.IsPushSoftLabel(3)) {
						mode_ = 1;
						frame_ = 0;
						if (lot.free_) {
							mode_ = 99;
							frame_ = 0;
							apdat_.frmGame_.ResetOffscreen();
							apdat_.ExecEvent(74);
						}
					}
				} else if (mode_ == 3) {
					frame_++;
					// In mode 3, a pulse plays sound 46 and calls lotteryRun. Without a pulse,
					// list2_ is refilled each frame with distinct random row indices.
					if (canvas_.CheckKeyPulse(1048576)) {
						apdat_.PlaySe(46);
						lotteryRun();
					} else if (apdat_.IsPushSoftLabel(3)) {
						mode_ = 1;
						frame_ = 0;
						if (lot.free_) {
							mode_ = 99;
							frame_ = 0;
							apdat_.frmGame_.ResetOffscreen();
							apdat_.ExecEvent(74);
						}
					} else {
						main.Util.ArrayInit(list2_, -1);
						// A duplicate lowers i so the same slot is drawn again. This ends only if
						// list2_ is no longer than qlist1_.
						for (int i = 0; i < list2_.Length; i++) {
							int candidate = main.Util.Random(qlist1_.Length);
							if (main.Util.Search(list2_, candidate, 0, -1) != -1) {
								i--;
							} else {
								list2_[i] = candidate;
							}
						}
					}
				} else if (mode_ == 4) {
					// 景品の落下演出
					int speed = 1;
					// Holding key 1048576 runs 5 steps of the prize drop per frame instead of 1.
					if (canvas_.CheckKeyState(1048576)) {
						speed = 5;
					}
					for (int step = 0; step < speed; step++) {
						frame_++;
						list1_[3]++;
						// ary3_ queues batches of prizes. When the current batch ary1_ is empty,
						// the next batch takes its place.
						if (ary1_.Size() == 0 && ary3_.Size() > 0) {
							ary1_ = (java.util.Vector)ary3_.FirstElement();
							ary3_.RemoveElementAt(0);
						}
						bool allDone = true;
						for (int i = 0; i < ary1_.Size(); i++) {
							// Each entry pairs a DataPack with an int state array. anim[0] is its
							// phase and anim[7] counts steps within that phase.
							object[] entry = (object[])ary1_.ElementAt(i);
							game.DataPack pack = (game.DataPack)entry[0];
							int[] anim = (int[])entry[1];
							anim[7]++;
							// Phase 0 waits 2 steps and then places the prize. Entries are spaced
							// 45 apart around 0, so 3 entries sit at -45, 0 and 45. They start at
							// height 200, or 300 for plane lots, plus the amount the game height
							// exceeds 240.
							if (anim[0] == 0) {
								if (anim[7] >= 2) {
									int space = 45;
									anim[0] = 1;
									anim[7] = 0;
									anim[1] = -(ary1_.Size() - 1) * space / 2 + i * space;
									anim[2] = 0;
									anim[3] = 200 + (view_.GetGameHeight() - 240);
									anim[6] = 0;
									// anim[8] picks the sprite by pack type. anim[9] is container_
									// times 2 for plane lots, plus 1 or 2 when optL_[0] is at
									// least 1. An optL_[0] of 2 also sets anim[10].
									if (pack.type_ == 10) {
										anim[8] = 14;
									} else if (pack.type_ == 0) {
										anim[8] = 1;
									} else {
										anim[8] = 2;
									}
									anim[9] = 0;
									if (lot.type_ == 1) {
										anim[3] = 300 + (view_.GetGameHeight() - 240);
										anim[9] = pack.GetPlaneData(true).container_ * 2;
									}
									if (pack.optL_[0] >= 1L) {
										if (pack.type_ == 2) {
											anim[9] += 1;
										} else {
											anim[9] += 2;
										}
										if (pack.optL_[0] == 2L) {
											anim[10] = 1;
										}
									}
								}
							} else if (anim[0] == 1) {
								// Phase 1 is a fall under constant gravity: the speed anim[6]
								// drops by one each step and is added to the height anim[3].
								anim[6]--;
								anim[3] += anim[6];
								if (anim[3] <= 0) {
									// 着地して跳ね返る
									float rate = anim[3] / anim[6];
									anim[6] = -anim[6] / 6;
									anim[3] = (int)(anim[6] * rate);
									if (java.lang.JMath.Abs(anim[6]) <= 1) {
										anim[6] = 0;
										if (lot.type_ == 1) {
											anim[0] = 4;
											anim[7] = 0;
											if (!pack.GetPlaneData(true).isAcquire_) {
												anim[0] = 5;
											}
										} else {
											anim[0] = 2;
											anim[7] = -i * 35;
										}
									} else if (lot.type_ == 1) {
										// Each bounce adds particles 26 apart across the sprite
										// width. Their sideways speed grows with distance from the
										// centre, up to 300 at the edge. For example, a half width
										// of 13 gives particles at -13 and 13 with speeds -300 and
										// 300.
										int[] sprite = apdat_.resLottery_.seb[2].GetSprite(anim[9], 1);
										int half = sprite[4] / 2;
										for (int x = -half; x <= half; x += 26) {
											int speedX = java.lang.JMath.Abs(x) * 300 / java.lang.JMath.Abs(half);
											if (x < 0) {
												speedX *= -1;
											}
											int[] particle = new int[8];
											particle[2] = anim[1] + x;
											particle[3] = anim[2];
											particle[5] = speedX;
											ary2_.AddElement(particle);
										}
										apdat_.PlaySe(18);
									} else {
										int half = 13;
										for (int x = -half; x <= half; x += 26) {
											int speedX = java.lang.JMath.Abs(x) * 300 / java.lang.JMath.Abs(half);
											if (x < 0) {
												speedX *= -1;
											}
											int[] particle = new int[8];
											particle[2] = anim[1] + x;
											particle[3] = anim[2];
											particle[5] = speedX;
											ary2_.AddElement(particle);
										}
										apdat_.PlaySe(45);
									}
								}
							} else if (anim[0] == 2) {
								// Phase 2 plays sound 6 at step 20 and ends at step 50. Phases 4
								// and 5 last 83 and 100 steps. Phase 3 means the entry is
								// finished.
								int wait = 50;
								if (anim[7] == 20) {
									apdat_.PlaySe(6);
								}
								if (anim[7] >= wait) {
									anim[0] = 3;
									anim[7] = 0;
								}
							} else if (anim[0] == 4) {
								if (anim[7] >= 83) {
									anim[0] = 3;
									anim[7] = 0;
								}
							} else if (anim[0] == 5) {
								if (anim[7] >= 100) {
									anim[0] = 3;
									anim[7] = 0;
								}
							}
							if (anim[0] != 3) {
								allDone = false;
							}
						}
						// Any qlist1_ row whose column 1 has become nonzero keeps counting up.
						for (int i = 0; i < qlist1_.Length; i++) {
							if (qlist1_[i][1] > 0) {
								qlist1_[i][1]++;
							}
						}
						// Plane lots collect the prizes at once. Other lots enter mode 5, which
						// plays the jingle and waits for a pulse while switch1_ is set.
						if (allDone) {
							if (lot_.type_ == 1) {
								finished = true;
							} else {
								mode_ = 5;
								frame_ = 0;
							}
							break;
						}
					}
				} else if (mode_ == 5) {
					frame_++;
					if (frame_ == 1) {
						apdat_.PlayJingle(21, 20);
					}
					if (switch1_ && canvas_.CheckKeyPulse(1048576)) {
						finished = true;
					}
				} else if (mode_ == 6) {
					frame_++;
					// Mode 6 pauses 15 frames, or 10 for plane lots, and then returns to mode 1.
					// The ticket count is clamped again to the stock, with a minimum of 1.
					int wait = 15;
					if (lot.type_ == 1) {
						wait = 10;
					}
					if (frame_ >= wait) {
						if (qlist3_[selects_[1]][0] == 2) {
							qlist3_[selects_[1]][1] = main.AppData.ClampMax(qlist3_[selects_[1]][1], main.AppData.ClampMin((int)lot_.GetTicket().GetStock(), 1));
						}
						mode_ = 1;
						frame_ = 0;
						ary1_.RemoveAllElements();
						lotSampleBegin_ = java.lang.JSystem.CurrentTimeMillis() + 250L;
						lotSampleFrame_ = -5;
					}
				}
				// 演出用の粒子
				if (ary2_ != null) {
					for (int i = ary2_.Size() - 1; i >= 0; i--) {
						int[] particle = (int[])ary2_.ElementAt(i);
						if (particle[0] == 0) {
							particle[2] += particle[5] / 100;
							particle[3] += particle[6] / 100;
							particle[4] += particle[7] / 100;
							particle[5] = particle[5] * 99 / 100;
							particle[6] = particle[6] * 99 / 100;
							if (++particle[1] >= 10) {
								ary2_.RemoveElementAt(i);
							}
						} else if (particle[0] == 1 || particle[0] == 2) {
							if (++particle[1] >= 10) {
								ary2_.RemoveElementAt(i);
							}
						}
					}
				}
				if (finished) {
					// 景品の受け取り
					for (int i = 0; i < ary1_.Size(); i++) {
						object[] entry = (object[])ary1_.ElementAt(i);
						game.DataPack pack = (game.DataPack)entry[0];
						if (pack.type_ == 10) {
							pack.GetItem().AddStock(1L);
							pack.GetItem().GetData().new_ = false;
						} else if (pack.type_ == 0) {
							apdat_.AddStockParts(pack.GetParts(), true);
							pack.GetParts().GetData().new_ = false;
						} else if (pack.type_ == 2) {
							game.Airplane plane = pack.GetPlane();
							plane.GetData().SetAcquire();
							if (apdat_.airplanes_.Size() < apdat_.GetAirplaneMax()) {
								plane.Regist();
							}
							apdat_.AddAirplane(plane);
							SubForm info = new SubForm(22);
							info.airplane_ = plane;
							info.arg1_ = 1;
							base.Push(info);
						}
						apdat_.lotteryGiftBuffer_.Remove(pack);
					}
					// When no batch is left, the game saves and moves to mode 6. Otherwise mode 4
					// drops the next batch.
					if (ary3_.Size() == 0) {
						apdat_.AutoSave();
						mode_ = 6;
						frame_ = 0;
						if (lot.type_ == 1) {
							ary1_.RemoveAllElements();
						}
					} else {
						ary1_.RemoveAllElements();
						mode_ = 4;
						frame_ = 0;
					}
				}
			} else if (type_ == TYPE_TOWN) {
				// 町
				if (dialog_ != null) {
					// A returned dialog_ is either the shop or the refuel confirmation. Any
					// non-shop result_ of 0 charges the refuel cost once. It then fills each unit
					// present on the field to the limit of status 1; for example, fuel of 30 out
					// of 100 gains 70.
					if (dialog_.type_ != TYPE_TOWN_SHOP && dialog_.result_ == 0) {
						// 燃料補給
						int cost = GetRefuelCost();
						apdat_.SubMoney(cost);
						game.@field.FieldUnit[] units = apdat_.field_.myGroup_.units_;
						for (int i = 0; i < units.Length; i++) {
							game.@field.FieldUnit unit = units[i];
							if (unit == null || !unit.IsExistField()) {
								continue;
							}
							game.Fighter fighter = unit.fighter_;
							int fuel = fighter.GetStatus(1);
							int fuelMax = fighter.GetStatusLimit(1)[1];
							int lack = fuelMax - fuel;
							if (lack > 0) {
								fighter.AddStatus(1, lack);
								game.StatusBox box = unit.GetStatusBox();
								box.Effect(1, null);
							}
						}
					}
					dialog_ = null;
				}
				frame_++;
				if (canvas_.CheckKeyRepeat(131072)) {
					select_ = (select_ - 1 + list1_.Length) % list1_.Length;
				} else if (canvas_.CheckKeyRepeat(524288)) {
					select_ = (select_ + 1 + list1_.Length) % list1_.Length;
				}
				bool close = false;
				if (canvas_.CheckKeyPulse(1048576)) {
					// list1_ maps menu rows to commands: 0 opens the shop, 1 refuels and 4 leaves.
					int command = list1_[select_];
					if (command == 0) {
						dialog_ = new SubForm(TYPE_TOWN_SHOP);
						dialog_.area_ = area_;
						dialog_.stage_ = stage_;
						dialog_.town_ = town_;
						return base.Push(dialog_);
					}
					if (command == 1) {
						// The refuel is refused when nothing needs fuel or the money falls short.
						// Otherwise a yes/no message is pushed, and the refuel itself runs when a
						// non-shop dialog_ comes back with result_ 0.
						if (GetRefuelSize() == 0) {
							return Push(MyFormBase.LT("補給の必要はありません"));
						}
						int cost = GetRefuelCost();
						if (!apdat_.CheckMoney(cost)) {
							return Push(MyFormBase.LT("お金が足りません"));
						}
						return Push(MyFormBase.LT("燃料を満タンにします\n費用:<0>", MyFormBase.YEN(cost)), MyFormBase.LT(BUTTONSTR_HAI_IIE));
					}
					if (command == 4) {
						close = true;
					}
				} else if (apdat_.IsPushSoftLabel(3)) {
					close = true;
				}
				if (close) {
					// On leaving, town_.chara_ is written to save slot 6 before event 292 runs.
					apdat_.save_.ints[6] = (kairo.unity.util.SecureInt)town_.chara_;
					apdat_.ExecEvent(292);
					return base.Pop();
				}
			} else if (type_ == TYPE_ANALYZE) {
				// 解析
				if (dialog_ != null) {
					// The list1_ slots hold item ids, or -1 when empty. A choice from the item
					// picker replaces the selected slot, and a result from the confirm screen
					// closes this screen with that result.
					if (dialog_.type_ == TYPE_ANALYZE_ITEM) {
						if (dialog_.result_ != -1) {
							list1_[select_] = dialog_.result_;
						}
					} else if (dialog_.type_ == TYPE_ANALYZE_CONFIRM && dialog_.result_ != -1) {
						return Pop(dialog_.result_);
					}
					dialog_ = null;
				}
				if (canvas_.CheckKeyRepeat(65536)) {
					select_ = (select_ - 1 + list1_.Length) % list1_.Length;
				} else if (canvas_.CheckKeyRepeat(262144)) {
					select_ = (select_ + 1 + list1_.Length) % list1_.Length;
				}
				// select2_ switches between two rows: row 0 picks an item for the slot in select_,
				// and row 1 starts the analysis.
				int rows = 2;
				if (canvas_.CheckKeyRepeat(131072)) {
					select2_ = (select2_ - 1 + rows) % rows;
				} else if (canvas_.CheckKeyRepeat(524288)) {
					select2_ = (select2_ + 1 + rows) % rows;
				}
				if (canvas_.CheckKeyPulse(1048576)) {
					if (select2_ == 0) {
						dialog_ = new SubForm(TYPE_ANALYZE_ITEM);
						dialog_.list2_ = list1_;
						dialog_.value1_ = select_;
						return base.Push(dialog_);
					}
					int cost = 0;
					int count = 0;
					// The cost adds up GetAnalyzeCost for each filled slot, passing the whole
					// list. For example, [5,-1,7] gives a count of 2. Nothing happens when every
					// slot is empty.
					for (int i = 0; i < list1_.Length; i++) {
						if (list1_[i] != -1) {
							cost += apdat_.items_[list1_[i]].GetAnalyzeCost(list1_);
							count++;
						}
					}
					if (count > 0) {
						if (!apdat_.CheckMoney(cost)) {
							return Push(MyFormBase.LT("お金が足りません"));
						}
						dialog_ = new SubForm(TYPE_ANALYZE_CONFIRM);
						dialog_.value1_ = cost;
						dialog_.list1_ = list1_;
						dialog_.floor_ = floor_;
						return base.Push(dialog_);
					}
				} else {
					if (apdat_.IsPushSoftLabel(3)) {
						return base.Pop();
					}
					if (apdat_.IsPushSoftLabel(15)) {
						// Soft label 15 empties the selected slot.
						list1_[select_] = -1;
					}
				}
			} else if (type_ == TYPE_ANALYZE_ITEM) {
				// 解析アイテム選択
				if (canvas_.CheckKeyRepeat(65536)) {
					// qlist1_ holds pages of item ids, and a pulse returns the selected id through
					// Pop. mode_ only switches between 0 and 1 here.
					page_ = (page_ - 1 + qlist1_.Length) % qlist1_.Length;
				} else if (canvas_.CheckKeyRepeat(262144)) {
					page_ = (page_ + 1 + qlist1_.Length) % qlist1_.Length;
				}
				int[] items = qlist1_[page_];
				if (canvas_.CheckKeyRepeat(131072)) {
					select_ = (select_ - 1 + items.Length) % items.Length;
				} else if (canvas_.CheckKeyRepeat(524288)) {
					select_ = (select_ + 1 + items.Length) % items.Length;
				}
				if (canvas_.CheckKeyPulse(1048576)) {
					return Pop(items[select_]);
				}
				if (apdat_.IsPushSoftLabel(3)) {
					return base.Pop();
				}
				if (apdat_.IsPushSoftLabel(19)) {
					mode_ = (mode_ + 1) % 2;
				}
			} else if (type_ == TYPE_ANALYZE_FINISH) {
				// 解析結果
				frame_++;
				// Each result slot moves through stages, started later for each slot: slot i waits
				// 5+15i frames, so slot 2 waits 35. Ten frames later, analyzeResult_[i][2] == 1
				// goes to success stage 2, or stage 4 when [3] is -1. Any other value goes to
				// failure stage 3.
				game.room.LaboTask task = floor_.laboTask_;
				for (int i = 0; i < qlist1_.Length; i++) {
					int[] slot = qlist1_[i];
					// A nonzero slot[7] counts up and, after 10, sets slot[8]. slot[8] marks the
					// slot as done.
					if (slot[7] != 0) {
						slot[7]++;
						if (slot[7] > 10) {
							slot[8] = 1;
						}
					}
					slot[1]++;
					if (slot[0] == 0) {
						if (slot[1] >= 5 + i * 15) {
							slot[0] = 1;
							slot[1] = 0;
						}
					} else if (slot[0] == 1) {
						if (slot[1] >= 10) {
							if (task.analyzeResult_[i][2] == 1) {
								// 成功
								slot[0] = 2;
								slot[1] = 0;
								int[] effect = new int[6];
								effect[0] = i;
								effect[5] = 7;
								ary1_.AddElement(effect);
								apdat_.PlaySe(6);
								if (task.analyzeResult_[i][3] == -1) {
									slot[0] = 4;
								}
							} else {
								// 失敗
								slot[0] = 3;
								slot[1] = 0;
								int[] effect = new int[6];
								effect[0] = i;
								effect[1] = 1;
								effect[5] = 7;
								ary1_.AddElement(effect);
								apdat_.PlaySe(7);
								slot[2] = -1;
								slot[3] = -1;
							}
						}
					} else if (slot[0] == 2) {
						if (slot[1] >= 2) {
							if (slot[7] == 0) {
								slot[7] = 1;
							}
							int time = slot[1] - 2;
							slot[2] = -1;
							slot[3] = 1;
							slot[6] = main.Util.Easing2(0, 30, 12, time + 1, 80);
						}
						if (slot[1] >= 20) {
							slot[8] = 1;
						}
					} else if (slot[0] == 3) {
						if (slot[7] == 0) {
							slot[7] = 1;
						}
					} else if (slot[0] == 4 && slot[1] == 2) {
						if (slot[7] == 0) {
							slot[7] = 1;
						}
						slot[2] = -1;
						slot[3] = -1;
					}
				}
				// Effects are removed once their frame passes the last frame of their sprite: seb
				// 78 for success and effect 38 for failure.
				for (int i = ary1_.Size() - 1; i >= 0; i--) {
					int[] effect = (int[])ary1_.ElementAt(i);
					effect[2]++;
					if (effect[1] == 0 && effect[2] >= apdat_.resCom_.seb[78].GetMaxFrame()) {
						ary1_.RemoveElementAt(i);
					}
					if (effect[1] == 1 && effect[2] >= apdat_.resEffect_.seb[38].GetMaxFrame()) {
						ary1_.RemoveElementAt(i);
					}
				}
				// switch1_ becomes true only once every slot has slot[8] set, and after that it is
				// not checked again.
				if (!switch1_) {
					switch1_ = true;
					for (int i = 0; i < qlist1_.Length; i++) {
						if (qlist1_[i][8] == 0) {
							switch1_ = false;
						}
					}
				}
				if (switch1_ && canvas_.CheckKeyPulse(1048576)) {
					// On commit, each success whose [3] is not -1 creates that item with quality
					// [4] and adds [5] stock. Every success also marks its source item [0] as
					// analyzed. laboTask_ then stops.
					for (int i = 0; i < task.analyzeResult_.Length; i++) {
						if (task.analyzeResult_[i][2] == 1 && task.analyzeResult_[i][3] != -1) {
							game.Item item = new game.Item(apdat_.itemData_[task.analyzeResult_[i][3]]);
							item.SetQuality(task.analyzeResult_[i][4]);
							item.AddStock(task.analyzeResult_[i][5]);
						}
						if (task.analyzeResult_[i][2] == 1) {
							data.ItemData analyzed = apdat_.itemData_[task.analyzeResult_[i][0]];
							analyzed.analyzed_ = true;
						}
					}
					floor_.laboTask_.Stop();
					return base.Pop();
				}
			} else if (type_ == TYPE_TEAM_INFO) {
				// チーム情報
				if (dialog_ != null) {
					// After the detail screen returns, the shown decoration is looked up in the
					// qlist1_ grid and the cursor moves onto it. found stops the outer loop, and
					// break stops the inner one.
					data.DecorationData decoration = apdat_.decorationData_[dialog_.list1_[dialog_.page_]];
					bool found = false;
					for (int row = 0; row < qlist1_.Length && !found; row++) {
						for (int col = 0; col < qlist1_[row].Length; col++) {
							if (decoration.id_ == qlist1_[row][col]) {
								selects_[0] = col;
								selects_[1] = row;
								found = true;
								break;
							}
						}
					}
					dialog_ = null;
				}
				frame_++;
				// There are three pages, and only page 2 opens decoration details.
				int pages = 3;
				if (canvas_.CheckKeyRepeat(65536)) {
					page_ = (page_ - 1 + pages) % pages;
				} else if (canvas_.CheckKeyRepeat(262144)) {
					page_ = (page_ + 1 + pages) % pages;
				}
				if (page_ == 2 && canvas_.CheckKeyPulse(1048576) && qlist1_[selects_[1]][selects_[0]] != -1) {
					dialog_ = new SubForm(TYPE_DECORATION_INFO);
					dialog_.decoration_ = apdat_.decorationData_[qlist1_[selects_[1]][selects_[0]]];
					// The return above reads the decoration shown back from list1_ at page_.
					dialog_.list1_ = new int[] { dialog_.decoration_.id_ };
					return base.Push(dialog_);
				}
				if (apdat_.IsPushSoftLabel(3)) {
					return base.Pop();
				}
			} else if (type_ == TYPE_LVUP_TECHNOLOGY_LIST) {
				// 技術の進化
				if (dialog_ != null) {
					if (dialog_.type_ == TYPE_LVUP_TECHNOLOGY_CONFIRM && dialog_.result_ != -1) {
						return Pop(dialog_.result_);
					}
					dialog_ = null;
				}
				if (canvas_.CheckKeyRepeat(65536)) {
					page_ = (page_ - 1 + qlist1_.Length) % qlist1_.Length;
				} else if (canvas_.CheckKeyRepeat(262144)) {
					page_ = (page_ + 1 + qlist1_.Length) % qlist1_.Length;
				}
				int[] technologies = qlist1_[page_];
				if (canvas_.CheckKeyRepeat(131072)) {
					select_ = (select_ - 1 + technologies.Length) % technologies.Length;
				} else if (canvas_.CheckKeyRepeat(524288)) {
					select_ = (select_ + 1 + technologies.Length) % technologies.Length;
				}
				if (canvas_.CheckKeyPulse(1048576)) {
					int technologyId = technologies[select_];
					if (technologyId != -1) {
						data.TechnologyData technology = apdat_.technologyData_[technologyId];
						if (technology.level_ < technology.levelups_.Length) {
							int needItem = technology.levelups_[technology.level_][0];
							int needCount = technology.levelups_[technology.level_][1];
							if (apdat_.itemData_[needItem].GetStock() < needCount) {
								return Push(MyFormBase.LT("進化に必要なアイテムが\n不足しています"));
							}
							dialog_ = new SubForm(TYPE_LVUP_TECHNOLOGY_CONFIRM);
							dialog_.floor_ = floor_;
							dialog_.object_ = technology;
							return base.Push(dialog_);
						}
					}
				} else if (apdat_.IsPushSoftLabel(3)) {
					return base.Pop();
				}
			} else if (type_ == TYPE_BELONGINGS || type_ == TYPE_SWEEP_ITEM) {
				// 所持品
				int oldPage = page_;
				if (canvas_.CheckKeyRepeat(65536)) {
					page_ = (page_ - 1 + ary1_.Size()) % ary1_.Size();
				}
				if (canvas_.CheckKeyRepeat(262144)) {
					page_ = (page_ + 1 + ary1_.Size()) % ary1_.Size();
				}
				if (oldPage != page_) {
					select_ = 0;
					scrollValue_ = 0;
				}
				object[] pageData = (object[])ary1_.ElementAt(page_);
				java.util.Vector packs = (java.util.Vector)pageData[1];
				// ScrollControl handles moving through the packs with 6 rows shown.
				ScrollControl(packs.Size(), 6);
				if (canvas_.CheckKeyPulse(1048576)) {
					// 決定キーでは何もしない
				} else if (canvas_.CheckKeyPulse(33554432) && select_ < packs.Size()) {
					game.DataPack pack = (game.DataPack)packs.ElementAt(select_);
					if (pack.type_ == 10) {
						data.ItemData itemData = pack.GetItemData(true);
						if (itemData.GetStock() > 0L) {
							long useTime = itemData.GetUseItemTime(0);
							if (itemData.IsUseCafePilot()) {
								dialog_ = new SubForm(TYPE_USE_TOOL_CHARA);
								dialog_.chara_ = chara_;
								dialog_.itemData_ = itemData;
								return base.Push(dialog_);
							}
							// A timed item cannot be used while another timed item is active. save
							// slot SAVEI_GET_USETOOL holds the active item id, or -1.
							if (useTime > 0L && (int)apdat_.save_.ints[main.AppData.SAVEI_GET_USETOOL] != -1) {
								apdat_.ExecEvent(516, apdat_.itemData_[(int)apdat_.save_.ints[main.AppData.SAVEI_GET_USETOOL]].GetName());
								return true;
							}
							dialog_ = new SubForm(TYPE_USE_TOOL);
							dialog_.itemData_ = itemData;
							return base.Push(dialog_);
						}
					}
				} else if (apdat_.IsPushSoftLabel(3)) {
					return base.Pop();
				}
			} else if (type_ == TYPE_MERCENARY_REQUIRE) {
				// 求人
				if (dialog_ != null) {
					// A result_ of 0 from the confirmation starts thread job 4.
					if (dialog_.result_ == 0) {
						ThreadStart(4, null);
						dialog_ = null;
						return true;
					}
					dialog_ = null;
				}
				int oldMode = mode_;
				// In mode 0 the three rows are: two conditions and a final post row. The post row
				// checks the money and asks for confirmation. The other rows open mode 1 with
				// select2_ set to the slot's current value.
				if (mode_ == 0) {
					int count = 3;
					if (canvas_.CheckKeyRepeat(131072)) {
						select_ = (select_ - 1 + count) % count;
					} else if (canvas_.CheckKeyRepeat(524288)) {
						select_ = (select_ + 1 + count) % count;
					}
					if (canvas_.CheckKeyPulse(1048576)) {
						if (select_ == count - 1) {
							int cost = GetMercenaryRequireCost();
							if (!apdat_.CheckMoney(cost)) {
								return Push(MyFormBase.LT("お金が足りません"));
							}
							return Push(MyFormBase.LT("費用を支払い、\n求人を貼りだします"), MyFormBase.LT(BUTTONSTR_HAI_IIE));
						}
						mode_ = 1;
						select2_ = list1_[select_];
					} else if (apdat_.IsPushSoftLabel(3)) {
						return base.Pop();
					}
				} else if (mode_ == 1) {
					// In mode 1, select2_ cycles through the options for the chosen row. A pulse
					// stores the option, and soft label 3 drops it. A change of mode redraws every
					// form.
					string[] table = MERCENARYREQUIRETABLES[select_];
					if (canvas_.CheckKeyRepeat(131072)) {
						select2_ = (select2_ - 1 + table.Length) % table.Length;
					} else if (canvas_.CheckKeyRepeat(524288)) {
						select2_ = (select2_ + 1 + table.Length) % table.Length;
					}
					if (canvas_.CheckKeyPulse(1048576)) {
						list1_[select_] = select2_;
						mode_ = 0;
					} else if (apdat_.IsPushSoftLabel(3)) {
						mode_ = 0;
					}
				}
				if (oldMode != mode_) {
					formMan_.DrawAllForms();
				}
			} else if (type_ == TYPE_TEAM_REGIST) {
				// チーム登録
				if (dialog_ != null) {
					// A result of -99 from the emblem picker means "clear" and is stored as -1,
					// while -1 means it was cancelled. Any other dialog_ with result_ 0 is the
					// submit confirmation and starts thread job 3.
					if (dialog_.type_ == TYPE_EMBLEM_SELECT) {
						if (dialog_.result_ != -1) {
							int emblem = dialog_.result_;
							if (emblem == -99) {
								emblem = -1;
							}
							list1_[dialog_.value1_] = emblem;
						}
					} else if (dialog_.result_ == 0) {
						dialog_ = null;
						ThreadStart(3, null);
						return true;
					}
					dialog_ = null;
				}
				// Row 0 is the name, the rows after it are the list1_ emblem slots, and the last
				// row submits. With two slots this gives rows 0 to 3.
				int count = list1_.Length + 2;
				if (canvas_.CheckKeyRepeat(131072)) {
					select_ = (select_ - 1 + count) % count;
				} else if (canvas_.CheckKeyRepeat(524288)) {
					select_ = (select_ + 1 + count) % count;
				}
				if (canvas_.CheckKeyPulse(1048576)) {
					if (select_ == 0) {
						// 名前入力
						base.SetSoftLabel(string.Empty, string.Empty, null, null);
						canvas_.UpdateSoftLabel();
						panel.MainPanel input = new panel.MainPanel(MyFormBase.LT("チームの名前(全角５文字)"), text_, 10);
						input.Show(canvas_, new panel.MainPanel.OnFinishMethod(OnTeamNameFinish));
						return true;
					}
					if (select_ == 1 || select_ == 2) {
						dialog_ = new SubForm(TYPE_EMBLEM_SELECT);
						dialog_.airplane_ = airplane_;
						dialog_.value1_ = select_ - 1;
						dialog_.list1_ = main.Util.ArrayCopy(list1_);
						return base.Push(dialog_);
					}
					if (select_ == 3) {
						if (java.lang.StringEx.Length(text_) == 0) {
							return Push(MyFormBase.LT("名前を入力してください"));
						}
						return Push(MyFormBase.LT("この内容で宜しいですか？\n※他の人へ公開されます"), MyFormBase.LT(BUTTONSTR_HAI_IIE));
					}
				} else if (apdat_.IsPushSoftLabel(15)) {
					// Soft label 15 empties the emblem slot under the cursor. It has no effect on
					// the name and submit rows.
					int slot = select_ - 1;
					if (0 <= slot && slot < list1_.Length) {
						list1_[slot] = -1;
					}
				}
			} else if (type_ == TYPE_EMBLEM_SELECT) {
				// エンブレム選択
				int[][] table;
				// Mode 0 chooses an emblem from qlist1_, and mode 1 chooses one of its images from
				// qlist2_. Both use the same cursor wrap.
				if (mode_ == 0) {
					table = qlist1_;
				} else {
					table = qlist2_;
				}
				if (canvas_.CheckKeyRepeat(131072)) {
					selects_[1] = (selects_[1] - 1 + table.Length) % table.Length;
				} else if (canvas_.CheckKeyRepeat(524288)) {
					selects_[1] = (selects_[1] + 1 + table.Length) % table.Length;
				}
				if (canvas_.CheckKeyRepeat(65536)) {
					selects_[0] = (selects_[0] - 1 + table[selects_[1]].Length) % table[selects_[1]].Length;
				} else if (canvas_.CheckKeyRepeat(262144)) {
					selects_[0] = (selects_[0] + 1 + table[selects_[1]].Length) % table[selects_[1]].Length;
				}
				if (canvas_.CheckKeyPulse(1048576)) {
					if (mode_ == 0) {
						int emblemId = qlist1_[selects_[1]][selects_[0]];
						if (emblemId == -1) {
							return Pop(-99);
						}
						int current = list1_[value1_];
						// The emblem cursor is kept in object_ so that going back from mode 1 can
						// restore it.
						object_ = selects_;
						selects_ = new int[2];
						embelm_ = apdat_.emblemData_[emblemId];
						qlist2_ = java.util.JTool.MakeArray<int[][]>(new int[] { 6, 2 });
						main.Util.ArrayInit(qlist2_, -1);
						// The images fill a grid of 6 rows by 2 columns, one column at a time:
						// image i goes to row i%6 and column i/6, so image 7 lands at row 1,
						// column 1. The cursor starts on the image already stored in
						// list1_[value1_].
						for (int i = 0; i < embelm_.images_.Length; i++) {
							int col = i / 6;
							int row = i % 6;
							qlist2_[row][col] = embelm_.images_[i];
							if (embelm_.images_[i] == current) {
								selects_[0] = col;
								selects_[1] = row;
							}
						}
						mode_ = 1;
					} else if (mode_ == 1) {
						int image = qlist2_[selects_[1]][selects_[0]];
						// An empty cell returns -99, the same as soft label 15, which the caller
						// treats as "clear".
						if (image == -1) {
							return Pop(-99);
						}
						return Pop(image);
					}
				} else if (apdat_.IsPushSoftLabel(3)) {
					if (mode_ == 0) {
						return base.Pop();
					}
					mode_ = 0;
					selects_ = (int[])object_;
				} else if (apdat_.IsPushSoftLabel(15)) {
					return Pop(-99);
				}
			} else if (type_ == TYPE_LOGIN) {
				// ログインボーナス
				if (ary1_.Size() > 3) {
					// Scrolling works only with more than 3 entries and stays between 0 and
					// Size-3. For example, 5 entries allow 0 to 2.
					if (canvas_.CheckKeyRepeat(131072)) {
						scrollValue_ = main.AppData.ClampMin(scrollValue_ - 1, 0);
					} else if (canvas_.CheckKeyRepeat(524288)) {
						scrollValue_ = main.AppData.ClampMax(scrollValue_ + 1, ary1_.Size() - 3);
					}
				}
				if (canvas_.CheckKeyPulse(1048576)) {
					// The stored login info is cleared before the bonuses are paid. Bonus id 0
					// pays money, 10 pays points and 20 pays medals, which are also added to save
					// slot 156. Any other id adds item stock.
					main.Util.ArrayInit(apdat_.pupilLoginInfo_, 0);
					apdat_.pupilLoginItems_.RemoveAllElements();
					apdat_.PlaySe(6);
					for (int i = 0; i < ary1_.Size(); i++) {
						game.DataPack pack = (game.DataPack)ary1_.ElementAt(i);
						data.ItemData bonus = pack.GetItemData(true);
						if (bonus.id_ == 0) {
							apdat_.AddMoney(pack.opt_[0]);
						} else if (bonus.id_ == 10) {
							apdat_.AddPoint(pack.opt_[0]);
						} else if (bonus.id_ == 20) {
							apdat_.AddMedal(pack.opt_[0], 2, new int[0]);
							apdat_.save_.ints[156] = (kairo.unity.util.SecureInt)((int)apdat_.save_.ints[156] + pack.opt_[0]);
						} else {
							bonus.AddStock(pack.opt_[0]);
						}
					}
					apdat_.AutoSave();
					return base.Pop();
				}
			} else if (type_ == 43) {
				// クエスト報酬
				if (kairo.common.cfg.Config.DEBUG_CMD && canvas_.CheckKeyState(64)) {
					frame_ = 17;
				}
				if (frame_ >= 17) {
					apdat_.resCom_.seb[42].Frame();
					if (canvas_.CheckKeyPulse(1048576) || (kairo.common.cfg.Config.DEBUG_CMD && canvas_.CheckKeyState(64))) {
						// The reward is granted here only when prizeText_ is empty. Only the first
						// entry in the prize list is read, and only when its kind is 0.
						if (java.lang.StringEx.Length(quest_.data_.prizeText_) == 0 && quest_.GetPrizeList().Length > 0) {
							int[] prize = quest_.GetPrizeList()[0];
							if (prize[0] == 0) {
								game.DataPack pack = apdat_.UnpackElements(prize[1]);
								if (pack.type_ == 10) {
									game.Item item = pack.GetItem();
									apdat_.AddStockItem(item.GetItemId(), item.GetQuality(), prize[2]);
								} else if (pack.type_ == 0) {
									game.Parts parts = pack.GetParts();
									apdat_.AddStockParts(parts);
								}
							}
						}
						return base.Pop();
					}
				}
			} else {
				// Screen types not handled in this method are updated by _update3.
				return _update3();
			}
			// Returning true keeps this screen open for the next frame.
			return true;
		}
	}
}
