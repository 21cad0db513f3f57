// Stand-in for the game-server client. The server is the folder of kairo.unity.system.KairoBase
// (KAIRO_SERVER_DIR, or "server" under the working directory): each request writes what the game
// sends there and answers from what is stored, so save folders that share the server folder are
// players of one server. Tables, a record per player id and number: "t_gamedata..." (game data
// records), "t_gamedata_team" (registered teams; a new team gets the next free id),
// "t_arena_team" (each player's arena team), "t_gamedata_arena" (arena scores, "v0"),
// "t_arena_log" (arena battles, listed to the player attacked), "t_ranking<type>" (ranking
// scores). Where the folder cannot be used, a request fails as with no network (an IOException;
// Http reports the network error). Nothing waits to be sent: a request is answered when it is made.
// The player's id, the service's flags and the medal balance (system.coin.MyCoin) go into the
// save with WriteGame; ReadGame takes them back.
using System;
using System.Collections.Generic;
using java.io;
using kairo.unity.system;
using kairo.unity.util;

namespace system
{
	public class KairoService
	{
		private const string GAMEDATA = "t_gamedata";
		private const string TEAM = "t_gamedata_team";
		private const string ARENA = "t_gamedata_arena";
		private const string ARENA_TEAM = "t_arena_team";
		private const string ARENA_LOG = "t_arena_log";
		private const string RANKING = "t_ranking";

		private static KairoService instance_;

		// Flags the game sets once (e.g. 65536: the failed-connection talk was shown, 524288: the
		// real-money notice was shown).
		private int flags_;

		// The player's id on the server, given at the team's registration (0 before).
		private int friendId_;

