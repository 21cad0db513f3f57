/*
 * Draws the game's z-sorted object lists and supplies drawing, rectangle, rounding and random-pick
 * helpers for that drawing. DrawZSortObjects walks one list of packed int records. It filters each
 * record by type bit and by the current render mode. It pushes the record's own render mode,
 * transform, blend mode and depth, dispatches on the type to a resource manager or to a helper
 * such as DrawEffect or DrawNumImage, and pops the pushed state in a finally block. The rectangle
 * helpers return shared member arrays, so a caller must copy a result before the next call to the
 * same helper. The popup overloads all funnel into one method that packs its arguments into
 * popupScriptBuffer_.
 */
using System;
using kairo.unity.ui;

namespace main
{
    public partial class AppData : SaveRecorder
    {
        /// <summary>
        /// Draws the first gameObjectSize_[zlist] records of gameObjects_[zlist]. In each record p,
        /// p[0] is the type, p[1] is an index into a per-type list, p[2] is the depth, p[3] is a
        /// sprite or resource id, p[4] is a frame or counter, p[5] and p[6] are the position, p[7]
        /// holds flags, p[8] is a layer code (-1 for all layers), p[9] to p[13] are the transform,
        /// p[14] is a packed render mode and p[15] is a blend value.
        /// </summary>
        public void DrawZSortObjects(Graphics g, int zlist, int typeBits, bool useDepth = false)
        {
            game.Fighter fighter = null;
            // This is true for every render mode except operator 0 with source ratio 255. Shadow
            // records are skipped while it is true, so shadows are drawn only in that one mode.
            bool drawShadow = !((g.GetRenderModeOperator() == 0) && (g.GetRenderModeSrcRatio() == 255));

            int size = gameObjectSize_[zlist];
            int[][] this_gameObjects = gameObjects_[zlist];

            kairo.unity.graphics.MeshManager mm = g.GetMeshManager();

            for (int i = 0; i < size; i++) {
                int[] p = this_gameObjects[i];

                // Keeps a record only when bit p[0] of typeBits is set, for example type 11 needs
                // bit 2048. C# takes the shift count modulo 32, so types 33 and 34 test bits 1 and
                // 2.
                if (!kairo.unity.util.BitUtil.Check(typeBits, 1 << p[0])) {
                    continue;
                }

                bool shadow = kairo.unity.util.BitUtil.Check(p[7], 1);
                if (shadow && drawShadow)        continue;
                // Records with flag 2 are left out of a pass whose operator is 1 with a source
                // ratio below 255.
                if ((p[7] & 2) != 0 && g.GetRenderModeOperator() == 1 && g.GetRenderModeSrcRatio() < 255)
                {
                    continue;
                }

                // Whatever is pushed here is undone by the finally block, which pops when shadow
                // is set or p[14] is not 255.
                if (shadow) {
                    g.PushRenderMode(0, 96, 0);
                }
                else if (p[14] != 255) {
                    // p[14] packs a blend operator and an alpha as op * 1000 + a. The
                    // value 255 means no override.
                    int op = p[14] / 1000;
                    // For example, p[14] = 1128 gives op 1 and a = 128, which pushes mode (0, 128,
                    // 0).
                    int a = p[14] % 1000;
                    if (op == 0) {                                                  // 緩急半減
                        g.PushRenderMode(1, a, 255 - a);
                    }
                    else if (op == 1) {                                             // 緩減
                        g.PushRenderMode(0, a, 0);
                    }
                    else if (op == 2) {                                             // 急減
                        g.PushRenderMode(1, a, 255);
                    }
                }

                // These flags record which states were pushed, so that the finally block pops
                // exactly those, even when a draw throws.
                bool matrixUsed = false;
                bool bmodeUsed = false;
                try {
                    // A matrix is built only when the record is rotated, scaled away from 100
                    // percent, or offset. It applies a translate, then a scale, then a rotate,
                    // each about 0,0. For example, p[10] = 150 scales x by 1.5.
                    if (p[9] != 0 || p[10] != 100 || p[11] != 100 || p[12] != 0 || p[13] != 0) 
                    {
                        Matrix m = new Matrix();
                        m.PostTranslate(p[12], p[13]);
                        m.PostScale(p[10] / 100.0f, p[11] / 100.0f, 0, 0);
                        m.PostRotate(p[9] / 100.0f, 0, 0);
                        g.PushMatrix(m);

                        matrixUsed = true;
                    }

                    if (p[15] != 0) {
                        g.PushBlendMode(1, p[15]);
                        bmodeUsed = true;
                    }

                    // The depth is set on the shared mesh manager only when the caller asks for
                    // it. It is not reset afterwards.
                    if (useDepth) {
                        mm.SetDepth(p[2]);
                    }

                    // A type with no case draws nothing, but the state pushed above is still
                    // popped.
                    switch (p[0]) {
                    //  吹き出し
                    case 0:
                        DrawFukidashi(g, p[5], p[6], p[4], p[8]);
                        break;

                    //　ヒューマン
                    case 2:
                        DrawHuman(g, p[5], p[6], p[3], p[4], p[1], p[7], 0, p[8]);
                        break;

                    //	住人
                    case 5:
                        DrawResident(g, p[5], p[6], p[3], p[4], characters_[p[1]], p[8]);
                        break;

                    //	会社
                    case 3:
                        // This pattern repeats for each sprite-sheet type. With p[8] == -1, frame
                        // p[4] of sprite p[3] is drawn with layer -1. Otherwise GetLayerRange
                        // turns p[8] into an inclusive [first, last] pair, and each layer in that
                        // range is drawn in turn.
                        if (p[8] == -1) {
                            resGame_.seb[p[3]].DrawFrame(g, p[5], p[6], resGame_.img, p[4], -1);
                        }
                        else
                        {
                            int[] layerRange = GetLayerRange(p[8]);
                            for (int j = layerRange[0]; j <= layerRange[1]; j++) {
                                resGame_.seb[p[3]].DrawFrame(g, p[5], p[6], resGame_.img, p[4], j);
                            }
                        }
                        break;

                    //	共通
                    case 4:
                        if (p[8] == -1) {
                            // For the zh-CN language and sprite 124 only, a bold text string in
                            // font 8 replaces the sprite, and the font is popped straight after.
                            if (kairo.unity.util.Language.GetLanguageCode() == "zh-CN" && p[3] == 124)
                            {
                                g.PushFont(8);
                                g.SetColor(252, 224, 154);
                                g.DrawStringBold("失误", p[5], p[6], unchecked((int)0xFF800000));
                                g.PopFont();
                            }
                            else {
                                resCom_.seb[p[3]].DrawFrame(g, p[5], p[6], resCom_.img, p[4], -1);
                            }
                        }
                    else
                        {
                            int[] layerRange = GetLayerRange(p[8]);
                            for (int j = layerRange[0]; j <= layerRange[1]; j++) {
                                resCom_.seb[p[3]].DrawFrame(g, p[5], p[6], resCom_.img, p[4], j);
                            }
                        }
                        break;

                        // バトル
                    case 6:
                        if (p[8] == -1) {
                            resBattle_.seb[p[3]].DrawFrame(g, p[5], p[6], resBattle_.img, p[4], -1);
                        }
                    else {
                            int[] layerRange = GetLayerRange(p[8]);
                            for (int j = layerRange[0]; j <= layerRange[1]; j++) {
                                resBattle_.seb[p[3]].DrawFrame(g, p[5], p[6], resBattle_.img, p[4], j);
                            }
                        }
                        break;

                        // フィールド
                    case 7:
                        if (p[8] == -1) {
                            resField_.seb[p[3]].DrawFrame(g, p[5], p[6], resField_.img, p[4], -1);
                        }
                    else {
                            int[] layerRange = GetLayerRange(p[8]);
                            for (int j = layerRange[0]; j <= layerRange[1]; j++) {
                                resField_.seb[p[3]].DrawFrame(g, p[5], p[6], resField_.img, p[4], j);
                            }
                        }
                        break;

                        // 滑走路
                    case 9:
                        if (p[8] == -1) {
                            resRunway_.seb[p[3]].DrawFrame(g, p[5], p[6], resRunway_.img, p[4], -1);
                        }
                    else {
                            int[] layerRange = GetLayerRange(p[8]);
                            for (int j = layerRange[0]; j <= layerRange[1]; j++) {
                                resRunway_.seb[p[3]].DrawFrame(g, p[5], p[6], resRunway_.img, p[4], j);
                            }
                        }
                        break;

                        // ステージ
                    case 8:
                        if (p[8] == -1) {
                            resStage_.seb[p[3]].DrawFrame(g, p[5], p[6], resStage_.img, p[4], -1);
                        }
                    else {
                            int[] layerRange = GetLayerRange(p[8]);
                            for (int j = layerRange[0]; j <= layerRange[1]; j++) {
                                resStage_.seb[p[3]].DrawFrame(g, p[5], p[6], resStage_.img, p[4], j);
                            }
                        }
                        break;

                        // 機体
                    case 10:
                        if (p[8] == -1) {
                            resAirplane_.seb[p[3]].DrawFrame(g, p[5], p[6], resAirplane_.img, p[4], -1);
                        }
                        else {
                            int[] layerRange = GetLayerRange(p[8]);
                            for (int j = layerRange[0]; j <= layerRange[1]; j++) {
                                resAirplane_.seb[p[3]].DrawFrame(g, p[5], p[6], resAirplane_.img, p[4], j);
                            }
                        }
                        break;

                        // ファイター
                    case 11:
                        // p[1] indexes fighters_. The fighter is then drawn whole or over a layer
                        // range, in the same way as the sprite types.
                        fighter = (game.Fighter)fighters_.ElementAt(p[1]);
                        if (p[8] == -1) {
                            DrawFighter(g, p[5], p[6], fighter, p[4], false);
                        }
                        else {
                            int[] layerRange = GetLayerRange(p[8]);
                            DrawFighter(g, p[5], p[6], fighter, p[4], false, layerRange[0], layerRange[1]);
                        }
                        break;

                        // ファイターの影
                    case 12:
                        {
                            fighter = (game.Fighter)fighters_.ElementAt(p[1]);
                            // p[4] == -1 suppresses the shadow entirely. The shadow's mode takes
                            // its destination ratio from the fighter's height through
                            // GetShadowAlpha.
                            if (p[4] != -1) {
                                g.PushRenderMode(1, 0, 255 - game.Fighter.GetShadowAlpha((int)fighter.h_));
                                // When the airplane's render data names a shadow sprite, resCom_
                                // sprite 87 is drawn with that frame. Its x is centred on the
                                // render rect's middle and corrected by the coordinate offset,
                                // while y stays at p[6]. Otherwise the fighter itself is drawn
                                // with its shadow flag set.
                                if (fighter.airplane_ != null && fighter.airplane_.GetRenderData().shadow_[0] != -1) {
                                    int[] shadowSeb = fighter.airplane_.GetRenderData().shadow_;
                                    int[] offset = fighter.GetCoordOffset();
                                    int[] rect = fighter.GetRenderRect();
                                    resCom_.DrawSeb(g, p[5] + rect[0] + rect[2] / 2 - offset[0], p[6], 87, shadowSeb[0]);
                                }
                                else if (p[8] == -1) {
                                    DrawFighter(g, p[5], p[6], fighter, p[4], true);
                                }
                                else {
                                    int[] layerRange = GetLayerRange(p[8]);
                                    DrawFighter(g, p[5], p[6], fighter, p[4], true, layerRange[0], layerRange[1]);
                                }
                                g.PopRenderMode();
                            }
                        }
                        break;

                        // パーツ
                    case 13:
                        resParts_.DrawSeb(g, p[5], p[6], p[3], p[4]);
                        break;

                        // バレット
                    case 14:
                        resBullet_.DrawSeb(g, p[5], p[6], p[3], p[4]);
                        break;

                        // エンブレム
                    case 15:
                        {
                            // The emblem's arguments are packed bytes. p[3] = 0x0203 gives 2 and
                            // 3, and p[4] gives two low bytes. Bits 16 to 23 of p[4] are read as a
                            // surface number only when DebugForm.SURFACE_ENABLE is set, and 0 is
                            // used otherwise.
                            int sfcNum = form.DebugForm.SURFACE_ENABLE ? ((p[4] & 0xff0000) >> 16) : 0;

                            kairo.unity.ui.Image hImg = null;
                            hImg = GetEmblemImage(p[1], (p[3] & 0xff00) >> 8, (p[3] & 0x00ff), sfcNum, (p[4] & 0xff00) >> 8, (p[4] & 0x00ff));
                            if (hImg != null) {
                                int op = g.GetRenderModeOperator();
                                int srcRatio = g.GetRenderModeSrcRatio();
                                // When the current mode is plain (operator 0 at full ratio), the
                                // emblem is drawn through mode (1, 220, 35). The mode is read
                                // before the push, so the same test decides the pop.
                                if (op == 0 && srcRatio >= 255) {
                                    g.PushRenderMode(1, 220, 35);
                                }
                                g.DrawImage(hImg, p[5], p[6]);
                                if (op == 0 && srcRatio >= 255) {
                                    g.PopRenderMode();
                                }
                            }
                        }
                        break;

                        // エフェクト
                    case 16:
                        resEffect_.DrawSeb(g, p[5], p[6], p[3], p[4]);
                        break;

                        // 派遣エフェクト
                    case 17:
                        {
                            // p[3] packs the line's end point as two shorts. The alpha comes from
                            // Graph.Easing between 200 and 0, driven by p[4], and the destination
                            // ratio is its complement 255 - a.
                            short[] end = kairo.unity.util.BitUtil.Split(p[3]);

                            int a = (int)kairo.unity.graph.Graph.Easing(200, 0, 30, p[4], 60);
                            g.PushRenderMode(1, a, 255 - a);
                            g.SetColor(255, 255, 255);
                            g.DrawLine(p[5], p[6], end[0], end[1], 1);
                            g.PopRenderMode();
                        }
                        break;

                        // 抽選エフェクト
                    case 18:
                        {
                            // an is an eased base alpha plus 20 on odd counts. a1 eases over p[4]
                            // % 80 and is folded above 100, so 150 becomes 50 and the value rises
                            // then falls. Frames 0 and 1 are cross-faded: with an = 80 and a1 =
                            // 25, frame 0 gets alpha 20 and frame 1 gets 60.
                            int an = (int)kairo.unity.graph.Graph.Easing(0, 80, 40, p[4], -50) + (p[4] % 2 * 20);
                            int a1 = (int)kairo.unity.graph.Graph.Easing(0, 200, 80, p[4] % 80, 0);
                            if (a1 > 100)       a1 = 100 - (a1 - 100);
                            int a = (int)(an * a1 / 100);
                            g.PushRenderMode(1, a, 255 - (a * 75 / 100));
                            resCom_.DrawSeb(g, p[5], p[6], p[3], 0);
                            g.PopRenderMode();
                            a = (int)(an * (100 - a1) / 100);
                            g.PushRenderMode(1, a, 255 - (a * 75 / 100));
                            resCom_.DrawSeb(g, p[5], p[6], p[3], 1);
                            g.PopRenderMode();
                        }
                        break;

                        // 数値
                    case 21:
                        {
                            // The number sits in the upper 16 bits of p[3]. A low byte of 1
                            // selects the red variant, which adds a backing sprite one pixel
                            // higher and uses digit sheet 135 instead of 134.
                            int sec = (p[3] >> 16) & 0xffff;
                            bool red = (p[3] & 0xff) == 1;
                            if (red) {
                                resBattle_.DrawSebAnchor(g, p[5], p[6] - 1, 6, 0, 66);
                            }
                            DrawNumImage(g, red ? 135 : 134, sec, p[5], p[6], 0, 2);
                        }
                        break;

                        // カート
                    case 22:
                        // gameObjectArguments_[zlist] holds this list's objects, and p[1] indexes
                        // into it.
                        DrawCart(g, p[5], p[6], (game.Parts)gameObjectArguments_[zlist].ElementAt(p[1]), false);
                        break;

                        // パブ
                    case 23:
                        if (p[8] == -1) {
                            resPub_.seb[p[3]].DrawFrame(g, p[5], p[6], resPub_.img, p[4], -1);
                        }
                    else {
                            int[] layerRange = GetLayerRange(p[8]);
                            for (int j = layerRange[0]; j <= layerRange[1]; j++) {
                                resPub_.seb[p[3]].DrawFrame(g, p[5], p[6], resPub_.img, p[4], j);
                            }
                        }
                        break;

                        // ハンガー
                    case 25:
                        if (p[8] == -1) {
                            resHangar_.seb[p[3]].DrawFrame(g, p[5], p[6], resHangar_.img, p[4], -1);
                        }
                    else {
                            int[] layerRange = GetLayerRange(p[8]);
                            for (int j = layerRange[0]; j <= layerRange[1]; j++) {
                                resHangar_.seb[p[3]].DrawFrame(g, p[5], p[6], resHangar_.img, p[4], j);
                            }
                        }
                        break;

                        // エフェクト
                    case 24:
                        // p[1] indexes effectObjectBuffer_. When the effect lacks flag 1 and uses
                        // a sprite image (image_[0] == 1), the frame is capped at the sprite's
                        // last frame, so later counts hold on that frame.
                        game.Effect effect = (game.Effect)effectObjectBuffer_.ElementAt(p[1]);
                        if (effect.image_ != null) {
                            int frame = p[4];
                            if (!effect.Check(1) && effect.image_[0] == 1) {
                                frame = ClampMax(p[4], resEffect_.seb[effect.image_[1]].GetMaxFrame() - 1);
                            }
                            DrawEffect(g, effect.view_, p[5], p[6], effect, effect.image_, frame);
                        }
                        break;

                        // 作業進捗
                    case 26:
                        // p[1] packs the floor in its upper 16 bits and the room in its lower 16,
                        // and the lookup indexes floors_[room][floor].
                        int floor = (p[1] >> 16) & 0xffff;
                        int room = p[1] & 0xffff;
                        int progress100 = hangar_.floors_[room][floor].laboTask_.GetProgressRatio();
                        // Frame 0 of sprite 73 is the bar's frame. Frame 1, drawn one pixel inside
                        // it, is the fill, so 37 percent progress passes 370 of 1000.
                        resGame_.DrawSeb(g, p[5] - 40, p[6] - 8, 73, 0);
                        // The bar width scales the 0 to 100 percentage onto a range of
                        // 1000.
                        DrawSeb(g, p[5] - 40 + 1, p[6] - 8 + 1, resGame_.seb[73], resGame_.img, 1, progress100 * 1000 / 100, 1000);
                        // The remaining time is drawn to the right of the bar, at x + 19 and on
                        // the bar's top row.
                        DrawNumTime(g, (p[5] + 5 + 4 + 10), p[6] - 8, hangar_.floors_[room][floor].laboTask_.GetRemainingTime(), 4);
                        break;

                        // ハンガーシャッター
                    case 27:
                        {
                            // Following the DrawImage calls, the sprite array gives the image
                            // index, the source x and y, the width, the height, and the x and y
                            // offsets at [1] to [7]. top eases from 0 up to the sprite height as
                            // p[4] grows.
                            int[] spr = resHangar_.seb[p[3]].GetSprite(0, 0);
                            int top = (int)kairo.unity.graph.Graph.Easing(0, spr[5], 30, p[4], 0);
                            if (top > 0) {
                                // The first two source rows are drawn as a cap. Then the bottom
                                // top - 2 rows of the source are drawn from one pixel below the
                                // cap's origin, so the visible part grows as top grows.
                                g.DrawImage(resHangar_.img[spr[1]], p[5] + spr[6], p[6] + spr[7], spr[2], spr[3], spr[4], 2);
                                top -= 2;
                                if (top > 0) {
                                    g.DrawImage(resHangar_.img[spr[1]], p[5] + spr[6], p[6] + spr[7] + 1, spr[2], spr[3] + spr[5] - top, spr[4], top);
                                }
                            }
                            // 作業メッセージ
                            game.room.HangarFloor f = (game.room.HangarFloor)hangar_.SearchFloor(3, p[1]);
                            // The work message appears only for a floor with an active task (type_
                            // != -1), and only once p[4] reaches 32.
                            if (f != null && f.laboTask_.type_ != -1)
                            {
                                if (p[4] >= 32)
                                {
                                    DrawLaboMessage(g, p[5], p[6], f);
                                }
                            }
                        }
                        break;

                        // パーツ(カートから足場へ移動)
                    case 28:
                        {
                            // Inside a clip that starts 2 pixels above y, a half-transparent copy
                            // is drawn at the cart offset. After the clip is popped, the parts are
                            // drawn again, raised by p[4] pixels.
                            game.Parts parts = (game.Parts)gameObjectArguments_[zlist].ElementAt(p[1]);
                            data.PartsData per = parts.GetData();
                            g.ClipRect(0, p[6] - 2, 240, 240);
                            g.PushRenderMode(1, 0, 128);
                            DrawParts(g, p[5], p[6] + per.cartOffset_[1] + 1, parts, 66);
                            g.PopRenderMode();
                            g.PopClip();
                            DrawParts(g, p[5], p[6] + per.cartOffset_[1] - p[4], parts, 66);
                        }
                        break;

                        // フィールド画
                    case 29:
                        if (p[8] == -1) {
                            resMapChip_.seb[p[3]].DrawFrame(g, p[5], p[6], resMapChip_.img, p[4], -1);
                        }
                    else {
                            int[] layerRange = GetLayerRange(p[8]);
                            for (int j = layerRange[0]; j <= layerRange[1]; j++) {
                                resMapChip_.seb[p[3]].DrawFrame(g, p[5], p[6], resMapChip_.img, p[4], j);
                            }
                        }
                        break;

                        // 前後に文字の付く数値
                    case 30:
                        // p[1] packs two shorts that are used as single header and footer
                        // characters. DrawNumImage maps each character to frame ch - '0', and p[8]
                        // serves as the anchor here.
                        short[] xy = kairo.unity.util.BitUtil.Split(p[1]);
                        DrawNumImage(g, p[3], "" + (char)xy[0], p[4], "" + (char)xy[1], p[5], p[6], 0, p[8]);
                        break;

                        // パーツアイコン
                    case 31:
                        DrawIcon(g, p[5], p[6], partsData_[p[1]], false, p[4], null);
                        break;

                        // ゲージ
                    case 32:
                        // The gauge is 10 by 2 pixels, centred on x, inside three nested border
                        // rectangles. The fill width is p[4] percent of 10 with integer division,
                        // so 55 gives 5 pixels.
                        int gageMaxLen = 10;
                        int gageHei = 2;
                        int gageLeft = p[5] - gageMaxLen / 2;
                        int gageTop = p[6];
                        g.SetColor(0, 22, 41);
                        g.FillRect(gageLeft - 3, gageTop - 3, gageMaxLen + 6, gageHei + 6);
                        g.SetColor(255, 255, 255);
                        g.FillRect(gageLeft - 2, gageTop - 2, gageMaxLen + 4, gageHei + 4);
                        g.SetColor(35, 94, 146);
                        g.FillRect(gageLeft - 1, gageTop - 1, gageMaxLen + 2, gageHei + 2);
                        gageMaxLen = (p[4] * gageMaxLen) / 100;
                        g.SetColor(154, 255, 17);
                        g.FillRect(gageLeft, gageTop, gageMaxLen, gageHei);
                        break;

                        // エンチャントミニアイコン
                    case 33:
                        // When the fighter belongs to a unit, the unit's fighter supplies the
                        // enchants.
                        fighter = (game.Fighter)fighters_.ElementAt(p[1]);
                        if (fighter.unit_ != null) {
                            fighter = fighter.unit_.fighter_;
                        }

                        if (fighter.enchants_.Size() > 0) {
                            resCom_.DrawSeb(g, p[5], p[6], 94, 0);

                            // A 7 by 7 window shows the icons. One enchant is drawn still. Several
                            // enchants scroll left by p[4] modulo their total width. One extra
                            // icon wraps back to the first to fill the gap: with 3 enchants and
                            // p[4] = 10, gap is -10 and icons sit at -10, -3, 4 and 11.
                            g.SetClip(p[5] - 3, p[6] - 10, 7, 7);
                            if (fighter.enchants_.Size() == 1) {
                                DrawEnchantMiniIcon(g, p[5] - 3, p[6] - 10, (game.Fighter.Enchant)fighter.enchants_.ElementAt(0));
                            }
                            else if (fighter.enchants_.Size() > 1) {
                                int w = fighter.enchants_.Size() * 7;
                                int gap = -(p[4] % w);

                                for (int j = 0; j < fighter.enchants_.Size() + 1; j++) {
                                    game.Fighter.Enchant e = (game.Fighter.Enchant)fighter.enchants_.ElementAt(j % fighter.enchants_.Size());
                                    DrawEnchantMiniIcon(g, p[5] - 3 + gap + j * 7, p[6] - 10, e);
                                }
                            }
                            g.ClearClip();
                        }
                        break;

                        // 作業メッセージ
                    case 34:
                        {
                            // The split pair is used as [floor, room] and indexed
                            // floors_[room][floor], the same order as type 26.
                            short[] floorId = kairo.unity.util.BitUtil.Split(p[1]);
                            game.room.HangarFloor f = (game.room.HangarFloor)hangar_.floors_[floorId[1]][floorId[0]];
                            DrawBuildMessage(g, p[5], p[6], f);
                        }
                        break;
                    }
                }
                catch (System.Exception e) {
                    // Any exception from one record is logged and swallowed, so the remaining
                    // records still draw and the finally block still pops state.
                    kairo.unity.util.Log.Info(e);
                }
                finally
                {
                    // States are popped in the reverse of their push order: blend mode, then
                    // matrix, then render mode.
                    if (bmodeUsed) {
                        g.PopBlendMode();
                    }
                    if (matrixUsed) {
                        g.PopMatrix();
                    }
                    if (shadow || p[14] != 255) {
                        g.PopRenderMode();
                    }
                }
            }
        }

