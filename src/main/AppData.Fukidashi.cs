using UnityEngine;
using System;
using kairo;
using kairo.unity;
using kairo.unity.form;
using kairo.unity.util;
using kairo.unity.ui;
using kairo.unity.graph;
using Graphics = kairo.unity.ui.Graphics;
using Font = kairo.unity.ui.Font;

namespace main
{
    public partial class AppData : kairo.unity.ui.SaveRecorder
    {
        public const int RESCOM_NUM_WEIGHT1 = 192;
        public const int RESCOM_MARK_ATTRIBUTE = 214;
        public const int RESCOM_LEVEL_CN = 225;
        public const int SAVEI_CHALLENGE_STAGE = 120;
        /// <summary>
        /// インスタンス.
        /// </summary>
        public ResourceManager resCom_;
        /// <summary>
        /// 各家永に渡すデータ.
        /// </summary>
        public long[][][] recordReports_;
        /// <summary>
        /// Zオーダ描画用のフィールド.
        /// </summary>
        public int[] gameObjectSize_;
        /// <summary>
        /// Per Z list, reusable rows of 16 ints: type, id, depth, seb, frame, x, y, flag, layer,
        /// rotate×100, scaleX, scaleY, localX, localY, alpha, blendColor. gameObjectSize_ holds how
        /// many rows are live.
        /// </summary>
        public int[][][] gameObjects_;

        /// <summary>
        /// Sort keys built by Zsort, parallel to the rows being sorted.
        /// </summary>
        public long[] gameObjectDepth_;
        public FastVector[] gameObjectArguments_;


        /// <summary>
        /// 描画コマンドテキスト背景色.
        /// </summary>
        public static readonly int COLOR_COMMAND_BG = Graphics.GetColorOfRGB(50, 60, 123);
        /// <summary>
        /// 描画コマンドテキスト色(枠内).
        /// </summary>
        public static readonly int COLOR_COMMAND_TEXT = Graphics.GetColorOfRGB(255, 255, 255);

        public static readonly int COLOR_SELECT_BG = Graphics.GetColorOfRGB(50, 60, 123);
        public static readonly int COLOR_SELECT_TEXT = Graphics.GetColorOfRGB(255, 255, 255);
        
        /// <summary>
        /// DrawCommandメソッドが戻り値として呼出し結果の座標を返す(負荷軽減のため).
        /// </summary>
        private int[] drawCommand_tmp = new int[4];
        /// <summary>
        /// DrawSelectメソッドが戻り値として呼出し結果の座標を返す(負荷軽減のため).
        /// </summary>
        private int[] drawSelect_tmp = new int[4];
        /// <summary>
        /// 分割エリア取得結果のバッファ.
        /// </summary>
        private int[] getEvenlyDivisionArea_tmp_ = new int[3];


        /// <summary>
        /// 説明窓の描画結果代入用.
        /// </summary>
        private static int[] drawFukidashiWindow_result = new int[4];
        /// <summary>
        /// 吹き出しビルボードデバッグ表示モード.
        /// </summary>
        public static bool debugFuki = false;

        /// <summary>
        /// 吹き出し設定パラメータ名：移動モード.
        /// </summary>
        public static int FUKIDASHIPARAM_TYPE = 0;

        /// <summary>
        /// 吹き出し設定パラメータ名：警告フラグ.
        /// </summary>
        public static int FUKIDASHIPARAM_WARN = 1;

        /// <summary>
        /// 吹き出し設定一覧.
        /// </summary>
        public static int[][] FUKIDASHIPARAM = {
            // FUKIDASHIPARAM_TYPE, FUKIDASHIPARAM_WARN
            new int[]{ 0, 0 },
            new int[]{ 1, 1 },
            new int[]{ 2, 2 },
            new int[]{ 3, 2 },
            new int[]{ 4, 2 }
        };

        /// <summary>
        /// 汎用吹き出しビルボード文言.
        /// </summary>
        public static string[] FUKIDASHITEXT = new string[]{
            null
            , "{xxxxIXXXXX赤だよ"
            , "{xxIXXXXXXX赤だかんね"
            , "{xxxI赤だんだぜ"
            , "{xxよ、よろしいよ"
        };


        /**
         * コマンドテキスト描画.
         * @param g グラフィックス
         * @param str 描画する文字列
         * @param x 描画座標x
         * @param y 描画座標y
         * @param active 選択状態
         * @param margin 背景余白
         * @param cursor カーソル表示
         * @param form フォーム
         * @param frame フレーム値
         * @return 描画領域 [left, top, width, height]
         */
        public int[] DrawCommand(Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor, FormBase form, int frame){
            return DrawCommand(g, str, x, y, anchor, active, margin, cursor, form, frame, COLOR_COMMAND_TEXT);
        }

