/*
 * These helpers work on the app's shared data object. They look up script arrays by a packed
 * numeric id and run short-lived screen effects stored as five-int records in effect_. They also
 * batch sound requests, convert between isometric and top-view coordinates, change counters held
 * in save_ and sysSave_, and draw outlined sprites. Each frame, UpdateEffect ages and removes
 * effect records and DrawEffect renders what remains. PlaySe only records a request, and nothing
 * sounds until PlaySeFinal runs. Several geometry helpers return one reused array, so each call
 * overwrites the previous result. Counter changes redraw every form when frmGame_ is not the top
 * form.
 */
using System;
using kairo;
using kairo.unity.ui;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.io;
using kairo.unity.util;
using data;
using game.field;
using system.billing;
using system.billing.ui;
using system.coin;
using Image = kairo.unity.ui.Image;
using JSystem = java.lang.JSystem;
using FormManager = form.FormManager;
using SubForm = form.SubForm;
using kairo.unity;
using game;

namespace main
{
public partial class AppData : kairo.unity.ui.SaveRecorder
{
	/// <summary>
	/// delayId packs three fields: the ten-thousands range picks the data table, the thousands
	/// digit (num) picks the script slot, and the last three digits (num2) index the table. For
	/// example, 43012 fails every test below 50000, then num = 3012 / 1000 = 3 and num2 = 12,
	/// giving mapEventData_[12].battleScript_. Ids of 70000 or more reach the final null.
	/// </summary>
	public int[][] GetDelayScript(int delayId)
	{
		int num = delayId % 10000 / 1000;
		int num2 = delayId % 1000;
		if (delayId < 10000)
		{
			num2 = delayId % 1000;
			return eventData_[num2].execsScript_;
		}
		if (delayId < 20000 && num == 0)
		{
			return characters_[num2].execsScript_;
		}
		if (delayId < 30000)
		{
			if (num == 0)
			{
				return itemData_[num2].findsScript_;
			}
			if (num == 1)
			{
				return itemData_[num2].getScript_;
			}
			if (num == 2)
			{
				return itemData_[num2].execsScript_;
			}
		}
		if (delayId < 40000 && num == 0)
		{
			return jobData_[num2].findsScript_;
		}
		if (delayId < 50000)
		{
			if (num == 0)
			{
				return mapEventData_[num2].execsScript_;
			}
			if (num == 1)
			{
				return mapEventData_[num2].successScript_;
			}
			if (num == 2)
			{
				return mapEventData_[num2].failureScript_;
			}
			if (num == 3)
			{
				return mapEventData_[num2].battleScript_;
			}
			if (num == 4)
			{
				return mapEventData_[num2].winScript_;
			}
			if (num == 5)
			{
				return mapEventData_[num2].loseScript_;
			}
		}
		if (delayId < 60000)
		{
			if (num == 0)
			{
				return questData_[num2].findsScript_;
			}
			if (num == 1)
			{
				return questData_[num2].execsScript_;
			}
			if (num == 2)
			{
				return questData_[num2].successScript_;
			}
			if (num == 3)
			{
				return questData_[num2].failureScript_;
			}
			if (num == 4)
			{
				return questData_[num2].bossScript_;
			}
			if (num == 5)
			{
				return questData_[num2].bossWinScript_;
			}
			if (num == 6)
			{
				return questData_[num2].bossLoseScript_;
			}
			if (num == 7)
			{
				return questData_[num2].goalScript_;
			}
		}
		if (delayId < 70000)
		{
			if (num == 0)
			{
				return campaignData_[num2].successFirstScript_;
			}
			if (num == 1)
			{
				return campaignData_[num2].successNormalScript_;
			}
			if (num == 2)
			{
				return campaignData_[num2].failureFirstScript_;
			}
			if (num == 3)
			{
				return campaignData_[num2].failureNormalScript_;
			}
		}
		return null;
	}

	/// <summary>
	/// Stacks the form directly above whatever FormManager reports as current and returns the
	/// manager's result.
	/// </summary>
	public bool Push(kairo.unity.form.FormBase form)
	{
		FormManager instance = FormManager.GetInstance();
		return instance.Push(instance.GetCurrentForm(), form);
	}

	/// <summary>
	/// Effect record layout: [0] is the kind that DrawEffect and UpdateEffect switch on, [1] and
	/// [2] are world coordinates, [3] is the age in frames starting at 0, and [4] is the displayed
	/// value or a viewport id.
	/// </summary>
	public void AddEffectSurplus(int x, int y, int value)
	{
		effect_.AddElement(new int[5] { 0, x, y, 0, value });
	}

	public void AddEffectPoint(int x, int y, int value)
	{
		effect_.AddElement(new int[5] { 1, x, y, 0, value });
	}

	/// <summary>
	/// Only the viewport id is stored, so DrawEffect looks the viewport up again each frame and
	/// draws nothing once GetViewport returns null.
	/// </summary>
	public void AddEffectLightning(Viewport view)
	{
		effect_.AddElement(new int[5] { 2, 0, 0, 0, view.id_ });
	}

	public void AddEffectFireworks(int x, int y)
	{
		effect_.AddElement(new int[5] { 3, x, y, 0, 0 });
	}

