/*
 * Draws gauge bars (generic, status, rank, experience, durability and payload) and numeric
 * readouts from sprite frames held by resCom_, and keeps small pieces of save state: flag bits,
 * the take-ending marker, the error log and date/time reads. Most gauges follow one pattern: draw
 * end caps and a stretched or tiled track, compute a fill width linearly or through Graph.Easing,
 * then draw the fill on top. GetDurabilityGauge, GetLayerRange, DrawLayout and DrawMoney return a
 * shared array that the next call overwrites, so callers must read or copy it first. Every
 * BeginLocalCoordination here is paired with EndLocalCoordination; DrawPayloadGauge does this in a
 * finally block so its early return still restores the coordinates.
 */
namespace main {
  using System;
  using System.Linq;
  using java.io;
  using java.lang;
  using java.util;
  using kairo.unity;
  using kairo.unity.graph;
  using kairo.unity.ui;
  using kairo.unity.util;
  using data;
  using form;
  using game;
  
  public partial class AppData : SaveRecorder {
      
    /// <summary>
    /// Removes every entry in objects_ whose element 2 equals the fighter's id_.
    /// </summary>
    public void ClearEffect3D(Fighter fighter) {
      // Walks backwards so RemoveElementAt does not shift an unvisited entry into the current
      // index and skip it.
      for (int i = this.objects_.Size() - 1; i >= 0; i--) {
        int[] obj = (int[]) this.objects_.ElementAt(i);
        if (obj[2] == fighter.id_) {
          this.objects_.RemoveElementAt(i);
        }
      }
    }

    // エラーログをセーブデータに保存する（容量を超えたら古い部分を削除）
    public void AddErrorLog(string log) {
      // strs[5] holds the accumulated log. The new text is appended first and the result then
      // trimmed to its last MAX characters; for a 10300-character log the substring starts at 60.
      this.sysSave_.strs[5] += log;
      int MAX = 10240;
      if (this.sysSave_.strs[5].Length > MAX) {
        this.sysSave_.strs[5] = this.sysSave_.strs[5].SubstringJ(this.sysSave_.strs[5].Length - MAX);
      }
      // Any failure while saving is swallowed, so logging an error never throws to the caller.
      try {
        this.SaveSystem();
      }
      catch (Exception) {}
    }

    /// <summary>
    /// Resets takeEnding_ to false before reading, so a missing or empty bins[1] leaves the flag
    /// false rather than keeping a stale value.
    /// </summary>
    public void InitTakeData() {
      this.takeEnding_  = false;
      if (this.sysSave_ == null || this.sysSave_.bins == null || this.sysSave_.bins[1] == null || this.sysSave_.bins[1].Length == 0) {
        return;
      }

      ByteArrayInputStream bais = null;
      try {
        bais = new ByteArrayInputStream(this.sysSave_.bins[1]);
        // Reads the single boolean that SaveTakeData writes; the two methods must keep the same
        // byte layout.
        this.takeEnding_  = StreamUtil.ReadBoolean(bais);
      } finally {
        if (bais != null) bais.Close();
        bais = null;
      }
    }

    /// <summary>
    /// Serialises takeEnding_ into bins[1] and persists the system save at once. The stream is
    /// closed in finally even if saving fails.
    /// </summary>
    public void SaveTakeData() {
      ByteArrayOutputStream baos = null;
      try {
        baos = new ByteArrayOutputStream();

        StreamUtil.WriteBoolean(baos, this.takeEnding_);
        this.sysSave_.bins[1] = baos.ToByteArray();
        this.SaveSystem();
      } finally {
        if (baos != null) baos.Close();
        baos = null;
      }
    }

    /// <summary>
    /// Only moves takeEnding_ from false to true and saves only on that change; passing false never
    /// clears it, and repeated true calls cause no extra saves.
    /// </summary>
    public void UpdateTakeData(bool clear) {
      bool update2 = false;
      if (clear && !this.takeEnding_) {
        this.takeEnding_  = clear;
        update2       = true;
      }
      if (update2) {
        SaveTakeData();
      }
    }
    
    /// <summary>
    /// Flag bits are stored in save_.lngs[0]; the result is true if any bit of the mask is set.
    /// </summary>
    public bool Check(long bit) {
      return (this.save_.lngs[0] & bit) != 0L;
    }
    
    /// <summary>
    /// Sets the bits and then runs one-time side effects for particular flags. These side effects
    /// run again on every call that includes the flag, and Off does not undo them.
    /// </summary>
    public void On(long bit) {
      this.save_.lngs[0] |= bit;
      if ((bit & FLAG_CUSTOM_SHOP) != 0L) {
        for (int i = 0; i < this.partsData_.Length; i++ ) {
          PartsData parts = this.partsData_[i];
          // Only non-arms parts still in state 0 are considered.
          if (parts == null || parts.IsArms() || parts.state_ != 0) {
            continue;
          }
          // Find(false) is attempted only when the part has an appear term and passes both its
          // acquire and appear checks; exceptions are swallowed so one failing part does not stop
          // the scan.
          if (parts.isAppearTerm_ && parts.CheckAcquirePossible() && parts.CheckAppearTerm()) {
            try {
              parts.Find(false);
            }
            catch (Exception ex) {//例外報告しない
            }
          }
        }
      }
      // Enabling the arena flag seeds ints[160] from the rank held in ints[24].
      if ((bit & FLAG_ARENA) != 0L) {
        this.save_.ints[160]  = GetArenaScoreFromRank((int) this.save_.ints[24]);
      }
    }

