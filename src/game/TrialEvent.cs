namespace game
{
    using StreamUtil = kairo.unity.util.StreamUtil;

    /// <summary>
    /// 修行チャレンジ (一日ひとつの課題)
    /// </summary>
    public class TrialEvent
    {
        /// <summary> 課題ID (TrialData.id_) </summary>
        public int id_;
        /// <summary> 達成時のメダル </summary>
        public int medal_;
        /// <summary> 達成に必要な回数 </summary>
        public int terms_;
        /// <summary> 今の回数 </summary>
        public int count_;
        /// <summary> 何日目の課題か (0から) </summary>
        public int day_;
        /// <summary> 新しい課題か </summary>
        public bool new_;
        /// <summary> 達成したか </summary>
        public bool achieve_;

        public TrialEvent()
        {
            id_ = -1;
        }

        /// <summary>
        /// シリアライズ
        /// </summary>
        public void Serialize(java.io.OutputStream os)
        {
            StreamUtil.WriteInt(os, id_);
            StreamUtil.WriteInt(os, medal_);
            StreamUtil.WriteInt(os, terms_);
            StreamUtil.WriteInt(os, count_);
            StreamUtil.WriteInt(os, day_);
            StreamUtil.WriteBoolean(os, new_);
            StreamUtil.WriteBoolean(os, achieve_);
        }

        /// <summary>
        /// デシリアライズ (Serialize と同じ順)
        /// </summary>
        public void Deserialize(java.io.InputStream stream)
        {
            id_ = StreamUtil.ReadInt(stream);
            medal_ = StreamUtil.ReadInt(stream);
            terms_ = StreamUtil.ReadInt(stream);
            count_ = StreamUtil.ReadInt(stream);
            day_ = StreamUtil.ReadInt(stream);
            new_ = StreamUtil.ReadBoolean(stream);
            achieve_ = StreamUtil.ReadBoolean(stream);
        }
    }
}