        /// <summary>
        /// image[0] selects the kind. With 0 and image[1] == -1, the view rect, or the full 240 by
        /// 240 area when view is null, is filled with colour image[2..4]. With 0 and image[1] ==
        /// -2, a skill name is drawn. With 1, frame frame of effect sprite image[1] is drawn.
        /// </summary>
        public void DrawEffect(Graphics g, game.@field.Viewport view, int x, int y, game.Effect effect, int[] image, int frame)
        {
            if (image[0] == 0) {
                if (image[1] == -1) {
                    g.SetColor(image[2], image[3], image[4]);
                    if (view == null) {
                        g.FillRect(0, 0, 240, 240);
                    }
                    else {
                        int[] viewRc = view.GetViewRect();
                        g.FillRect(viewRc[0], viewRc[1], viewRc[2], viewRc[3]);
                    }
                }
                else if (image[1] == -2)
                {
                    // スキル名

                    String s = null;
                    if (effect != null) {
                        // The text comes from the top effect's arg. A String is used as is and a
                        // SkillData gives its name_. Any other arg, or no effect, draws nothing.
                        effect = effect.GetTopEffect();
                        if (effect != null && effect.arg_ != null) {
                            if (effect.arg_ is String) {
                                s = (String)effect.arg_;
                            }
                            if (effect.arg_ is data.SkillData) {
                                s = ((data.SkillData)effect.arg_).name_;
                            }
                        }
                    }

                    if (s != null) {
                        int height = 240;
                        int lumin = 0;
                        // Styles 0 and 1 animate: the clip band opens to 16 pixels, closes after
                        // frame 21, and a brightness flash fades from 255. Styles 2 and 3 keep a
                        // 240 pixel band and no flash.
                        if (image[2] <= 1) {
                            //	1st
                            height = (int)kairo.unity.graph.Graph.Easing(0, 16, 8, frame, 0);

                            //	2nd
                            if (frame > 21) {
                                height = (int)kairo.unity.graph.Graph.Easing(16, 0, 2, frame - 21, 0);
                            }

                            lumin = (int)kairo.unity.graph.Graph.Easing(255, 0, 5, frame - 5, 0);
                        }

                        if (height > 0) {
                            // The clip is a band of the current height centred on y, so the text
                            // appears to open and close vertically.
                            g.ClipRect(0, y - height / 2, 240, height);

                            // Style 2 lifts the text by up to 2 pixels over its first frames.
                            if (image[2] == 2) {
                                y -= ClampMax(frame, 2);
                            }
                            if (image[2] == 0 || image[2] == 2) {
                                // Styles 0 and 2 share one palette and styles 1 and 3 swap the
                                // channels. ClampMax caps each channel at 255 after the flash is
                                // added.
                                g.SetColor(ClampMax(40 + lumin, 255), ClampMax(45 + lumin, 255), ClampMax(54 + lumin, 255));
                            }
                            else if (image[2] == 1 || image[2] == 3)
                            {
                                g.SetColor(ClampMax(54 + lumin, 255), ClampMax(45 + lumin, 255), ClampMax(40 + lumin, 255));
                            }
                            // The darker copy is drawn twice, at offsets (1, 2) and (2, 2), under
                            // the bold main string at x, y.
                            g.DrawString("" + s, x + 1, y + 2, 34);
                            g.DrawString("" + s, x + 2, y + 2, 34);
                            if (image[2] == 0 || image[2] == 2) {
                                g.SetColor(ClampMax(22 + lumin, 255), ClampMax(17 + lumin, 255), ClampMax(246 + lumin, 255));
                            }
                            else if (image[2] == 1 || image[2] == 3)
                            {
                                g.SetColor(ClampMax(246 + lumin, 255), ClampMax(22 + lumin, 255), ClampMax(17 + lumin, 255));
                            }
                            g.DrawStringBold("" + s, x, y, kairo.unity.ui.Graphics.GetColorOfRGB(255, 255, 255), 34);

                            g.PopClip();
                        }
                    }
                }
            }
            else if (image[0] == 1) {
                resEffect_.DrawSeb(g, x, y, image[1], frame);
            }
        }