    /// <summary>
    /// Score is rank*20, with the part above each 300 step halved in sequence and capped at 1500.
    /// Rank 20 gives 400, then 300+50=350. Rank 100 gives 2000, then 1150, then 875.
    /// </summary>
    public int GetArenaScoreFromRank(int rank) {
      int add = rank * 20;
      if (add > 300) add  = 300 + (add - 300) / 2;
      if (add > 600) add  = 600 + (add - 600) / 2;
      if (add > 900) add  = 900 + (add - 900) / 2;
      if (add > 1200) add = 1200 + (add - 1200) / 2;
      // A negative rank yields a negative score, because none of the steps above apply to it.
      if (add > 1500) add = 1500;
      return add;
    }

    public void Off(long bit) {
      this.save_.lngs[0] &= ~bit;
    }
    
    /// <summary>
    /// Always draws frame 0 of sprite 75 as the slot background; id -1 leaves just the empty slot.
    /// </summary>
    public void DrawSpeicalEffectIcon(Graphics g, int x, int y, int id, int value, bool multiply) {
      this.resCom_.DrawSeb(g, x, y, 75, 0);
      
      if (id == -1) {
        return;
      }
      
      SpecialEffectData item = this.specialEffectData_[id];
      this.resCom_.DrawSeb(g, x, y, 75);
      if (item.icon_ != -1) {
        this.resCom_.DrawSeb(g, x, y, 74, item.icon_);
      }
      // The number is drawn only when the effect has flag 2 and value is not int.MaxValue, so
      // int.MaxValue suppresses the number.
      if (item.Check(2) && value != int.MaxValue) {
        string sign = string.Empty;
        string multi = string.Empty;
        bool row = item.Check(4);
        // A negative value is drawn as its absolute value with a sign prefix string, and the font
        // choice from flag 4 is flipped.
        if (value < 0) {
          sign = ";";
          value = JMath.Abs(value);
          row = !row;
        }
        // multiply appends a suffix string after the digits.
        if (multiply) {
          multi = ":";
        }
        DrawNumImage(g, row ? 30 : 29, sign, value, multi, x + 31, y + 7, -1, 4);
      }
    }
    /// <summary>
    /// Combines save_.ints[2] and ints[3] through GetTime(week, time).
    /// </summary>
    public int GetTime() {
      return GetTime((int) this.save_.ints[2], (int) this.save_.ints[3]);
    }
    public int GetHour() {
      return GetTime() / TIME_HOUR;
    }
    /// <summary>
    /// Minute is (GetTime()/60)%60, whereas the hour divides by TIME_HOUR.
    /// </summary>
    public int GetMinute() {
      return (GetTime() / 60) % 60;
    }

    /// <summary>
    /// Only week modulo 4 counts, each worth 6*TIME_HOUR, and time is divided by 4. For example,
    /// week 5 with time 100 gives 6*TIME_HOUR+25.
    /// </summary>
    public int GetTime(int week, int time) {
      int ret = 0;

      ret += week % 4 * (6 * TIME_HOUR);//週を残余に
      ret += time / 4;
      
      return ret;
    }
    
    /// <summary>
    /// Draws a linearly filled bar one pixel lower than y. The two caps take 2 pixels each, so the
    /// fill spans at most w-4.
    /// </summary>
    public void DrawGauge(Graphics g, int x, int y, int w, int value, int max, int color) {
      y++;

      // A non-positive max is treated as 1/1, so the bar shows full instead of dividing by zero.
      if (max <= 0) {
        value = 1;
        max = 1;
      }
      value = Clamp(value, 0, max);
      
      int gaugeValue = 0;
      if (max > 0) {
        // Integer scaling truncates; for example, w 54, value 30 and max 120 give 30*50/120=12
        // pixels.
        gaugeValue = value * (w - 4) / max;
      }
      
      // Frames 0 and 1 are the left and right caps, frame 2 is stretched to form the track, and
      // frame 3+color is the fill, drawn one pixel below the track.
      this.resCom_.DrawSeb(g, x, y, 8, 0);
      this.resCom_.DrawSeb(g, x + w - 2, y, 8, 1);
      if (w - 4 > 0) {
        DrawSeb(g, x + 2, y, this.resCom_.seb[8], this.resCom_.img, 2, 1000, 1000, w - 4, -1);
      }
      if (gaugeValue > 0) {
        DrawSeb(g, x + 2, y + 1, this.resCom_.seb[8], this.resCom_.img, 3 + color, 1000, 1000, gaugeValue, -1);
      }
    }