		public static KairoService GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new KairoService();
			}
			return instance_;
		}

		#region server requests
		// Reads and writes the values of record r.
		public GameDataRecord ConnectGameData(GameDataRecord r)
		{
			return ConnectGameData(GAMEDATA, r);
		}

		// Reads and writes the values of record r in table: a key without a value reads the stored
		// one, "<key>+n" adds n to it, any other value replaces it.
		public GameDataRecord ConnectGameData(string table, GameDataRecord r)
		{
			KairoBase.Connect(null);
			string name = r.UserId + "_" + r.Number;
			Dictionary<string, string> stored = KairoBase.Read(table, name);
			bool changed = false;
			foreach (string key in new List<string>(r.Values.Keys))
			{
				string text = r.Values[key] == null ? null : r.Values[key].ToString();
				string old;
				stored.TryGetValue(key, out old);
				if (text == null)
				{
					r.Values[key] = old;
					continue;
				}
				long delta, value;
				if (text.Length > key.Length + 1 && text.StartsWith(key) && (text[key.Length] == '+' || text[key.Length] == '-')
					&& long.TryParse(text.Substring(key.Length), out delta))
				{
					long.TryParse(old, out value);
					text = (value + delta).ToString();
					r.Values[key] = text;
				}
				stored[key] = text;
				changed = true;
			}
			if (changed)
			{
				KairoBase.Write(table, name, stored);
			}
			return r;
		}

		// Writes records into table.
		public void ConnectGameData(string table, GameDataRecord[] records)
		{
			foreach (GameDataRecord r in records)
			{
				ConnectGameData(table, r);
			}
		}

		// Registers the team's name and emblems; a player without an id gets the next free one.
		public void ConnectTeam(string name, int[] emblems)
		{
			KairoBase.Connect(null);
			int id = friendId_;
			if (id == 0)
			{
				foreach (string n in KairoBase.List(TEAM))
				{
					id = Math.Max(id, IdOf(n));
				}
				id++;
			}
			GameDataRecord r = new GameDataRecord(id, 0, true);
			r.Add("s_name", name);
			r.Add("s_emblem", string.Join(",", emblems));
			ConnectGameData(TEAM, r);
			friendId_ = id;
		}

		// The arena: keeps the player's score when the server has none yet and the player's team
		// (info as ArenaLog.MakeInfo, data the pilots and planes; none when info is null), and
		// answers the other players' teams.
		public GameDataRecord[] ConnectArena(string info, byte[] data, int score)
		{
			KairoBase.Connect(null);
			if (friendId_ != 0)
			{
				GameDataRecord r = new GameDataRecord(friendId_, 0, true);
				r.Add("v0");
				if (!ConnectGameData(ARENA, r).Exist())
				{
					r.Add("v0", score);
					ConnectGameData(ARENA, r);
				}
				if (info != null)
				{
					StoreArenaTeam(info, data);
				}
			}
			return ArenaTeams(false);
		}

		// The arena's ranking: every team with its score, best first.
		public GameDataRecord[] ConnectArenaRanking()
		{
			KairoBase.Connect(null);
			GameDataRecord[] teams = ArenaTeams(true);
			Array.Sort(teams, (a, b) => b.GetInteger("v0").CompareTo(a.GetInteger("v0")));
			return teams;
		}

		// The arena teams as records of "friend_id", "info", "s_data" (base 64) and "v0" (the score).
		private GameDataRecord[] ArenaTeams(bool withOwn)
		{
			List<GameDataRecord> teams = new List<GameDataRecord>();
			foreach (string n in KairoBase.List(ARENA_TEAM))
			{
				if (IdOf(n) == friendId_ && !withOwn)
				{
					continue;
				}
				Dictionary<string, string> team = KairoBase.Read(ARENA_TEAM, n);
				string score;
				KairoBase.Read(ARENA, n).TryGetValue("v0", out score);
				GameDataRecord r = new GameDataRecord(IdOf(n), 0, false);
				r.Add("friend_id", IdOf(n));
				r.Add("info", team["info"]);
				r.Add("s_data", team["s_data"]);
				r.Add("v0", score);
				teams.Add(r);
			}
			return teams.ToArray();
		}

		// The consorts a sortie can take along: the pilots of the other players' arena teams, each a
		// friend (Character.TYPE_FRIEND) of its team.
		public data.Character[] ConnectConsort()
		{
			KairoBase.Connect(null);
			List<data.Character> consorts = new List<data.Character>();
			foreach (game.ArenaTeam team in game.ArenaTeam.MakeTeams(ArenaTeams(false)))
			{
				foreach (data.Character pilot in team.pilots_)
				{
					pilot.type_ = data.Character.TYPE_FRIEND;
					pilot.belongTeamId_ = team.friendId_;
					pilot.belongTeamName_ = team.teamName_;
					consorts.Add(pilot);
				}
			}
			return consorts.ToArray();
		}

		// A consort's team: one the server does not hold fails as with no network.
		public void ConnectConsortTeam(long id)
		{
			KairoBase.Connect(null);
			if (KairoBase.Read(ARENA_TEAM, id + "_0").Count == 0)
			{
				throw new System.IO.IOException("no team " + id);
			}
		}

		private void StoreArenaTeam(string info, byte[] data)
		{
			Dictionary<string, string> team = new Dictionary<string, string>();
			team["info"] = info;
			team["s_data"] = Convert.ToBase64String(data);
			KairoBase.Write(ARENA_TEAM, friendId_ + "_0", team);
		}

		// Uploads an arena battle log (for the player attacked; its team is the player's arena team).
		public void ConnectArenaLogInsert(game.ArenaLog log)
		{
			KairoBase.Connect(null);
			ByteArrayOutputStream bo = new ByteArrayOutputStream();
			log.Serialize(bo);
			Dictionary<string, string> record = new Dictionary<string, string>();
			record["from"] = friendId_.ToString();
			record["s_log"] = Convert.ToBase64String(bo.ToByteArray());
			KairoBase.Write(ARENA_LOG, log.vsFriendid_ + "_" + log.timestamp_ + "_" + friendId_ + "_" + log.key_, record);
			StoreArenaTeam(log.myInfo_, log.data_);
		}

		// The arena logs of battles against the player newer than time, seen from the player's side.
		public game.ArenaLog[] ConnectArenaLogList(long time)
		{
			KairoBase.Connect(null);
			List<game.ArenaLog> logs = new List<game.ArenaLog>();
			foreach (string n in KairoBase.List(ARENA_LOG))
			{
				if (IdOf(n) != friendId_)
				{
					continue;
				}
				Dictionary<string, string> record = KairoBase.Read(ARENA_LOG, n);
				game.ArenaLog offence = new game.ArenaLog(game.ArenaLog.LogType.Offence);
				offence.Deserialize(new ByteArrayInputStream(Convert.FromBase64String(record["s_log"])));
				if (offence.timestamp_ <= time)
				{
					continue;
				}
				game.ArenaLog log = new game.ArenaLog(game.ArenaLog.LogType.Defence);
				log.key_ = offence.key_;
				log.vsFriendid_ = int.Parse(record["from"]);
				log.myInfo_ = offence.vsInfo_;
				log.vsInfo_ = offence.myInfo_;
				log.timestamp_ = offence.timestamp_;
				log.data_ = offence.data_;
				log.result_ = 1 - offence.result_;
				log.myScore_ = offence.vsScore_;
				log.vsScore_ = offence.myScore_;
				logs.Add(log);
			}
			return logs.ToArray();
		}

		// A ranking (type as RankForm's): keeps the player's team name and score (a player without
		// a record, score 0, is not listed), and answers every row, best first: the count, then each
		// row's name (WriteString) and score (WriteLong).
		public byte[] ConnectRanking(int type, string name, long score)
		{
			KairoBase.Connect(null);
			string table = RANKING + type;
			if (friendId_ != 0 && score > 0)
			{
				GameDataRecord r = new GameDataRecord(friendId_, 0, true);
				r.Add("s_name", name ?? string.Empty);
				r.Add("score", score);
				ConnectGameData(table, r);
			}
			List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();
			foreach (string n in KairoBase.List(table))
			{
				rows.Add(KairoBase.Read(table, n));
			}
			rows.Sort((a, b) => long.Parse(b["score"]).CompareTo(long.Parse(a["score"])));
			ByteArrayOutputStream bo = new ByteArrayOutputStream();
			StreamUtil.WriteInt(bo, rows.Count);
			foreach (Dictionary<string, string> row in rows)
			{
				StreamUtil.WriteString(bo, row["s_name"]);
				StreamUtil.WriteLong(bo, long.Parse(row["score"]));
			}
			return bo.ToByteArray();
		}

		// The player id of a record name "<id>_...".
		private static int IdOf(string name)
		{
			return int.Parse(name.Substring(0, name.IndexOf('_')));
		}

		// Requests still waiting to be sent: none, each is answered when it is made.
		public int GetAsyncConnectNum()
		{
			return 0;
		}

		// The player's id on the server (0 until the team is registered).
		public int GetFriendIdInt()
		{
			return friendId_;
		}

		// An argument the server sets for the game (campaign switches): the server sets none, 0.
		public int GetArgumentInt(int index)
		{
			return 0;
		}
		#endregion

		#region flags and save
		public bool Check(int flag)
		{
			return (flags_ & flag) == flag;
		}

		public void On(int flag)
		{
			flags_ |= flag;
		}

		// The service's data is saved with the game (WriteGame); there is nothing to save apart.
		public void Save()
		{
		}

		// Also the billing's bookkeeping, of which there is none.
		public void SaveAll()
		{
		}

		// The service's data for the game's save: the flags, the medal balance and the player's id.
		public byte[] WriteGame()
		{
			ByteArrayOutputStream bo = new ByteArrayOutputStream();
			StreamUtil.WriteInt(bo, flags_);
			StreamUtil.WriteInt(bo, system.coin.MyCoin.GetInstance().coin_);
			StreamUtil.WriteInt(bo, friendId_);
			return bo.ToByteArray();
		}

		// Takes back what WriteGame wrote; null or empty data (a new game) leaves all at 0.
		public void ReadGame(byte[] data)
		{
			flags_ = 0;
			system.coin.MyCoin.GetInstance().coin_ = 0;
			friendId_ = 0;
			if (data == null || data.Length == 0) return;
			ByteArrayInputStream bi = new ByteArrayInputStream(data);
			flags_ = StreamUtil.ReadInt(bi);
			system.coin.MyCoin.GetInstance().coin_ = StreamUtil.ReadInt(bi);
			if (data.Length > 8) friendId_ = StreamUtil.ReadInt(bi);
		}
		#endregion
	}
}
