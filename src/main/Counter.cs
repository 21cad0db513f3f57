namespace main
{
    /// <summary>
    /// メダル消費の集計 (何にいくら使ったかを種類ごとに数える)
    /// </summary>
    public static class Counter
    {
        /// <summary>
        /// 集計の種類
        /// </summary>
        public enum Type
        {
            Money = 0,
            CardReset,
            Recovery,
            Photo,
            Arena,
            Guerrilla,
            Lottery,
            Stamina,
            Trunk,
            Challenge,
            Continue,
            Skill,
        }

        /// <summary> 種類の数 </summary>
        public const int TYPE_NUM = (int)Type.Skill + 1;

        /// <summary> 回数 (種類ごと) </summary>
        public static readonly long[] counts_ = new long[TYPE_NUM];
        /// <summary> 合計値 (種類ごと) </summary>
        public static readonly long[] totals_ = new long[TYPE_NUM];

        /// <summary>
        /// 数える
        /// </summary>
        public static void CountUp(Type type, int value)
        {
            CountUp(type, value, null);
        }

        /// <summary>
        /// 数える
        /// </summary>
        /// <param name="type">種類</param>
        /// <param name="value">使った量</param>
        /// <param name="target">何に使ったか (エリア、くじ...; null可。集計には使わない)</param>
        public static void CountUp(Type type, int value, object target)
        {
            int i = (int)type;
            counts_[i]++;
            totals_[i] += value;
        }
    }
}
