namespace main {
    public partial class AppData : kairo.unity.ui.SaveRecorder {
        /// <summary>
        /// Loads the game of slot 1+currentSaveSlot_ of record store 0 into save_ and brings the
        /// game state back from every save_.bins section OnSaveGame writes. It is the reverse of
        /// OnSaveGame: each section is read from the same bin, in the same order and format it
        /// was written in. The sections are taken in the order of what refers to what, not in the
        /// order OnSaveGame writes them: items and airplanes before the characters (a character
        /// refers to its equipped items and its airplane), the characters before everything that
        /// refers to characters by id (members, pupils, sortie, DataPack), airplanes and parts
        /// before the hangar (its lab tasks refer to them).
        /// A bin that is null (never written) leaves its part of the state as it is.
        /// Throws when the record is missing or does not load as a SecureProperty.
        /// </summary>
        public void LoadGame() {
            kairo.unity.io.RecordStore record = null;
            byte[] src;
            try {
                record = kairo.unity.io.RecordStore.OpenRecordStore(0);
                src = record.ReadRecord(1+currentSaveSlot_);
            } finally {
                if (record != null) record.CloseRecordStore();
                record = null;
            }
            save_ = new kairo.unity.util.SecureProperty(defSaveP_, defSaveI_, defSaveL_, defSaveS_, defSaveB_);
            save_.Load(src);

            java.io.ByteArrayInputStream bi;

            #region 保存前処理の逆
            // The event counts were copied into save_.pros[0].ints at their length then. The
            // array is kept at least as long as it is now, in case the event table grew since.
            if (save_.pros.Length > 0 && save_.pros[0] != null) {
                kairo.unity.util.SecureInt[] nums = save_.pros[0].ints;
                int[] events = new int[System.Math.Max(nums.Length, eventNum_.Length)];
                for(int i = 0;i < nums.Length;i++) events[i] = nums[i];
                eventNum_ = events;
            }
            #endregion

            #region Deserialize
            // ユーザーデータ (データテーブルの状態: GetDataList の保存番号の bins)
            // First, so that the sections below (the challenge stages in particular) are laid
            // over the tables' saved state, as they were in memory when the save was written.
            LoadTablesState();

            // Challenge
            bi = OpenSaveBin(46);
            if (bi != null) {
                // Only the stages that report IsChallenge were written, with no index: they are
                // taken back in the same order. Entries past the stages the table has now are left
                // unread.
                int count = kairo.unity.util.StreamUtil.ReadInt(bi);
                int n = 0;
                for(int i = 0;i < stageData_.Length && n < count;i++) {
                    if(stageData_[i] != null && stageData_[i].IsChallenge() == true) {
                        stageData_[i].LoadChallenge(bi);
                        n++;
                    }
                }
            }
            // Challenge - map events
            bi = OpenSaveBin(48);
            if (bi != null) {
                // Only the map events that pass Check(16) were written, in table order.
                int count = kairo.unity.util.StreamUtil.ReadInt(bi);
                int n = 0;
                for(int i = 0;i < mapEventData_.Length && n < count;i++) {
                    if(mapEventData_[i] != null && mapEventData_[i].Check(16) == true) {
                        mapEventData_[i].LoadChallenge(bi);
                        n++;
                    }
                }
            }

            // アイテム
            bi = OpenSaveBin(38);
            if (bi != null) {
                // Only items with stock were written, and stock never goes below 0, so an item
                // not in the bin had none: every registered item starts at 0 and the saved ones
                // get their stock back in their slot of items_ (found from item id and quality).
                for(int i = 0;i < items_.Length;i++) {
                    if(items_[i] != null) items_[i].stock_ = 0;
                }
                int count = kairo.unity.util.StreamUtil.ReadInt(bi);
                for(int i = 0;i < count;i++) {
                    game.Item item = new game.Item();
                    item.Deserialize(bi);
                    // Deserialize sets id_ to the item's index in items_ (-1 when the current item
                    // tables have no slot for that id and quality; such an item is dropped).
                    int index = item.id_;
                    if(index < 0 || index >= items_.Length) continue;
                    if(items_[index] != null) items_[index].stock_ = item.stock_;
                    else items_[index] = item;
                }
            }

            // データ構造のシリアライズ - 機体
            bi = OpenSaveBin(8);
            if (bi != null) {
                // Three lists, each a count and its planes: active, salvage, trunk.
                airplanes_ = ReadAirplanes(bi);
                salvageAirplanes_ = ReadAirplanes(bi);
                trunkAirplanes_ = ReadAirplanes(bi);
            }

            // データ構造のシリアライズ - パーツ
            bi = OpenSaveBin(9);
            if (bi != null) {
                int count = kairo.unity.util.StreamUtil.ReadInt(bi);
                parts_ = new java.util.Vector();
                for(int i = 0;i < count;i++) {
                    game.Parts parts = new game.Parts();
                    parts.Deserialize(bi);
                    parts_.AddElement(parts);
                }
            }

            // データ構造のシリアライズ - キャラクター
            bi = OpenSaveBin(2);
            if (bi != null) {
                // The bin holds characters_ at its length then, each slot a presence flag and the
                // character. Character.Serialize does not write id_: a character's id is its slot
                // (AddNewCharacter gives an added character the index it takes). A slot that has
                // a table row is read into the row's character (Deserialize keeps its row
                // columns); a slot without one was added during play and is made anew from the
                // saved columns. An absent slot is left null, as OnSaveGame left it (it also
                // nulls characters whose state is 3). Slots the table has beyond the saved count
                // keep their row's new-game state.
                int count = kairo.unity.util.StreamUtil.ReadInt(bi);
                data.Character[] list = new data.Character[System.Math.Max(count, characters_.Length)];
                System.Array.Copy(characters_, list, characters_.Length);
                for(int i = 0;i < count;i++) {
                    if(kairo.unity.util.StreamUtil.ReadBoolean(bi) == false) {
                        list[i] = null;
                        continue;
                    }
                    data.Character chara = list[i];
                    if(chara == null) {
                        chara = new data.Character();
                        chara.id_ = i;
                    }
                    chara.Deserialize(bi);
                    list[i] = chara;
                }
                characters_ = list;
            }

            // Challenge - global
            bi = OpenSaveBin(47);
            if (bi != null) {
                challengePilots_ = kairo.unity.util.StreamUtil.ReadIntArray(bi);
                challengePlanes_ = kairo.unity.util.StreamUtil.ReadIntArray(bi);
                challengeStage_ = kairo.unity.util.StreamUtil.ReadInt(bi);
                challengeStart_ = kairo.unity.util.StreamUtil.ReadInt(bi);
                challengeItems_ = kairo.unity.util.StreamUtil.ReadIntArray(bi);
                challengeLunch_ = kairo.unity.util.StreamUtil.ReadInt(bi);
                challengeLunchTicket_ = kairo.unity.util.StreamUtil.ReadBoolean(bi);
                // The coop character is made anew from its saved columns. Its id_ is not in the
                // save (Character.Serialize does not write it), so it stays 0.
                challengeCoop_ = null;
                if(kairo.unity.util.StreamUtil.ReadBoolean(bi) == true) {
                    challengeCoop_ = new data.Character();
                    challengeCoop_.Deserialize(bi);
                }
            }

            // データ構造のシリアライズ - 部隊
            bi = OpenSaveBin(16);
            if (bi != null) {
                // Character ids, matched to the characters read from bins[2]. An id with no
                // character there is dropped.
                int count = kairo.unity.util.StreamUtil.ReadInt(bi);
                members_ = new java.util.Vector();
                for(int i = 0;i < count;i++) {
                    data.Character chara = GetSavedCharacter(kairo.unity.util.StreamUtil.ReadInt(bi));
                    if(chara != null) members_.AddElement(chara);
                }
            }

            // 弟子(pupil)データ
            bi = OpenSaveBin(40);
            if (bi != null) {
                // The count is one byte, read unsigned.
                int count = kairo.unity.util.StreamUtil.ReadByte(bi) & 0xFF;
                pupilList_ = new java.util.Vector();
                for(int i = 0;i < count;i++) {
                    data.Character pupil = GetSavedCharacter(kairo.unity.util.StreamUtil.ReadInt(bi));
                    if(pupil != null) pupilList_.AddElement(pupil);
                }
            }

            // データ構造のシリアライズ - 出撃リスト
            bi = OpenSaveBin(23);
            if (bi != null) {
                // No lengths were written: sortiePilots_.Length pilot ids, sortiePlanes_.Length
                // plane ids (each in the active or the salvage list), then three team ids; -1 is
                // an empty slot. Team slots from 3 on are not in the save and are left as they are.
                for(int i = 0;i < sortiePilots_.Length;i++) {
                    sortiePilots_[i] = GetSavedCharacter(kairo.unity.util.StreamUtil.ReadInt(bi));
                }
                for(int i = 0;i < sortiePlanes_.Length;i++) {
                    int id = kairo.unity.util.StreamUtil.ReadInt(bi);
                    game.Airplane plane = FindSavedAirplane(airplanes_, id);
                    if(plane == null) plane = FindSavedAirplane(salvageAirplanes_, id);
                    sortiePlanes_[i] = plane;
                }
                for(int i = 0;i < 3;i++) {
                    battleTeam_[i] = GetSavedCharacter(kairo.unity.util.StreamUtil.ReadInt(bi));
                }
            }

            // データ構造のシリアライズ - 格納庫
            bi = OpenSaveBin(17);
            if (bi != null) {
                // After the airplane and parts lists: the lab tasks refer to them.
                if (hangar_ == null) hangar_ = new game.room.Hangar();
                hangar_.Deserialize(bi);
            }

            // データ構造のシリアライズ - 吹き出しスクリプト
            bi = OpenSaveBin(3);
            if (bi != null) {
                // Each entry is { int[] script, JInteger popup id, string message,
                // int[] { charaId, wait, key } }, as AddPopupScriptBuffer builds it. The two
                // array lengths are one byte each, read unsigned.
                int count = kairo.unity.util.StreamUtil.ReadInt(bi);
                popupScriptBuffer_ = new java.util.Vector();
                for(int i = 0;i < count;i++) {
                    int[] pilots = new int[kairo.unity.util.StreamUtil.ReadByte(bi) & 0xFF];
                    for(int j = 0;j < pilots.Length;j++) pilots[j] = kairo.unity.util.StreamUtil.ReadInt(bi);
                    int idx = kairo.unity.util.StreamUtil.ReadInt(bi);
                    string text = kairo.unity.util.StreamUtil.ReadString(bi);
                    int[] facial = new int[kairo.unity.util.StreamUtil.ReadByte(bi) & 0xFF];
                    for(int j = 0;j < facial.Length;j++) facial[j] = kairo.unity.util.StreamUtil.ReadInt(bi);
                    popupScriptBuffer_.AddElement(new object[] { pilots, new java.lang.JInteger(idx), text, facial });
                }
            }

            // データ構造のシリアライズ - 遅延イベント
            bi = OpenSaveBin(0);
            if (bi != null) {
                int count = kairo.unity.util.StreamUtil.ReadInt(bi);
                delayEvents_ = new java.util.Vector();
                for(int i = 0;i < count;i++) {
                    game.DelayEvent ev = new game.DelayEvent();
                    ev.Deserialize(bi);
                    delayEvents_.AddElement(ev);
                }
            }

            // 記録レポート
            bi = OpenSaveBin(15);
            if (bi != null && recordReports_ != null) {
                // The table was written with no lengths, so it can only be read into the table
                // as it is now, and only when the bin has exactly that many longs. Without a
                // table (recordReports_ null) the section is skipped: its shape is not saved.
                int total = 0;
                for(int i = 0;i < recordReports_.Length;i++) {
                    for(int j = 0;j < recordReports_[i].Length;j++) total += recordReports_[i][j].Length;
                }
                if (save_.bins[15].Length == total * 8) {
                    for(int i = 0;i < recordReports_.Length;i++) {
                        for(int j = 0;j < recordReports_[i].Length;j++) {
                            for(int k = 0;k < recordReports_[i][j].Length;k++) {
                                recordReports_[i][j][k] = kairo.unity.util.StreamUtil.ReadLong(bi);
                            }
                        }
                    }
                }
            }

            // 途中まで埋まった部隊
            bi = OpenSaveBin(30);
            if (bi != null) {
                // The details follow the flag only while a recruit was running; otherwise the
                // recruit fields keep what they hold.
                recruitRun_ = kairo.unity.util.StreamUtil.ReadBoolean(bi);
                if(recruitRun_ == true) {
                    recruitRequire_ = new int[kairo.unity.util.StreamUtil.ReadInt(bi)];
                    for(int i = 0;i < recruitRequire_.Length;i++) recruitRequire_[i] = kairo.unity.util.StreamUtil.ReadInt(bi);
                    recruitUser_ = kairo.unity.util.StreamUtil.ReadString(bi);
                    recruitEntry_ = new byte[kairo.unity.util.StreamUtil.ReadInt(bi)][];
                    for(int i = 0;i < recruitEntry_.Length;i++) recruitEntry_[i] = kairo.unity.util.StreamUtil.ReadBytes(bi);
                    recruitTimeMax_ = kairo.unity.util.StreamUtil.ReadLong(bi);
                    recruitBegin_ = kairo.unity.util.StreamUtil.ReadLong(bi);
                }
            }

            // クエストリスト
            bi = OpenSaveBin(34);
            if (bi != null) {
                int count = kairo.unity.util.StreamUtil.ReadInt(bi);
                questList_ = new java.util.Vector();
                for(int i = 0;i < count;i++) {
                    game.Quest quest = new game.Quest();
                    quest.Deserialize(bi);
                    questList_.AddElement(quest);
                }
            }

            // ビューカンの記録
            bi = OpenSaveBin(13);
            if (bi != null) {
                // OnSaveGame writes an always-empty list here and no member holds these records,
                // so the entries (a length and its ints each) are read and dropped.
                int count = kairo.unity.util.StreamUtil.ReadInt(bi);
                for(int i = 0;i < count;i++) {
                    int len = kairo.unity.util.StreamUtil.ReadInt(bi);
                    for(int j = 0;j < len;j++) kairo.unity.util.StreamUtil.ReadInt(bi);
                }
            }

            // 吹き出しの非表示フレーム
            bi = OpenSaveBin(14);
            if (bi != null) {
                // Read into the array the game uses (one entry per balloon); saved entries past
                // its length are dropped, missing ones keep their value.
                int count = kairo.unity.util.StreamUtil.ReadInt(bi);
                for(int i = 0;i < count;i++) {
                    int frame = kairo.unity.util.StreamUtil.ReadInt(bi);
                    if(i < fukidashiHideFrame_.Length) fukidashiHideFrame_[i] = frame;
                }
            }

            // 基地カードデータ
            bi = OpenSaveBin(20);
            if (bi != null) {
                int count = kairo.unity.util.StreamUtil.ReadInt(bi);
                cards_ = new java.util.Vector();
                for(int i = 0;i < count;i++) {
                    game.Card card = new game.Card();
                    card.Deserialize(bi);
                    cards_.AddElement(card);
                }
            }

            // 商品データ
            bi = OpenSaveBin(22);
            if (bi != null) {
                shopGoods_ = ReadDataPacks(bi);
            }

            // 研究所データ
            bi = OpenSaveBin(27);
            if (bi != null) {
                // Each count is one byte, read unsigned.
                researchAirplaneBonus_ = new int[kairo.unity.util.StreamUtil.ReadByte(bi) & 0xFF];
                for(int i = 0;i < researchAirplaneBonus_.Length;i++) researchAirplaneBonus_[i] = kairo.unity.util.StreamUtil.ReadInt(bi);
                researchPartsBonus_ = new int[kairo.unity.util.StreamUtil.ReadByte(bi) & 0xFF];
                for(int i = 0;i < researchPartsBonus_.Length;i++) researchPartsBonus_[i] = kairo.unity.util.StreamUtil.ReadInt(bi);
            }

            // 格納庫のエモージョン
            bi = OpenSaveBin(28);
            if (bi != null) {
                // The count is one byte, read unsigned; scene and type are the signed bytes they
                // were cut to. Each entry is { JInteger scene, JInteger type, DataPack or null }.
                int count = kairo.unity.util.StreamUtil.ReadByte(bi) & 0xFF;
                roomObjectEmphasis_ = new java.util.Vector();
                for(int i = 0;i < count;i++) {
                    int scene = kairo.unity.util.StreamUtil.ReadByte(bi);
                    int type = kairo.unity.util.StreamUtil.ReadByte(bi);
                    game.DataPack pack = null;
                    if(kairo.unity.util.StreamUtil.ReadBoolean(bi) == true) {
                        pack = new game.DataPack();
                        pack.Deserialize(bi);
                    }
                    roomObjectEmphasis_.AddElement(new object[] { new java.lang.JInteger(scene), new java.lang.JInteger(type), pack });
                }
            }

            // 助っ人派遣ログ
            bi = OpenSaveBin(31);
            if (bi != null) {
                mercenaryLog_ = ReadLogs(bi, save_.bins[31].Length);
            }

            // ヘルパーログ
            bi = OpenSaveBin(32);
            if (bi != null) {
                helperLog_ = ReadLogs(bi, save_.bins[32].Length);
            }

            // ログボーナス情報
            bi = OpenSaveBin(33);
            if (bi != null) {
                // pupilLoginInfo_ was written with no length: it is read at its length now.
                for(int i = 0;i < pupilLoginInfo_.Length;i++) pupilLoginInfo_[i] = kairo.unity.util.StreamUtil.ReadInt(bi);
                int count = kairo.unity.util.StreamUtil.ReadInt(bi);
                pupilLoginItems_ = new java.util.Vector();
                for(int i = 0;i < count;i++) {
                    int[] item = new int[2];
                    item[0] = kairo.unity.util.StreamUtil.ReadInt(bi); // アイテムID
                    item[1] = kairo.unity.util.StreamUtil.ReadInt(bi); // 取得済みフラグ
                    pupilLoginItems_.AddElement(item);
                }
            }

            // 溢れた商品
            bi = OpenSaveBin(36);
            if (bi != null) {
                overflowGoods_ = ReadDataPacks(bi);
            }

            // プレイポイント
            bi = OpenSaveBin(41);
            if (bi != null) {
                // lastPlayPointDetails_ was written with no lengths: it is read in its shape now.
                lastPlayPoint_ = kairo.unity.util.StreamUtil.ReadLong(bi);
                for(int i = 0;i < lastPlayPointDetails_.Length;i++) for(int j = 0;j < lastPlayPointDetails_[i].Length;j++) lastPlayPointDetails_[i][j] = kairo.unity.util.StreamUtil.ReadLong(bi);
                playPointDecoId_ = kairo.unity.util.StreamUtil.ReadInt(bi);
                playPointDecoRank_ = kairo.unity.util.StreamUtil.ReadInt(bi);
                playPointClearArea_ = kairo.unity.util.StreamUtil.ReadInt(bi);
                playPointClearStage_ = kairo.unity.util.StreamUtil.ReadInt(bi);
                playPointHighScore_ = kairo.unity.util.StreamUtil.ReadLong(bi);
            }

            // 旧作
            bi = OpenSaveBin(44);
            if (bi != null) {
                // Each entry is { JInteger news id, string text }.
                int count = kairo.unity.util.StreamUtil.ReadInt(bi);
                backnumber_ = new java.util.Vector();
                for(int i = 0;i < count;i++) {
                    int id = kairo.unity.util.StreamUtil.ReadInt(bi);
                    string text = kairo.unity.util.StreamUtil.ReadString(bi);
                    backnumber_.AddElement(new object[] { new java.lang.JInteger(id), text });
                }
            }

            // 武器の配置スロット
            bi = OpenSaveBin(45);
            if (bi != null) {
                advInventoryRecord_ = new int[kairo.unity.util.StreamUtil.ReadInt(bi)];
                for(int i = 0;i < advInventoryRecord_.Length;i++) advInventoryRecord_[i] = kairo.unity.util.StreamUtil.ReadInt(bi);
            }

            // タッチガイド
            bi = OpenSaveBin(51);
            if (bi != null) {
                touchGuide_ = kairo.unity.util.StreamUtil.ReadIntArray2(bi);
            }

            // ガチャデータ
            bi = OpenSaveBin(53);
            if (bi != null) {
                int count = kairo.unity.util.StreamUtil.ReadInt(bi);
                lotteryGiftBuffer_ = new System.Collections.Generic.List<game.DataPack>();
                for(int i = 0;i < count;i++) {
                    game.DataPack pack = new game.DataPack();
                    pack.Deserialize(bi);
                    lotteryGiftBuffer_.Add(pack);
                }
            }

            // inventory management
            bi = OpenSaveBin(54);
            if (bi != null) {
                long[][] items = kairo.unity.util.StreamUtil.ReadLongArray2(bi);
                usingItems_ = new System.Collections.Generic.List<long[]>(items ?? new long[0][]);
            }
            bi = OpenSaveBin(56);
            if (bi != null) {
                trialEvents_ = kairo.unity.util.StreamUtil.ReadArray(bi, () => new game.TrialEvent());
            }
            bi = OpenSaveBin(57);
            if (bi != null) {
                game.DataPack[] packs = kairo.unity.util.StreamUtil.ReadArray(bi, () => new game.DataPack());
                compensations_ = new System.Collections.Generic.List<game.DataPack>(packs ?? new game.DataPack[0]);
            }

            // 決闘場ログ
            bi = OpenSaveBin(58);
            if (bi != null) {
                // ArenaLog has no constructor without a type; Deserialize reads the type back.
                for(int i = 0;i < 2;i++) {
                    game.ArenaLog.LogType type = (game.ArenaLog.LogType)i;
                    game.ArenaLog[] logs = kairo.unity.util.StreamUtil.ReadArray(bi, () => new game.ArenaLog(type));
                    arenaLog_[i] = new System.Collections.Generic.List<game.ArenaLog>(logs ?? new game.ArenaLog[0]);
                }
            }

            // 文字列テーブル
            bi = OpenSaveBin(24);
            if (bi != null) {
                int count = kairo.unity.util.StreamUtil.ReadInt(bi);
                strTable_ = new java.util.Vector();
                for(int i = 0;i < count;i++) {
                    strTable_.AddElement(kairo.unity.util.StreamUtil.ReadString(bi));
                }
            }

            // check script
            bi = OpenSaveBin(25);
            if (bi != null) {
                // checkScriptIndex_ was written with no length. It is all that follows the wait
                // in this bin, so its length is the rest of the bin in ints.
                checkScriptWait_ = kairo.unity.util.StreamUtil.ReadInt(bi);
                checkScriptIndex_ = new int[(save_.bins[25].Length - 4) / 4];
                for(int i = 0;i < checkScriptIndex_.Length;i++) checkScriptIndex_[i] = kairo.unity.util.StreamUtil.ReadInt(bi);
            }

            // KairoService
            // ReadGame takes null itself (a save without this bin): the service's flags and the
            // medal balance then start at 0.
            system.KairoService.GetInstance().ReadGame(save_.bins[26]);
            #endregion

            // OnSaveGame adds the time since the timestamp in lngs[14] to the play time, so the
            // timestamp starts again at the load: the time the game was not running is not play
            // time.
            save_.lngs[14] = GetTimeMillis();
            MakeCheckScriptData();
        }