    /// <summary>
    /// Same layout as the linear overload, except there is no y shift and the fill width comes from
    /// Graph.Easing with the given easing value.
    /// </summary>
    public void DrawGauge(Graphics g, int x, int y, int w, int value, int max, int color, int easing) {
      if (max <= 0) {
        value = 1;
        max = 1;
      }
      value = Clamp(value, 0, max);
      
      int gaugeValue = 0;
      if (max > 0) {
        gaugeValue = Graph.Easing(0, w - 4, max, value, easing);
      }
      
      this.resCom_.DrawSeb(g, x, y, 8, 0);
      this.resCom_.DrawSeb(g, x + w - 2, y, 8, 1);
      if (w - 4 > 0) {
        DrawSeb(g, x + 2, y, this.resCom_.seb[8], this.resCom_.img, 2, 1000, 1000, w - 4, -1);
      }
      if (gaugeValue > 0) {
        DrawSeb(g, x + 2, y + 1, this.resCom_.seb[8], this.resCom_.img, 3 + color, 1000, 1000, gaugeValue, -1);
      }
    }

    /// <summary>
    /// Max and easing depend on the stat: 999 and 80 by default, 99 and 40 for speckId 1. Its caps
    /// use 1-pixel sprite 57 frames, so the fill spans w-2.
    /// </summary>
    public void DrawStatusGauge(Graphics g, int x, int y, int w, int speckId, int value) {
      g.BeginLocalCoordination(ref x, ref y);
      int max = 999;
      int easing     = 80;
      if (speckId == 1) {
        max          = 99;
        easing       = 40;
      }
      int w2         = w - 2;
      int value2     = Graph.Easing(0, w2, max, value, easing);
      
      y++;
      this.resCom_.DrawSeb(g, x, y, 57, 0);
      this.resCom_.DrawSeb(g, x + w - 1, y, 57, 1);
      if (w - 2 > 0) {
        DrawSeb(g, x + 1, y, this.resCom_.seb[57], this.resCom_.img, 2, 1000, 1000, w - 2, -1);
      }
      if (value2 > 0) {
        DrawSeb(g, x + 1, y + 1, this.resCom_.seb[57], this.resCom_.img, 3, 1000, 1000, value2, -1);
      }
      g.EndLocalCoordination();
    }

    public void DrawStatusGauge(Graphics g, int x, int y, int w, Airplane airplane, int speckId) {
      DrawStatusGauge(g, x, y, w, speckId, airplane.GetSpeck(speckId));
    }
    
    /// <summary>
    /// The max is taken from GetNextRankPoint; -1 from it is drawn as a full 100/100 bar.
    /// </summary>
    public void DrawRankGauge(Graphics g, int x, int y, int w, int value) {
      int max = GetNextRankPoint();

      y++;
      if (max == -1) {
        max       = 100;
        value     = 100;
      }
      value       = Clamp(value, 0, max);
      
      int gaugeValue = 0;
      if (value > 0) {
        // A value of 0 leaves the fill empty. Positive values are eased with a start of 1 and a
        // range of max-1.
        gaugeValue = Graph.Easing(1, w - 4, max - 1, value);
      }
      
      this.resCom_.DrawSeb(g, x, y, 8, 0);
      this.resCom_.DrawSeb(g, x + w - 2, y, 8, 1);
      if (w - 4 > 0) {
        DrawSeb(g, x + 2, y, this.resCom_.seb[8], this.resCom_.img, 2, 1000, 1000, w - 4, -1);
      }
      if (gaugeValue > 0) {
        DrawSeb(g, x + 2, y + 1, this.resCom_.seb[8], this.resCom_.img, 3, 1000, 1000, gaugeValue, -1);
      }
    }

    /// <summary>
    /// These overloads fill in defaults (num false, anchor 17, current durability,
    /// GetDurabilityMax(true)) and end in the nine-argument version.
    /// </summary>
    public void DrawDurabilityGauge(Graphics g, int x, int y, int w, Airplane airplane) {
      DrawDurabilityGauge(g, x, y, w, airplane, false);
    }

    public void DrawDurabilityGauge(Graphics g, int x, int y, int w, Airplane airplane, bool num) {
      DrawDurabilityGauge(g, x, y, w, airplane, num, 17);
    }
    
    public void DrawDurabilityGauge(Graphics g, int x, int y, int w, Airplane airplane, bool num, int anchor) {
      DrawDurabilityGauge(g, x, y, w, airplane.durability_, airplane, num, anchor);
    }
    
    public void DrawDurabilityGauge(Graphics g, int x, int y, int w, int durability, Airplane airplane, bool num, int anchor) {
      DrawDurabilityGauge(g, x, y, w, durability, airplane.GetDurabilityMax(true), airplane, num, anchor);
    }