	public void DrawEffect(Graphics g, int camX, int camY)
	{
		DrawEffect(g, camX, camY, 0, effect_.Size());
	}

	/// <summary>
	/// Walks length records from offset in insertion order, so later effects paint over earlier
	/// ones; offset + length must stay within effect_.Size().
	/// </summary>
	public void DrawEffect(Graphics g, int camX, int camY, int offset, int length)
	{
		for (int i = 0; i < length; i++)
		{
			int[] effect = (int[])effect_.ElementAt(offset + i);
			DrawEffect(g, camX, camY, effect);
		}
	}

	/// <summary>
	/// Screen position is the world position minus the camera. Kinds 0 and 1 subtract an
	/// age-dependent eased amount from y, so the number moves as it ages. Kind 0 places sprite 24
	/// left of the x that DrawMoney returns, and its frame advances every 3 updates through 4
	/// frames: ages 0–2 use frame 0, 3–5 frame 1, and age 12 wraps back to 0.
	/// </summary>
	public void DrawEffect(Graphics g, int camX, int camY, int[] effect)
	{
		int num = effect[0];
		if (num == 0)
		{
			int num2 = effect[2] - Graph.Easing(2, 10, 4, effect[3]) - 2 - camY;
			int x = DrawMoney(g, effect[1] - camX, num2, effect[4], 2);
			resCom_.DrawSeb(g, x - 8, num2 - 1, 24, effect[3] / 3 % 4);
			return;
		}
		if (num == 1)
		{
			int num3 = effect[1] - camX;
			int num4 = effect[2] - Graph.Easing(2, 10, 4, effect[3]) - 2 - camY;
			int num5 = effect[4];
			resCom_.DrawSebAnchor(g, num3 - 2, num4 + 1, 106, 0, 4);
			DrawNumImage(g, 38, num5, num3 + 4, num4 + 1);
			return;
		}
		if (num == 2)
		{
			Viewport viewport = GetViewport(effect[4]);
			if (viewport == null)
			{
				return;
			}
			// The blend value comes from easing that starts at 255 and runs toward 0 over 5 frames
			// of age, so the white fill of the viewport rectangle fades.
			int blend_ = Graph.Easing(255, 0, 5, effect[3], -80);
			int[] viewRect = viewport.GetViewRect();
			g.SetRenderMode(1, blend_);
			g.SetColor(255, 255, 255);
			g.FillRect(viewRect[0], viewRect[1], viewRect[2], viewRect[3]);
			// Restores the default render mode so later drawing on g is not blended with the flash
			// setting.
			g.SetRenderMode();
		}
		else if (num == 3)
		{
			int x2 = effect[1] - camX;
			int y = effect[2] - camY;
			// Once the age passes the animation's last frame, the fireworks stop drawing but stay
			// in effect_ until UpdateEffect removes them at age 21.
			if (effect[3] < resCom_.seb[154].GetMaxFrame())
			{
				resCom_.DrawSeb(g, x2, y, 154, effect[3]);
			}
		}
	}

	public void UpdateEffect()
	{
		UpdateEffect(0, effect_.Size());
	}

	/// <summary>
	/// Runs from the last index down because UpdateEffect(int[]) may remove the record just
	/// visited; removal shifts only later, already-updated elements, so none is skipped or
	/// processed twice.
	/// </summary>
	public void UpdateEffect(int offset, int length)
	{
		for (int num = length - 1; num >= 0; num--)
		{
			int num2 = offset + num;
			UpdateEffect((int[])effect_.ElementAt(num2));
		}
	}

	public void UpdateEffect(int[] effect)
	{
		int num = effect[0];
		// Age increases before the test. A kind-2 record is removed on its 6th update (age 6 > 5);
		// every other kind is removed on its 21st update (age 21 > 20).
		effect[3]++;
		if (num == 2)
		{
			if (effect[3] > 5)
			{
				effect_.RemoveElement(effect);
			}
		}
		else if (effect[3] > 20)
		{
			effect_.RemoveElement(effect);
		}
	}

	/// <summary>
	/// Stream layout is the script count, then for each script its length followed by its values,
	/// all written with StreamUtil.WriteInt. DeserializeScripts reads exactly this order. An empty
	/// vector writes only a single 0.
	/// </summary>
	public void SerializeScripts(java.io.OutputStream os, java.util.Vector scripts)
	{
		StreamUtil.WriteInt(os, scripts.Size());
		for (int i = 0; i < scripts.Size(); i++)
		{
			int[] array = (int[])scripts.ElementAt(i);
			StreamUtil.WriteInt(os, array.Length);
			for (int j = 0; j < array.Length; j++)
			{
				StreamUtil.WriteInt(os, array[j]);
			}
		}
	}

	/// <summary>
	/// Each array is sized from the length read just before its values, so the stream must come
	/// from SerializeScripts or the reads go out of step.
	/// </summary>
	public java.util.Vector DeserializeScripts(java.io.InputStream stream)
	{
		java.util.Vector vector = new java.util.Vector();
		int num = StreamUtil.ReadInt(stream);
		for (int i = 0; i < num; i++)
		{
			int num2 = StreamUtil.ReadInt(stream);
			int[] array = new int[num2];
			for (int j = 0; j < array.Length; j++)
			{
				array[j] = StreamUtil.ReadInt(stream);
			}
			vector.AddElement(array);
		}
		return vector;
	}

