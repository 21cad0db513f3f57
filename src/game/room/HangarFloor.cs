namespace game.room
{
    using StreamUtil = kairo.unity.util.StreamUtil;
    using Character = data.Character;

    /// <summary>
    /// 格納庫のフロア (区画ひとつ)
    /// modelId_ は FloorData の番号で、1:格納庫(機体1機) 2:ラボ 3:ホール。
    /// 建設中(state_ 1)のあいだは何も置けず、建ったら Init で使えるようになる。
    /// </summary>
    public class HangarFloor
    {
        /// <summary> 種類:格納庫 (機体を置く) </summary>
        public const int MODEL_HANGAR = 1;
        /// <summary> 種類:ラボ (機体の改修・修理、パーツの整備) </summary>
        public const int MODEL_WORKSHOP = 2;
        /// <summary> 種類:ホール (アイテムの解析、技術の進化) </summary>
        public const int MODEL_LABO = 3;

        /// <summary> 状態:使える </summary>
        public const int STATE_NORMAL = 0;
        /// <summary> 状態:建設中 </summary>
        public const int STATE_BUILD = 1;

        /// <summary> フロアにいられるキャラの数 </summary>
        public const int CHARA_NUM = 2;
        /// <summary> 格納庫に置ける機体の数 </summary>
        public const int PLANE_NUM = 1;

        /// <summary> 作業アイコン (resGame_ seb 55 のフレーム):作業なし </summary>
        public const int WORK_ICON_NONE = 4;
        /// <summary> 作業アイコン:建設中 (作業の種類 n は WORK_ICON_BUILD + n) </summary>
        public const int WORK_ICON_BUILD = 5;

        /// <summary> FloorData の番号 </summary>
        public int modelId_;
        /// <summary> 状態 </summary>
        public int state_;
        /// <summary> 建設の開始時刻 </summary>
        public long buildTimeBegin_;
        /// <summary> 建設にかかる時間 (ミリ秒、建設中は0より大きい) </summary>
        public long buildTimeLength_;
        /// <summary> 作業 (作業が無ければ type_ が -1) </summary>
        public LaboTask laboTask_;
        /// <summary> フロアにいるキャラ (空きはnull) </summary>
        public Character[] charas_;
        /// <summary> 置いてある機体 (空きはnull) </summary>
        public Airplane[] planes_;
        /// <summary> ホールのシャッターが閉まってからのフレーム数 (作業中だけ進む) </summary>
        internal int shutterFrame_;

        public HangarFloor()
        {
            modelId_ = -1;
            state_ = STATE_NORMAL;
            laboTask_ = new LaboTask();
            charas_ = new Character[0];
            planes_ = new Airplane[0];
        }

        /// <summary>
        /// 使えるフロアにする (建設の完了もこれ)
        /// </summary>
        /// <param name="modelId">FloorData の番号</param>
        public void Init(int modelId)
        {
            modelId_ = modelId;
            state_ = STATE_NORMAL;
            buildTimeBegin_ = 0;
            buildTimeLength_ = 0;
            laboTask_ = new LaboTask();
            shutterFrame_ = 0;
            MakeSlots();
        }

        /// <summary>
        /// キャラと機体の置き場を作る (建設中は置き場なし)
        /// </summary>
        private void MakeSlots()
        {
            if (state_ == STATE_BUILD)
            {
                charas_ = new Character[0];
                planes_ = new Airplane[0];
                return;
            }
            charas_ = new Character[CHARA_NUM];
            planes_ = new Airplane[modelId_ == MODEL_HANGAR ? PLANE_NUM : 0];
        }

        /// <summary>
        /// フロアのデータ
        /// </summary>
        public data.FloorData GetData()
        {
            return main.AppData.GetInstance().floorData_[modelId_];
        }

        /// <summary>
        /// 作業アイコンのフレーム (建設中、作業の種類、作業なし)
        /// </summary>
        public int GetWorkIcon()
        {
            if (state_ == STATE_BUILD)
            {
                return WORK_ICON_BUILD;
            }
            if (laboTask_ != null && laboTask_.type_ != LaboTask.TYPE_NONE)
            {
                return WORK_ICON_BUILD + laboTask_.type_;
            }
            return WORK_ICON_NONE;
        }

        /// <summary>
        /// シリアライズ (キャラと機体の置き場所は保存せず、読み込み後に Hangar.Update が置き直す)
        /// </summary>
        public void Serialize(java.io.OutputStream os)
        {
            StreamUtil.WriteInt(os, modelId_);
            StreamUtil.WriteByte(os, state_);
            StreamUtil.WriteLong(os, buildTimeBegin_);
            StreamUtil.WriteLong(os, buildTimeLength_);
            laboTask_.Serialize(os);
        }

        /// <summary>
        /// デシリアライズ (Serialize と同じ順)
        /// </summary>
        public void Deserialize(java.io.InputStream stream)
        {
            modelId_ = StreamUtil.ReadInt(stream);
            state_ = StreamUtil.ReadByte(stream);
            buildTimeBegin_ = StreamUtil.ReadLong(stream);
            buildTimeLength_ = StreamUtil.ReadLong(stream);
            laboTask_ = new LaboTask();
            laboTask_.Deserialize(stream);
            shutterFrame_ = 0;
            MakeSlots();
        }
    }
}