    public void DrawDurabilityGauge(Graphics g, int x, int y, int w, int durability, int durabilityMax, Airplane airplane, bool num, int anchor) {
      g.BeginLocalCoordination(ref x, ref y);
      // Under a local transform, the right edge is mapped through the inverse matrix so w is
      // measured in local pixels.
      if (g.CheckLocalMatrix()) {
        Matrix matrix = Util.GetInvertMatrix(g.GetLocalMatrix(null));
        float[] pts = new float[] {
          x + w,
          y
        };
        matrix.MapPoints(pts);
        w = (int)(pts[0] + 0.5f) - x;
      }

      // The requested width is replaced by the snapped cell layout: result[0] is the inner width,
      // and the 4 extra pixels hold the frame.
      int[] result       = GetDurabilityGauge(w, durability, durabilityMax, airplane.GetDurabilityMax(false));
      int weight         = result[0];
      w                  = weight + 4;

      // The anchor is applied only after w is known, so the position matches the final snapped
      // width.
      int[] pos          = Graphics.GetAnchorPosition(x, y, w, 12, anchor);
      x                  = pos[0];
      y                  = pos[1];

      int width          = result[1];
      int back           = result[1] - 2;//背景横
      this.resCom_.DrawSeb(g, x, y, 67, 0);
      DrawSebRepeat(g, this.resCom_, x + 2, y, 67, 1, w - 4);
      this.resCom_.DrawSeb(g, x + w - 2, y, 67, 2);
      
      x                 += 2;
      y                 += 2;
      w                 -= 4;
      
      // Draws result[3] cells, each result[1] pixels wide. The frame index is the cell width minus
      // 2, and 10 is added for the first result[2] cells, which are filled.
      for (int i = 0; i < result[3]; i++) {
        int left         = x + i * width;
        int frame        = back;
        if (i < result[2]) {
          frame         += 10;
        }
        this.resCom_.DrawSeb(g, left, y, 68, frame);
      }
      if (num) {
        // The font is chosen from airplane.durability_ as a percentage of the unmodified max,
        // switching below 30%, while the number drawn is the durability argument.
        int durability2 = airplane.durability_ * 100 / airplane.GetDurabilityMax(false);
        DrawNumImage(g, durability2 < 30 ? RESCOM_NUM_DURA_MINI2 : RESCOM_NUM_DURA_MINI1, durability, x + w + 2, y - 2, 0, 4);
      }
      g.EndLocalCoordination();
    }

    /// <summary>
    /// Splits the width into equal cells. result holds: the snapped inner width, the cell width,
    /// the filled cells, the cells available for duraMax, and the total cells.
    /// </summary>
    public int[] GetDurabilityGauge(int width, int duraValue, int duraMax, int duraAll) {
      width       -= 4;
      // Cell width is a tenth of the inner width, held between 2 and 5. Width 64 gives 60, then 6,
      // clamped to 5, which makes 12 cells.
      int pixel = width / 10;
      pixel = Clamp(pixel, 2, 5);
      int weight  = width / pixel;
      int durableWidth = 0;
      if (duraMax > 0) {
        // The cells available are eased from duraMax against the full durability duraAll, so a
        // weakened max shows fewer usable cells.
        durableWidth   = Graph.Easing(1, weight, duraAll - 1, duraMax - 1);//微妙な見た目
      }

      // At least 2 usable cells are always shown.
      durableWidth     = ClampMin(durableWidth, 2);

      int valueWidth  = 0;
      if (duraValue > 0) {
        valueWidth   = Graph.Easing(1, durableWidth, duraMax - 1, duraValue - 1);
      }

      // The returned array is shared, and each call overwrites it.
      int[] result  = getDurabilityGauge_result;
      result[0] = pixel * weight;
      result[1] = pixel;
      result[2] = valueWidth;
      result[3] = durableWidth;
      result[4] = weight;

      return result;
    }
    
    /// <summary>
    /// Draws 3-pixel end caps and tiles the middle frame only when it has positive width.
    /// </summary>
    public void DrawPayloadBox(Graphics g, int x, int y, int width) {
      this.resCom_.DrawSeb(g, x, y, RESCOM_PAYLOAD_BG,                   0);
      this.resCom_.DrawSeb(g, x + width - 3, y, RESCOM_PAYLOAD_BG,       2);
      if (width - 6 > 0) {
        DrawSebRepeat(g, this.resCom_, x + 3, y, RESCOM_PAYLOAD_BG, 1, width - 6);
      }
    }
    
    public bool DrawPayloadGauge(Graphics g, int x, int y, int w, int partsWeight, int armsWeight, int payload, bool num, int partsType) {
      return DrawPayloadGauge(g, x, y, w, partsWeight, armsWeight, payload, null, null, num, partsType);
    }