        // リソース全取得
        public ResourceManager GetResource(int objType)
        {
            // Returns the sprite resource for object types that use one, and resBody_ for type 2.
            // Other types, such as fighters, emblems or map chips, give null.
            switch (objType) {
                case 3:
                    return resGame_;

                case 4:
                    return resCom_;

                case 6:
                    return resBattle_;

                case 7:
                    return resField_;

                case 9:
                    return resRunway_;

                case 8:
                    return resStage_;

                case 10:
                    return resAirplane_;

                case 13:
                    return resParts_;

                case 14:
                    return resBullet_;

                case 16:
                    return resEffect_;

                case 23:
                    return resPub_;

                case 25:
                    return resHangar_;

                case 2:
                    return resBody_;
            }

            return null;
        }

        // ポップアップスクリプトを登録
        public void AddPopupScriptBuffer(int[] script, int popId, String popMsg) {
            // These overloads fill in key -1, charaId -1 and wait 0.
            AddPopupScriptBuffer(-1, script, popId, popMsg, -1, 0);
        }
        public void AddPopupScriptBuffer(int key, int[] script, int popId, String popMsg) {
            AddPopupScriptBuffer(key, script, popId, popMsg, -1, 0);
        }
        public void AddPopupScriptBuffer(int[] script, int popId, String popMsg, int charaId) {
            AddPopupScriptBuffer(-1, script, popId, popMsg, charaId, 0);
        }