	public int GetSeason()
	{
		return GetSeason((int)save_.ints[1]);
	}

	/// <summary>
	/// month is zero-based and is shifted to 1–12 before grouping. 3–5 give 0, 6–8 give 1, 9–11
	/// give 2, and everything else, including 12, 1, 2 and any out-of-range value, gives 3. For
	/// example, month 11 becomes 12 and returns 3.
	/// </summary>
	public int GetSeason(int month)
	{
		month++;
		if (3 <= month && month <= 5)
		{
			return 0;
		}
		if (6 <= month && month <= 8)
		{
			return 1;
		}
		if (9 <= month && month <= 11)
		{
			return 2;
		}
		return 3;
	}

	public void PlayBgm(int bgm)
	{
		// The requested id is stored before the setting check, so GetBgm reports the requested
		// track even when the setting forced silence.
		bgm_ = bgm;
		// With the BGM setting (config screen) off nothing plays.
		if ((int)sysSave_.ints[45] == 0)
		{
			bgm = -1;
		}
		try
		{
			if (bgm == -1)
			{
				for (int i = 0; i < BGM.Length; i++)
				{
					if (resSound_.sound[BGM[i]].GetState() == 2)
					{
						resSound_.sound[BGM[i]].Stop();
					}
				}
				return;
			}
			// A track already in state 2 is left running rather than restarted; otherwise every
			// BGM track in state 2 is stopped before the new one plays. Any exception from the
			// sound layer is swallowed.
			if (resSound_.sound[bgm].GetState() == 2)
			{
				return;
			}
			for (int j = 0; j < BGM.Length; j++)
			{
				if (resSound_.sound[BGM[j]].GetState() == 2)
				{
					resSound_.sound[BGM[j]].Stop();
				}
			}
			SoundPlayer instance = SoundPlayer.GetInstance();
			instance.Play(resSound_.sound[bgm]);
		}
		catch (System.Exception)
		{
		}
	}

	public int GetBgm()
	{
		return bgm_;
	}

	/// <summary>
	/// Stores a rising request order number rather than playing at once. After PlaySe(5),
	/// PlaySe(9), PlaySe(5), the table holds 3 at index 5 and 2 at index 9, because a repeat
	/// overwrites its earlier order.
	/// </summary>
	public void PlaySe(int se)
	{
		if (se != -1)
		{
			playSeTable_[se] = 1 + playSeCount_++;
		}
	}

	/// <summary>
	/// Sounds played within the last 150 ms are dropped from the batch. The rest are bubble-sorted
	/// by request order, and with min = 1 only the most recently requested one plays. In the
	/// example above, the sorted list is [9, 5] and only 5 plays. playSeFinal_table is scratch
	/// space allocated once and reused.
	/// </summary>
	public void PlaySeFinal()
	{
		SoundPlayer instance = SoundPlayer.GetInstance();
		try
		{
			if (playSeFinal_table == null)
			{
				playSeFinal_table = new int[playSeTable_.Length];
			}
			int[] value = playSeFinal_table;
			int num = 150;
			long num2 = JSystem.CurrentTimeMillis();
			int num3 = 0;
			for (int i = 0; i < playSeTable_.Length; i++)
			{
				if (playSeTable_[i] == 0)
				{
					continue;
				}
				if (num2 - playSeTime_[i] <= num)
				{
					playSeTable_[i] = 0;
					continue;
				}
				value[num3] = i;
				num3++;
			}
			if (num3 > 0)
			{
				for (int j = 0; j < num3 - 1; j++)
				{
					for (int num4 = num3 - 1; num4 > j; num4--)
					{
						if (playSeTable_[value[num4 - 1]] > playSeTable_[value[num4]])
						{
							Util.ArrayChange(value, num4 - 1, num4);
						}
					}
				}
				int min = 1;
				int num5 = ClampMin(num3 - min, 0);
				for (int k = num5; k < num3; k++)
				{
					playSeTime_[value[k]] = num2;
					// Sound 29 is not replayed while it is already in state 2.
					if (value[k] != 29 || resSound_.sound[29].GetState() != 2)
					{
						instance.Play(resSound_.sound[value[k]]);
					}
				}
				// The table and the counter reset only when something was collected; entries
				// dropped by the 150 ms rule were cleared one by one above.
				playSeCount_ = 0;
				Util.ArrayInit(playSeTable_, 0);
			}
			FormManager instance2 = FormManager.GetInstance();
			kairo.unity.form.FormBase form = instance2.GetForm(0);
			// Sound 29 is stopped once it has gone more than 180 ms without a new request, unless
			// the bottom form has id 0.
			if (form.GetId() != 0 && resSound_.sound[29].GetState() == 2 && JSystem.CurrentTimeMillis() - playSeTime_[29] > 180)
			{
				instance.Stop(resSound_.sound[29]);
			}
		}
		catch (System.Exception)
		{
		}
	}