    /// <summary>
    /// Draws load against payload, with an optional preview of swapping remove for equip. It
    /// returns whether the projected load exceeds payload.
    /// </summary>
    public bool DrawPayloadGauge(Graphics g, int x, int y, int w, int partsWeight, int armsWeight, int payload, Parts remove, Parts equip, bool num, int partsType) {
      g.BeginLocalCoordination(ref x, ref y);
      try {
        // partsType -1 defaults to 1, which draws parts before arms.
        if (partsType == -1) {
          partsType        = 1;
        }
        
        y++;
        int equipSpeck  = 0;
        // The removed part's total weight (speck 0 times use count) leaves its category, and its
        // payload bonus (speck 1) is subtracted.
        if (remove != null) {
          if (remove.IsArms()) {
            armsWeight    -= remove.GetSpeck(0) * remove.GetUseMax();
          } else {
            partsWeight   -= remove.GetSpeck(0) * remove.GetUseMax();
          }
          payload         -= remove.GetSpeck(1);
        }
        int basePartsWeight  = partsWeight;
        int baseArmsWeight   = armsWeight;
        // margin compares the equip's weight with its payload bonus. If the bonus is larger, its
        // weight joins the current weights and equip is dropped from the preview. Otherwise it
        // counts only toward the projected base weights, and equipSpeck stays nonzero.
        if (equip != null) {
          int margin         = equip.GetSpeck(0) * equip.GetUseMax() - equip.GetSpeck(1);
          equipSpeck        += equip.GetSpeck(0) * equip.GetUseMax();
          payload           += equip.GetSpeck(1);
          if (margin < 0) {
            if (equip.IsArms()) {
              armsWeight      += equipSpeck;
            } else {
              partsWeight     += equipSpeck;
            }
            equip             = null;
            equipSpeck        = 0;
          } else {
            if (equip.IsArms()) {
              baseArmsWeight  += equipSpeck;
            } else {
              basePartsWeight  += equipSpeck;
            }
          }
        }
        
        // The shortage check uses the projected totals, so it includes the previewed equip.
        bool payloadShortage = basePartsWeight + baseArmsWeight > payload;

        // Widths above 56 are shrunk and then regrown with payload, from over/5 at low payload
        // toward the full width, eased over 550 beyond 50.
        int minWidth        = 56;//0t
        if (minWidth < w) {
          int over          = w - minWidth;
          w                -= over;
          w                += Graph.Easing(over / 5, over, 550, payload - 50, 40);
        }
        this.resCom_.DrawSeb(g, x, y, RESCOM_PAYLOAD_GAUGE_BG, 0);//背景
        this.resCom_.DrawSeb(g, x + w - 1, y, RESCOM_PAYLOAD_GAUGE_BG, 2);
        //ゲージ
        w               -= 2;
        // If no room is left for the track, it returns early; finally still ends the local
        // coordinates.
        if (w <= 0) {
          return payloadShortage;
        }
        DrawSebRepeat(g, this.resCom_, x + 1, y, RESCOM_PAYLOAD_GAUGE_BG, 1, w);
        // These name the fill frames of RESCOM_PAYLOAD_GAUGE used for each segment below.
        int rest         = 3;
        int warn         = 0;
        int except       = 1;
        int restWarn     = 2;
        
        int baseX        = x + 1;
        int baseY        = y + 1;
        // A non-positive payload fills the whole track with frame 2.
        if (payload <= 0) {
          DrawSebRepeat(g, this.resCom_, x + 1, y + 1, RESCOM_PAYLOAD_GAUGE, 2, w);
        } else {
          // Current load, parts and arms are each eased against payload. The category computed
          // second is derived by subtraction, so rounding lands on it.
          int currentW   = Graph.Easing(0, w, payload, partsWeight + armsWeight);
          int partsBaseW = Graph.Easing(0, w, payload, partsWeight);
          int armsBaseW  = currentW - partsBaseW;
          if (partsType == 0) {
            armsBaseW    = Graph.Easing(0, w, payload, armsWeight);
            partsBaseW   = currentW - armsBaseW;
          }
          // maxW is the projected load, and extraW is how far it extends past the current
          // segments.
          int maxW       = Graph.Easing(0, w, payload, basePartsWeight + baseArmsWeight);
          int extraW     = maxW - (partsBaseW + armsBaseW);
          
          // Forces a 1-pixel extra segment whenever an equip preview or shortage exists, so the
          // overflow colour still appears when rounding gives 0.
          if (extraW <= 0) {
            if (equipSpeck > 0 || payloadShortage) {
              //ペイロードがぎりぎりの状態で追加が行われた場合、extraWが0になり赤くならないバグの対応
                extraW         = 1;
            }
          }
          int drawX        = baseX;
          int currentW2, maxW2, currentSpr, maxSpr;
          // partsType decides which category is drawn first. Parts always use the rest frame and
          // arms the warn frame; the extra segment follows both.
          if (partsType == 1) {
            currentW2      = partsBaseW;
            maxW2          = armsBaseW;
            currentSpr     = rest;
            maxSpr         = warn;
          } else {
            currentW2      = armsBaseW;
            maxW2          = partsBaseW;
            currentSpr     = warn;
            maxSpr         = rest;
          }
          int baseMaxX     = drawX + currentW2;
          DrawSebRepeat(g, this.resCom_, drawX,    baseY, RESCOM_PAYLOAD_GAUGE, currentSpr, currentW2);
          DrawSebRepeat(g, this.resCom_, baseMaxX, baseY, RESCOM_PAYLOAD_GAUGE, maxSpr,     maxW2);
          if (extraW > 0) {
            DrawSebRepeat(g, this.resCom_, baseMaxX + maxW2, baseY, RESCOM_PAYLOAD_GAUGE, payloadShortage ? restWarn : except, extraW);
          }
        }
        // The readout is drawn as load over payload.
        if (num) {
          int x2         = x + 1;
          int y2         = y + 3;
          int figW       = this.resCom_.seb[RESCOM_NUM_WEIGHT1].GetBoundingRect(0)[2];
          // The load includes equipSpeck, which is 0 when equip was dropped above, so a dropped
          // equip is not counted twice.
          int weight     = partsWeight + armsWeight + equipSpeck;
          // The load switches to RESCOM_NUM_WEIGHT2 when it exceeds payload.
          int fig        = weight > payload ? RESCOM_NUM_WEIGHT2 : RESCOM_NUM_WEIGHT1;
          x2                            += figW * 2;
          // Each value is split into value/10 and its last digit, drawn by separate calls with
          // frames 11 and 10 placed between them.
          DrawNumImage(g, fig, weight / 10, x2, y2, 0, 4);
          DrawNumImage(g, fig, weight % 10, x2 + 2, y2, 0, 0);
          this.resCom_.DrawSebAnchor(g, x2 + 4, y2, fig, 11, 4);
          x2                            += figW - 2;
          this.resCom_.DrawSeb(g, x2 + 4, y2, fig, 10);
          x2                            += figW - 3;
          x2                            += figW * (1 + Util.GetNumFigures(payload / 10));
          DrawNumImage(g, RESCOM_NUM_WEIGHT1, payload / 10, x2, y2, 0, 4);
          DrawNumImage(g, RESCOM_NUM_WEIGHT1, payload % 10, x2 + 2, y2, 0, 0);
          this.resCom_.DrawSebAnchor(g, x2 + 4, y2, RESCOM_NUM_WEIGHT1, 11, 4);
        }
        return payloadShortage;
      } finally {
        g.EndLocalCoordination();
      }
    }
    