        /**
         * コマンドテキスト描画.
         * @param g グラフィックス
         * @param str 描画する文字列
         * @param x 描画座標x
         * @param y 描画座標y
         * @param active 選択状態
         * @param margin 背景余白
         * @param cursor カーソル表示
         * @param form フォーム
         * @param frame フレーム値
         * @param selectTextColor 選択時の色指定
         * @return 描画領域 [left, top, width, height]
         */
        public int[] DrawCommand(Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor, FormBase form, int frame, int selectTextColor){
            Font font = g.GetFont(null);
            int width = font.StringWidth(str);
            int height = font.GetHeight();
            int[] pos = Graphics.GetAnchorPosition(x, y, width, height, anchor);
            int tc = g.GetColor();
            // The highlight is drawn only when the form is on top. The returned rectangle includes
            // the margin either way.
            if(active && IsTopForm(form)){
                g.SetColor(COLOR_COMMAND_BG);
                g.FillRect(pos[0] - margin, pos[1] - 1, width + margin * 2, height + 2);
                // g's colour stays at the text colour after this method returns.
                if(tc != Graphics.GetColorOfRGB(128,128,128)){ // ＃80808080=半透明(グレーの矢印時)対応のため.
                    tc = selectTextColor;
                }
            }
            g.SetColor(tc);
            g.DrawString(str, pos[0], pos[1]);
            if(cursor && IsTopForm(form)){
                // frame % max loops the cursor animation. frame must not be negative, or the index
                // goes below 0.
                this.resCom_.DrawSeb(g, pos[0] + width + margin + 7, pos[1] + 6, 1, frame % this.resCom_.seb[1].GetMaxFrame());
            }
            drawCommand_tmp[0] = pos[0] - margin;
            drawCommand_tmp[1] = pos[1] - 1;
            drawCommand_tmp[2] = width + margin * 2;
            drawCommand_tmp[3] = height + 2;
            // This is a shared buffer, overwritten by the next DrawCommand call, so copy it if it
            // must be kept.
            return drawCommand_tmp;
        }

        /**
         * コマンドテキスト描画.
         * @param g グラフィックス
         * @param str 描画する文字列
         * @param x 描画座標x
         * @param y 描画座標y
         * @param w テキスト領域の幅
         * @param anchor Graphics.DrawStringのアンカー値
         * @param active 選択状態
         * @param cursor カーソル表示
         * @param form フォーム
         * @param frame フレーム値
         * @return 描画領域 [left, top, width, height]
         */
        public int[] DrawCommand(Graphics g, string str, int x, int y, int w, int anchor, bool active, bool cursor, FormBase form, int frame){
            Font font = g.GetFont(null);
            int height = font.GetHeight();
            int tx = x, ty = y;
            // Anchor bit 2 moves the text origin to the middle of w, and bit 4 to its right end.
            // Bits 32 and 64 do the same vertically with the font height.
            if((anchor & 2) != 0){
                tx += w / 2;
            }else if((anchor & 4) != 0){
                tx += w;
            }
            if((anchor & 32) != 0){
                ty += height / 2;
            }else if((anchor & 64) != 0){
                ty += height;
            }
            int tc = g.GetColor();
            // In this overload the highlight depends on active alone. Only the cursor checks
            // IsTopForm.
            if(active){
                g.SetColor(COLOR_COMMAND_BG);
                g.FillRect(x, y - 1, w, height + 2);
                if(tc != Graphics.GetColorOfRGB(128,128,128)){ // ＃80808080=半透明(グレーの矢印時)対応のため.
                    tc = COLOR_COMMAND_TEXT;
                }
            }
            g.SetColor(tc);
            g.DrawString(str, tx, ty, anchor);
            if(cursor && IsTopForm(form)){
                int curx = x + w + 7;
                int num = 1;
                // If a right-side cursor would sit left of x 120, the cursor moves to the left of
                // the box and uses sprite set 2.
                if(curx < 120){
                    curx = x - 7;
                    num = 2;
                }
                this.resCom_.DrawSeb(g, curx, y + 6, num, frame % this.resCom_.seb[num].GetMaxFrame());
            }
            drawCommand_tmp[0] = x;
            drawCommand_tmp[1] = ty - 1;
            drawCommand_tmp[2] = w;
            drawCommand_tmp[3] = height + 2;
            return drawCommand_tmp;
        }
        
        /**
         * 汎用選択テキスト描画.
         * @param g グラフィックス
         * @param str 描画する文字列
         * @param x 描画座標x
         * @param y 描画座標y
         * @param active 選択状態
         * @param margin 背景余白
         * @param cursor カーソル表示
         * @param form フォーム
         * @param frame フレーム値
         * @return 描画領域 [left, top, width, height]
         */
        public int[] DrawSelect(Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor, FormBase form, int frame){
            return DrawSelect(g, str, x, y, anchor, active, margin, cursor, form, frame, COLOR_SELECT_TEXT);
        }

        /**
         * 汎用選択テキスト描画.
         * @param g グラフィックス
         * @param str 描画する文字列
         * @param x 描画座標x
         * @param y 描画座標y
         * @param active 選択状態
         * @param margin 背景余白
         * @param cursor カーソル表示
         * @param form フォーム
         * @param frame フレーム値
         * @param selectTextColor 選択時の色指定
         * @return 描画領域 [left, top, width, height]
         */
        public int[] DrawSelect(Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor, FormBase form, int frame, int selectTextColor){
            Font font = g.GetFont(null);
            int width = font.StringWidth(str);
            int height = font.GetHeight();
            int[] pos = Graphics.GetAnchorPosition(x, y, width, height, anchor);
            int tc = g.GetColor();
            if(active && IsTopForm(form)){
                g.SetColor(COLOR_SELECT_BG);
                g.FillRect(pos[0] - margin, pos[1] - 1, width + margin * 2, height + 2);
                if(tc != Graphics.GetColorOfRGB(128,128,128)){ // ＃80808080=半透明(グレーの矢印時)対応のため.
                    tc = selectTextColor;
                }
            }
            g.SetColor(tc);
            g.DrawString(str, pos[0], pos[1]);
            if(cursor && IsTopForm(form)){
                this.resCom_.DrawSeb(g, pos[0] + width + margin + 7, pos[1] + 6, 1, frame % this.resCom_.seb[1].GetMaxFrame());
            }
            drawSelect_tmp[0] = pos[0] - margin;
            drawSelect_tmp[1] = pos[1] - 1;
            drawSelect_tmp[2] = width + margin * 2;
            drawSelect_tmp[3] = height + 2;
            return drawSelect_tmp;
        }