	/// <summary>
	/// -1 stops whatever jingle Main currently holds. Any other id is handed to Main.SetJingle with
	/// the wait value and also queued through PlaySe, so it passes through the next PlaySeFinal.
	/// </summary>
	public void PlayJingle(int jingle, int wait = 20)
	{
		if (jingle == -1)
		{
			SoundBase jingle2 = global::Main.GetJingle();
			if (jingle2 != null)
			{
				SoundPlayer.GetInstance().Stop(jingle2);
			}
			return;
		}
		global::Main.SetJingle(resSound_.sound[jingle], wait);
		PlaySe(jingle);
	}

	public string GetHttpErrorText()
	{
		// Falls back to the localized default text only when Http has no error text of its own.
		string result = Language.LT("通信を許可し電波状況\nを確認して下さい");
		if (Http.GetErrorText() != null)
		{
			result = Http.GetErrorText();
		}
		return result;
	}

	/// <summary>
	/// Grid cell to screen: y = (xi + yi) * stepY and x = (xi − yi) * stepX. For xi = 2, yi = 1
	/// with steps 32 and 16, x = 32 and y = 48.
	/// </summary>
	public int GetIsometricY(int xi, int yi, int stepY)
	{
		return yi * stepY + xi * stepY;
	}

	public int GetIsometricX(int xi, int yi, int stepX)
	{
		return xi * stepX - yi * stepX;
	}

	/// <summary>
	/// Top-view conversion: x = isoX + 2·isoY and y = isoY − isoX/2, with integer division
	/// truncating toward zero. The TransormIsometricView functions invert it exactly when isoX is
	/// even: (4, 3) → (10, 1) → (4, 3). With odd isoX the round trip drifts: (3, 0) → (3, −1) → (2,
	/// 0).
	/// </summary>
	public static int TransformTopViewX(int isoX, int isoY)
	{
		return isoX + isoY * 2;
	}

	public static int TransformTopViewY(int isoX, int isoY)
	{
		return isoY - isoX / 2;
	}

	/// <summary>
	/// The returned array is a shared static buffer, so copy its values before calling again.
	/// </summary>
	public static int[] TransformTopView(int isoX, int isoY)
	{
		transormTopView_tmp[0] = TransformTopViewX(isoX, isoY);
		transormTopView_tmp[1] = TransformTopViewY(isoX, isoY);
		return transormTopView_tmp;
	}

	public static int TransormIsometricViewX(int topX, int topY)
	{
		return topX / 2 - topY;
	}

	public static int TransormIsometricViewY(int topX, int topY)
	{
		return (topY + topX / 2) / 2;
	}

	public static int[] TransormIsometricView(int topX, int topY)
	{
		transormIsometricView_tmp[0] = topX / 2 - topY;
		transormIsometricView_tmp[1] = (topY + topX / 2) / 2;
		return transormIsometricView_tmp;
	}

	public long IntsToLong(int hi, int lo)
	{
		// lo is cast to uint so its sign bit is not extended over hi. For example, hi = 1 and lo =
		// −1 give 0x1FFFFFFFF = 8589934591.
		return ((long)hi << 32) | (uint)lo;
	}

	/// <summary>
	/// The local and net high scores occupy slots 0 and 1 of sysSave_.lngs and pass through
	/// SecureLong on each get and set.
	/// </summary>
	public long GetHighScore()
	{
		return (long)sysSave_.lngs[0];
	}

	public void SetHighScore(long score)
	{
		sysSave_.lngs[0] = (SecureLong)score;
	}

	public long GetNetHighScore()
	{
		return (long)sysSave_.lngs[1];
	}

	public void SetNetHighScore(long score)
	{
		sysSave_.lngs[1] = (SecureLong)score;
	}

	/// <summary>
	/// Both points are moved into top view, and a corner is built from one point's top x and the
	/// other's top y: side true uses (x2, y1), false uses (x1, y2). The corner is then converted
	/// back to isometric. The result lives in crossPointTmp_ and is overwritten by the next call.
	/// </summary>
	public int[] GetCrossPoint(int x1, int y1, int x2, int y2, bool side)
	{
		int num = TransformTopViewX(x1, y1);
		int num2 = TransformTopViewY(x1, y1);
		int num3 = TransformTopViewX(x2, y2);
		int num4 = TransformTopViewY(x2, y2);
		if (side)
		{
			crossPointTmp_[0] = TransormIsometricViewX(num3, num2);
			crossPointTmp_[1] = TransormIsometricViewY(num3, num2);
		}
		else
		{
			crossPointTmp_[0] = TransormIsometricViewX(num, num4);
			crossPointTmp_[1] = TransormIsometricViewY(num, num4);
		}
		return crossPointTmp_;
	}

	/// <summary>
	/// Fills both corners at once into the shared crossPoint2Tmp_; index 0 matches side = true and
	/// index 1 matches side = false.
	/// </summary>
	public int[][] GetCrossPoint(int x1, int y1, int x2, int y2)
	{
		int num = TransformTopViewX(x1, y1);
		int num2 = TransformTopViewY(x1, y1);
		int num3 = TransformTopViewX(x2, y2);
		int num4 = TransformTopViewY(x2, y2);
		crossPoint2Tmp_[0][0] = TransormIsometricViewX(num3, num2);
		crossPoint2Tmp_[0][1] = TransormIsometricViewY(num3, num2);
		crossPoint2Tmp_[1][0] = TransormIsometricViewX(num, num4);
		crossPoint2Tmp_[1][1] = TransormIsometricViewY(num, num4);
		return crossPoint2Tmp_;
	}