    /// <summary>
    /// Lays out a framed row: optional name label, payload gauge, and an optional 32-pixel equip
    /// margin readout. It returns the gauge's shortage result.
    /// </summary>
    public bool DrawPayload(Graphics g, string name, int left, int y, int right, int partsWeight, int armsWeight, int payload, Parts remove, Parts equip, bool num, int partsType, bool equipInfo) {
      int width        = right - left;
      
      g.BeginLocalCoordination(ref left, ref y);

      right            = left + width;
      // The right edge is mapped through the inverse local matrix, as in DrawDurabilityGauge, so
      // the bar width is in local pixels.
      if (g.CheckLocalMatrix()) {
        Matrix matrix = Util.GetInvertMatrix(g.GetLocalMatrix(null));
        float[] pts = new float[] {
          (int) right,
          y
        };
        matrix.MapPoints(pts);
        right = (int)(pts[0] + 0.5f);
      }

      if (name == null) {
        name = string.Empty;
      }

      int y2           = y - 4 + 1;
      int x2           = left;
      int eX2          = right;
      DrawPayloadBox(g, x2, y2, eX2 - x2);
      g.SetColor(60, 100, 200);
      if (name.Length > 0) {
        g.DrawString(name, x2 + 5, y2 + 4);
      }

      // The bar starts 5 pixels inside the box, or 3 pixels after the name when one is drawn.
      int baseX        = x2 + 5;
      if (name.Length > 0) {
        baseX         += g.GetFont(null).StringWidth(name) + 3;
      }
      int barW         = eX2 - 5 - baseX;
      if (equipInfo) {
        barW          -= 32;
      }
      bool payloadShortage = DrawPayloadGauge(g, baseX, y2 + 4 - 2, barW, partsWeight, armsWeight, payload, remove, equip, num, partsType);
      // The colour is red on shortage and dark grey otherwise. A negative margin always switches
      // to blue and shows the excess payload with an "E" prefix; otherwise the added weight is
      // shown with "+".
      if (equip != null && equipInfo) {
        int baseX2         = baseX + barW + 2;
        g.SetColor(30, 30, 30);
        if (payloadShortage) {
          g.SetColor(255, 0, 0);
        }
        int margin         = equip.GetSpeck(0) * equip.GetUseMax() - equip.GetSpeck(1);
        if (margin >= 0) {
          g.DrawString("+" + GetWeight(margin, 2), baseX2, y2 + 4);
        } else {
          g.SetColor(0, 0, 255);
          g.DrawString("E" + GetWeight(-margin, 2), baseX2, y2 + 4);
        }
      }
      g.EndLocalCoordination();
      return payloadShortage;
    }

    
    /// <summary>
    /// w is widened by 1 before the caps, so the fill spans w-3 of the requested width. max -1 is
    /// drawn as full.
    /// </summary>
    public void DrawExpGauge(Graphics g, int x, int y, int w, long value, long max, long add = 0) {
      y++;
      w++;
      this.resCom_.DrawSeb(g, x, y, 8, 0);
      this.resCom_.DrawSeb(g, x + w - 2, y, 8, 1);
      if (w - 4 > 0) {
        DrawSeb(g, x + 2, y, this.resCom_.seb[8], this.resCom_.img, 2, 1000, 1000, w - 4, -1);
      }
      w -= 4;
      int fullW = w;
      if (max == -1) {
        value = max = 100;
      }
      // If add is positive, a pulsing preview of value+add is drawn first in frame 5, and the
      // current value in frame 4 goes over it. For example, with 50 pixels, value 30, add 20 and
      // max 100, the preview is 25 and the base is 15.
      if (add > 0) {
        w              = ClampMax((int)((value + add) * w / max), w);
        if (w > 0) {
          ResourceManager resCom2 = this.resCom_;
          const int frame = 5;
          // Alpha cycles from 255 toward 55 over a 14-tick period of the form manager's loop
          // counter.
          int alpha      = Util.Easing2(255, 55, 14, FormManager.GetInstance().loopCounter_ % 14);
          g.SetRenderMode(1, alpha, 255 - alpha);
          DrawSeb(g, x + 2, y + 1, resCom2.seb[8], resCom2.img, frame, 1000, 1000, w, -1);
          g.SetRenderMode();
        }
      }
      // The multiplication is done in long before dividing, which keeps value*width from
      // overflowing int.
      w = (int) (value * fullW / max);
      if (w > 0) {
        ResourceManager resCom2 = this.resCom_;
        const int frame = 4;
        DrawSeb(g, x + 2, y + 1, resCom2.seb[8], resCom2.img, frame, 1000, 1000, w, -1);
      }
    }

