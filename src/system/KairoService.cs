// Stand-in for the game-server client: offline. Every request to the server fails as it does
// with no network (an IOException; Http reports the network error), nothing is pending, the
// player has no server id (0) and the server's arguments read 0. The service's own flags and
// the medal balance (system.coin.MyCoin) are kept here and go into the save with WriteGame;
// ReadGame takes them back.
using java.io;
using kairo.unity.system;
using kairo.unity.util;

namespace system
{
	public class KairoService
	{
		private static KairoService instance_;

		// Flags the game sets once (e.g. 65536: the failed-connection talk was shown, 524288: the
		// real-money notice was shown).
		private int flags_;

		public static KairoService GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new KairoService();
			}
			return instance_;
		}

		private static System.IO.IOException Offline()
		{
			return new System.IO.IOException("no network");
		}

		#region server requests
		// Reads and writes the values of record r.
		public GameDataRecord ConnectGameData(GameDataRecord r)
		{
			throw Offline();
		}

		// Reads and writes the values of record r in table.
		public GameDataRecord ConnectGameData(string table, GameDataRecord r)
		{
			throw Offline();
		}

		// Writes records into table.
		public void ConnectGameData(string table, GameDataRecord[] records)
		{
			throw Offline();
		}

		// Uploads an arena battle log.
		public void ConnectArenaLogInsert(game.ArenaLog log)
		{
			throw Offline();
		}

		// The arena logs of battles against the player newer than time.
		public game.ArenaLog[] ConnectArenaLogList(long time)
		{
			throw Offline();
		}

		// Requests still waiting to be sent: none.
		public int GetAsyncConnectNum()
		{
			return 0;
		}

		// The player's id on the server: none was ever given.
		public int GetFriendIdInt()
		{
			return 0;
		}

		// An argument the server sets for the game (campaign switches): 0.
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

		// The service's data for the game's save: the flags and the medal balance.
		public byte[] WriteGame()
		{
			ByteArrayOutputStream bo = new ByteArrayOutputStream();
			StreamUtil.WriteInt(bo, flags_);
			StreamUtil.WriteInt(bo, system.coin.MyCoin.GetInstance().coin_);
			return bo.ToByteArray();
		}

		// Takes back what WriteGame wrote; null or empty data (a new game) leaves all at 0.
		public void ReadGame(byte[] data)
		{
			flags_ = 0;
			system.coin.MyCoin.GetInstance().coin_ = 0;
			if (data == null || data.Length == 0) return;
			ByteArrayInputStream bi = new ByteArrayInputStream(data);
			flags_ = StreamUtil.ReadInt(bi);
			system.coin.MyCoin.GetInstance().coin_ = StreamUtil.ReadInt(bi);
		}
		#endregion
	}
}