        /// <summary>
        /// A stream over save_.bins[index], or null when that bin was never written.
        /// </summary>
        private java.io.ByteArrayInputStream OpenSaveBin(int index) {
            if (index >= save_.bins.Length || save_.bins[index] == null) return null;
            return new java.io.ByteArrayInputStream(save_.bins[index]);
        }

        /// <summary>
        /// One airplane list of bins[8]: a count, then each plane.
        /// </summary>
        private java.util.Vector ReadAirplanes(java.io.InputStream bi) {
            int count = kairo.unity.util.StreamUtil.ReadInt(bi);
            java.util.Vector planes = new java.util.Vector();
            for(int i = 0;i < count;i++) {
                game.Airplane plane = new game.Airplane();
                plane.Deserialize(bi);
                planes.AddElement(plane);
            }
            return planes;
        }

        /// <summary>
        /// A DataPack list: a count, then each pack.
        /// </summary>
        private java.util.Vector ReadDataPacks(java.io.InputStream bi) {
            int count = kairo.unity.util.StreamUtil.ReadInt(bi);
            java.util.Vector packs = new java.util.Vector();
            for(int i = 0;i < count;i++) {
                game.DataPack pack = new game.DataPack();
                pack.Deserialize(bi);
                packs.AddElement(pack);
            }
            return packs;
        }

