namespace game
{
    using StreamUtil = kairo.unity.util.StreamUtil;

    /// <summary>
    /// 遅延イベント (指定の時刻・フレーム数のあとでスクリプトを実行する)
    /// </summary>
    public class DelayEvent
    {
        /// <summary> 実行を待つゲーム内の時 (-1:時刻を待たない) </summary>
        public int hour_;
        /// <summary> 残りの待ちフレーム数 </summary>
        public int wait_;
        /// <summary> 実行時に save_.ints[6] に入れるキャラID </summary>
        public int chara_;
        /// <summary> スクリプト </summary>
        public int[][] script_;
        /// <summary> スクリプトの文字列引数 (タブ区切り、null可) </summary>
        public string args_;
        /// <summary> スクリプトの数値引数 (null可) </summary>
        public int[] argi_;
        /// <summary> 実行を始める行 </summary>
        public int line_;

        public DelayEvent()
        {
            hour_ = -1;
            wait_ = 0;
            chara_ = -1;
            script_ = new int[0][];
            args_ = null;
            argi_ = null;
            line_ = 0;
        }

        /// <summary>
        /// シリアライズ
        /// </summary>
        public void Serialize(java.io.OutputStream os)
        {
            StreamUtil.WriteInt(os, hour_);
            StreamUtil.WriteInt(os, wait_);
            StreamUtil.WriteInt(os, chara_);
            StreamUtil.WriteArray(os, script_);
            // null and "" are told apart by a flag.
            StreamUtil.WriteBoolean(os, args_ != null);
            if (args_ != null)
            {
                StreamUtil.WriteString(os, args_);
            }
            StreamUtil.WriteArray(os, argi_);
            StreamUtil.WriteInt(os, line_);
        }

        /// <summary>
        /// デシリアライズ (Serialize と同じ順)
        /// </summary>
        public void Deserialize(java.io.InputStream stream)
        {
            hour_ = StreamUtil.ReadInt(stream);
            wait_ = StreamUtil.ReadInt(stream);
            chara_ = StreamUtil.ReadInt(stream);
            int n = StreamUtil.ReadInt(stream);
            script_ = n < 0 ? new int[0][] : new int[n][];
            for (int i = 0; i < script_.Length; i++)
            {
                script_[i] = ReadInts(stream);
            }
            script_ = FindEventScript(script_);
            args_ = StreamUtil.ReadBoolean(stream) ? StreamUtil.ReadString(stream) : null;
            argi_ = ReadInts(stream);
            line_ = StreamUtil.ReadInt(stream);
        }

        /// <summary>
        /// 同じ中身のイベントのスクリプトがあればそれを返す (AppData.CheckDelayEvent は参照で比べる)
        /// </summary>
        private static int[][] FindEventScript(int[][] script)
        {
            if (script.Length == 0)
            {
                return script;
            }
            data.EventData[] events = main.AppData.GetInstance().eventData_;
            for (int i = 0; events != null && i < events.Length; i++)
            {
                if (events[i] != null && SameScript(events[i].execsScript_, script))
                {
                    return events[i].execsScript_;
                }
            }
            return script;
        }

        private static bool SameScript(int[][] a, int[][] b)
        {
            if (a == null || a.Length != b.Length)
            {
                return false;
            }
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] == null || b[i] == null)
                {
                    if (a[i] != b[i]) return false;
                    continue;
                }
                if (!System.Linq.Enumerable.SequenceEqual(a[i], b[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// StreamUtil.WriteArray(int[]) の読み込み (長さ -1 は null)
        /// </summary>
        private static int[] ReadInts(java.io.InputStream stream)
        {
            int n = StreamUtil.ReadInt(stream);
            if (n < 0)
            {
                return null;
            }
            int[] a = new int[n];
            for (int i = 0; i < n; i++)
            {
                a[i] = StreamUtil.ReadInt(stream);
            }
            return a;
        }
    }
}
