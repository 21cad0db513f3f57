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
            // The script's table and row (AppData.GetDelayId), so that a load finds the same script.
            StreamUtil.WriteInt(os, main.AppData.GetInstance().GetDelayId(script_));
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
            int delayId = StreamUtil.ReadInt(stream);
            int n = StreamUtil.ReadInt(stream);
            script_ = n < 0 ? new int[0][] : new int[n][];
            for (int i = 0; i < script_.Length; i++)
            {
                script_[i] = ReadInts(stream);
            }
            if (delayId != -1)
            {
                script_ = main.AppData.GetInstance().GetDelayScript(delayId);
            }
            args_ = StreamUtil.ReadBoolean(stream) ? StreamUtil.ReadString(stream) : null;
            argi_ = ReadInts(stream);
            line_ = StreamUtil.ReadInt(stream);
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
