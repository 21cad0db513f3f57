/*
 * Keeps the arena score and two lists of arena logs, offence and defence, each capped at 30, and
 * syncs them with the server through KairoService. An attack builds an offence log holding
 * serialized pilots and the score changes from GetArenaResultScores. UpdateServerArenaLog pulls
 * new defence logs, sorts them by time and lets UpdateArenaLog settle those whose revenge time has
 * ended, adding their score to save_.ints[160]. IsSendArena reports pending uploads, and SendArena
 * sends summed score changes per friend id and then each unsent offence log, setting sent flags
 * and saving as it goes. A few drawing and language helpers and a FighterCache record sit
 * alongside.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using kairo.common;
using kairo.common.cfg;
using kairo.unity.graph;
using kairo.unity.system;
using kairo.unity.ui;
using kairo.unity.util;
using game;
using data;
using system;

namespace main {
    public partial class AppData : SaveRecorder {

            //スコア取得
            public int GetArenaResultScore(int score, int count, int targetScore, int targetMembers, bool win) {
                // Returns the change to apply to score, not the new score. Negative inputs are
                // raised to zero first, so the change and the loss floor below work from a
                // non-negative base.
                if (score < 0) {
                    score = 0;
                }
                if (targetScore < 0) {
                    targetScore = 0;
                }
                // curScore - score equals curTarget / curBase under integer division, and both
                // Easing results depend only on count.
                int curBase = Graph.Easing(12, 25, 25, count, 0);
                // This is the gap to the opponent plus 400 on a win or minus 400 on a loss. For
                // score 1000, targetScore 1200 and a win it is 600, and with a curBase of 20 the
                // raw change is 30.
                int curTarget = (targetScore - score + 400 * (win ? 1 : -1));
                int curScore = score + curTarget / curBase;
                int diffScore = curScore - score;
                int resultMax = Graph.Easing(99, 31, 25, count, -80);

                if (win) {
                    // The change is scaled by the opponent member count over four, so with 3
                    // members a raw 30 becomes 22 after integer division. It is then kept between
                    // 1 and resultMax, and the check below stops the total passing 5000, so a
                    // score of 4990 allows at most 10.
                    diffScore = diffScore * targetMembers / 4;
                    diffScore = Clamp(diffScore, 1, resultMax);
                    if ((score + diffScore) > 5000) {
                        diffScore = ClampMin(5000 - score, 0);
                    }
                }
                else {
                    // A loss is kept between -resultMax and -1, and then limited by -score so the
                    // result never takes the score below zero. A player at 0 therefore ends with a
                    // change of 0.
                    diffScore = Clamp(diffScore, -resultMax, -1);
                    diffScore = ClampMin(diffScore, -score);
                    if ((score + diffScore) < 0) {
                        diffScore = ClampMax(-score, 0);
                    }
                }
                return diffScore;
            }

            //相手のログを作る
            public void AddArenaOffenceLog(ArenaTeam team, Character[] myMembers) {
                // Records an attack the player made against team. The log stores both sides'
                // summary info, the time and a serialized copy of the attacking pilots.
                ArenaLog curLog = new ArenaLog(ArenaLog.LogType.Offence);
                curLog.vsFriendid_ = team.friendId_;
                curLog.myInfo_ = ArenaLog.MakeInfo(GetTeamName(null), save_.ints[24], GetArenaScore(), myMembers);
                curLog.vsInfo_ = ArenaLog.MakeInfo(team.teamName_, team.teamRank_, team.score_, team.pilots_);
                curLog.timestamp_ = ClockTime.GetTime();

                //パイロット詳細保存
                List<Character> myPilots = new List<Character>();
                for (int i = 0; i < myMembers.Length; i++) {
                    if (myMembers[i] != null && myMembers[i].plane_ != null) {
                        myPilots.Add(myMembers[i]);
                    }
                }
                // data_ is laid out as an int count, then for each pilot its upload form followed
                // by its plane's upload form, in myMembers order.
                java.io.ByteArrayOutputStream baos = new java.io.ByteArrayOutputStream();
                StreamUtil.WriteInt(baos, myPilots.Count);
                for (int i = 0; i < myPilots.Count; i++) {
                    myPilots[i].SerializeUpload(baos);
                    myPilots[i].plane_.SerializeUpload(baos);
                }
                curLog.data_ = baos.ToByteArray();
                baos.Close();

                // Index 0 holds this player's score change and index 1 the opponent's. SendArena
                // later sums these per friend id.
                int[] curScore = GetArenaResultScores(team, false);
                curLog.result_ = 0;
                curLog.myScore_ = curScore[0];
                curLog.vsScore_ = curScore[1];

                //逆恨みを考慮する攻撃キー
                while (true) {
                    // Keys are drawn again until no earlier offence log against the same friend id
                    // uses the key, so each pair of friend id and key stays unique within the
                    // list.
                    curLog.key_ = Util.Random(100000);
                    bool isNotUse = false;
                    foreach (ArenaLog log in arenaLog_[(int)ArenaLog.LogType.Offence]) {
                        if (log.vsFriendid_ == curLog.vsFriendid_ && log.key_ == curLog.key_) {
                            isNotUse = true;
                        }
                    }
                    if (!isNotUse) {
                        break;
                    }
                }
                curLog.UnpackInfo();
                // New logs are appended at the end, so index 0 is the oldest, and trimming from
                // the front keeps the 30 most recent offence logs.
                arenaLog_[(int)ArenaLog.LogType.Offence].Add(curLog);
                while (30 < arenaLog_[(int)ArenaLog.LogType.Offence].Count) {
                    arenaLog_[(int)ArenaLog.LogType.Offence].RemoveAt(0);
                }
            }

            //防衛ログの更新　（攻撃の逆恨み判定）
            public void UpdateArenaLog() {
                // Walks the defence logs from newest to oldest. An undecided log whose revenge
                // time has run out counts as a defence win: it is closed and its myScore_ is added
                // to the arena score in save_.ints[160].
                for (int i = arenaLog_[(int)ArenaLog.LogType.Defence].Count - 1; 0 <= i; i--) {
                    ArenaLog curLog = arenaLog_[(int)ArenaLog.LogType.Defence][i];
                    if (curLog.decision_) {
                        continue;
                    }
                    if (0 < curLog.GetRevangeRemainTime()) {
                        continue;
                    }
                    //防衛勝利
                    curLog.decision_ = true;
                    curLog.isRevenge_ = true;
                    // SendArena subtracts myScore_ and adds revengeScore_ for decided logs, so for
                    // logs closed here those two cancel in the upload.
                    curLog.revengeScore_ = curLog.myScore_;
                    save_.ints[160] += curLog.revengeScore_;
                }
            }

            //アリーナスコア未送信判定
            public bool IsSendArena() {
                // Returns true as soon as anything awaits upload, checking the same three groups
                // SendArena handles: offence scores, decided defence scores, then the offence logs
                // themselves. Undecided defence logs never count.
                foreach (ArenaLog curLog in arenaLog_[(int)ArenaLog.LogType.Offence]) {
                    if (curLog.sendScore_) {
                        continue;
                    }
                    return true;
                }
                foreach (ArenaLog curLog in arenaLog_[(int)ArenaLog.LogType.Defence]) {
                    if (curLog.sendScore_) {
                        continue;
                    }
                    if (!curLog.decision_) {
                        continue;
                    }
                    return true;
                }
                foreach (ArenaLog curLog in arenaLog_[(int)ArenaLog.LogType.Offence]) {
                    if (curLog.sendLog_) {
                        continue;
                    }
                    return true;
                }
                return false;
            }

            //スコア送信
            public void SendArena() {
                KairoService service = KairoService.GetInstance();
                // Maps friend id to the summed score change to upload. Each unsent offence log
                // adds myScore_ to the player's own id and vsScore_ to the opponent's, so two
                // attacks on the same friend merge into one entry.
                Dictionary<int, int> scoreList = new Dictionary<int, int>();
                int myFriendId = service.GetFriendIdInt();

                //スコア積算
                foreach (ArenaLog curLog in arenaLog_[(int)ArenaLog.LogType.Offence]) {
                    if (curLog.sendScore_) {
                        continue;
                    }
                    if (scoreList.ContainsKey(myFriendId)) {
                        scoreList[myFriendId] = scoreList[myFriendId] + curLog.myScore_;
                    }
                    else {
                        scoreList[myFriendId] = curLog.myScore_;
                    }
                    if (scoreList.ContainsKey(curLog.vsFriendid_)) {
                        scoreList[curLog.vsFriendid_] = scoreList[curLog.vsFriendid_] + curLog.vsScore_;
                    }
                    else {
                        scoreList[curLog.vsFriendid_] = curLog.vsScore_;
                    }
                }
                //攻防逆転
                foreach (ArenaLog curLog in arenaLog_[(int)ArenaLog.LogType.Defence]) {
                    if (curLog.sendScore_) {
                        continue;
                    }
                    if (!curLog.decision_) {
                        continue;
                    }
                    // TryGetValue leaves beforeScore at 0 when the player's own id is not yet in
                    // the map.
                    int beforeScore = 0;
                    scoreList.TryGetValue(myFriendId, out beforeScore);
                    scoreList[myFriendId] = beforeScore - curLog.myScore_ + curLog.revengeScore_;
                }

                if (0 < scoreList.Count) {
                    List<GameDataRecord> recordList = new List<GameDataRecord>();
                    foreach (KeyValuePair<int, int> score in scoreList) {
                        // Zero totals are skipped. The value carries an explicit sign, so +15
                        // becomes "v0+15" and -8 becomes "v0-8".
                        if (score.Value == 0) {
                            continue;
                        }
                        GameDataRecord record = new GameDataRecord(score.Key, 0, false);
                        record.Add("v0", "v0" + (0 <= score.Value ? "+" : "") + score.Value);
                        recordList.Add(record);
                    }
                    service.ConnectGameData("t_gamedata_arena", recordList.ToArray());

                    // Sent flags are set only after ConnectGameData returns, using the same
                    // filters that built the totals, so each log's score enters one upload.
                    // SaveGame then stores the flags.
                    foreach (ArenaLog curLog in arenaLog_[(int)ArenaLog.LogType.Offence]) {
                        if (curLog.sendScore_) {
                            continue;
                        }
                        curLog.sendScore_ = true;
                    }
                    //攻防逆転
                    foreach (ArenaLog curLog in arenaLog_[(int)ArenaLog.LogType.Defence]) {
                        if (curLog.sendScore_) {
                            continue;
                        }
                        if (!curLog.decision_) {
                            continue;
                        }
                        curLog.sendScore_ = true;
                    }

                    SaveGame();
                }

                //攻撃ログキーの保管
                List<ArenaLog> curList = new List<ArenaLog>();
                // Collects offence logs not yet inserted on the server and sends them from the end
                // of the list, newest first. Each log is marked and saved right after its own
                // insert, so if a later call throws, logs already sent stay marked.
                foreach (ArenaLog curLog in arenaLog_[(int)ArenaLog.LogType.Offence]) {
                    if (curLog.sendLog_) {
                        continue;
                    }
                    curList.Add(curLog);
                }
                for (int i = curList.Count - 1; 0 <= i; i--) {
                    service.ConnectArenaLogInsert(curList[i]);
                    curList[i].sendLog_ = true;

                    SaveGame();
                }
            }

            //サーバアリーナログ更新
            public int UpdateServerArenaLog() {
                // The newest stored defence timestamp is the lower bound for the fetch, or 0 when
                // the list is empty. This relies on the list staying sorted by timestamp.
                long beforeTime = 0;
                if (0 < arenaLog_[(int)ArenaLog.LogType.Defence].Count) {
                    beforeTime = arenaLog_[(int)ArenaLog.LogType.Defence].Last().timestamp_;
                }
                KairoService service = KairoService.GetInstance();
                ArenaLog[] curLog = service.ConnectArenaLogList(beforeTime);
                for (int i = 0; i < curLog.Length; i++) {
                    curLog[i].UnpackInfo();
                    arenaLog_[(int)ArenaLog.LogType.Defence].Add(curLog[i]);
                }
                // Trimming removes from index 0 before the sort runs, which drops the oldest of
                // the logs stored earlier.
                while (30 < arenaLog_[(int)ArenaLog.LogType.Defence].Count) {
                    arenaLog_[(int)ArenaLog.LogType.Defence].RemoveAt(0);
                }
                List<ArenaLog> curLogs = arenaLog_[(int)ArenaLog.LogType.Defence];
                // A bubble sort into ascending timestamp order. It swaps only when the earlier
                // timestamp is strictly larger, so equal timestamps keep their order and the last
                // element is the newest.
                for (int i = 0; i < curLogs.Count - 1; i++) {
                    for (int j = curLogs.Count - 1; j > i; j--) {
                        if (curLogs[j - 1].timestamp_ > curLogs[j].timestamp_) {
                            ArenaLog ex = curLogs[j];
                            curLogs[j] = curLogs[j - 1];
                            curLogs[j - 1] = ex;
                        }
                    }
                }
                // Settles every log whose revenge time has ended, including ones just fetched. The
                // game is saved only when new logs arrived, and the return value is the number
                // fetched.
                UpdateArenaLog();

                if (0 < curLog.Length) {
                    SaveGame();
                }

                return curLog.Length;
            }

            //アリーナスコア取得
            public int GetArenaScore() {
                return save_.ints[160];
            }

            //挑戦者取得
            public ArenaLog GetArenaChallenger() {
                // Returns the newest defence log that is still undecided, or null when none exist
                // or all are decided.
                for (int i = arenaLog_[(int)ArenaLog.LogType.Defence].Count - 1; 0 <= i; i--) {
                    ArenaLog log = arenaLog_[(int)ArenaLog.LogType.Defence][i];
                    if (log.decision_) {
                        continue;
                    }
                    return log;
                }
                return null;
            }

            //スタミナ描画
            public void DrawStamina(Graphics g, int x, int y, int anchor = 0) {
                // Languages other than Japanese draw the same sprite at 86% scale, and PopMatrix
                // restores the transform so later drawing is not scaled.
                if (Language.Japanese()) {
                    resCom_.DrawSebAnchor(g, x, y, 152, anchor);
                }
                else {
                    g.PushMatrix(Matrix.ScaleTemporary(0.86f, 0.86f));
                    resCom_.DrawSeb(g, x, y, 152, anchor);
                    g.PopMatrix();
                }
            }
        public static int GetPlatform() {
            // Returns the application type fixed in Config.
            return Config.APPLI_TYPE;
        }

        // 日本語スタイル使用言語かどうか
        public static bool IsJapaneseStyle() {
            var langcode = Language.GetLanguageCode();
            // Matches the start of the language code, ignoring case, so "ja", "zh-TW" and "KO"
            // give true, while null or "en-US" give false.
            if (langcode != null && Regex.IsMatch(langcode, "^(ja|zh|ko)", RegexOptions.IgnoreCase))
                return true;
            return false;
        }

        public void DrawExp(Graphics g, int x, int y) {
            // Only the exact code "zh-CN", compared case-sensitively, takes this path. It draws
            // the whole of image 61 scaled into a 17 by 10 box.
            if (Language.GetLanguageCode() == "zh-CN") {
                Image img = resCom_.img[61];
                g.DrawScaledImage(img, x, y, 17, 10, 0, 0, img.GetWidth(), img.GetHeight());
            }
            else {
                resCom_.DrawSeb(g, x, y, 66);
            }
        }

        /// <summary>
        /// Holds the arguments used to draw one fighter, a field for its Fighter, and LastAccess,
        /// which starts at the application's total frame count when the record is created.
        /// </summary>
        public class FighterCache {
            public AirplaneData Data;
            public Airplane Airplane;
            public int CoordType;
            public int Color;
            public int Pattern;
            public Character Pilot;
            public int Scale;
            public bool Shadow;
            public int Dir;
            public bool RenderArms;
            public Parts[] Arms;
            public Fighter Fighter;
            public int LastAccess;

            public FighterCache(AirplaneData data, Airplane plane,
                                int coordType, int color, int pattern,
                                Character pilot, int scale, bool shadow,
                                int dir, bool renderArms) {
                this.Data = data;
                this.Airplane = plane;
                this.CoordType = coordType;
                this.Color = color;
                this.Pattern = pattern;
                this.Pilot = pilot;
                this.Scale = scale;
                this.Shadow = shadow;
                this.Dir = dir;
                this.RenderArms = renderArms;
                LastAccess = IApplication.GetCurrentApp().GetTotalFrames();
                if (plane != null) {
                    // Arms gets its own array holding the references from plane.parts_[1], so
                    // later changes to that array do not change Arms. With a null plane, Arms
                    // stays null.
                    Arms = new Parts[plane.parts_[1].Length];
                    Array.Copy(plane.parts_[1], 0, Arms, 0, Arms.Length);
                }
            }
        }
    }
}