	public int DateToTime(int year, int month, int day, int time)
	{
		// Multiplies days by 86400 in int, so day counts of 24856 or more exceed int range.
		return DateToDays(year, month, day) * 24 * 60 * 60 + time;
	}

	/// <summary>
	/// Uses a fixed calendar of 12 months of 28 days, counting the third argument in 7-day steps.
	/// For example, (1, 2, 3) gives 336 + 56 + 21 = 413.
	/// </summary>
	public int DateToDays(int year, int month, int week)
	{
		return year * (12 * 4 * 7) + month * 28 + week * 7;
	}

	public long AddMoney(long add)
	{
		return AddMoney(add, 6);
	}

	/// <summary>
	/// report = −1 skips AddReport; otherwise the report receives add truncated to int. The balance
	/// in save_.lngs[1] passes through Clamp before storage, and the stored value is returned.
	/// </summary>
	public long AddMoney(long add, int report)
	{
		if (report != -1)
		{
			AddReport(0, report, (int)add);
		}
		save_.lngs[1] = (SecureLong)Clamp((long)save_.lngs[1] + add);
		FormManager instance = FormManager.GetInstance();
		// When the game form is not on top, its offscreen is reset and every form is redrawn so
		// underlying screens show the new value.
		if (instance.GetTopForm() != frmGame_)
		{
			frmGame_.ResetOffscreen();
			instance.DrawAllForms();
		}
		return (long)save_.lngs[1];
	}

	public long SubMoney(long sub)
	{
		return SubMoney(sub, 6);
	}

	public long SubMoney(long sub, int report)
	{
		if (report != -1)
		{
			AddReport(1, report, (int)sub);
		}
		save_.lngs[1] = (SecureLong)Clamp((long)save_.lngs[1] - sub);
		FormManager instance = FormManager.GetInstance();
		if (instance.GetTopForm() != frmGame_)
		{
			frmGame_.ResetOffscreen();
			instance.DrawAllForms();
		}
		return (long)save_.lngs[1];
	}

	/// <summary>
	/// A price of zero or less always passes. With a balance of 100, a price of 100 passes and 101
	/// fails.
	/// </summary>
	public bool CheckMoney(long price)
	{
		if (price > 0 && price > (long)save_.lngs[1])
		{
			return false;
		}
		return true;
	}

	public int AddStamina(int add)
	{
		// The result is held between 0 and GetStaminaMax(), so a negative add lowers stamina but
		// never below 0.
		save_.ints[25] = (SecureInt)Clamp((int)save_.ints[25] + add, 0, GetStaminaMax());
		FormManager instance = FormManager.GetInstance();
		if (instance.GetTopForm() != frmGame_)
		{
			frmGame_.ResetOffscreen();
			instance.DrawAllForms();
		}
		return (int)save_.ints[25];
	}

	public int SubStamina(int sub)
	{
		save_.ints[25] = (SecureInt)Clamp((int)save_.ints[25] - sub, 0, GetStaminaMax());
		FormManager instance = FormManager.GetInstance();
		if (instance.GetTopForm() != frmGame_)
		{
			frmGame_.ResetOffscreen();
			instance.DrawAllForms();
		}
		return (int)save_.ints[25];
	}

	public int AddPoint(int add)
	{
		// Points are held between 0 and 9999. The running total in lngs[19] grows by the full
		// positive add, not the clamped change: 9990 + 20 stores 9999 yet adds 20.
		save_.ints[15] = (SecureInt)Clamp((int)save_.ints[15] + add, 0, 9999);
		if (Check(4L))
		{
			save_.ints[37] = (SecureInt)1;
		}
		if (add > 0)
		{
			save_.lngs[19] = (SecureLong)((long)save_.lngs[19] + add);
		}
		FormManager instance = FormManager.GetInstance();
		if (instance.GetTopForm() != frmGame_)
		{
			frmGame_.ResetOffscreen();
			instance.DrawAllForms();
		}
		return (int)save_.ints[15];
	}

	public long SubPoint(int sub)
	{
		save_.ints[15] = (SecureInt)Clamp((int)save_.ints[15] - sub, 0, 9999);
		FormManager instance = FormManager.GetInstance();
		if (instance.GetTopForm() != frmGame_)
		{
			frmGame_.ResetOffscreen();
			instance.DrawAllForms();
		}
		return (int)save_.ints[15];
	}

	public int AddMedal(int add, int logType = 0, params int[] logParams)
	{
		return AddMedal(add, null, logType, logParams);
	}

	/// <summary>
	/// The log type is 3 when a billing item is given and 0 otherwise.
	/// </summary>
	public int AddMedal(int add, BillingItem item)
	{
		int logType = ((item != null) ? 3 : 0);
		return AddMedal(add, item, logType);
	}

