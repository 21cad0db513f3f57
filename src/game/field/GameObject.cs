using UnityEngine;

namespace game.@field
{


    #region GameObject

    /// <summary>
    /// ゲームオブジェクト（全てのオブジェクトの基本となるクラス）
    /// </summary>
    public abstract class GameObject
    {
        #region 属性
        /// <summary> x座標 </summary>
        public float x_;
        /// <summary> y座標 </summary>
        public float y_;
        /// <summary> 高度（描画位置） </summary>
        public float h_;
        /// <summary> 高度（基本位置） </summary>
        public float baseH_;
        #endregion


        #region GetViewport メソッド
        /// <summary>
        /// Each concrete object must say which viewport it is drawn in.
        /// </summary>
        public abstract Viewport GetViewport();
        #endregion


        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public GameObject()
        {
        }

        /// <summary>
        /// コピーコンストラクタ
        /// </summary>
        /// <param name="copy">ゲームオブジェクト</param>
        public GameObject(GameObject copy)
        {
            // Only the four coordinates are copied; subclasses copy their own state.
            x_ = copy.x_;
            y_ = copy.y_;
            h_ = copy.h_;
            baseH_ = copy.baseH_;
        }
        #endregion
    }
    #endregion
}