        /**
         * 汎用選択テキスト描画.
         * @param g グラフィックス
         * @param str 描画する文字列
         * @param x 描画座標x
         * @param y 描画座標y
         * @param w テキスト領域の幅
         * @param anchor Graphics.DrawStringのアンカー値
         * @param active 選択状態
         * @param cursor カーソル表示
         * @param form フォーム
         * @param frame フレーム値
         * @return 描画領域 [left, top, width, height]
         */
        public int[] DrawSelect(Graphics g, string str, int x, int y, int w, int anchor, bool active, bool cursor, FormBase form, int frame){
            Font font = g.GetFont(null);
            int height = font.GetHeight();
            int tx = x, ty = y;
            if((anchor & 2) != 0){
                tx += w / 2;
            }else if((anchor & 4) != 0){
                tx += w;
            }
            if((anchor & 32) != 0){
                ty += height / 2;
            }else if((anchor & 64) != 0){
                ty += height;
            }
            int tc = g.GetColor();
            if(active){
                g.SetColor(COLOR_SELECT_BG);
                g.FillRect(x, y - 1, w, height + 2);
                if(tc != Graphics.GetColorOfRGB(128,128,128)){ // ＃80808080=半透明(グレーの矢印時)対応のため.
                    tc = COLOR_SELECT_TEXT;
                }
            }
            g.SetColor(tc);
            // DrawText gets the box width, unlike DrawCommand, which draws at a single anchor
            // point.
            g.DrawText(str, x, ty, w, anchor);
            if(cursor && IsTopForm(form)){
                this.resCom_.DrawSeb(g, x + w + 7, y + 6, 1, frame % this.resCom_.seb[1].GetMaxFrame());
            }
            drawSelect_tmp[0] = x;
            drawSelect_tmp[1] = ty - 1;
            drawSelect_tmp[2] = w;
            drawSelect_tmp[3] = height + 2;
            return drawSelect_tmp;
        }

        // リザルトの増分の加算
        public void AddReport(int type, int index, int add)
        {
                // The increment is applied to every report set. Each set must have a [type][index]
                // entry.
                for (int i = 0; i < recordReports_.Length; i++)
                {
                    recordReports_ [i] [type] [index] += add;
                }
        }
        
        /**
         * バブルソート.
         * @param list 数値配列
         */
        public static void Sort(int[] list){
            // Sorts ascending in place. Empty and single-element arrays are left unchanged.
            for(int j = 0; j < list.Length - 1; ++j){
                for(int k = list.Length - 1; k > j; --k){
                    if(list[k - 1] > list[k]){
                        int tmp = list[k];
                        list[k] = list[k - 1];
                        list[k - 1] = tmp;
                    }
                }
            }
        }
        
        /**
         * 現在の時間から夜間かどうかを判定する.
         * @return Trueは夜
         */
        public bool CheckNightTime(){
            return CheckNightTime(GetTime());
        }
        
        /**
         * 引数の時間から夜間かどうかを判定する.
         * @return Trueは夜
         */
        public bool CheckNightTime(int time){
            return false;
        }
        
        /**
         * 指定された多角形に点が含まれるかどうかを判定する.
         * @param x ポジションx
         * @param y ポジションy
         * @param aPoint 多角形データ
         * @return true 含まれている
         */
        internal bool CheckPointInPolygon(int x, int y, int[][] aPoint){
            // Signed crossing count (winding) of a ray from the point toward +x. The result is
            // non-zero when inside. aPoint needs at least one vertex, and each vertex is {x, y}.
            // Example: square (0,0),(10,0),(10,10),(0,10) with point (5,5): only the edge at x =
            // 10 adds 1, so the point is inside.
            int i, a = 0;
            int[] tmpVertex = aPoint[0];
            bool bCheckX1 = (x <= tmpVertex[0]), bCheckY1 = (y <= tmpVertex[1]), bCheckX2;
            for(i = 1; i < aPoint.Length + 1; ++i){
                // i % Length wraps the last step back to vertex 0, closing the polygon.
                tmpVertex = aPoint[i % aPoint.Length];
                bCheckX2 = (x <= tmpVertex[0]);
                bool bCheckY2 = (y <= tmpVertex[1]);
                // Only edges that straddle y count. Because the two vertex y values then differ,
                // the divisor below is never zero.
                if(bCheckY1 != bCheckY2){
                    // Both ends are on the same side in x, so the edge counts only if it lies at
                    // or right of the point.
                    if(bCheckX1 == bCheckX2){
                        if(bCheckX1){
                            a += bCheckY1 ? -1 : 1;
                        }
                    }else{
                        // Integer math truncates the crossing x. The <= tests make points on an
                        // edge or vertex lean toward inside.
                        if(x <= (aPoint[i - 1][0] + (tmpVertex[0] - aPoint[i - 1][0]) *
                            (y - aPoint[i - 1][1]) / (tmpVertex[1] - aPoint[i - 1][1]))){
                            a += bCheckY1 ? -1 : 1;
                        }
                    }
                }
                bCheckX1 = bCheckX2;
                bCheckY1 = bCheckY2;
            }
            return (0 != a);
        }

        
        /**
         * 汎用吹き出しWindow描画.
         * @param g グラフィックス
         * @param x 描画位置X
         * @param y 描画位置Y
         * @param width 描画幅
         * @param tail しっぽの有無
         * @return 描画矩形領域[left,top,with,height]
         */
        public int[] DrawFukidashiWindow(Graphics g, float x, float y, int width){
            return DrawFukidashiWindow(g, x, y, width, true); // v1.2.0.1AM- [コンボ数削除][汎用吹き出し] しっぽを表示する.
        }
        
