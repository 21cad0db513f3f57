/*
 * Holds one technology entry parsed from a tab-separated record, plus its per-game progress: found
 * state, new marker and level. NewGame resets progress, and Serialize and Deserialize save and
 * restore only those three fields. CheckTerm tests the term script through the shared AppData and,
 * on success, marks the entry found and runs its find script.
 */
using java.lang;
using java.io;

using kairo.unity.util;
using main;
using kairo.unity.graphics;
using kairo.unity.m3d4.util3d;
using kairo.unity.surface;
using Graphics = kairo.unity.ui.Graphics;
using Font = kairo.unity.ui.Font;

namespace data
{
	public class TechnologyData : BaseData
	{   
		/// <summary>
		/// Shared AppData, fetched by the first record-loading constructor; CheckTerm and Find
		/// depend on it being set.
		/// </summary>
		public static AppData apdat_ = null;

		public const int FLAG_INIT_FIND = 0x0001;
		
		
		public string name_;
		public int icon_;
		public int[][] levelups_;
		public int timing_;
		public int[][] termsScript_;
		public int[][] findsScript_;
		public string explain_;
		
		public int level_;
		public int state_;
		public bool new_;

		public const int ID_FIGHTER		= 0x00;
		public const int ID_ATTACKER	= 0x01;

		public const int ID_ENGINE		= 0x02;
		public const int ID_GUN			= 0x03;
		public const int ID_EXPLOSIVE	= 0x04;
		public const int ID_ELECTRON	= 0x05;
		public const int ID_ARMOR		= 0x06;

		public const int ID_ENGINEERING = 0x07;

		public const int STATE_UNFINDED	= 0;
		public const int STATE_FINDED	= 1;

		public TechnologyData()
		{
		}

		public TechnologyData(int id, string src)
		{
			if (apdat_ == null)
			{
				apdat_ = AppData.GetInstance();
			}

			Load(id, src);
		}

		public void Load(int id, string src)
		{
			int i = 0;
			// Columns are read in fixed order: name, icon, level-ups, timing, term script, find
			// script, explanation, flags, so a record with fewer than eight columns fails on
			// indexing.
			string[] tabs = StringUtil.Split(src, "\t");
			
			id_ = id;
			name_ = tabs[i++];
			icon_ = JInteger.ParseInt(tabs[i++]);
			levelups_ = Util.GetInt2Array(tabs[i++]);
			timing_ = JInteger.ParseInt(tabs[i++]);
			termsScript_ = EventData.ReadScript(tabs[i++]);
			findsScript_ = EventData.ReadScript(tabs[i++]);
			explain_ = tabs[i++];
			flag_ = JInteger.ParseInt(tabs[i++]);
		}

		public void ChangeState(int state)
		{
			// Only the unfound-to-found transition sets new_, so finding an already found entry
			// leaves new_ as it is.
			if (state_ == STATE_UNFINDED && state == STATE_FINDED)
			{
				new_ = true;
			}
			state_ = state;
		}

		public override void NewGame()
		{
			state_ = 0;
			new_ = false;
			level_ = 0;
			// A first level-up entry starting with -1 makes the technology begin at level 1
			// instead of 0.
			if (levelups_[0][0] == -1)
			{
				level_ = 1;
			}
			ChangeState(STATE_UNFINDED);
			// Entries flagged for initial finding start found and, because state was just reset to
			// unfound, also start marked new.
			if (Check(FLAG_INIT_FIND))
			{
				ChangeState(STATE_FINDED);
			}
		}

		public override void Deserialize(InputStream stream)
		{
			// Reads the three fields in the same order Serialize writes them, so both sides must
			// change together.
			state_ = StreamUtil.ReadByte(stream);
			new_ = StreamUtil.ReadBoolean(stream);
			level_ = StreamUtil.ReadByte(stream);
		}
		
		public override void Serialize(java.io.OutputStream os)
		{
			// state_ and level_ are stored as single signed bytes and must stay within that range.
			StreamUtil.WriteByte(os, (sbyte) state_);
			StreamUtil.WriteBoolean(os, new_);
			StreamUtil.WriteByte(os, (sbyte) level_);
		}

		public override int GetTiming()
		{
			return timing_;
		}

		public override bool CheckTerm()
		{
			bool ret = apdat_.CheckTermScript(termsScript_);
			if (ret)
			{
				Find();
			}
			return ret;
		}

		public override bool CheckNotFind()
		{
			return state_ == STATE_UNFINDED;
		}

		public void Find()
		{
			Find(true);
		}

		public void Find(bool popup)
		{
			ChangeState(STATE_FINDED);
			apdat_.ExecuteScript(findsScript_, popup, name_, null, 0);
		}
	}
}