        // ポップアップスクリプトを登録 キー指定
        public void AddPopupScriptBuffer(int key, int[] script, int popId, String popMsg, int charaId, int wait)
        {
            // Null arguments are replaced with an empty script and an empty message, so stored
            // entries never hold null here.
            if (script == null) {
                script = new int[] { };
            }
            if (popMsg == null) {
                popMsg = String.Empty;
            }
            // Each entry is laid out as { script, boxed popId, message, int[] { charaId, wait, key
            // } }.
            popupScriptBuffer_.AddElement(new Object[]{script, new java.lang.JInteger(popId), popMsg, new int[]{charaId, wait, key}});
        }

        // 矩形の交差する位置を返す
        public int[] GetContainRect(int x1, int y1, int w1, int h1, int x2, int y2, int w2, int h2)
        {
            // Computes the overlap of rect 2 with rect 1 by clamping its far edges, then its near
            // edges. For (0,0,10,10) and (5,5,10,10) it gives (5,5,5,5). With no overlap, the
            // width or height is 0.
            int d = x2 + w2;
            if (d > x1 + w1) {
                d = x1 + w1;
            }
            int e = y2 + h2;
            if (e > y1 + h1) {
                e = y1 + h1;
            }

            if (x2 < x1) {
                x2 = x1;
            }
            if (y2 < y1) {
                y2 = y1;
            }

            w2 = d - x2;
            h2 = e - y2;
            if (w2 < 0) {
                w2 = 0;
            }
            if (h2 < 0) {
                h2 = 0;
            }

            // The result is the shared getContainRect_tmp array, so the next call overwrites it.
            getContainRect_tmp[0] = x2;
            getContainRect_tmp[1] = y2;
            getContainRect_tmp[2] = w2;
            getContainRect_tmp[3] = h2;
            return getContainRect_tmp;
        }