	/// <summary>
	/// MyCoin keeps the medal balance. lngs[20] accumulates only positive adds, and the return
	/// value is read back through GetMedal.
	/// </summary>
	public int AddMedal(int add, BillingItem item, int logType, params int[] logParams)
	{
		MyCoin instance = MyCoin.GetInstance();
		instance.AddCoin(add, item, logType, logParams);
		if (add > 0)
		{
			save_.lngs[20] = (SecureLong)((long)save_.lngs[20] + add);
		}
		FormManager instance2 = FormManager.GetInstance();
		if (instance2.GetTopForm() != frmGame_)
		{
			frmGame_.ResetOffscreen();
			instance2.DrawAllForms();
		}
		return GetMedal();
	}

	public long SubMedal(int sub, int logType = 4, params int[] logParams)
	{
		MyCoin instance = MyCoin.GetInstance();
		instance.UseCoin(sub, logType, logParams);
		FormManager instance2 = FormManager.GetInstance();
		if (instance2.GetTopForm() != frmGame_)
		{
			frmGame_.ResetOffscreen();
			instance2.DrawAllForms();
		}
		kairo.unity.form.FormBase form = instance2.GetForm(0);
		// The amount spent is added to ints[137] only when the bottom form's id is 3, 4 or 10.
		if (form.GetId() == 3 || form.GetId() == 4 || form.GetId() == 10)
		{
			save_.ints[137] = (SecureInt)((int)save_.ints[137] + sub);
		}
		return GetMedal();
	}

	/// <summary>
	/// Turns (x, y) by dir quarter steps: dir 1 maps (2, 5) to (−5, 2). Any dir outside 0–2 takes
	/// the last branch. The result shares rotatePoint_tmp.
	/// </summary>
	public int[] RotatePoint(int x, int y, int dir)
	{
		if (dir == 0)
		{
			rotatePoint_tmp[0] = x;
			rotatePoint_tmp[1] = y;
		}
		else if (dir == 1)
		{
			rotatePoint_tmp[0] = -y;
			rotatePoint_tmp[1] = x;
		}
		else if (dir == 2)
		{
			rotatePoint_tmp[0] = -x;
			rotatePoint_tmp[1] = -y;
		}
		else
		{
			rotatePoint_tmp[0] = y;
			rotatePoint_tmp[1] = -x;
		}
		return rotatePoint_tmp;
	}

	public bool RemoveAllMenuForms()
	{
		FormManager instance = FormManager.GetInstance();
		int formsNum = instance.GetFormsNum();
		// Runs from the top of the stack down because Pop removes entries. Only forms with id 6
		// are cast to SubForm and tested for IsMenu. The method always returns true.
		for (int num = formsNum - 1; num >= 0; num--)
		{
			kairo.unity.form.FormBase form = instance.GetForm(num);
			if (form.GetId() != 6)
			{
				continue;
			}
			SubForm subForm = (SubForm)form;
			if (subForm.IsMenu())
			{
				instance.Pop(subForm);
			}
		}
		return true;
	}

	public int FrameToMilliSecond(int frame)
	{
		// Assumes 20 frames per second. Multiplying first keeps precision: 1 frame gives 50 ms and
		// 30 frames give 1500 ms.
		return 1000 * frame / 20;
	}