    /// <summary>
    /// Tiles one sprite frame horizontally across width, clipping the last piece. A tile 10 wide
    /// over width 25 draws 10, 10 and 5.
    /// </summary>
    public void DrawSebRepeat(Graphics g, ResourceManager res, int x, int y, int seb, int frame, int width) {
      int[] info     = res.seb[seb].GetSprite(frame, 0);
      int width2     = width;
      while (width2 > 0) {
        int width3   = ClampMax(width2, info[4]);
        g.DrawImage(res.img[info[1]], x + info[6], y + info[7], info[2], info[3], width3, info[5]);
        width2      -= width3;
        x           += width3;
      }
    }
    /// <summary>
    /// Resolves the sprite and delegates to the two-dimensional tiler.
    /// </summary>
    public void DrawSebRepeat(Graphics g, ResourceManager res, int x, int y, int seb, int frame, int width, int height) {
      int[] info     = res.seb[seb].GetSprite(frame, 0);
      DrawSebRepeat(g, res, x, y, info, frame, width, height);
    }
    /// <summary>
    /// Tiles in both directions, with rows outside and columns inside; -1 for width or height means
    /// one tile's size.
    /// </summary>
    public void DrawSebRepeat(Graphics g, ResourceManager res, int x, int y, int[] sp, int frame, int width, int height) {
      if (width == -1) {
        width       = sp[4];
      }
      if (height == -1) {
        height      = sp[5];
      }
      Image img      = res.img[sp[1]];
      int height2    = 0;
      while (height2 < height) {
        int height3 = ClampMax(height - height2, sp[5]);
        int width2  = 0;
        while (width2 < width) {
          int width3   = ClampMax(width - width2, sp[4]);
          g.DrawImage(img, x + width2 + sp[6], y + height2 + sp[7], sp[2], sp[3], width3, height3);
          width2  += width3;
        }
        height2 += height3;
      }
    }

    /// <summary>
    /// Save ints[0] and ints[1] are stored zero-based, hence +1. Returns 0 if the current date
    /// equals the given year and month, -1 if it is earlier, and 1 if it is later.
    /// </summary>
    public int CheckDate(int year, int month) {
      int curYear = (int)this.save_.ints[0] + 1;
      int curMonth = (int)this.save_.ints[1] + 1;
      
      if (curYear == year && curMonth == month) {
        return 0;
      }

      if (curYear < year || (curYear == year && curMonth < month)) {
        return -1;
      }
      
      return 1;
    }
    
    /// <summary>
    /// Decodes a layer value into a shared [start, end] pair. If bits 8-23 are set, start is bits
    /// 16-23 and end is bits 8-15 (0x030500 gives [3,5]); otherwise the low byte gives both (7
    /// gives [7,7]).
    /// </summary>
    public int[] GetLayerRange(int layer) {
      if (layer == -1) {
        return null;
      }
      int[] range    = getLayerRange_result;
      if ((layer & 0x00FFFF00) != 0) {
        range[0]     = (layer & 0x00FF0000) >> 16;
        range[1]     = (layer & 0x0000FF00) >>  8;
      } else {
        range[0]     = layer &       0x000000FF;
        range[1]     = layer &       0x000000FF;
      }
      return range;
    }
    
    /// <summary>
    /// Queues one game object per depth entry of a sprite frame and returns their ids.
    /// </summary>
    public int[] DrawLayout(int zlist, ResourceManager res, int x, int y, int depth, int seb, int frame) {
      // Result arrays are cached by length, one per size from 0 to 19, and reused across calls.
      if (drawLayout_result == null) {
        drawLayout_result = new int[20][];
        for (int i = 0; i < drawLayout_result.Length; i++) {
          drawLayout_result[i]   = new int[i];
        }
      }
      // Objects from resGame_ use type 3, and all other resources use type 4.
      int gtype      = 4;
      if (res == this.resGame_) {
        gtype        = 3;
      }
      DepthInfo[] set   = res.seb[seb].GetDepthInfo(frame, 200, 0);
      int[] result      = drawLayout_result[set.Length];
      
      for (int i = 0; i < set.Length; i++) {
        DepthInfo info = set[i];
        // Packs start and last in the GetLayerRange format; start 2 and last 4 give 0x020400.
        result[i]      = InsertGameObject(zlist, gtype, -1, depth + info.depth, seb, frame, x, y, 0, info.start << 16 | info.GetLast() << 8);//高ビットに開始、低ビットに終了
      }
      
      return result;
    }
    