        public int GetQualityLevel()
        {
            // The quality level is stored as save slot 8.
            return (int)save_.ints[8];
        }

        public void DrawNumImage(Graphics g, int seb, long value, float x, float y, int padding = 0, int anchor = 0)
        {
            // Draws the number with no header or footer.
            DrawNumImage(g, seb, String.Empty, value, String.Empty, x, y, padding, anchor);
        }

        public void DrawNumImage(Graphics g, int seb, String header, long value, String footer, float x, float y, float padding = 0, int anchor = 0)
        {
            int[] sprite = resCom_.seb[seb].GetSprite(0, 0);
            float sprite_width = sprite[4];
            float sprite_height = sprite[5];

            // A negative value is drawn as a minus glyph followed by its magnitude.
            bool ng = (value < 0);
            if (value < 0) {
                value *= -1;
            }
            long length = 1;
            long scale = 1;
            long value_ = value;
            // Counts the digits and finds the top power of ten: 305 gives length 3 and scale 100.
            // Zero still draws one digit.
            while ((value_ / 10) > 0) {
                value_ /= 10;
                scale *= 10;
                length++;
            }

            long length1 = length + java.lang.StringEx.Length(header) + java.lang.StringEx.Length(footer);
            if (ng) {
                length1++;
            }

            // Width is the glyph count times (width + padding), less one padding, truncated. Three
            // glyphs 6 wide with padding 1 give 20.
            length1 = (long)(length1 * (sprite_width + padding) - padding + 0.1f);

            // The anchor point is kept in ax and ay. x and y become offsets from it, applied per
            // glyph through SetMatrix.
            float ax = x;
            float ay = y;
            x = y = 0;

            // Anchor bits: 2 centres horizontally and 4 right-aligns. 32 centres vertically and 64
            // bottom-aligns.
            if ((anchor & 2) != 0) {
                x = -length1 / 2;
            }
            else if ((anchor & 4) != 0) {
                x = -length1;
            }
            if ((anchor & 32) != 0) {
                y = -sprite_height / 2;
            }
            else if ((anchor & 64) != 0) {
                y = -sprite_height;
            }

            // The pushed matrix keeps the caller's transform. Each glyph replaces it with a
            // translate, and PopMatrix restores it at the end.
            g.PushMatrix(null);

            for (int i = 0; i < java.lang.StringEx.Length(header); i++) {
                char ch = java.lang.StringEx.CharAt(header, i);
                // Spaces draw nothing but still take a glyph slot. Other characters use frame ch -
                // '0', so '0' to '9' are frames 0 to 9.
                if (ch != 32) {
                    g.SetMatrix(Matrix.Translate(x, y));

                    resCom_.seb[seb].DrawFrame(g, ax, ay, resCom_.img, ch - '0', -1);
                }
                x += (sprite_width + padding);
            }

            if (ng) {
                // The minus is frame 45 when the sheet has more than 45 frames. Otherwise a text
                // "-" is drawn in black over a white copy one pixel down and right.
                if (45 < resCom_.seb[seb].GetMaxFrame()) {
                    g.SetMatrix(Matrix.Translate(x, y));

                    resCom_.seb[seb].DrawFrame(g, ax, ay, resCom_.img, 45, -1);
                }
                else {
                    g.SetMatrix(Matrix.Translate(x + 1, y + 1));
                    g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
                    g.DrawString("-", ax + 1f, ay + 1f);

                    g.SetMatrix(Matrix.Translate(x, y));
                    g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(0, 0, 0));
                    g.DrawString("-", ax, ay);
                }

                x += (sprite_width + padding);
            }

