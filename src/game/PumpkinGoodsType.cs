namespace game
{
    /// <summary>
    /// かぼちゃ屋の商品の種類 (仕入れの重み表の添字)
    /// </summary>
    public enum PumpkinGoodsType
    {
        /// <summary> アイテム </summary>
        ITEM = 0,
        /// <summary> パーツ </summary>
        PARTS = 1,
    }
}