        /**
         * 汎用吹き出しWindow描画.
         * @param g グラフィックス
         * @param x 描画位置X
         * @param y 描画位置Y
         * @param width 描画幅
         * @param tail しっぽの有無
         * @return 描画矩形領域[left,top,with,height]
         */
        public int[] DrawFukidashiWindow(Graphics g, float x, float y, int width, bool tail){
            return DrawFukidashiWindow(g, x, y, width, tail, 0, 0);
        }
        
        /**
         * 汎用吹き出しWindow描画.
         * @param g グラフィックス
         * @param x 描画位置X
         * @param y 描画位置Y
         * @param width 描画幅
         * @param tail しっぽの有無
         * @param vx 表示領域：X
         * @param vw 表示領域：幅
         * @return 描画矩形領域[left,top,with,height]
         */
        public int[] DrawFukidashiWindow(Graphics g, float x, float y, int width, bool tail, float vx, int vw){
            // The tail defaults to the unclamped x. When the body is pushed away from a screen
            // edge, the tail still points at the original spot.
            return DrawFukidashiWindow(g, x, y, width, tail, vx, vw, x);
        }
        
        /**
         * 汎用吹き出しWindow描画.
         * @param g グラフィックス
         * @param x 描画位置X
         * @param y 描画位置Y
         * @param width 描画幅
         * @param tail しっぽの有無
         * @param vx 表示領域：X
         * @param vw 表示領域：幅
         * @param fukiX 吹き出しの吹き出し口座標
         * @return 描画矩形領域[left,top,with,height]
         */
        public int[] DrawFukidashiWindow(Graphics g, float x, float y, int width, bool tail, float vx, int vw, float fukiX)
        {
            // With a local matrix, x and y become the translation, so drawing below is relative to
            // 0,0. The matching PopMatrix is at the end.
            if(g.CheckLocalMatrix()){
                g.PushMatrix(Matrix.Translate(x, y));
                fukiX -= x;
                x = y = 0;
            }
            
            // The body width is rounded up to even, then widened by 4: width 31 gives 36.
            int tw = width;
            tw += width % 2;
            tw += 4;
            // 画面端クランプ処理.
            if(vw != 0){
                vx += 6;
                vw -= 12;
                if(x - tw / 2 < vx){
                    x = vx + tw / 2;
                }
                if(x + tw / 2 > vx + vw){
                    x = vx + vw - tw / 2;
                }
            }
            
            // 描画矩形領域結果.
            int[] result = drawFukidashiWindow_result;
            result[0] = (int) (x - tw / 2);
            result[1] = (int) (y - 15);
            result[2] = tw;
            result[3] = 12;

            this.resCom_.DrawSeb(g, x - tw / 2, y, 3, 0);
            this.resCom_.DrawSeb(g, x + tw / 2, y, 3, 1);
            int[] buttonDecosPos = this.resCom_.seb[3].GetSprite(2, 0);
            // The middle strip is tiled in pieces of the sprite's width, with the last piece
            // trimmed. Example: tw 36 with 16 px pieces draws 16, 16 and 4.
            for(int i = 0; i < tw;){
                int numImgX = buttonDecosPos[4];
                if(i + numImgX > tw){
                    numImgX = tw - i;
                }
                g.DrawImage(this.resCom_.img[buttonDecosPos[1]], x-tw/2+i+buttonDecosPos[6], y+buttonDecosPos[7], buttonDecosPos[2], buttonDecosPos[3], numImgX, (int)buttonDecosPos[5]);
                i += numImgX;
            }
            if(tail){
                this.resCom_.DrawSeb(g, fukiX, y, 3, 3);
            }
            
            if(g.CheckLocalMatrix()){
                g.PopMatrix();
            }
            return result;
        }
        
        /// <summary>
        /// 吹き出しWindow２描画.
        /// </summary>
        /// <param name="g">グラフィックス</param>
        /// <param name="x">描画位置X</param>
        /// <param name="y">描画位置Y</param>
        /// <param name="width">描画幅</param>
        public void DrawFukidashiWindow2(Graphics g, int x, int y, int width, bool tail, int fukiX, string str, bool warn){
            DrawFukidashiWindow2(g, x, y, width, tail, fukiX);
            // The text is drawn twice. This first pass, one pixel lower in a light colour, sits
            // under the second as a shadow.
            g.SetColor(Graphics.GetColorOfRGB(208, 214, 192));
            g.DrawString(str, x + width / 2, y - 15 + 1, 2);
            // Warn selects the red-toned text, otherwise green.
            if(warn){
                g.SetColor(Graphics.GetColorOfRGB(225, 55, 75));
            }else{
                g.SetColor(Graphics.GetColorOfRGB(55, 164, 75));
            }
            g.DrawString(str, x + width / 2, y - 15, 2);
        }

        
        /**
         * 吹き出しWindow２描画.
         * @param g グラフィックス
         * @param x 描画位置X
         * @param y 描画位置Y
         * @param width 描画幅
         */
        public void DrawFukidashiWindow2(Graphics g, int x, int y, int width, bool tail, int fukiX){
            // Unlike DrawFukidashiWindow, x here is the left edge and the width is used as given,
            // without rounding or padding.
            int tw = width;
            // 描画.
            this.resCom_.DrawSeb(g, x, y, 3, 0);
            this.resCom_.DrawSeb(g, x + tw, y, 3, 1);
            int[] buttonDecosPos = this.resCom_.seb[3].GetSprite(2, 0);
            for(int i = 0; i < tw;){
                int numImgX = buttonDecosPos[4];
                if(i + numImgX > tw){
                    numImgX = tw - i;
                }
                g.DrawImage(this.resCom_.img[buttonDecosPos[1]], x+i+buttonDecosPos[6], y+buttonDecosPos[7], buttonDecosPos[2], buttonDecosPos[3], numImgX, (int)buttonDecosPos[5]);
                i += numImgX;
            }
            if(tail){
                this.resCom_.DrawSeb(g, fukiX, y, 3, 3);
            }
        }
        