            value_ = value;

            // Digits are emitted from the highest place: 305 yields 3, then 0, then 5.
            for (int j = 0; j < length; j++) {
                g.SetMatrix(Matrix.Translate(x, y));

                resCom_.seb[seb].DrawFrame(g, ax, ay, resCom_.img, (int)(value_ / scale), -1);

                value_ %= scale;
                scale /= 10;
                x += (sprite_width + padding);
            }

            for (int i = 0; i < java.lang.StringEx.Length(footer); i++) {
                char ch = java.lang.StringEx.CharAt(footer, i);
                if (ch != 32) {
                    g.SetMatrix(Matrix.Translate(x, y));

                    resCom_.seb[seb].DrawFrame(g, ax, ay, resCom_.img, ch - '0', -1);
                }
                x += (sprite_width + padding);
            }

            g.PopMatrix();
        }

        /// <summary>
        /// Draws a string of digit glyphs with the same layout and anchor rules, but with no sign
        /// handling. It returns the width truncated to int.
        /// </summary>
        public int DrawNumImage(Graphics g, int seb, String value, float x, float y, float padding = 0, int anchor = 0)
        {
            g.PushMatrix(null);
            int[] sprite = resCom_.seb[seb].GetSprite(0, 0);
            int sprite_width = sprite[4];
            int sprite_height = sprite[5];

            float strwidth = java.lang.StringEx.Length(value) * (sprite_width + padding) - padding;

            float ax = x;
            float ay = y;
            x = y = 0;

            if ((anchor & 2) != 0) {
                x -= strwidth / 2;
            }
            else if ((anchor & 4) != 0) {
                x -= strwidth;
            }

            if ((anchor & 32) != 0) {
                y -= (int)sprite_height / 2;
            }
            else if ((anchor & 64) != 0) {
                y -= sprite_height;
            }

            for (int i = 0; i < java.lang.StringEx.Length(value); i++) {
                char ch = java.lang.StringEx.CharAt(value, i);
                if (ch != 32) {
                    g.SetMatrix(Matrix.Translate(x, y));

                    resCom_.seb[seb].DrawFrame(g, ax, ay, resCom_.img, ch - '0', -1);
                }
                x += (sprite_width + padding);
            }

            g.PopMatrix();

            return (int)strwidth;
        }