	/// <summary>
	/// array becomes the union of every part's bounding rectangle after adding that part's offset.
	/// The canvas is the union grown by lineWidth on each side, so the second and third loops
	/// subtract array[0] and array[1] to move parts into canvas coordinates.
	/// </summary>
	public void DrawOutline(Graphics g, int x, int y, Seb[] seb, Image[][] images, int[] frame, int[][] offset, int lineWidth, int color)
	{
		int[] array = new int[4];
		JSystem.Arraycopy(seb[0].GetBoundingRect(), 0, array, 0, array.Length);
		array[0] += offset[0][0];
		array[1] += offset[0][1];
		array[2] += offset[0][0];
		array[3] += offset[0][1];
		for (int i = 1; i < seb.Length; i++)
		{
			int[] boundingRect = seb[i].GetBoundingRect();
			int num = boundingRect[0] + offset[i][0];
			int num2 = boundingRect[1] + offset[i][1];
			int num3 = boundingRect[2] + offset[i][0];
			int num4 = boundingRect[3] + offset[i][1];
			if (num < array[0])
			{
				array[0] = num;
			}
			if (num2 < array[1])
			{
				array[1] = num2;
			}
			if (num3 > array[2])
			{
				array[2] = num3;
			}
			if (num4 > array[3])
			{
				array[3] = num4;
			}
		}
		int num5 = array[2] - array[0] + lineWidth * 2;
		int num6 = array[3] - array[1] + lineWidth * 2;
		Image image = imgOutline1_;
		// The cached images are replaced only when one side is too small, so they grow but never
		// shrink. Both images are always recreated together at the same size.
		if (image != null && (image.GetWidth() < num5 || image.GetHeight() < num6))
		{
			graOutline1_.Dispose(false);
			graOutline1_ = null;
			imgOutline1_.Dispose();
			imgOutline1_ = null;
			graOutline2_.Dispose(false);
			graOutline2_ = null;
			imgOutline2_.Dispose();
			imgOutline2_ = null;
		}
		if (imgOutline1_ == null)
		{
			imgOutline1_ = Image.CreateImage(num5, num6, Image.Format.ARGB_8888);
			graOutline1_ = imgOutline1_.GetGraphics();
			imgOutline2_ = Image.CreateImage(num5, num6, Image.Format.ARGB_8888);
			graOutline2_ = imgOutline2_.GetGraphics();
		}
		graOutline1_.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
		graOutline1_.FillRect(0f, 0f, imgOutline1_.GetWidth(), imgOutline1_.GetHeight());
		graOutline1_.SetRenderMode(0, 0, 0);
		// Draws each part eight times at offsets of 0, 1 or 2 times lineWidth, skipping the centre
		// cell. The result surrounds the centred copy drawn later at lineWidth with a band
		// lineWidth wide.
		for (int j = 0; j < seb.Length; j++)
		{
			for (int k = 0; k < 3; k++)
			{
				for (int l = 0; l < 3; l++)
				{
					if (k != 1 || l != 1)
					{
						seb[j].DrawFrame(graOutline1_, l * lineWidth - array[0] + offset[j][0], k * lineWidth - array[1] + offset[j][1], images[j], frame[j]);
					}
				}
			}
		}
		graOutline1_.SetRenderMode(0, 255, 0);
		graOutline2_.SetColor(color);
		graOutline2_.FillRect(0f, 0f, imgOutline2_.GetWidth(), imgOutline2_.GetHeight());
		graOutline2_.SetRenderMode(2, 255, 255);
		graOutline2_.DrawImage(imgOutline1_, 0f, 0f, 0, 0, num5, num6);
		graOutline2_.SetRenderMode(0, 0, 0);
		for (int m = 0; m < seb.Length; m++)
		{
			seb[m].DrawFrame(graOutline2_, lineWidth - array[0] + offset[m][0], lineWidth - array[1] + offset[m][1], images[m], frame[m]);
		}
		graOutline2_.SetRenderMode(0, 255, 0);
		// Black is set as the transparent colour before the composite is drawn back at the union's
		// position minus lineWidth.
		imgOutline2_.SetTransparentColor(Graphics.GetColorOfRGB(0, 0, 0));
		imgOutline2_.SetTransparentEnabled();
		g.DrawImage(imgOutline2_, x + array[0] - lineWidth, y + array[1] - lineWidth, 0, 0, num5, num6);
	}

	/// <summary>
	/// Single-sprite form of the routine above. The canvas uses the sprite's own bounding rectangle
	/// and shares the same cached images.
	/// </summary>
	public void DrawOutline(Graphics g, int x, int y, Seb seb, Image[] images, int frame, int lineWidth, int color)
	{
		int[] boundingRect = seb.GetBoundingRect();
		int num = boundingRect[2] - boundingRect[0] + lineWidth * 2;
		int num2 = boundingRect[3] - boundingRect[1] + lineWidth * 2;
		Image image = imgOutline1_;
		if (image != null && (image.GetWidth() < num || image.GetHeight() < num2))
		{
			graOutline1_.Dispose(false);
			graOutline1_ = null;
			imgOutline1_.Dispose();
			imgOutline1_ = null;
			graOutline2_.Dispose(false);
			graOutline2_ = null;
			imgOutline2_.Dispose();
			imgOutline2_ = null;
		}
		if (imgOutline1_ == null)
		{
			imgOutline1_ = Image.CreateImage(num, num2, Image.Format.ARGB_8888);
			graOutline1_ = imgOutline1_.GetGraphics();
			imgOutline2_ = Image.CreateImage(num, num2, Image.Format.ARGB_8888);
			graOutline2_ = imgOutline2_.GetGraphics();
		}
		graOutline1_.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
		graOutline1_.FillRect(0f, 0f, imgOutline1_.GetWidth(), imgOutline1_.GetHeight());
		graOutline1_.SetRenderMode(0, 0, 0);
		for (int i = 0; i < 3; i++)
		{
			for (int j = 0; j < 3; j++)
			{
				if (i != 1 || j != 1)
				{
					seb.DrawFrame(graOutline1_, j * lineWidth - boundingRect[0], i * lineWidth - boundingRect[1], images, frame);
				}
			}
		}
		graOutline1_.SetRenderMode(0, 255, 0);
		graOutline2_.SetColor(color);
		graOutline2_.FillRect(0f, 0f, imgOutline2_.GetWidth(), imgOutline2_.GetHeight());
		graOutline2_.SetRenderMode(2, 255, 255);
		graOutline2_.DrawImage(imgOutline1_, 0f, 0f, 0, 0, num, num2);
		graOutline2_.SetRenderMode(0, 0, 0);
		seb.DrawFrame(graOutline2_, lineWidth - boundingRect[0], lineWidth - boundingRect[1], images, frame);
		graOutline2_.SetRenderMode(0, 255, 0);
		imgOutline2_.SetTransparentColor(Graphics.GetColorOfRGB(0, 0, 0));
		imgOutline2_.SetTransparentEnabled();
		g.DrawImage(imgOutline2_, x + boundingRect[0] - lineWidth, y + boundingRect[1] - lineWidth, 0, 0, num, num2);
	}

