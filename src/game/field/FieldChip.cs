namespace game.@field
{
    /// <summary>
    /// フィールドのマップチップ. The map is a grid of chips: cells the party stops on, ways that
    /// join two cells, and empty chips. Built by Field.Init from StageData.mapchips_, whose
    /// entries are {tile (-1 empty), cell (-1 not a cell), event (-1 none), event flags}.
    /// </summary>
    public class FieldChip
    {
        /// <summary> パラメータ: 絵 </summary>
        public const int PARAM_TILE = 0;
        /// <summary> パラメータ: セル </summary>
        public const int PARAM_CELL = 1;
        /// <summary> パラメータ: イベント </summary>
        public const int PARAM_EVENT = 2;
        /// <summary> パラメータ: イベントフラグ </summary>
        public const int PARAM_FLAG = 3;

        /// <summary> イベント: なし </summary>
        public const int EVENT_NONE = -1;
        /// <summary> イベント: スタート </summary>
        public const int EVENT_START = 0;
        /// <summary> イベント: ゴール（1 と 2） </summary>
        public const int EVENT_GOAL = 2;
        public const int EVENT_GOAL2 = 1;
        /// <summary> イベント: 鍵つきの宝箱 </summary>
        public const int EVENT_LOCKBOX = 8;
        /// <summary> イベント: 救助 </summary>
        public const int EVENT_RESCUE = 9;
        /// <summary> イベント: これ以上はマップイベント（ID は値 - 100） </summary>
        public const int EVENT_MAPEVENT = 100;

        /// <summary> イベントフラグ: 通ると止まる </summary>
        public const int FLAG_FORCE_STOP = 1;
        /// <summary> イベントフラグ: 不意打ち </summary>
        public const int FLAG_SURPRISE = 2;
        /// <summary> イベントフラグ: 移動し切らなくても止まれる </summary>
        public const int FLAG_STOPPABLE = 4;

        /// <summary> 見えない（マップが開かれていない） </summary>
        public const int BLIND_HIDDEN = 100;

        /// <summary> 位置 </summary>
        public int xi_;
        public int yi_;
        /// <summary> 絵（-1 は何もない） </summary>
        public int tile_;
        /// <summary> セル（-1 はセルでない） </summary>
        public int cell_;
        /// <summary> イベント </summary>
        public int eventId_;
        /// <summary> イベントフラグ </summary>
        public int eventFlag_;
        /// <summary> 進める方向（AppData.DIRECT1 の番号） </summary>
        public int[] link_ = new int[0];
        /// <summary> 視覚遮断（100 は未踏、0..99 は回復中） </summary>
        public int blind_;
        /// <summary> いる敵グループ </summary>
        public FieldGroup group_;
        /// <summary> 関係するクエスト </summary>
        public Quest quest_;
        /// <summary> 置かれたアイテム </summary>
        public DataPack fieldDropItem_;

        public FieldChip(int xi, int yi, int[] param)
        {
            xi_ = xi;
            yi_ = yi;
            tile_ = Param(param, PARAM_TILE);
            cell_ = Param(param, PARAM_CELL);
            eventId_ = Param(param, PARAM_EVENT);
            eventFlag_ = param != null && param.Length > PARAM_FLAG ? param[PARAM_FLAG] : 0;
            blind_ = BLIND_HIDDEN;
        }

        private static int Param(int[] param, int index)
        {
            return param != null && param.Length > index ? param[index] : -1;
        }

        /// <summary> セルか </summary>
        public bool IsCell()
        {
            return cell_ != -1;
        }

        /// <summary> セルとセルの間の道か </summary>
        public bool IsWay()
        {
            return cell_ == -1 && tile_ != -1;
        }

        /// <summary>
        /// イベント（終わったマップイベントは -1）
        /// </summary>
        public int GetEventId()
        {
            if (eventId_ >= EVENT_MAPEVENT)
            {
                data.MapEventData mapEvent = main.AppData.GetInstance().mapEventData_[eventId_ - EVENT_MAPEVENT];
                if (mapEvent != null && mapEvent.state_ == data.MapEventData.STATE_FINISHED)
                    return EVENT_NONE;
            }
            return eventId_;
        }

        /// <summary>
        /// イベントフラグを調べる
        /// </summary>
        public bool CheckEventFalg(int flag)
        {
            return (eventFlag_ & flag) != 0;
        }

        /// <summary>
        /// 通りかかると止まるか（フラグか、敵がいる）
        /// </summary>
        public bool CheckForceStop()
        {
            return CheckEventFalg(FLAG_FORCE_STOP) || group_ != null;
        }

        /// <summary>
        /// 不意打ちのチップか
        /// </summary>
        public bool CheckSurprise()
        {
            return CheckEventFalg(FLAG_SURPRISE) && GetEventId() != EVENT_NONE;
        }

        /// <summary>
        /// チップのスクリプトを実行する（整数引数はチップの位置）
        /// </summary>
        public void ExecuteScript(int[][] script)
        {
            if (script == null || script.Length == 0)
                return;
            main.AppData.GetInstance().ExecuteScript(script, false, null, new int[] { xi_, yi_ }, 0);
        }
    }
}