        // ２矩形を内包する矩形を返す
        public int[] CompositeRect(int[] rc1, int[] rc2)
        {
            // When one rect is null the other array itself is returned. Two nulls give null.
            if (rc1 == null) {
                return rc2;
            }
            if (rc2 == null) {
                return rc1;
            }
            return CompositeRect(rc1[0], rc1[1], rc1[2], rc1[3], rc2[0], rc2[1], rc2[2], rc2[3]);
        }

        // ２矩形を内包する矩形を返す
        public int[] CompositeRect(int x1, int y1, int w1, int h1, int x2, int y2, int w2, int h2)
        {
            // Builds the bounding box of both rects: (0,0,4,4) and (2,3,5,5) give (0,0,7,8).
            int left = x1;
            int top = y1;
            int right = x1 + w1;
            int bottom = y1 + h1;
            if (x2 < left) {
                left = x2;
            }
            if (y2 < top) {
                top = y2;
            }
            if (right < x2 + w2) {
                right = x2 + w2;
            }
            if (bottom < y2 + h2) {
                bottom = y2 + h2;
            }

            // The result is the shared compositeRect_ array, overwritten on each call.
            compositeRect_[0] = left;
            compositeRect_[1] = top;
            compositeRect_[2] = right - left;
            compositeRect_[3] = bottom - top;
            return compositeRect_;
        }