	/// <summary>
	/// Unlike the sprite variants, this allocates two images sized to the source region plus
	/// 2·lineWidth on every call and disposes both before returning.
	/// </summary>
	public void DrawOutline(Graphics g, int x, int y, Image img, int u, int v, int w, int h, int lineWidth, int color)
	{
		Image image = Image.CreateImage(w + lineWidth * 2, h + lineWidth * 2, Image.Format.ARGB_8888);
		Graphics graphics = image.GetGraphics();
		Image image2 = Image.CreateImage(image.GetWidth(), image.GetHeight(), Image.Format.ARGB_8888);
		Graphics graphics2 = image2.GetGraphics();
		graphics.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
		graphics.FillRect(0f, 0f, image.GetWidth(), image.GetHeight());
		graphics.SetRenderMode(0, 0, 0);
		for (int i = 0; i < 3; i++)
		{
			for (int j = 0; j < 3; j++)
			{
				if (i != 1 || j != 1)
				{
					graphics.DrawImage(img, j * lineWidth, i * lineWidth, u, v, w, h);
				}
			}
		}
		graphics.SetRenderMode(0, 255, 0);
		graphics2.SetColor(color);
		graphics2.FillRect(0f, 0f, image2.GetWidth(), image2.GetHeight());
		graphics2.SetRenderMode(2, 255, 255);
		graphics2.DrawImage(image, 0f, 0f);
		graphics2.SetRenderMode(0, 0, 0);
		graphics2.DrawImage(img, lineWidth, lineWidth, u, v, w, h);
		graphics2.SetRenderMode(0, 255, 0);
		image2.SetTransparentColor(Graphics.GetColorOfRGB(0, 0, 0));
		image2.SetTransparentEnabled();
		g.DrawImage(image2, x - lineWidth, y - lineWidth);
		graphics.Dispose(false);
		image.Dispose();
		graphics2.Dispose(false);
		image2.Dispose();
	}

	/// <summary>
	/// Builds an array indexed by each element's id_, sized to the largest id + 1. Ids {1, 4} give
	/// length 5 with slots 0, 2 and 3 null, and an empty list gives length 1. A later duplicate id
	/// overwrites an earlier one.
	/// </summary>
	public BaseData[] AdjustDataList(BaseData[] list, int id)
	{
		int num = 0;
		for (int i = 0; i < list.Length; i++)
		{
			if (num < list[i].id_)
			{
				num = list[i].id_;
			}
		}
		num++;
		BaseData[] array = null;
		// The element type chosen here is the array's runtime type, so every list entry must be
		// that type or the covariant store throws. For an id with no branch, array stays null and
		// a non-empty list fails on its first store.
		if (id == 0)
		{
			array = new data.Character[num];
		}
		if (id == 2)
		{
			array = new data.EventData[num];
		}
		if (id == 3)
		{
			array = new data.AirplaneData[num];
		}
		if (id == 5)
		{
			array = new data.CreatureData[num];
		}
		if (id == 4)
		{
			array = new data.PartsData[num];
		}
		if (id == 6)
		{
			array = new data.SkillData[num];
		}
		if (id == 7)
		{
			array = new data.PartsCategoryData[num];
		}
		if (id == 8)
		{
			array = new data.AreaData[num];
		}
		if (id == 9)
		{
			array = new data.EffectData[num];
		}
		if (id == 10)
		{
			array = new data.QuestData[num];
		}
		if (id == 11)
		{
			array = new data.SpecialEffectData[num];
		}
		if (id == 12)
		{
			array = new data.RandomEventData[num];
		}
		if (id == 13)
		{
			array = new data.ItemData[num];
		}
		if (id == 14)
		{
			array = new data.MapEventData[num];
		}
		if (id == 15)
		{
			array = new data.ReinforceGroupData[num];
		}
		if (id == 16)
		{
			array = new data.FloorData[num];
		}
		if (id == 17)
		{
			array = new data.TownData[num];
		}
		if (id == 18)
		{
			array = new data.DecorationData[num];
		}
		if (id == 19)
		{
			array = new data.ResidentTalkData[num];
		}
		if (id == 20)
		{
			array = new data.StageData[num];
		}
		if (id == 21)
		{
			array = new data.PhotoBonusData[num];
		}
		if (id == 22)
		{
			array = new data.WappenData[num];
		}
		if (id == 24)
		{
			array = new data.LotData[num];
		}
		if (id == 23)
		{
			array = new data.CampaignData[num];
		}
		if (id == 25)
		{
			array = new data.TrialData[num];
		}
		if (id == 26)
		{
			array = new data.GameData[num];
		}
		for (int j = 0; j < list.Length; j++)
		{
			array[list[j].id_] = list[j];
		}
		return array;
	}

	/// <summary>
	/// Tests a half-open range [start, end). When start &gt; end, the range wraps: with start 22
	/// and end 6, times 23 and 5 are inside and 6 and 12 are outside. When start == end, the result
	/// is always false.
	/// </summary>
	public static bool CheckTimeZone(int time, int start, int end)
	{
		if (start > end)
		{
			if (start <= time || time < end)
			{
				return true;
			}
			return false;
		}
		if (start <= time && time < end)
		{
			return true;
		}
		return false;
	}

	public void ResourceReDownload()
	{
		ResourceReDownload(all: false);
	}

	public void ResourceReDownload(bool all)
	{
	}
}
}