        /// <summary>
        /// ビルボード吹き出しのY座標補正値.
        /// </summary>
        /// <returns>Y座標補正値</returns>
        /// <param name="y">Y位置</param>
        /// <param name="fukidashiId">吹き出しID</param>
        /// <param name="time">時間</param>
        public float GetFukidashiY(float y, int fukidashiId, int time){
            // Ids past the table leave y unchanged; a negative id would throw. FUKIDASHIPARAM must
            // have at least as many rows as FUKIDASHITEXT.
            if(fukidashiId >= FUKIDASHITEXT.Length){
                return y;
            }
            int fukiType = FUKIDASHIPARAM[fukidashiId][FUKIDASHIPARAM_TYPE];
            float tmpy = y;
            if(fukiType == 1){ // 上下.
                if(time < 16){
                    // time / 4 % 2 alternates 0 and 1 every 4 ticks: 0–3 gives 0 and 4–7 gives 1.
                    // After tick 16 the bubble stays still.
                    tmpy = y - time / 4 % 2;
                }
            }else if(fukiType == 2){ // 上上下下.
                tmpy = y - Graph.Easing(0, 3, 3, time, 0);
            }else if(fukiType == 3){ // 下下上上.
                tmpy = y + Graph.Easing(0, 3, 3, time, 0);
            }else if(fukiType == 4){ // 左右.
                // The same 4-tick bob as type 1, but with no time limit.
                tmpy = y - time / 4 % 2;
            }
            return tmpy;
        }
        
        /**
         * ビルボード用吹き出し描画.
         * @param g Graphics
         * @param x 位置X
         * @param y 位置Y
         * @param fukidashiId 吹き出しID
         * @param time 経過時間
         */
        public void DrawFukidashi(Graphics g, float x, float y, int fukidashiId, int time){
            DrawFukidashi(g, x, y, fukidashiId, time, false);
        }
        
        /// <summary>
        /// ビルボード用吹き出し描画.
        /// </summary>
        /// <param name="g">Graphics</param>
        /// <param name="x">名前deコードした座標X</param>
        /// <param name="y">名前deコードした座標Y</param>
        /// <param name="fukidashiId">吹き出しID</param>
        /// <param name="time">経過時間</param>
        /// <param name="clamp">画面端クランプ</param>
        public void DrawFukidashi(Graphics g, float x, float y, int fukidashiId, int time, bool clamp){
            if(fukidashiId >= FUKIDASHITEXT.Length){
                return;
            }
            
            // 吹き出しのパラメータを取得する.
            int fukiType = FUKIDASHIPARAM[fukidashiId][FUKIDASHIPARAM_TYPE];
            
            float tmpy = GetFukidashiY(y, fukidashiId, time);
            
            // Debug mode draws the sprite 20 px above, in addition to the normal bubble.
            if(debugFuki){
                DrawFukidashiImage(g, x, tmpy - 20, fukidashiId, time, clamp);
            }
            string fukiTextKey = FUKIDASHITEXT[fukidashiId];
            // A null text entry means the bubble is a sprite from set 4. Otherwise the entry is a
            // language key for a text balloon.
            if(fukiTextKey == null){
                DrawFukidashiImage(g, x, tmpy, fukidashiId, time, clamp);
            }else{
                string tmp = Language.LT(fukiTextKey, "").Trim();
                Balloon balloon = new Balloon(tmp, -15972869);
                // Warn 1 gives red text, warn 2 blue, and 0 keeps the balloon's default colour.
                if(FUKIDASHIPARAM[fukidashiId][FUKIDASHIPARAM_WARN] == 1){
                    balloon.TextColor = kairo.unity.ui.Graphics.GetColorOfRGB(225, 55, 75);
                }else if(FUKIDASHIPARAM[fukidashiId][FUKIDASHIPARAM_WARN] == 2){
                    balloon.TextColor = kairo.unity.ui.Graphics.GetColorOfRGB(55, 75, 255);
                }
                balloon.Draw(g, x, tmpy);
            }
        }
        
        /// <summary>
        /// ビルボード用吹き出し描画.
        /// </summary>
        /// <param name="g">Graphics</param>
        /// <param name="x">名前deコードした座標X</param>
        /// <param name="y">名前deコードした座標Y</param>
        /// <param name="fukidashiId">吹き出しID</param>
        /// <param name="time">経過時間</param>
        public void DrawFukidashiImage(Graphics g, float x, float y, int fukidashiId, int time, bool clamp){
            // Clamping uses the sprite's bounding rect against a 0–240 area on both axes. Example:
            // rect x offset -20 with x 5 moves x to 20.
            if(clamp){ // 吹き出し画像の矩形サイズ分で補正する.
                short[] rect = this.resCom_.seb[4].GetBoundingRect(fukidashiId);
                if(x + rect[0] < 0){
                    x = 0 - rect[0];
                }
                if(x + rect[0] + rect[2] > 240){
                    x = 240 - (rect[0] + rect[2]);
                }
                if(y + rect[1] < 0){
                    y = 0 - rect[1];
                }
                if(y + rect[1] + rect[3] > 240){
                    y = 240 - (rect[1] + rect[3]);
                }
            }
            this.resCom_.DrawSeb(g, x, y, 4, fukidashiId);
        }
        