        // ２矩形を内包する矩形を返す
        public short[] CompositeRect(short[] rc1, short[] rc2)
        {
            if (rc1 == null) {
                return rc2;
            }
            if (rc2 == null) {
                return rc1;
            }
            return CompositeRect(rc1[0], rc1[1], rc1[2], rc1[3], rc2[0], rc2[1], rc2[2], rc2[3]);
        }

        // ２矩形を内包する矩形を返す
        public short[] CompositeRect(short x1, short y1, short w1, short h1, short x2, short y2, short w2, short h2)
        {
            // The bounds are computed in int and narrowed to short on store, into the shared
            // compositeRectShort_ array.
            int left = x1;
            int top = y1;
            int right = x1 + w1;
            int bottom = y1 + h1;
            if (x2 < left) {
                left = x2;
            }
            if (y2 < top) {
                top = y2;
            }
            if (right < x2 + w2) {
                right = x2 + w2;
            }
            if (bottom < y2 + h2) {
                bottom = y2 + h2;
            }

            compositeRectShort_[0] = (short)left;
            compositeRectShort_[1] = (short)top;
            compositeRectShort_[2] = (short)(right - left);
            compositeRectShort_[3] = (short)(bottom - top);
            return compositeRectShort_;
        }

        // 回転運動
        public int RotaryMotion(int angle, int scale)
        {
            // Scales FastMath.Sin(angle) and rounds half away from zero, so -2.5 becomes -3.
            float v = kairo.unity.m3d4.util3d.FastMath.Sin(angle) * scale;
            if (v == 0) {
                return 0;
            }

            float abs = kairo.unity.m3d4.util3d.FastMath.Abs(v);
            int sign = v >= 0 ? 1 : -1;

            return (int)(abs + 0.5f) * sign;
        }

        // 数値を整数に丸めて返す
        public static int RoundFloat(float value)
        {
            // Rounds half away from zero: 1.5 gives 2, -1.5 gives -2 and 1.49 gives 1.
            float v = value;
            int s = 1;
            if (v < 0) {
                v = -v;
                s = -1;
            }
            return (int)(v + 0.5f) * s;
        }

        //　抽選
        public int RandomChoice(int[] ratio) {
            // A null or empty table gives -1. Otherwise the weights are summed and passed on.
            if (ratio == null || ratio.Length == 0) {
                return -1;
            }

            int ratioTotal = 0;
            for (int i = 0; i < ratio.Length; i++) {
                ratioTotal += ratio[i];
            }
            return RandomChoice(ratio, ratioTotal);
        }
        public int RandomChoice(int[] ratio, int ratioTotal) {
            // A zero total gives -1.
            if (ratio == null || ratio.Length == 0 || ratioTotal == 0) {
                return -1;
            }

            int index = Util.Random(ratioTotal);

            // The random index is matched against running sums. With weights {3, 1}, an index
            // below 3 picks 0 and index 3 picks 1. A caller total above the real sum can let an
            // index pass every sum and return -1.
            int cur = 0;
            for (int i = 0; i < ratio.Length; i++) {
                cur += ratio[i];
                if (index < cur) {
                    return i;
                }
            }

            // ここには来ない
            return -1;
        }

        public bool IsTimeEffectEnable() {
            // Always reports time effects as disabled.
            return false;
        }

        // queryを合成する
        public static String MakeQuery(String query, String param)
        {
            // A null parameter yields an empty string rather than the bare query.
            if (param == null) {
                return String.Empty;
            }
            return query + param;
        }
    }
}