        /// <summary>
        /// A mercenary or helper log: a count, then each entry's ints with no length. Every entry
        /// has the same length (AddMercenaryLog and AddHelperLog make int[5]) and the log is all
        /// the bin holds, so the entry length is the rest of the bin (binLength bytes in all)
        /// shared out over the count.
        /// </summary>
        private java.util.Vector ReadLogs(java.io.InputStream bi, int binLength) {
            int count = kairo.unity.util.StreamUtil.ReadInt(bi);
            java.util.Vector logs = new java.util.Vector();
            if (count <= 0) return logs;
            int len = (binLength - 4) / 4 / count;
            for(int i = 0;i < count;i++) {
                int[] ls = new int[len];
                for(int j = 0;j < len;j++) ls[j] = kairo.unity.util.StreamUtil.ReadInt(bi);
                logs.AddElement(ls);
            }
            return logs;
        }

        /// <summary>
        /// The character a saved id stands for (its slot of characters_), or null for -1 or an
        /// id with no character.
        /// </summary>
        private data.Character GetSavedCharacter(int id) {
            if (id < 0 || id >= characters_.Length) return null;
            return characters_[id];
        }

        /// <summary>
        /// The plane of a saved airplane id in planes, or null for -1 or an id not there.
        /// </summary>
        private static game.Airplane FindSavedAirplane(java.util.Vector planes, int id) {
            if (id == -1) return null;
            for(int i = 0;i < planes.Size();i++) {
                game.Airplane plane = (game.Airplane)planes.ElementAt(i);
                if (plane.id_ == id) return plane;
            }
            return null;
        }
    }
}