        /// <summary>
        /// 吹き出しの表示優先度比較
        /// </summary>
        /// <returns><c>true</c>表示. <c>false</c>非表示.</returns>
        /// <param name="src">比較元</param>
        /// <param name="dest">比較先</param>
        public bool CheckFukidashiPriority(int src, int dest){
            // Only priority -1 ranks lower, so this is false only when src is -1 and dest is not.
            return GetFukidashiPriority(src) >= GetFukidashiPriority(dest);
        }
        
        
        /// <summary>
        /// 吹き出し優先度取得.
        /// </summary>
        /// <returns>優先度</returns>
        ///<param name="fukidashi">Fukidashi.</param>
        public int GetFukidashiPriority(int fukidashi){
            if(fukidashi == -1){
                return -1;
            }
            return 0;
        }
        
        /**
         * 汎用吹き出し描画.
         * @param g Graphics
         * @param msg メッセージ
         */
        public void DrawVariableFukidashi(Graphics g, int x, int y, int left, int right, string msg){
            if(debugFuki){
                DrawVariableFukidashiImage(g, x, y - 24, left, right, msg);
            }
            Balloon balloon = new Balloon(msg, -15972869);
            balloon.TextColor = Graphics.GetColorOfRGB(34, 78, 87);
            balloon.Draw(g, x, y);
        }
        
        /// <summary>
        /// Variable吹き出し画像.
        /// </summary>
        /// <param name="g">グラフィックス.</param>
        /// <param name="x">矢印の先端.</param>
        /// <param name="y">Y座標.</param>
        /// <param name="left">左座標.</param>
        /// <param name="right">右座標.</param>
        /// <param name="msg">表示テキスト.</param>
        public void DrawVariableFukidashiImage(Graphics g, int x, int y, int left, int right, string msg){ // v1.2.0.1AM+ [汎用吹き出し]
            // x is the tail tip, and the body spans left to right between the end caps. The text
            // is centred over the body with the same shadow pass as DrawFukidashiWindow2.
            this.resCom_.DrawSeb(g, left, y, 3, 0);
            this.resCom_.DrawSeb(g, right, y, 3, 1);
            int[] buttonDecosPos = this.resCom_.seb[3].GetSprite(2, 0);
            int w = right - left;
            for(int i = 0; i < w;){
                int numImgX = buttonDecosPos[4];
                if(i + numImgX > w){
                    numImgX = w - i;
                }
                g.DrawImage(this.resCom_.img[buttonDecosPos[1]], left+i, y+buttonDecosPos[7], buttonDecosPos[2], buttonDecosPos[3], numImgX, (int)buttonDecosPos[5]);
                i += numImgX;
            }
            this.resCom_.DrawSeb(g, x, y, 3, 3);
            g.SetColor(208, 214, 192);
            g.DrawString(msg, left + (right - left) / 2, y - 15 + 1, 2);
            g.SetColor(34, 78, 87);
            g.DrawString(msg, left + (right - left) / 2, y - 15, 2);
        }
        
        /**
         * 均等領域取得.
         * @param left 左座標
         * @param right 右座標
         * @param padding 領域の余白
         * @param index 取得する領域の均等配置位置
         * @param max 均等配置の総数
         */
        public int[] GetEvenlyDivisionArea(int left, int right, int padding, int index, int max){
            index = ClampMax(index, max - 1); // オーバーフロー対策.
            // A single area spans the whole range, and padding is ignored.
            if(max == 1){
                this.getEvenlyDivisionArea_tmp_[0] = left;
                this.getEvenlyDivisionArea_tmp_[1] = right;
            }else{
                // Padding sits only between areas. Example: left 0, right 100, padding 10, max 3:
                // width (100 - 20) / 3 = 26.67, and index 1 gives [36, 63] with center 49.
                float areaWidth = (right - left - (padding * (max - 1))) / (float) max;
                // The 0.1 absorbs float error, so a boundary that is mathematically whole does not
                // truncate one pixel low.
                this.getEvenlyDivisionArea_tmp_[0] = left + (int) ((index * (areaWidth + padding)) + 0.1f);
                this.getEvenlyDivisionArea_tmp_[1] = left + (int) ((index * (areaWidth + padding)) + areaWidth + 0.1f);
            }
            this.getEvenlyDivisionArea_tmp_[2] = this.getEvenlyDivisionArea_tmp_[0] + (this.getEvenlyDivisionArea_tmp_[1] - this.getEvenlyDivisionArea_tmp_[0]) / 2;
            // This is a shared buffer: [left, right, center]. It is overwritten by the next call,
            // so copy it if it must be kept.
            return this.getEvenlyDivisionArea_tmp_;
        }
        
        /**
         * バブルソート(数値配列).
         * @param list 数値配列
         */
        public void BubbleSort(int[] list){
            for(int j = 0; j < list.Length - 1; ++j){
                for(int k = list.Length - 1; k > j; --k){
                    // The mirror of Sort: this sorts descending.
                    if(list[k - 1] < list[k]){
                        int tmp = list[k];
                        list[k] = list[k - 1];
                        list[k - 1] = tmp;
                    }
                }
            }
        }
        
        /**
         * Zオーダ描画、全表示オブジェクト登録情報のクリア.
         */
        public void ClearZSortObjects(){
            // Clears Z lists 0 to 4, so gameObjectSize_, gameObjects_ and gameObjectArguments_
            // need at least 5 entries.
            for(int zlist = 0; zlist < 5; ++zlist){
                this.ClearZSortObjects(zlist);
            }
        }
        