    public int[] DrawMoney(Graphics g, int x, int y, long value) {
      return DrawMoney(g, x, y, value, 17);
    }
    /// <summary>
    /// Draws digits left to right, then frame 10. Returns the shared [left, right] array. The value
    /// 1234 has 4 digits, a width of 37, and a first divisor of 1000.
    /// </summary>
    public int[] DrawMoney(Graphics g, int x, int y, long value, int anchor) {
      int[] result     = drawMoney_result;
      int numFigures   = Util.GetNumFigures(value);
      int width        = numFigures * 7 + 9;
      
      int[] pos        = Graphics.GetAnchorPosition(x, y, width, 10, anchor);
      result[0]        = pos[0];
      result[1]        = result[0] + width;

      const int margin = 7;
      long pos2        = kairo.unity.math.KairoMath.Pow(10, numFigures - 1);
      x                = pos[0];
      y                = pos[1];
      for (int i = 0; i < numFigures; i++) {
        int fig        = (int) (value / pos2 % 10);
        this.resCom_.DrawSeb(g, x, y, 23, fig);
        x             += margin;
        pos2         /= 10;
      }
      this.resCom_.DrawSeb(g, x, y, 23, 10);
      return result;
    }

    public void DrawFuelGauge(Graphics g, int x, int y, int value, int max) {
      DrawFuelGauge(g, x, y, value, max, 17);
    }
    public void DrawFuelGauge(Graphics g, int x, int y, int value, int max, int anchor) {
      int cellW = 5;      // セル幅
      int cellH = 7;      // セル高さ
      int gaugeH = 8;     // ゲージ高さ
      int cellStride = cellH + 1;

      // 合計サイズ
      int totalW = cellStride * Math.Max(max - 1, 0) + cellH;
      int totalH = gaugeH;

      // アンカー位置
      int[] pos = Graphics.GetAnchorPosition(x, y, totalW, totalH, anchor);
      x = pos[0];
      y = pos[1];
    }

    public void DrawArmorGauge(Graphics g, int x, int y, int right, int value, int max) {
      DrawGauge(g, x, y, right - x, value, max, 1);
    }
    
    public void DrawItemIcon(Graphics g, int x, int y, ItemData item) {
      DrawItemIcon(g, x, y, item, 17);
    }
    public void DrawItemIcon(Graphics g, int x, int y, ItemData item, int anchor) {
      this.resCom_.DrawSebAnchor(g, x, y, 9, item.icon_, anchor);
    }
    
    public void DrawNumFont(Graphics g, int x, int y, long value) {
      DrawNumFont(g, x, y, value, 17);
    }
    /// <summary>
    /// Draws right to left, with a separator after every three digits when more remain, and a minus
    /// frame for negative values. 1234567 is 54 wide; -1234 is 36 wide.
    /// </summary>
    public void DrawNumFont(Graphics g, int x, int y, long value, int anchor) {
      bool minus       = value < 0;
      value            = JMath.Abs(value);
      int numFigures   = Util.GetNumFigures(value);
      int sep          = (numFigures - 1) / 3;
      int width        = (numFigures + sep) * 6;
      if (minus) {
        width         += 6;
      }

      int[] pos        = Graphics.GetAnchorPosition(x, y, width, 12, anchor);
      
      const int margin = 6;
      int frame        = minus? 19: 18;
      numFigures       = 0;
      x                = pos[0] + width - margin;
      y                = pos[1];
      // The do-while draws one digit for 0.
      do {
        int fig        = (int) (value % 10);
        this.resCom_.DrawSeb(g, x, y, frame, fig);
        x             -= margin;
        numFigures++;
        value         /= 10;
        
        if (numFigures % 3 == 0 && value > 0) {
          this.resCom_.DrawSeb(g, x, y, frame, 10);
          x           -= margin;
        }
      } while (value != 0);
      
      if (minus) {
        this.resCom_.DrawSeb(g, x, y, frame, 11);
      }
    }
    
    public void UpdateAirplaneImages(bool hangar = true) {
      UpdateAirplaneImages(this.fighters_, hangar);
    }
    
    /// <summary>
    /// Wraps each non-null plane in a new Fighter set up with fixed arguments and passes them on as
    /// a Vector.
    /// </summary>
    public void UpdateAirplaneImages(Airplane[] planes, bool hangar = true) {
      Vector fighters    = new Vector();
      for (int i = 0; i < planes.Length; i++) {
        if (planes[i] == null) {
          continue;
        }
        Fighter fighter  = new Fighter();
        fighter.Init(2, planes.ElementAt(i), 1, null, 0, 3, 100, false, 0);
        fighters.Add(fighter);
      }
      
      UpdateAirplaneImages(fighters, hangar);
    }
  }
}
