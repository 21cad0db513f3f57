// Stand-in for the framework's GameDataRecord: one player's record of named values on the game
// server (e.g. "mercenary", "gift_gold", "s_gift_items"), exchanged through
// KairoService.ConnectGameData. Add(key) asks for a key, Add(key, value) sets one to send;
// the getters read what the record holds. A value "<key>+n" or "<key>-n" asks the server to add
// n to the number it keeps under key.
using System;
using System.Collections.Generic;

namespace kairo.unity.system
{
    public class GameDataRecord
    {
        private readonly int userId_;
        private readonly int number_;
        private readonly bool flag_;
        private readonly Dictionary<string, object> values_ = new Dictionary<string, object>();

        // userId is the player's friend id, number the record number (e.g. the pupil number);
        // the third argument is passed through to the server as given.
        public GameDataRecord(int userId, int number, bool flag)
        {
            userId_ = userId;
            number_ = number;
            flag_ = flag;
        }

        // The player and number of the record, and its values (for the server stand-in).
        internal int UserId { get { return userId_; } }
        internal int Number { get { return number_; } }
        internal Dictionary<string, object> Values { get { return values_; } }

        // Asks for key; it holds no value until one is set.
        public void Add(string key)
        {
            if (!values_.ContainsKey(key)) values_[key] = null;
        }

        public void Add(string key, object value)
        {
            values_[key] = value;
        }

        // True when the record holds any value (a request-only record that came back empty
        // does not exist).
        public bool Exist()
        {
            foreach (object v in values_.Values) if (v != null) return true;
            return false;
        }

        // The number held under key; 0 when it holds none (or holds text that is not a number).
        public long GetValue(string key)
        {
            object v;
            if (!values_.TryGetValue(key, out v) || v == null) return 0L;
            long n;
            if (v is string) return long.TryParse((string)v, out n) ? n : 0L;
            return Convert.ToInt64(v);
        }

        public int GetInteger(string key)
        {
            return (int)GetValue(key);
        }

        // The text held under key; null when it holds none.
        public string GetString(string key)
        {
            object v;
            if (!values_.TryGetValue(key, out v) || v == null) return null;
            return v.ToString();
        }
    }
}