        /**
         * Zオーダ画像、登録情報のクリア.
         * 各ZリストのゲームオブジェクトをZ座標値で並び変えるために使われる一時配列を初期化する.
         * @param listId Zリスト
         */
        public void ClearZSortObjects(int listId){
            // Only the count is reset. The row arrays stay allocated for reuse by
            // InsertGameObject.
            this.gameObjectSize_[listId] = 0;
            zext.ZExtension.Clear(listId);
            if(null == this.gameObjectArguments_[listId]){
                this.gameObjectArguments_[listId] = new FastVector();
            }
            for(int i = 0; i < this.gameObjectArguments_[listId].Size(); ++i){
                this.gameObjectArguments_[listId].SetElementAt(null, i);
            }
            this.gameObjectArguments_[listId].RemoveAllElementsKeep();
        }
        
        /**
         * Zオーダ描画に表示オブジェクトを登録する.
         * @param zlist Zリスト
         * @param type 種別
         * @param id オブジェクトID
         * @param depth 表示優先度
         * @param seb RRM_SEBファイルID
         * @param frame セルフレームID
         * @param x 描画位置：X座標
         * @param y 描画位置：Y座標
         */
        public int InsertGameObject(int zlist, int type, int id, int depth, int seb, int frame, int x, int y){
            return this.InsertGameObject(zlist, type, id, depth, seb, frame, x, y, 0);
        }
        
        /**
         * Zオーダ描画に表示オブジェクトを登録する.
         * @param zlist Zリスト
         * @param type 種別
         * @param id オブジェクトID
         * @param depth 表示優先度
         * @param seb RRM_SEBファイルID
         * @param frame セルフレームID
         * @param x 描画位置：X座標
         * @param y 描画位置：Y座標
         * @param flag 反転フラグ
         */
        public int InsertGameObject(int zlist, int type, int id, int depth, int seb, int frame, int x, int y, int flag){
            return this.InsertGameObject(zlist, type, id, depth, seb, frame, x, y, flag, -1, 100, 100, 0);
        }
        
        /**
         * Zオーダ描画に表示オブジェクトを登録する.
         * @param zlist Zリスト
         * @param type 種別
         * @param id オブジェクトID
         * @param depth 表示優先度
         * @param seb RRM_SEBファイルID
         * @param frame セルフレームID
         * @param x 描画位置：X座標
         * @param y 描画位置：Y座標
         * @param flag 反転フラグ
         * @param layer 描画レイヤ
         */
        public int InsertGameObject(int zlist, int type, int id, int depth, int seb, int frame, int x, int y, int flag, int layer){
            return this.InsertGameObject(zlist, type, id, depth, seb, frame, x, y, flag, layer, 100, 100, 0);
        }
        
        /**
         * Zオーダ描画に表示オブジェクトを登録する.
         * @param zlist Zリスト
         * @param type 種別
         * @param id オブジェクトID
         * @param depth 表示優先度
         * @param seb RRM_SEBファイルID
         * @param frame セルフレームID
         * @param x 描画位置：X座標
         * @param y 描画位置：Y座標
         * @param flag 反転フラグ
         * @param layer 描画レイヤ
         * @param scale スケール値
         * @param rotate 回転値.
         */
        public int InsertGameObject(int zlist, int type, int id, int depth, int seb, int frame, int x, int y, int flag, int layer, int scaleX, int scaleY, float rotate){
            return this.InsertGameObject(zlist, type, id, depth, seb, frame, x, y, flag, layer, scaleX, scaleY, rotate, 0, 0);
        }
        
        /**
         * Zオーダ描画に表示オブジェクトを登録する.
         * @param zlist Zリスト
         * @param type 種別
         * @param id オブジェクトID
         * @param depth 表示優先度
         * @param seb RRM_SEBファイルID
         * @param frame セルフレームID
         * @param x 描画位置：X座標
         * @param y 描画位置：Y座標
         * @param flag 反転フラグ
         * @param layer 描画レイヤ
         * @param scale スケール値
         * @param rotate 回転値.
         * @param localX ローカル座標X.（セルのローカルではなく、表示オブジェクトとして親子関係を持たせる）
         * @param localY ローカル座標Y.（セルのローカルではなく、表示オブジェクトとして親子関係を持たせる）
         */
        public int InsertGameObject(int zlist, int type, int id, int depth, int seb, int frame, int x, int y, int flag, int layer, int scaleX, int scaleY, float rotate, int localX, int localY){
            return this.InsertGameObject(zlist, type, id, depth, seb, frame, x, y, flag, layer, scaleX, scaleY, rotate, localX, localY, 255, 0);
        }
        
