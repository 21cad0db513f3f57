/*
 * Saves the whole game: each part of the live game state is turned into a byte array in one of the
 * save_.bins slots, then save_ is written to the record store and to a preference, and the system
 * summary data is refreshed. One output stream, bo, is shared by every section and reset before
 * each one, so each bin holds only its own bytes. The order is: copy the old record 1 aside,
 * adjust some state, serialize the sections, add the elapsed play time, write the slot, fill
 * sysSave_, then call base.SaveSystem. Saving also changes live state, because dead characters and
 * stale sortie entries are set to null along the way.
 */
namespace main {
    public partial class AppData : kairo.unity.ui.SaveRecorder {
        public override void OnSaveGame(bool auto) {
            // Only an automatic save starts the save indicator, and only when it is not already
            // showing, so repeated auto saves do not restart its frame counter.
            if (auto && !showSave_) {
                showSave_ = true;
                showSaveFrame_ = 0;
            }

            // お引越し対応
            kairo.unity.io.RecordStore record = null;
            byte[] b;
            kairo.unity.util.SecureProperty p;
            try {
                // Before anything new is written, the current record 1 is copied to record 3. With
                // currentSaveSlot_ 0, record 1 is the slot record written later at
                // 1+currentSaveSlot_, so this keeps the previous slot-0 save.
                record = kairo.unity.io.RecordStore.OpenRecordStore(0);
                b = record.ReadRecord(1);
                p = new kairo.unity.util.SecureProperty(defSaveP_, defSaveI_, defSaveL_,
                        defSaveS_, defSaveB_);
                // The loaded property is not used afterwards. Load is a parsing step: if it
                // throws, the copy on the next line is skipped and the empty catch lets the save
                // go on.
                p.Load(b);
                record.WriteRecord(3, b);
            } catch(System.Exception) {
            } finally {
                // The store is closed and record cleared here because the same variable is opened
                // again for the real write further down.
                if (record != null) record.CloseRecordStore();
                record = null;
            }
            // お引越し対応 終わり

            java.io.ByteArrayOutputStream bo = new java.io.ByteArrayOutputStream();
            try {
                #region 保存前処理
                // Resets this value to its default from defSaveI_ before every save.
                save_.ints[12] = defSaveI_[12];
                // The event numbers are copied into a new array sized to eventNum_, so an older,
                // longer array leaves no stale entries.
                save_.pros[0].ints = new kairo.unity.util.SecureInt[eventNum_.Length];
                for(int i = 0;i < save_.pros[0].ints.Length;i++) save_.pros[0].ints[i] = eventNum_[i];

                // Challenge
                strTable_ = new java.util.Vector();
                // Format for each list section: an int count, then each entry in list order. Only
                // stages that are non-null and report IsChallenge are counted, so the count always
                // matches the entries written.
                bo.Reset();
                System.Collections.Generic.List<data.StageData> clist = new System.Collections.Generic.List<data.StageData>();
                for(int i = 0;i < stageData_.Length;i++) {
                    if(stageData_[i] != null && stageData_[i].IsChallenge() == true) clist.Add(stageData_[i]);
                }
                kairo.unity.util.StreamUtil.WriteInt(bo, clist.Count);
                for(int i = 0;i < clist.Count;i++) clist[i].SaveChallenge(bo);
                save_.bins[46] = bo.ToByteArray();
                // Challenge - map events
                bo.Reset();
                System.Collections.Generic.List<data.MapEventData> mlist = new System.Collections.Generic.List<data.MapEventData>();
                for(int i = 0;i < mapEventData_.Length;i++) {
                    // Map events are chosen with the same filter rule, using their own Check(16)
                    // test instead.
                    if(mapEventData_[i] != null && mapEventData_[i].Check(16) == true) mlist.Add(mapEventData_[i]);
                }
                kairo.unity.util.StreamUtil.WriteInt(bo, mlist.Count);
                for(int i = 0;i < mlist.Count;i++) mlist[i].SaveChallenge(bo);
                save_.bins[48] = bo.ToByteArray();

                // Challenge - global
                bo.Reset();
                kairo.unity.util.StreamUtil.WriteArray(bo, challengePilots_);
                kairo.unity.util.StreamUtil.WriteArray(bo, challengePlanes_);
                kairo.unity.util.StreamUtil.WriteInt(bo, challengeStage_);
                kairo.unity.util.StreamUtil.WriteInt(bo, challengeStart_);
                kairo.unity.util.StreamUtil.WriteArray(bo, challengeItems_);
                kairo.unity.util.StreamUtil.WriteInt(bo, challengeLunch_);
                kairo.unity.util.StreamUtil.WriteBoolean(bo, challengeLunchTicket_);
                // A presence boolean comes before the optional coop data, so a reader can tell an
                // absent coop from an empty one.
                kairo.unity.util.StreamUtil.WriteBoolean(bo, challengeCoop_ != null);
                if(challengeCoop_ != null) challengeCoop_.Serialize(bo);
                save_.bins[47] = bo.ToByteArray();
                #endregion

                #region Serialize
                // データ構造のシリアライズ - 吹き出しスクリプト
                bo.Reset();
                kairo.unity.util.StreamUtil.WriteInt(bo, popupScriptBuffer_.Size());
                for(int i = 0;i < popupScriptBuffer_.Size();i++) {
                    object[] values;
                    int[] pilots;
                    int idx;
                    string text;
                    int[] facial;

                    // Each buffer element is an object array laid out as: pilot ids (int[]), index
                    // (boxed JInteger), text (string), and facial ids (int[]). A different layout
                    // makes these casts throw.
                    values = (object[])popupScriptBuffer_.ElementAt(i);
                    pilots = (int[])values[0];
                    idx = ((java.lang.JInteger)values[1]).IntValue();
                    text = (string)values[2];
                    facial = (int[])values[3];

                    // Array lengths here are written as one signed byte, so a reader gets them
                    // back only while they stay within 0..127.
                    kairo.unity.util.StreamUtil.WriteByte(bo, (sbyte)pilots.Length);
                    for(int j = 0;j < pilots.Length;j++) kairo.unity.util.StreamUtil.WriteInt(bo, pilots[j]);
                    kairo.unity.util.StreamUtil.WriteInt(bo, idx);
                    kairo.unity.util.StreamUtil.WriteString(bo, text);
                    kairo.unity.util.StreamUtil.WriteByte(bo, (sbyte)facial.Length);
                    for(int j = 0;j < facial.Length;j++) kairo.unity.util.StreamUtil.WriteInt(bo, facial[j]);
                }
                save_.bins[3] = bo.ToByteArray();

                // データ構造のシリアライズ - キャラクター
                bo.Reset();
                kairo.unity.util.StreamUtil.WriteInt(bo, characters_.Length);
                for(int i = 0;i < characters_.Length;i++) {
                    // 死んだキャラの置換(対処療法)
                    if(characters_[i] != null && characters_[i].state_ == 3) characters_[i] = null;
                    kairo.unity.util.StreamUtil.WriteBoolean(bo, characters_[i] != null);
                    if(characters_[i] != null) characters_[i].Serialize(bo);
                }
                save_.bins[2] = bo.ToByteArray();

                // データ構造のシリアライズ - 部隊
                bo.Reset();
                kairo.unity.util.StreamUtil.WriteInt(bo, members_.Size());
                for(int i = 0;i < members_.Size();i++) {
                    int id;
                    data.Character pic;
                    // Only the member ids are stored. Each id must match a character written in
                    // the character section so the team can be rebuilt on load.
                    pic = (data.Character)members_.ElementAt(i);
                    id = pic.id_;
                    kairo.unity.util.StreamUtil.WriteInt(bo, id);
                }
                save_.bins[16] = bo.ToByteArray();

                // データ構造のシリアライズ - 機体
                PatchAirplaneIds();
                bo.Reset();
                // Three lists go into one bin in a fixed order: active, salvage, then trunk
                // airplanes, each with its own count before its entries.
                kairo.unity.util.StreamUtil.WriteInt(bo, airplanes_.Size());
                for(int i = 0;i < airplanes_.Size();i++) {
                    game.Airplane plane;
                    plane = (game.Airplane)airplanes_.ElementAt(i);
                    plane.Serialize(bo);
                }
                kairo.unity.util.StreamUtil.WriteInt(bo, salvageAirplanes_.Size());
                for(int i = 0;i < salvageAirplanes_.Size();i++) {
                    game.Airplane plane;
                    plane = (game.Airplane)salvageAirplanes_.ElementAt(i);
                    plane.Serialize(bo);
                }
                kairo.unity.util.StreamUtil.WriteInt(bo, trunkAirplanes_.Size());
                for(int i = 0;i < trunkAirplanes_.Size();i++) {
                    game.Airplane plane;
                    plane = (game.Airplane)trunkAirplanes_.ElementAt(i);
                    plane.Serialize(bo);
                }
                save_.bins[8] = bo.ToByteArray();

                // データ構造のシリアライズ - パーツ
                bo.Reset();
                kairo.unity.util.StreamUtil.WriteInt(bo, parts_.Size());
                for(int i = 0;i < parts_.Size();i++) {
                    game.Parts parts;
                    parts = (game.Parts)parts_.ElementAt(i);
                    parts.Serialize(bo);
                }
                save_.bins[9] = bo.ToByteArray();

                // データ構造のシリアライズ - 格納庫
                bo.Reset();
                hangar_.Serialize(bo);
                save_.bins[17] = bo.ToByteArray();

                // データ構造のシリアライズ - 遅延イベント
                bo.Reset();
                kairo.unity.util.StreamUtil.WriteInt(bo, delayEvents_.Size());
                for(int i = 0;i < delayEvents_.Size();i++) {
                    game.DelayEvent ev;
                    ev = (game.DelayEvent)delayEvents_.ElementAt(i);
                    ev.Serialize(bo);
                }
                save_.bins[0] = bo.ToByteArray();

                // 記録レポート
                bo.Reset();
                // The report values are written with no lengths, so the reader must already know
                // the three array dimensions. Every value takes one long.
                for(int i = 0;i < recordReports_.Length;i++) {
                    for(int j = 0;j < recordReports_[i].Length;j++) {
                        for(int k = 0;k < recordReports_[i][j].Length;k++) {
                            kairo.unity.util.StreamUtil.WriteLong(bo, recordReports_[i][j][k]);
                        }
                    }
                }
                save_.bins[15] = bo.ToByteArray();

                // 途中まで埋まった部隊
                bo.Reset();
                kairo.unity.util.StreamUtil.WriteBoolean(bo, recruitRun_);
                // When no recruit run is active, the bin holds only the false flag.
                if(recruitRun_ == true) {
                    kairo.unity.util.StreamUtil.WriteInt(bo, recruitRequire_.Length);
                    for(int i = 0;i < recruitRequire_.Length;i++) kairo.unity.util.StreamUtil.WriteInt(bo, recruitRequire_[i]);
                    kairo.unity.util.StreamUtil.WriteString(bo, recruitUser_);
                    kairo.unity.util.StreamUtil.WriteInt(bo, recruitEntry_.Length);
                    for(int i = 0;i < recruitEntry_.Length;i++) kairo.unity.util.StreamUtil.Write(bo, recruitEntry_[i], true);
                    kairo.unity.util.StreamUtil.WriteLong(bo, recruitTimeMax_);
                    kairo.unity.util.StreamUtil.WriteLong(bo, recruitBegin_);
                }
                save_.bins[30] = bo.ToByteArray();

                // クエストリスト
                bo.Reset();
                kairo.unity.util.StreamUtil.WriteInt(bo, questList_.Size());
                for(int i = 0;i < questList_.Size();i++) {
                    game.Quest quest;
                    quest = (game.Quest)questList_.ElementAt(i);
                    quest.Serialize(bo);
                }
                save_.bins[34] = bo.ToByteArray();

                // ユーザーデータ
                bo.Reset();
                java.io.ByteArrayOutputStream bo2 = new java.io.ByteArrayOutputStream(); // バッファ
                // Each dataList row is an object array: a BaseData[] and a boxed bin index. A row
                // with index -1 or a null array is skipped, so that bin keeps whatever it held
                // before.
                object[][] dataList = GetDataList();
                for(int i = 0;i < dataList.Length;i++) {
                    data.BaseData[] datas = (data.BaseData[])dataList[i][0];
                    int savei = ((java.lang.JInteger)dataList[i][1]).IntValue();

                    if(savei == -1 || datas == null) continue;
                    bo.Reset();

                    int count = 0;
                    // The non-null entries are counted first because the count is written before
                    // them as a short.
                    for(int j = 0;j < datas.Length;j++) if(datas[j] != null) count++;

                    kairo.unity.util.StreamUtil.WriteShort(bo, (short)count);
                    for(int j = 0;j < datas.Length;j++) {
                        if(datas[j] == null) continue;
                        bo2.Reset();
                        // Each entry is serialized into the second buffer first, so its byte
                        // length is known. It is then written as short slot index, int length, and
                        // bytes. For {A, null, B} the bin holds 2, then (0, lenA, A), then (2,
                        // lenB, B), and the stored index keeps the gap.
                        datas[j].Serialize(bo2);
                        byte[] tmp = bo2.ToByteArray();
                        kairo.unity.util.StreamUtil.WriteShort(bo, (short)j);
                        kairo.unity.util.StreamUtil.WriteInt(bo, tmp.Length);
                        kairo.unity.util.StreamUtil.Write(bo, tmp);
                    }

                    save_.bins[savei] = bo.ToByteArray();
                }
                bo2.Close();
                
                // ビューカンの記録
                bo.Reset();
                java.util.Vector cons = new java.util.Vector();
                kairo.unity.util.StreamUtil.WriteInt(bo, cons.Size());
                for(int i = 0;i < cons.Size();i++) {
                    int[] m = (int[])cons.ElementAt(i);
                    kairo.unity.util.StreamUtil.WriteInt(bo, m.Length);
                    for(int j = 0;j < m.Length;j++) kairo.unity.util.StreamUtil.WriteInt(bo, m[j]);
                }
                save_.bins[13] = bo.ToByteArray();

                // 吹き出しの非表示フレーム
                bo.Reset();
                // The frame array is written with its length first, so its size can change between
                // saves.
                kairo.unity.util.StreamUtil.WriteInt(bo, fukidashiHideFrame_.Length);
                for(int i = 0;i < fukidashiHideFrame_.Length;i++) kairo.unity.util.StreamUtil.WriteInt(bo, fukidashiHideFrame_[i]);
                save_.bins[14] = bo.ToByteArray();
                
                // 基地カードデータ
                bo.Reset();
                kairo.unity.util.StreamUtil.WriteInt(bo, cards_.Size());
                for(int i = 0;i < cards_.Size();i++) {
                    game.Card card;
                    card = (game.Card)cards_.ElementAt(i);
                    card.Serialize(bo);
                }
                save_.bins[20] = bo.ToByteArray();

                // 商品データ
                bo.Reset();
                kairo.unity.util.StreamUtil.WriteInt(bo, shopGoods_.Size());
                for(int i = 0;i < shopGoods_.Size();i++) {
                    game.DataPack pack;
                    pack = (game.DataPack)shopGoods_.ElementAt(i);
                    pack.Serialize(bo);
                }
                save_.bins[22] = bo.ToByteArray();

                // データ構造のシリアライズ - 出撃リスト
                bo.Reset();
                for(int i = 0;i < sortiePilots_.Length;i++) {
                    // A sortie pilot not in state 2 is set to null in the live array. Empty slots
                    // are written as -1, so the slot count is always sortiePilots_.Length.
                    if(sortiePilots_[i] != null && sortiePilots_[i].state_ != 2) {
                        sortiePilots_[i] = null;
                    }
                    if(sortiePilots_[i] != null) kairo.unity.util.StreamUtil.WriteInt(bo, sortiePilots_[i].id_);
                    else kairo.unity.util.StreamUtil.WriteInt(bo, -1);
                }
                for(int i = 0;i < sortiePlanes_.Length;i++) {
                    // A sortie plane stays only if it is still in the active or salvage list. A
                    // plane found only in trunkAirplanes_ is cleared and written as -1.
                    if(sortiePlanes_[i] != null && airplanes_.Contains(sortiePlanes_[i]) == false && salvageAirplanes_.Contains(sortiePlanes_[i]) == false) {
                        sortiePlanes_[i] = null;
                    }
                    if(sortiePlanes_[i] != null) kairo.unity.util.StreamUtil.WriteInt(bo, sortiePlanes_[i].id_);
                    else kairo.unity.util.StreamUtil.WriteInt(bo, -1);
                }
                // The battle team always has three slots. A member not in state 2 is written as -1
                // but, unlike the sortie pilots, stays in battleTeam_.
                for(int i = 0;i < 3;i++) {
                    if(battleTeam_[i] != null && battleTeam_[i].state_ == 2) {
                        kairo.unity.util.StreamUtil.WriteInt(bo, battleTeam_[i].id_);
                    } else kairo.unity.util.StreamUtil.WriteInt(bo, -1);
                }
                save_.bins[23] = bo.ToByteArray();

                // 研究所データ
                bo.Reset();
                kairo.unity.util.StreamUtil.WriteByte(bo, (sbyte)researchAirplaneBonus_.Length);
                for(int i = 0;i < researchAirplaneBonus_.Length;i++) kairo.unity.util.StreamUtil.WriteInt(bo, researchAirplaneBonus_[i]);
                kairo.unity.util.StreamUtil.WriteByte(bo, (sbyte)researchPartsBonus_.Length);
                for(int i = 0;i < researchPartsBonus_.Length;i++) kairo.unity.util.StreamUtil.WriteInt(bo, researchPartsBonus_[i]);
                save_.bins[27] = bo.ToByteArray();

                // 格納庫のエモージョン
                bo.Reset();
                // Each emphasis entry is an object array: two boxed integers written as single
                // bytes, then an optional DataPack behind a presence boolean.
                kairo.unity.util.StreamUtil.WriteByte(bo, (sbyte)roomObjectEmphasis_.Size());
                for(int i = 0;i < roomObjectEmphasis_.Size();i++) {
                    object[] param = (object[])roomObjectEmphasis_.ElementAt(i);
                    kairo.unity.util.StreamUtil.WriteByte(bo, (sbyte)((java.lang.JInteger)param[0]).IntValue());
                    kairo.unity.util.StreamUtil.WriteByte(bo, (sbyte)((java.lang.JInteger)param[1]).IntValue());
                    kairo.unity.util.StreamUtil.WriteBoolean(bo, param[2] != null);
                    if(param[2] != null) ((game.DataPack)param[2]).Serialize(bo);
                }
                save_.bins[28] = bo.ToByteArray();

                // 助っ人派遣ログ
                bo.Reset();
                kairo.unity.util.StreamUtil.WriteInt(bo, mercenaryLog_.Size());
                for(int i = 0;i < mercenaryLog_.Size();i++) {
                    // Each log entry is written as bare ints with no per-entry length, so the
                    // reader needs a fixed entry length. Only the entry count comes first.
                    int[] ls = (int[])mercenaryLog_.ElementAt(i);
                    for(int j = 0;j < ls.Length;j++) kairo.unity.util.StreamUtil.WriteInt(bo, ls[j]);
                }
                save_.bins[31] = bo.ToByteArray();

                // ヘルパーログ
                bo.Reset();
                kairo.unity.util.StreamUtil.WriteInt(bo, helperLog_.Size());
                for(int i = 0;i < helperLog_.Size();i++) {
                    int[] ls = (int[])helperLog_.ElementAt(i);
                    for(int j = 0;j < ls.Length;j++) kairo.unity.util.StreamUtil.WriteInt(bo, ls[j]);
                }
                save_.bins[32] = bo.ToByteArray();

                // ログボーナス情報
                bo.Reset();
                // The login info array is written with no length, so its size must be fixed.
                for(int i = 0;i < pupilLoginInfo_.Length;i++) kairo.unity.util.StreamUtil.WriteInt(bo, pupilLoginInfo_[i]);
                kairo.unity.util.StreamUtil.WriteInt(bo, pupilLoginItems_.Size());
                for(int i = 0;i < pupilLoginItems_.Size();i++) {
                    int[] item = (int[])pupilLoginItems_.ElementAt(i);
                    kairo.unity.util.StreamUtil.WriteInt(bo, item[0]); // アイテムID
                    kairo.unity.util.StreamUtil.WriteInt(bo, item[1]); // 取得済みフラグ
                }
                save_.bins[33] = bo.ToByteArray();

                // 弟子(pupil)データ
                bo.Reset();
                kairo.unity.util.StreamUtil.WriteByte(bo, (sbyte)pupilList_.Size());
                for(int i = 0;i < pupilList_.Size();i++) {
                    data.Character pupil = (data.Character)pupilList_.ElementAt(i);
                    kairo.unity.util.StreamUtil.WriteInt(bo, pupil.id_);
                }
                save_.bins[40] = bo.ToByteArray();

                // アイテム
                bo.Reset();
                java.util.Vector v = new java.util.Vector();
                for(int i = 0;i < items_.Length;i++) {
                    // Only items with stock above zero are gathered, so items with no stock are
                    // not saved.
                    if(items_[i] != null && items_[i].GetStock() > 0) v.AddElement(items_[i]);
                }
                kairo.unity.util.StreamUtil.WriteInt(bo, v.Size());
                for(int i = 0;i < v.Size();i++) {
                    game.Item item;
                    item = (game.Item)v.ElementAt(i);
                    item.Serialize(bo);
                }
                save_.bins[38] = bo.ToByteArray();

                // 溢れた商品
                bo.Reset();
                kairo.unity.util.StreamUtil.WriteInt(bo, overflowGoods_.Size());
                for(int i = 0;i < overflowGoods_.Size();i++) {
                    game.DataPack pack;
                    pack = (game.DataPack)overflowGoods_.ElementAt(i);
                    pack.Serialize(bo);
                }
                save_.bins[36] = bo.ToByteArray();

                // プレイポイント
                bo.Reset();
                kairo.unity.util.StreamUtil.WriteLong(bo, lastPlayPoint_);
                // The details array is written row by row with no lengths, one long for each
                // value.
                for(int i = 0;i < lastPlayPointDetails_.Length;i++) for(int j = 0;j < lastPlayPointDetails_[i].Length;j++) kairo.unity.util.StreamUtil.WriteLong(bo, lastPlayPointDetails_[i][j]);
                kairo.unity.util.StreamUtil.WriteInt(bo, playPointDecoId_);
                kairo.unity.util.StreamUtil.WriteInt(bo, playPointDecoRank_);
                kairo.unity.util.StreamUtil.WriteInt(bo, playPointClearArea_);
                kairo.unity.util.StreamUtil.WriteInt(bo, playPointClearStage_);
                kairo.unity.util.StreamUtil.WriteLong(bo, playPointHighScore_);
                save_.bins[41] = bo.ToByteArray();

                // 旧作
                bo.Reset();
                kairo.unity.util.StreamUtil.WriteInt(bo, backnumber_.Size());
                for(int i = 0;i < backnumber_.Size();i++) {
                    object[] oblist;
                    oblist = (object[])backnumber_.ElementAt(i);
                    // Each entry is an object array holding a boxed integer and a string, written
                    // in that order.
                    kairo.unity.util.StreamUtil.WriteInt(bo, ((java.lang.JInteger)oblist[0]).IntValue());
                    kairo.unity.util.StreamUtil.WriteString(bo, (string)oblist[1]);
                }
                save_.bins[44] = bo.ToByteArray();

                // 武器の配置スロット
                bo.Reset();
                kairo.unity.util.StreamUtil.WriteInt(bo, advInventoryRecord_.Length);
                for(int i = 0;i < advInventoryRecord_.Length;i++) kairo.unity.util.StreamUtil.WriteInt(bo, advInventoryRecord_[i]);
                save_.bins[45] = bo.ToByteArray();

                // タッチガイド
                bo.Reset();
                kairo.unity.util.StreamUtil.WriteArray(bo, touchGuide_);
                save_.bins[51] = bo.ToByteArray();

                // ガチャデータ
                bo.Reset();
                // The buffer count comes first, then each gift serializes itself in list order.
                kairo.unity.util.StreamUtil.WriteInt(bo, lotteryGiftBuffer_.Count);
                for(int i = 0;i < lotteryGiftBuffer_.Count;i++) {
                    lotteryGiftBuffer_[i].Serialize(bo);
                }
                save_.bins[53] = bo.ToByteArray();

                // inventory management
                bo.Reset();
                kairo.unity.util.StreamUtil.WriteArray(bo, usingItems_.ToArray());
                save_.bins[54] = bo.ToByteArray();
                bo.Reset();
                kairo.unity.util.StreamUtil.WriteArray(bo, trialEvents_);
                save_.bins[56] = bo.ToByteArray();
                bo.Reset();
                kairo.unity.util.StreamUtil.WriteArray(bo, compensations_.ToArray());
                save_.bins[57] = bo.ToByteArray();

                // 決闘場ログ
                bo.Reset();
                // Both arena logs share one bin, index 0 first, and each is written as its own
                // array.
                kairo.unity.util.StreamUtil.WriteArray(bo, arenaLog_[0].ToArray());
                kairo.unity.util.StreamUtil.WriteArray(bo, arenaLog_[1].ToArray());
                save_.bins[58] = bo.ToByteArray();

                // 文字列テーブル
                bo.Reset();
                // strTable_ was replaced with an empty Vector before the challenge section and is
                // written only after the other sections. It therefore holds only strings added
                // during this save.
                kairo.unity.util.StreamUtil.WriteInt(bo, strTable_.Size());
                for(int i = 0;i < strTable_.Size();i++) {
                    kairo.unity.util.StreamUtil.WriteString(bo, (string)strTable_.ElementAt(i));
                }
                save_.bins[24] = bo.ToByteArray();

                // check script
                bo.Reset();
                kairo.unity.util.StreamUtil.WriteInt(bo, checkScriptWait_);
                // The wait value comes first, then the index array with no length, so the array
                // size must be fixed.
                for(int i = 0;i < checkScriptIndex_.Length;i++) kairo.unity.util.StreamUtil.WriteInt(bo, checkScriptIndex_[i]);
                save_.bins[25] = bo.ToByteArray();

                // KairoService
                system.KairoService kairoService = system.KairoService.GetInstance();
                // The service produces its own bytes for this bin without using the shared stream.
                save_.bins[26] = kairoService.WriteGame();
                #endregion

                // end save process
                long nowTime = GetTimeMillis();
                // lngs[14] holds the last time stamp and lngs[15] the running total. With a stamp
                // of 1000 and now at 61000, 60000 is added and the stamp moves to 61000, so no
                // span is counted twice.
                save_.lngs[15] += nowTime - save_.lngs[14];
                save_.lngs[14] = nowTime;

                // Keeps a copy of the running total for each slot in the system data, at 2+slot.
                sysSave_.lngs[2+currentSaveSlot_] = save_.lngs[15];

                // save data
                byte[] src = save_.ToByteArray();
                record = kairo.unity.io.RecordStore.OpenRecordStore(0);
                record.WriteRecord(1+currentSaveSlot_, src);
                // saveLine_ is what the catch block logs. Once it reaches 31, a failure log shows
                // that the slot record was already written.
                saveLine_ = 31;

                // sys save
                sysSave_.ints[6+currentSaveSlot_] = (save_.ints[0]*100*100)
                        + (save_.ints[1]*100)+save_.ints[2];
                // Each slot owns two strings in sysSave_.strs: slot 0 uses 1 and 2, slot 1 uses 3
                // and 4. Index 6 always holds the name from the latest save.
                sysSave_.strs[2+2*currentSaveSlot_] = java.lang.JString.ValueOf((long)save_.lngs[1]);
                sysSave_.strs[1+2*currentSaveSlot_] = save_.strs[0];
                sysSave_.strs[6] = save_.strs[0];

                record.WriteRecord(5, src);
                kairo.unity.native.KairoPlugin.PutPreference("save", src);

                // GetLeader's result is used directly. The second character comes from the index
                // in save_.ints[72], and -1 leaves the empty name and level -1 set just above.
                data.Character c = GetLeader();
                sysSave_.strs[7] = c.name_;
                sysSave_.ints[14] = c.level_;
                sysSave_.strs[8] = string.Empty;
                sysSave_.ints[15] = -1;
                if((int)save_.ints[72] != -1) {
                    data.Character main = characters_[(int)save_.ints[72]];
                    sysSave_.strs[8] = main.name_;
                    sysSave_.ints[15] = main.level_;
                }
                sysSave_.ints[28] = c.head_;
                sysSave_.ints[29] = c.job_;
                sysSave_.ints[30] = save_.ints[24];

                UpdateTakeData(false);
                if(challengeArea_.state_ != 0) {
                    // Only while the challenge area is active, the stage is stored one higher than
                    // the saved stage index: stage 4 is stored as 5.
                    sysSave_.lngs[4] = (int)save_.ints[SAVEI_CHALLENGE_STAGE] + 1;
                    sysSave_.strs[12] = save_.strs[0];
                }

                // プレイポイントを記録(クリア済のみ)
                if(Check(FLAG_CLEARPOINT) == true) {
                    // The play point and its name are stored in sysSave_ only when the clear flag
                    // is set. Otherwise the earlier values stay.
                    sysSave_.lngs[0] = GetPlayPoint();
                    sysSave_.strs[0] = save_.strs[0];
                }

                // システムデータ書き込み
                base.SaveSystem();
            } catch(System.Exception e) {
                // Any failure is logged with saveLine_ and thrown again, and the finally block
                // below still closes the stream and the store.
                kairo.unity.util.Log.Info("saveLine_="+saveLine_, null);
                throw e;
            } finally {
                // Runs on both success and failure, so the shared stream and the record store are
                // closed even after a partial save.
                if(bo != null) bo.Close();
                bo = null;
                if(record != null) record.CloseRecordStore();
                record = null;
            }
        }
    }
}
