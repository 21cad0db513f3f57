namespace game
{
    /// <summary>
    /// フィールドに現れる自チーム以外のチーム
    /// 状態は 0:登場中 → 1:滞在中 → 2:退場中 → 3:終了 (呼び出し側がリストから外す)
    /// </summary>
    public class OtherTeam
    {
        /// <summary> 状態:登場中 </summary>
        public const int STATE_APPEAR = 0;
        /// <summary> 状態:滞在中 </summary>
        public const int STATE_STAY = 1;
        /// <summary> 状態:退場中 </summary>
        public const int STATE_LEAVE = 2;
        /// <summary> 状態:終了 </summary>
        public const int STATE_END = 3;

        /// <summary> 登場・退場にかかるフレーム数 </summary>
        public const int MOVE_FRAME = 30;
        /// <summary> 滞在フレーム数の初期値 </summary>
        public const int STAY_FRAME = 300;

        /// <summary> 状態 </summary>
        public int state_;
        /// <summary> 今の状態になってからのフレーム数 </summary>
        private int frame_;
        /// <summary> 滞在するフレーム数 </summary>
        private int stayFrame_;

        public OtherTeam()
        {
            state_ = STATE_APPEAR;
            frame_ = 0;
            stayFrame_ = STAY_FRAME;
        }

        /// <summary>
        /// 1フレーム進める
        /// </summary>
        public void Update()
        {
            if (state_ == STATE_END)
            {
                return;
            }
            frame_++;
            int length = state_ == STATE_STAY ? stayFrame_ : MOVE_FRAME;
            if (frame_ >= length)
            {
                state_++;
                frame_ = 0;
            }
        }
    }
}