        /**
         * Zオーダ描画に表示オブジェクトを登録する.
         * @param zlist Zリスト
         * @param type 種別
         * @param id オブジェクトID
         * @param depth 表示優先度
         * @param seb RRM_SEBファイルID
         * @param frame セルフレームID
         * @param x 描画位置：X座標
         * @param y 描画位置：Y座標
         * @param flag 反転フラグ
         * @param layer 描画レイヤ
         * @param scale スケール値
         * @param rotate 回転値.
         * @param localX ローカル座標X.（セルのローカルではなく、表示オブジェクトとして親子関係を持たせる）
         * @param localY ローカル座標Y.（セルのローカルではなく、表示オブジェクトとして親子関係を持たせる）
         * @param rotate 回転値.
         * @param alpha αブレンド.
         * @param blendColor αブレンド時にスプライトに加算する固定色[0-0xrrggbb].
         */
        public int InsertGameObject(int zlist, int type, int id, int depth, int seb, int frame, int x, int y, int flag, int layer, int scaleX, int scaleY, float rotate, int localX, int localY, int alpha, int blendColor = 0)
        {
            int[][] tmpZlist = this.gameObjects_[zlist];
            int size = this.gameObjectSize_[zlist];
            // When full, the list grows by 10 rows. The new rows are allocated up front, so later
            // frames reuse them without allocating.
            if(tmpZlist.Length <= size){
                int[][] temp = new int[tmpZlist.Length + 10][];
                for(int i = 0; i < tmpZlist.Length; ++i){
                    temp[i] = tmpZlist[i];
                }
                for(int i = tmpZlist.Length; i < temp.Length; ++i){
                    temp[i] = new int[16];
                }
                this.gameObjects_[zlist] = tmpZlist = temp;
            }
            // Rows are reused after a clear, so every field must be written here; stale values
            // would otherwise survive.
            int[] obj = tmpZlist[size];
            obj[0] = type;
            obj[1] = id;
            obj[2] = depth;
            obj[3] = seb;
            obj[4] = frame;
            obj[5] = x;
            obj[6] = y;
            obj[7] = flag;
            obj[8] = layer;
            // Rotation is kept in hundredths, truncated: 1.234 becomes 123.
            obj[9] = (int)(rotate * 100);
            obj[10]= scaleX;
            obj[11]= scaleY;
            obj[12] = localX;
            obj[13] = localY;
            obj[14] = alpha;
            obj[15] = blendColor;
            this.gameObjectSize_[zlist]++;
            // The returned slot index is only valid until Zsort reorders the list.
            return size;
        }

        
        /**
         * Zオーダ画像、Z座標値で並び変える.
         * @param zlist Zリスト
         */
        public void Zsort(int zlist){
            Zsort(zlist,0);
        }


        /**
         * Zオーダ画像、Z座標値で並び変える.
         * @param zlist Zリスト
         */
        public void Zsort(int zlist, int offsetDepth)
        {
            // An empty list returns early. This also keeps QuickSort from being called with j =
            // -1.
            if(gameObjectSize_[zlist] <= 0){
                return;
            }
            // The extension runs before the keys are built, so the keys read below reflect
            // whatever it leaves in the list. offsetDepth is used only here.
            if (zext.ZExtension.IsEnable()) {
                zext.ZExtension.Execute(zlist, offsetDepth);
                zext.ZHierarchy.Execute(zlist);
            }


            bool useQuickSort = true;
            if(useQuickSort){
                // gameObjectDepth_ is scratch shared by all Z lists. It only ever grows, and it is
                // refilled on each sort.
                if (gameObjectDepth_.Length < gameObjectSize_[zlist])
                    gameObjectDepth_ = new long[gameObjectSize_[zlist]];
                for(int i = 0; i < gameObjectSize_[zlist]; ++i){
                    // クイックソートの高速化のために, 下位7桁のみ使用し, 登録順を保持する.
                    gameObjectDepth_[i] = gameObjects_[zlist][i][2] * 1000L + i;
                }
                QuickSort(gameObjects_[zlist], 0, gameObjectSize_[zlist] - 1);
            }else{
                int[][] sortingList = gameObjects_ [zlist];
                int size = gameObjectSize_ [zlist];
                // バブルソート.
                for(int i = 0; i < size - 1; ++i){
                    for(int j = size - 1; j > i; --j){
                        if(sortingList[j][2] < sortingList[j-1][2]){
                            int[] tmpObj = sortingList[j];
                            sortingList[j] = sortingList[j-1];
                            sortingList[j-1] = tmpObj;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// In-place quicksort of a[i..j] by the keys in gameObjectDepth_. Rows and keys are swapped
        /// together, so both arrays stay aligned. Callers must pass i &lt;= j.
        /// </summary>
        private void QuickSort(int[][] a, int i, int j){
            if(i == j){
                return;
            }
            long key; // キーとなる値.
            int tI = i + 1;
            for(; tI <= j; ++tI){
                if(gameObjectDepth_[i] != gameObjectDepth_[tI]){
                    break;
                }
            }
            // Every key in the range is equal, so there is nothing to order.
            if(tI > j){
                return;
            }
            // The pivot is the larger of the first two distinct keys. At least one key is below it
            // and one is at or above it, so both halves below are non-empty and each recursive
            // call works on a smaller range.
            if(gameObjectDepth_[i] >= gameObjectDepth_[tI]){
                key = gameObjectDepth_[i];
            }else{
                key = gameObjectDepth_[tI];
            }
            int tI2 = i;
            int tJ = j;
            for(; tI2 <= tJ; ++tI2, --tJ){
                for(; tI2 <= j; ++tI2){
                    if(gameObjectDepth_[tI2] >= key) break;
                }
                for(; tJ >= i; --tJ){
                    if(gameObjectDepth_[tJ] < key) break;
                }
                if(tI2 > tJ){
                    break;
                }
                int[] temp = a[tI2];
                a[tI2] = a[tJ];
                a[tJ] = temp;
                // 比較用の配列も入れ替える.
                long temp2 = gameObjectDepth_[tI2];
                gameObjectDepth_[tI2] = gameObjectDepth_[tJ];
                gameObjectDepth_[tJ] = temp2;
            }
            // Everything before tI2 is now below the pivot and everything from tI2 on is at or
            // above it.
            tI = tI2;
            QuickSort(a, i, tI - 1);
            QuickSort(a, tI, j);
        }
        
        /**
         * Zオーダ描画.
         * @param g Graphics
         * @param zlist Zリスト
         */
        public void DrawZSortObjects(Graphics g, int zlist, bool useDepth = false){
            DrawZSortObjects(g, zlist, -1, useDepth);
        }
    }
}
