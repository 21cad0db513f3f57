/*
 * Gathers AppData helpers for the card-use history kept in save slots, assigning airplane ids,
 * battle target frames, compose experience, rendering a creature photo, photo and medal HUD
 * pieces, and a reset of transient state. AddCardLog writes a three-deep history of [type, value]
 * pairs into save_.ints, and GetCardLog and GetCardComboLevel read it back. MakePhoto is the
 * heaviest path. It loads only the shapes and images one creature and one stage need, renders a
 * fighter through a throwaway Field and Viewport into a 154x152 offscreen image, optionally
 * smooths it, and then frees what it loaded. DrawPhotoFrame draws that image at half scale into a
 * 77x76 well. Several methods return shared arrays that the next call overwrites, so callers must
 * copy any result they keep.
 */
namespace main
{
    public partial class AppData : kairo.unity.ui.SaveRecorder
    {
        /// <summary>
        /// Ids below 100 have no default file and give null. Higher ids subtract 100 and format the
        /// remainder with StringUtil.FormatString to width 2 with '0' as the fill, so id 105
        /// formats 5 and prefixes "en_".
        /// </summary>
        public string GetDefaultCreatureShapeFile(int id)
        {
                if (id < 100)
                {
                    return null;
                } else
                {
                    return "en_" + kairo.unity.util.StringUtil.FormatString(java.lang.JString.ValueOf(id - 100), 2, '0');
                }
        }
        /// <summary>
        /// Builds the same name as GetDefaultCreatureShapeFile and adds ".gif". MakePhoto uses it
        /// as the fallback when a creature's image file entry is empty.
        /// </summary>
        public string GetDefaultCreatureImageFile(int id)
        {
                if (id < 100)
                {
                    return null;
                } else
                {
                    return "en_" + kairo.unity.util.StringUtil.FormatString(java.lang.JString.ValueOf(id - 100), 2, '0') + ".gif";
                }
        }
        /// <summary>
        /// With no session save loaded, returns the stored total from sysSave_.lngs[2]. Otherwise
        /// it adds the accumulated time in lngs[15] to the time elapsed since the stamp in
        /// lngs[14]. Example: lngs[15]=60000, lngs[14]=1000 and GetTimeMillis()=31000 gives
        /// 60000+30000=90000.
        /// </summary>
        public long GetPlayTime()
        {
                if (save_ == null)
                {
                    return (long)sysSave_.lngs[2];
                }
                return (long)save_.lngs[15] + (GetTimeMillis() - (long)save_.lngs[14]);
        }
        public void DrawCardMini(kairo.unity.ui.Graphics g, int x, int y, int type, int value)
        {
                DrawCardMini(g, x, y, type, value, 17);
        }
        /// <summary>
        /// Anchors a 12x14 box at x,y. It draws frame `type` of sprite 97 as the card face, then
        /// frame value-1 of sprite 98 inset by (2,3), so value counts from 1.
        /// </summary>
        public void DrawCardMini(kairo.unity.ui.Graphics g, int x, int y, int type, int value, int anchor)
        {
                int[] rect = kairo.unity.ui.Graphics.GetAnchorPosition(x, y, 12, 14, anchor);
                resCom_.DrawSeb(g, rect[0], rect[1], 97, type);
                resCom_.DrawSeb(g, rect[0] + 2, rect[1] + 3, 98, value - 1);
        }
        /// <summary>
        /// Counts how many of the most recent logged cards match, newest first, and stops at the
        /// first mismatch; result[0] is for type and result[1] is for value, each 0..3. Example:
        /// logged types newest-to-oldest 2,2,1 and type 2 give result[0]=2. The value count is
        /// skipped for type 3, where it stays 0. The returned array is shared and reset on every
        /// call.
        /// </summary>
        public int[] GetCardComboLevel(int type, int value)
        {
                int[] result = getCardComboLevel_reuslt;
                result[0] = result[1] = 0;
                int[][] log = GetCardLog();
                if (type == (int)save_.ints[73])
                {
                    result[0]++;
                    if (type == (int)save_.ints[111])
                    {
                        result[0]++;
                        if (type == (int)save_.ints[113])
                        {
                            result[0]++;
                        }
                    }
                }
                // Cards of type 3 never build a value combo.
                if (type != 3)
                {
                    if (value == (int)save_.ints[74])
                    {
                        result[1]++;
                        if (value == (int)save_.ints[112])
                        {
                            result[1]++;
                            if (value == (int)save_.ints[SAVEI_LASTUSE_CARD_VALUE3])
                            {
                                result[1]++;
                            }
                        }
                    }
                }
                return result;
        }
        /// <summary>
        /// Copies the history into a shared array, one row per entry from newest (row 0) to oldest
        /// (row 2), each row being [type, value]. Any cell not assigned below keeps the -1 from
        /// ArrayInit. Callers get the same array object each time.
        /// </summary>
        public int[][] GetCardLog()
        {
                int[][] result = getCardLog_result;
                Util.ArrayInit(result, -1);
                result[0][0] = (int)save_.ints[73];
                result[0][1] = (int)save_.ints[74];
                result[1][0] = (int)save_.ints[111];
                result[1][1] = (int)save_.ints[112];
                result[2][0] = (int)save_.ints[113];
                result[2][1] = (int)save_.ints[SAVEI_LASTUSE_CARD_VALUE3];
                return result;
        }
        /// <summary>
        /// Level 0 or negative gives no bonus (100). From level 1 on, the ratio starts at 110 and
        /// adds 5 per level: 1→110, 2→115, 3→120.
        /// </summary>
        public int GetCardComboDamageRatio(int level)
        {
                if (level <= 0)
                {
                    return 100;
                }
                return 110 + (level - 1) * 5;
        }
        /// <summary>
        /// Pushes a new card onto the three-deep history and drops the oldest. The copies run from
        /// the oldest slot toward the newest so each value is moved before it is overwritten;
        /// reversing the order would duplicate the newest entry into every slot.
        /// </summary>
        public void AddCardLog(int type, int value)
        {
                save_.ints[113] = save_.ints[111];
                save_.ints[SAVEI_LASTUSE_CARD_VALUE3] = save_.ints[112];
                save_.ints[111] = save_.ints[73];
                save_.ints[112] = save_.ints[74];
                save_.ints[73] = (kairo.unity.util.SecureInt)type;
                save_.ints[74] = (kairo.unity.util.SecureInt)value;
        }
        /// <summary>
        /// Gives every airplane with id -1 the next value of the counter in save_.ints[30] and
        /// increments the counter, across the main, salvage and trunk lists in that order. Example:
        /// with the counter at 7 and two unassigned planes, they get 7 and 8 and the counter ends
        /// at 9. Planes that already have an id are left untouched.
        /// </summary>
        public void PatchAirplaneIds()
        {
                for (int i = 0; i < airplanes_.Size(); i++)
                {
                    game.Airplane plane = (game.Airplane)airplanes_.ElementAt(i);
                    if (plane.id_ != -1)
                    {
                        continue;
                    }
                    plane.id_ = (int)save_.ints[30];
                    save_.ints[30]++;
                }
                for (int i = 0; i < salvageAirplanes_.Size(); i++)
                {
                    game.Airplane plane = (game.Airplane)salvageAirplanes_.ElementAt(i);
                    if (plane.id_ != -1)
                    {
                        continue;
                    }
                    plane.id_ = (int)save_.ints[30];
                    save_.ints[30]++;
                }
                for (int i = 0; i < trunkAirplanes_.Size(); i++)
                {
                    game.Airplane plane = (game.Airplane)trunkAirplanes_.ElementAt(i);
                    if (plane.id_ != -1)
                    {
                        continue;
                    }
                    plane.id_ = (int)save_.ints[30];
                    save_.ints[30]++;
                }
        }
        /// <summary>
        /// Maps the local point (localX, localY) by translating it, scaling about the origin,
        /// rotating, and then translating by (x, y). The point is placed into the matrix as the
        /// initial translate, and the origin (0,0) is then mapped. Example: with scale 2,2, rotate
        /// 0 and x,y 100,50, local (10,5) becomes (120,60). Both the matrix and the result array
        /// are static and shared, so the method is not reentrant and the result is overwritten by
        /// the next call.
        /// </summary>
        public static float[] GetTransPoint(int x, int y, float scaleX, float scaleY, float rotate, float localX, float localY)
        {
                kairo.unity.ui.Matrix matrix = getTransPoint_matrix;
                matrix.SetTranslate(localX, localY);
                matrix.PostScale(scaleX, scaleY, 0, 0);
                matrix.PostRotate(rotate, 0, 0);
                matrix.PostTranslate(x, y);
                float[] result = getTransPoint_result;
                result[0] = result[1] = 0;
                matrix.MapPoints(result);
                return result;
        }
        /// <summary>
        /// Draws every sprite of one frame scaled to width x height. A value of -1 in either
        /// dimension keeps that sprite's own source size. The sprite row layout used here is: [1]
        /// image index, [2],[3] source x,y, [4],[5] source size, [6],[7] draw offset.
        /// </summary>
        public void DrawSebScale(kairo.unity.ui.Graphics g, int x, int y, kairo.unity.ui.Seb seb, int frame, int width, int height) 
        
        {
                kairo.unity.ui.ResourceManager manager = seb.GetManager();
                foreach (int[] sprite in seb.GetSprites(frame))
                {
                    // A negative image index marks a sprite with no image, and such sprites are
                    // skipped.
                    if (sprite[1] < 0) continue;

                    int dstWidth = width, dstHeight = height;
                    if (dstWidth == -1) dstWidth = sprite[4];
                    if (dstHeight == -1) dstHeight = sprite[5];

                    kairo.unity.ui.Image image = manager.img[sprite[1]];

                    g.DrawScaledImage(image, x + sprite[6], y + sprite[7], dstWidth, dstHeight, sprite[2], sprite[3], sprite[4], sprite[5]);
                }//foreach
        }
        /// <summary>
        /// Like the overload above, but it can also override the source rectangle. Each of sx, sy,
        /// swidth and sheight set to -1 falls back to the sprite's own value, so one explicit value
        /// applies to every sprite in the frame.
        /// </summary>
        public void DrawSebScale(kairo.unity.ui.Graphics g, int x, int y, int width, int height, kairo.unity.ui.Seb seb, int frame, int sx, int sy, int swidth, int sheight) 
        
        {
                kairo.unity.ui.ResourceManager manager = seb.GetManager();
                foreach (int[] sprite in seb.GetSprites(frame))
                {
                    if (sprite[1] < 0) continue;

                    int dstWidth = width == -1 ? sprite[4] : width;
                    int dstHeight = height == -1 ? sprite[5] : height;
                    int srcX = sx == -1 ? sprite[2] : sx;
                    int srcY = sy == -1 ? sprite[3] : sy;
                    int srcWidth = swidth == -1 ? sprite[4] : swidth;
                    int srcHeight = sheight == -1 ? sprite[5] : sheight;

                    kairo.unity.ui.Image image = manager.img[sprite[1]];

                    g.DrawScaledImage(image, x + sprite[6], y + sprite[7], dstWidth, dstHeight, srcX, srcY, srcWidth, srcHeight);
                }//foreach
        }
        /// <summary>
        /// Returns the bounding box [x, y, width, height] that covers every visible unit of the
        /// target, or null when no unit contributed. Units in group type 1 use their fighter's
        /// render rectangle. Every other unit uses its status box, which spans from y 0 to the box
        /// height.
        /// </summary>
        public int[] GetTargetRange(game.field.BattleTarget target, bool focus = true)
        {
                int minY = int.MaxValue;
                int minX = int.MaxValue;
                int maxY = int.MinValue;
                int maxX = int.MinValue;
                for (int n = 0; n < target.showUnits_.Size(); ++n)
                {
                    //Screenエリアのうち最大範囲を計算する
                    game.field.FieldUnit unit = (game.field.FieldUnit)target.showUnits_.ElementAt(n);
                    // The unit's slot is found by reference in its group; if no slot matches, the
                    // unit adds nothing to the box.
                    if (unit.GetGroupType() == 1)
                    {
                        int[][] unitCells = frmBattle_.unitCells_;
                        game.field.FieldGroup group = unit.group_;
                        int unitIndex = -1;
                        for (int i = 0; i < unitCells.Length; ++i)
                        {
                            if (group.units_[i] == unit)
                            {
                                unitIndex = i;
                            }//if
                        }//for i
                        if (unitIndex == -1)
                        {
                            continue;
                        }//if

                        int baseX = unitCells[unitIndex][0];
                        int baseY = unitCells[unitIndex][1];
                        game.Fighter fighter = unit.token_;
                        int[] rect = fighter.GetRenderRect();
                        int rectX = (int)fighter.x_ + rect[0];
                        int rectY = (int)(fighter.y_ - fighter.h_) + rect[1];
                        int rectW = rect[2];
                        int rectH = rect[3];

                        // Rectangles shorter than 26 are grown upward to 26 while the bottom edge
                        // stays put. Example: rectY=50 and rectH=20 become rectY=44 and rectH=26.
                        const int RANGE_MIN_HEIGHT = 26;	//max(rect[3],26)
                        if (rectH < RANGE_MIN_HEIGHT)
                        {
                            rectY -= RANGE_MIN_HEIGHT - rectH;
                            rectH = RANGE_MIN_HEIGHT;
                        }//if

                        // outside is negative, so subtracting it widens the box. Each edge sits 6
                        // px beyond the fighter, which means a 30-wide fighter at x=100 spans
                        // 94..136. When focused, the margin alternates between 6 and 5 every 10
                        // battle loop ticks, which makes the frame pulse by 1 px.
                        int outside = -6;
                        if (focus)
                        {
                            outside += (frmBattle_.loopCounter_ / 10) % 2;
                        }//if

                        if (rectX + outside < minX)
                            minX = rectX + outside;
                        if (rectY + outside < minY)
                            minY = rectY + outside;
                        if (maxX < rectX - outside + rectW)
                            maxX = rectX - outside + rectW;
                        if (maxY < rectY - outside + rectH)
                            maxY = rectY - outside + rectH;
                    }
                    else
                    {
                        game.StatusBox sbox = unit.GetStatusBox();
                        if (sbox.x_ < minX)
                            minX = sbox.x_;
                        if (0 < minY)
                            minY = 0;
                        if (maxX < sbox.x_ + sbox.GetWidth())
                            maxX = sbox.x_ + sbox.GetWidth();
                        if (maxY < sbox.GetHeight())
                            maxY = sbox.GetHeight();
                    }
                }//for n

                // Every unit that is counted lowers minY, so minY still holding int.MaxValue means
                // the unit list was empty or every unit was skipped.
                if (minY == int.MaxValue)
                {
                    //見えないのでリターンする
                    return null;
                }//if

                int[] area = new int[4];
                area[0] = minX;
                area[1] = minY;
                area[2] = maxX - minX;
                area[3] = maxY - minY;
                return area;
        }
        /// <summary>
        /// The selected target is read only when the top form has id 6, in which case that form is
        /// treated as a SubForm. This target is drawn focused when it is the selected one, and it
        /// gets no frame when GetTargetRange finds nothing visible.
        /// </summary>
        public void DrawTargetRange(kairo.unity.ui.Graphics g, game.field.BattleTarget target, int xi, int yi)
        {
                form.FormManager formManager = form.FormManager.GetInstance();
                kairo.unity.form.FormBase topForm = formManager.GetTopForm();
                form.SubForm subform = null;
                if (topForm.GetId() == 6)
                {
                    subform = (form.SubForm)topForm;
                }//if

                game.field.BattleTarget selectTarget = null;
                game.CommandBox commandBox = game.CommandBox.GetInstance();
                if (subform != null)
                {
                    selectTarget = subform.GetSelectTarget();
                }//if

                int[] range = GetTargetRange(target, selectTarget == target);
                if (range == null)
                {
                    return;
                }//if

                DrawTargetFrame(g, range[0], range[1], range[2], range[3], selectTarget == target, 0, true);

                // Registers a touch area 1 px larger on every side. The constant 983040 has its
                // low 16 bits clear, and the (ushort) cast keeps the joined xi/yi value within
                // those 16 bits, so the two parts do not overlap.
                if (selectTarget != null)
                {
                    surface.GameView.AddTouch(g, 31, range[0] - 1, range[1] - 1, range[2] + 2, range[3] + 2, 983040 | (ushort)kairo.unity.util.BitUtil.Join((sbyte)xi, (sbyte)yi));
                }//if
        }
        /// <summary>
        /// Draws the four corners of sprite 24, using frames base_..base_+3. Focus shifts every
        /// frame by 10 to a second set. spread moves the corners and edge dots inward by that many
        /// pixels.
        /// </summary>
        public void DrawTargetFrame(kairo.unity.ui.Graphics g, int x, int y, int width, int height, bool focus, int spread = 0, bool midframe = true)
        {
                int base_ = focus ? 10 : 0;
                int spr = spread;
                resField_.DrawSeb(g, x + spr, y + spr, 24, base_);
                resField_.DrawSeb(g, x + width - spr, y + spr, 24, base_ + 1);
                resField_.DrawSeb(g, x + spr, y + height - spr, 24, base_ + 2);
                resField_.DrawSeb(g, x + width - spr, y + height - spr, 24, base_ + 3);

                // Places dots along each edge at a pitch of 20 (a 14 piece plus a 6 gap) and
                // centres them in the free span. Example for width 100: the span is x+20..x+86 (66
                // px), which fits 3 dots; the 6 px left over shifts them by 3, giving dots at
                // x+23, x+43 and x+63.
                if (midframe)
                {
                    const int MID_SIZE = 6;
                    const int SIZE = 14;
                    int centerX = x + 14 + MID_SIZE;
                    int centerR = x + width - 14;
                    int dotCount = (centerR - centerX) / (SIZE + MID_SIZE);
                    centerX += (centerR - centerX - dotCount * (SIZE + MID_SIZE)) / 2;
                    for (int i = 0; i < dotCount; ++i)
                    {
                        resField_.DrawSeb(g, centerX, y + spr, 24, base_ + 4);
                        resField_.DrawSeb(g, centerX, y + height - spr, 24, base_ + 5);
                        centerX += SIZE + MID_SIZE;
                    }//for i

                    int centerY = y + 14 + MID_SIZE;
                    int centerB = y + height - 14;
                    dotCount = (centerB - centerY) / (SIZE + MID_SIZE);
                    centerY += (centerB - centerY - dotCount * (SIZE + MID_SIZE)) / 2;
                    for (int i = 0; i < dotCount; ++i)
                    {
                        resField_.DrawSeb(g, x + spr, centerY, 24, base_ + 6);
                        resField_.DrawSeb(g, x + width - spr, centerY, 24, base_ + 7);
                        centerY += SIZE + MID_SIZE;
                    }//for i
                }//if	
        }
        public int GetAdvInventoryMax() 
        {
                return 3;
        }
        /// <summary>
        /// Pushes the scale before drawing, so x and y are interpreted in the scaled space. With
        /// anchor 0, the badge is drawn at x+3 with a plain DrawSeb; any other anchor goes through
        /// DrawSebAnchor.
        /// </summary>
        public void DrawNew(kairo.unity.ui.Graphics g, int x, int y, int anchor = 0, float scale = 0.67f)
        
        {
                g.PushMatrix(kairo.unity.ui.Matrix.Scale(scale, scale, 0, 0));
                if (anchor == 0)
                {
                    resCom_.DrawSeb(g, x + 3, y, 15, 0);
                }
                else
                {
                    resCom_.DrawSebAnchor(g, x, y, 15, 0, anchor);
                }
                g.PopMatrix();
        }
        /// <summary>
        /// Sums a base that depends on the data type, multiplies it by rarity, applies each owned
        /// wappen's percentage, and rounds down to a multiple of 5. Null data and unknown types
        /// give 0. Example: an item with qvalue 2 gives 20+3*2*2=32; rare 1 doubles that to 64, and
        /// with no wappen it rounds to 60.
        /// </summary>
        public int GetComposeExp(game.DataPack data)
        {
                if (data == null)
                {
                    return 0;
                }
                int result = 0;
                int rare = 0;
                // Planes start at 30 plus 10 per quality point above 1, and add one third of the
                // experience for every level below their current one. A level-1 plane adds nothing
                // from that loop.
                if (data.type_ == 2)
                {
                    game.Airplane plane = data.GetPlane();
                    rare = plane.GetData().rare_;
                    int qvalue = plane.GetData().GetValue() + plane.quality_;
                    result += 30 + (qvalue - 1) * 10;
                    long toLevelExp = 0;
                    for (int lv = plane.level_ - 1; lv >= 1; lv--)
                    {
                        toLevelExp += plane.GetNextExp(lv);
                    }//for
                    result += (int)(toLevelExp / 3);
                }//if
                else if (data.type_ == 0)
                {
                    game.Parts parts = data.GetParts();
                    rare = parts.GetData().rare_;
                    int qvalue = parts.GetData().GetValue() + parts.quality_;
                    result += 10 + (qvalue - 1) * 5;
                    long toLevelExp = 0;
                    for (int lv = parts.level_ - 1; lv >= 1; lv--)
                    {
                        toLevelExp += parts.GetNextExp(lv);
                    }//for
                    result += (int)(toLevelExp / 3);
                }//if
                else if (data.type_ == 10)
                {
                    game.Item item = data.GetItem();
                    // A fixed composeExp_ is returned directly and skips the rarity, wappen and
                    // rounding steps below.
                    if (item.GetData().composeExp_ != -1)
                    {
                        return item.GetData().composeExp_;
                    }//if
                    rare = item.GetData().rare_;
                    int qvalue = item.GetData().GetValue(false) + item.GetQuality();
                    result += 20 + qvalue * qvalue * 3;
                }//if
                // Rarity 1, 2 and 3 multiply the base by 2, 3 and 4 respectively; any other rarity
                // leaves it as is.
                if (rare == 1)
                {
                    result += result * 1;
                }//if
                else if (rare == 2)
                {
                    result += result * 2;
                }//if
                else if (rare == 3)
                {
                    result += result * 3;
                }//if
                AppData appData = GetInstance();
                // Wappen bonuses compound because each one uses the running total. Example: 150
                // with one 10% wappen becomes 165; a second 10% wappen then makes it 181, which
                // rounds to 180. The integer division truncates each step.
                for (int i = 0; i < appData.wappenData_.Length; i++)
                {
                    var wappen = appData.wappenData_[i];
                    if (wappen != null && wappen.HasGet())
                    {
                        result += result * wappen.compose_ / 100;
                    }//if
                }//for
                result = result / 5 * 5;
                return result;
        }
        /// <summary>
        /// Renders one creature standing on the given stage into a new offscreen image. It loads
        /// only the shape data and images the render needs, and frees those images again before
        /// returning. rank controls composition: 0 shifts the fighter right by half the view, 3
        /// poses it in an attack frame, -1 draws the background only, and 0 or 1 also smooths the
        /// result. The returned image is 154x152.
        /// </summary>
        public kairo.unity.ui.Image MakePhoto(data.CreatureData creature, data.StageData stage, int rank)
        
        {
                // Only the creature's own shape stays cached, and every other loaded shape is
                // dropped. Despite its name, removeThem collects the needed shapes that are not
                // yet loaded, and these are handed to LoadShapeData.
                bool[] usingShapeSet = new bool[creatureShapeFiles_.Length];
                usingShapeSet[creature.GetShapeIndex()] = true;
                java.util.Vector removeThem = new java.util.Vector();
                for (int i = 0; i < creatureShape_.Length; i++)
                {
                    if (creatureShape_[i] != null && !usingShapeSet[i])
                    {
                        creatureShape_[i] = null;
                    }//if
                    if (creatureShape_[i] == null && usingShapeSet[i])
                    {
                        removeThem.AddElement(new java.lang.JInteger(i));
                    }//if
                }//for
                LoadShapeData(null, Util.IntegerVectorToIntAry(removeThem));
                System.Collections.Generic.List<int> loadImageIndexList = new System.Collections.Generic.List<int>();
                creature.Use();
                // A creature whose image_ is set uses that single image. Otherwise every frame of
                // its sprite sheet is scanned, and each image index that is in range, has a file
                // name, is not yet loaded and is not already listed is collected. Already cached
                // images are left alone, which keeps the cleanup at the end from disposing them.
                if (creature.image_ != -1)
                {
                    //一括適用
                    if (creatureImages_[creature.image_] == null)
                    {
                        loadImageIndexList.Add(creature.image_);
                    }//if
                }
                else
                {
                    //SEB別
                    kairo.unity.ui.Seb seb = creature.GetSeb();
                    int frames = seb.GetMaxFrame();
                    for (int i = 0; i < frames; ++i)
                    {
                        int[][] sprites = seb.GetSprites(i);
                        for (int n = 0; n < sprites.Length; ++n)
                        {
                            int imgIndex = sprites[n][1];
                            if (0 <= imgIndex && imgIndex < creatureImageFiles_.Length && creatureImageFiles_[imgIndex] != null && creatureImages_[imgIndex] == null && !loadImageIndexList.Contains(imgIndex))
                            {
                                loadImageIndexList.Add(imgIndex);
                            }//if
                        }//for n
                    }//for i
                }//if

                // The images are read from the "creature" archive. An empty file name falls back
                // to the default name for that index, and a matching ".opt" entry is applied to
                // the image when it exists. The finally block closes the archive even if a load
                // throws.
                if (loadImageIndexList.Count > 0)
                {
                    kairo.unity.util.JarInflater jarInflater = null;
                    try
                    {
                        jarInflater = new kairo.unity.util.JarInflater("creature");
                        for (int i = 0; i < loadImageIndexList.Count; ++i)
                        {
                            string imageFile = creatureImageFiles_[loadImageIndexList[i]];
                            if (java.lang.StringEx.Length(imageFile) == 0)
                            {
                                imageFile = GetDefaultCreatureImageFile(loadImageIndexList[i]);
                            }//if
                            kairo.unity.ui.Image image = kairo.unity.ui.Image.Load(jarInflater.GetData(imageFile), unchecked((kairo.unity.ui.Image.Format)(-1)), unchecked((kairo.unity.ui.Image.Filter)(-1)));
                            string optName = Util.GetFileNameWithoutExtension(imageFile) + ".opt";
                            if (jarInflater.Exist(optName))
                            {
                                image.LoadOptimize(jarInflater.GetData(optName), null);
                            }//if

                            creatureImages_[loadImageIndexList[i]] = image;
                        }//for i
                    }
                    finally
                    {
                        if (jarInflater != null)
                        {
                            jarInflater.Close();
                        }//if
                    }
                }//if

                data.AreaData area = stage.GetArea();

                //DrawSebの前にFieldを初期化しておく
                game.field.Field field = new game.field.Field();
                field.Init(area, stage, null, stage.GetLandform(), true);

                System.Collections.Generic.List<int> loadStageImageIndexList = new System.Collections.Generic.List<int>();
                {
                    //SEB別
                    int[] sebFiles = field.GetUsingSebList();
                    for (int i = 0; i < sebFiles.Length; ++i)
                    {
                        kairo.unity.ui.Seb seb = resStage_.seb[sebFiles[i]];
                        int frames = seb.GetMaxFrame();
                        for (int n = 0; n < frames; ++n)
                        {
                            int[][] sprites = seb.GetSprites(n);
                            for (int m = 0; m < sprites.Length; ++m)
                            {
                                int imgIndex = sprites[m][1];
                                if (0 <= imgIndex && imgIndex < stageImageFiles_.Length && stageImageFiles_[imgIndex] != null && resStage_.img[imgIndex] == null && !loadStageImageIndexList.Contains(imgIndex))
                                {
                                    loadStageImageIndexList.Add(imgIndex);
                                }//if
                            }//for m
                        }//for n
                    }//for i
                }

                // Stage images come from the archive stored in record (1, 4). Any exception during
                // this loading is caught and ignored, so the photo renders with whichever stage
                // images did load. Images loaded this way are still disposed at the end.
                if (loadStageImageIndexList.Count > 0)
                {
                    kairo.unity.util.JarInflater jarInflater = null;
                    try
                    {
                        jarInflater = new kairo.unity.util.JarInflater(kairo.unity.io.RecordStore.ReadRecord(1, 4));
                        for (int i = 0; i < loadStageImageIndexList.Count; ++i)
                        {
                            string imageFile = stageImageFiles_[loadStageImageIndexList[i]];
                            kairo.unity.ui.Image image = kairo.unity.ui.Image.Load(jarInflater.GetData(imageFile), unchecked((kairo.unity.ui.Image.Format)(-1)), unchecked((kairo.unity.ui.Image.Filter)(-1)));
                            imageFile = Util.GetFileNameWithoutExtension(imageFile) + ".opt";
                            if (jarInflater.Exist(imageFile))
                            {
                                image.LoadOptimize(jarInflater.GetData(imageFile), null);
                            }//if
                            resStage_.img[loadStageImageIndexList[i]] = image;
                        }//for i
                    }
                    catch (System.Exception)
                    {
                    }
                    finally
                    {
                        if (jarInflater != null)
                        {
                            jarInflater.Close();
                        }//if
                    }
                }//if

                game.Fighter fighter = new game.Fighter();
                // Creatures whose base area is 2 are initialised with area 2 and placed at height
                // 3000. Every other creature, on the field's ground area or not, gets area 1 at
                // height 0.
                if (creature.baseArea_ == 2)
                {
                    fighter.Init(2, creature, 1, 100, false, 1);
                    fighter.SetPosition(0, 0, 3000);
                } else if (creature.baseArea_ == field.GetGroundArea())
                {
                    fighter.Init(1, creature, 1, 100, false, 1);
                    fighter.SetPosition(0, 0, 0);
                } else
                {
                    fighter.Init(1, creature, 1, 100, false, 1);
                    fighter.SetPosition(0, 0, 0);
                }
                game.field.Viewport viewport = new game.field.Viewport();
                viewport.field_ = field;
                viewport.lightnings_ = new java.util.Vector();
                game.field.FieldUnit fieldUnit = new game.field.FieldUnit();
                fieldUnit.Init(2, fighter);
                viewport.Init(new game.field.FieldUnit[] { fieldUnit }, 0, 0, 100, 100, true, 0, 0, (fieldUnit.fighter_.GetArea() == 2) ? 3000 : 0, 0);
                // Uses a 77x76 view, which matches the inner well drawn by DrawPhotoFrame.
                viewport.SetViewportRect(0, 0, 77, 76);

                float startH = 0;
                if (fieldUnit.area_ == 2)
                {
                    startH = 3000;
                }//if

                // The fighter is placed once so its render rectangle can be measured, then shifted
                // left by the rectangle's offset plus half its width. This centres it horizontally
                // on x 0.
                fighter.SetPosition(0, 0, startH);
                {
                    int[] rect = fighter.GetRenderRect();
                    fighter.SetPosition(-rect[0] - rect[2] / 2, 0, startH);
                }

                // Seeds the random generator with the creature id before drawing the count of
                // update cycles (Util.Random(40)) to run, so the same creature gets the same
                // number of cycles. This leaves its animation in a varied pose.
                Util.Randomize(fighter.creature_.id_);
                for (int i = Util.Random(40), n = 0; n < i; ++n)
                {
                    viewport.BeginUpdate();
                    viewport.EndUpdate();
                }

                kairo.unity.ui.Image offscreen = null;

                // The fighter is added to the shared fighters_ list only for the render. The
                // finally block removes the last element, so nothing else may append to fighters_
                // in between.
                fighters_.AddElement(fighter);

                try
                {
                    int[] rect = viewport.GetViewRect();

                    // Ground creatures get the camera and its look-at point lowered by 60. The
                    // look-at height is then pushed out again by its own offset from the camera,
                    // which doubles that offset.
                    if (fieldUnit.area_ != 2)
                    {
                        int cameraDown = 60;
                        viewport.camera_[2] += cameraDown;
                        viewport.cameraAt_[2] += cameraDown;
                    }

                    float rateH = viewport.cameraAt_[2] - viewport.camera_[2];
                    viewport.cameraAt_[2] += rateH;

                    ClearZSortObjects();
                    rect = viewport.GetViewRect();
                    int ofsX = (int)((int)(rect[0] + rect[2] / 2) - viewport.camera_[0]);
                    int ofsY = (int)(rect[1] + rect[3] / 2 + viewport.camera_[2] - viewport.camera_[1]);
                    if (fieldUnit.area_ != 2)
                    {
                        ofsY -= 30;
                    }//if
                    int[] p_g_r = fighter.GetPerspectiveRect();
                    int x = ofsX + p_g_r[0], y = ofsY + p_g_r[1], right = x + p_g_r[2], bottom = y + p_g_r[3];
                    // If the perspective rectangle overflows the left, right or top edge of the
                    // view, the canvas is enlarged. ratioX and ratioY give the needed size as
                    // percentages of 77x76, passed through ClampMin with 100, and the larger one
                    // scales both sides. Example: a 100-wide fighter gives ratio 129 and a 99x98
                    // canvas.
                    if (x < rect[0] || rect[0] + rect[2] < right || y < rect[1])//頭か耳が切れたら
                    {
                        int ratioX = ClampMin((right - x) * 100 / 77, 100);
                        int ratioY = ClampMin((bottom - y) * 100 / 76, 100);
                        int ratio = (ratioX > ratioY) ? ratioX : ratioY;
                        int w = 77 * ratio / 100, h = 76 * ratio / 100;
                        offscreen = kairo.unity.ui.Image.CreateImage(w, h, (kairo.unity.ui.Image.Format)3, unchecked((kairo.unity.ui.Image.Filter)(-1)));
                        viewport.SetViewportRect(0, 0, w, h);
                        rect = viewport.GetViewRect();
                        ofsX = (int)((int)(rect[0] + rect[2] / 2) - viewport.camera_[0]);
                        ofsY = (int)(rect[1] + rect[3] / 2 + viewport.camera_[2] - viewport.camera_[1]);
                        if (fieldUnit.area_ != 2)
                        {
                            ofsY -= 30;

                            //SEB要素の確保
                            int cameraUp = h - 76;
                            if (cameraUp > 10)
                            {
                                cameraUp = 10 + (cameraUp - 10) / 2;
                            }//if
                            viewport.camera_[2] += cameraUp;
                            viewport.cameraAt_[2] += cameraUp;
                            ofsY += cameraUp;
                        }//if
                    }
                    else
                    {
                        offscreen = kairo.unity.ui.Image.CreateImage(77, 76, (kairo.unity.ui.Image.Format)3, unchecked((kairo.unity.ui.Image.Filter)(-1)));
                    }//if

                    if (rank == 0)
                    {
                        ofsX += rect[2] / 2;
                    }//if
                    // For rank 3, a looping attack animation is set to the frame equal to the
                    // creature's animation speed. Any other animation is set to state 1 at the
                    // frame from ClampMax(2, last frame).
                    if (rank == 3)
                    {
                        if (fighter.IsLoopAttackAnimation())
                        {
                            fighter.frame_ = creature.GetAnimationSpeed();
                        }
                        else
                        {
                            fighter.state_ = 1;
                            fighter.frame_ = ClampMax(2, creature.GetSeb().GetMaxFrame() - 1);
                        }//if
                    }//if
                    // The background is z-sorted and drawn first and the list is then cleared, so
                    // the fighter's own z objects are sorted and drawn on top in a second pass.
                    kairo.unity.graphics.Offscreen.Render(offscreen, new kairo.unity.graphics.Offscreen.RenderMethod((g, screen) =>
                    {
                        RenderZBackGround(viewport, field, 0);
                        Zsort(0);
                        DrawZSortObjects(g, 0, false);
                        ClearZSortObjects();
                        if (rank != -1)
                        {
                            fighter.Render(ofsX, ofsY);
                        }//if
                        Zsort(0);
                        DrawZSortObjects(g, 0, false);
                        return true;
                    }));
                    const int SIZEX = 154, SIZEY = 152;
                    // The canvas is always resized to 154x152, double the 77x76 well, including an
                    // enlarged canvas. DrawPhotoFrame draws it at scale 0.5, so it fits the well.
                    offscreen.Resize(SIZEX, SIZEY);

                    // Runs 4 smoothing passes. Each pixel's colour becomes (average of its up-left
                    // and down-right neighbours + 2 * itself) / 3. Example for one channel:
                    // neighbours 0.3 and 0.6 with a centre of 0.9 give (0.45+1.8)/3 = 0.75.
                    if (rank == 0 || rank == 1)
                    {
                        UnityEngine.Color[][] smooth = java.util.JTool.MakeArray<UnityEngine.Color[][]>(new int[] { offscreen.GetHeight(), 2 });
                        UnityEngine.Color[] pix = offscreen.GetPixels(0, 0, offscreen.GetWidth(), offscreen.GetHeight(), null, 0);

                        for (int loop = 0; loop < 4; loop++)
                        {
                            int smoothCount = 0;
                            int width = offscreen.GetWidth();
                            int height = offscreen.GetHeight();
                            for (int col = 0; col <= width; col++)
                            {
                                if (col < width)
                                {
                                    for (int row = 0; row < height; row++)
                                    {
                                        UnityEngine.Color combination = new UnityEngine.Color(0, 0, 0, 1);
                                        int blurCount = 0;
                                        if (0 <= col - 1 && 0 <= row - 1)
                                        {
                                            combination += pix[(row - 1) * width + col - 1];
                                            blurCount++;
                                        }//if
                                        if (col + 1 < width && row + 1 < height)
                                        {
                                            combination += pix[(row + 1) * width + col + 1];
                                            blurCount++;
                                        }//if
                                        combination /= blurCount;
                                        smooth[row][smoothCount] = (combination + pix[row * width + col] * 2) / 3;
                                    }//for row
                                }//if
                                // Columns are written back one step late through a two-column ring
                                // buffer. The column to the left is stored only after the current
                                // column has read it, so each pass reads unsmoothed neighbours,
                                // and the extra iteration at col == width flushes the last column.
                                if (col >= 1)
                                {
                                    int find = (smoothCount - 1 + smooth[0].Length) % smooth[0].Length;
                                    for (int row = 0; row < height; row++)
                                    {
                                        pix[row * width + col - 1] = smooth[row][find];
                                    }//for row
                                }//if
                                smoothCount = (smoothCount + 1) % smooth[0].Length;
                            }//for col
                        }//for loop

                        offscreen.SetPixels(0, 0, offscreen.GetWidth(), offscreen.GetHeight(), pix, 0);
                    }//if
                }
                finally
                {
                    fighters_.RemoveElementAt(fighters_.Size() - 1);
                }

                // Disposes and clears only the images this call loaded, which returns both caches
                // to their earlier state.
                for (int i = 0; i < loadImageIndexList.Count; ++i)
                {
                    if (creatureImages_[loadImageIndexList[i]] != null)
                    {
                        creatureImages_[loadImageIndexList[i]].Dispose();
                    }//if
                    creatureImages_[loadImageIndexList[i]] = null;
                }//for i
                for (int i = 0; i < loadStageImageIndexList.Count; ++i)
                {
                    if (resStage_.img[loadStageImageIndexList[i]] != null)
                    {
                        resStage_.img[loadStageImageIndexList[i]].Dispose();
                    }//if
                    resStage_.img[loadStageImageIndexList[i]] = null;
                }//for i

                return offscreen;
        }
        /// <summary>
        /// When the graphics context uses a local matrix, the frame is drawn at the origin under a
        /// pushed translate. The method then pushes a second translate for the inner well and pops
        /// both at the end. The returned array is shared and holds the well's rectangle relative to
        /// the frame: [gx, gy, 77, 76].
        /// </summary>
        public int[] DrawPhotoFrame(kairo.unity.ui.Graphics g, int x, int y, kairo.unity.ui.Image image, int width = 88, int height = 108)
        {
                if (g.CheckLocalMatrix())
                {
                    g.PushMatrix(kairo.unity.ui.Matrix.Translate(x, y));
                    x = y = 0;
                }//if

                g.SetColor(0x56, 0x56, 0x56);
                g.FillRect(x, y, width, height);
                g.SetColor(0xf7, 0xf7, 0xf7);
                g.FillRect(x + 1, y + 1, width - 2, height - 2);

                // Centres the 77x76 well horizontally and uses the same inset at the top. Example:
                // the default width of 88 gives gx = gy = 5.
                int gx = (width - 77) / 2, gy = gx;
                DrawPhotoFrame_reuslt[0] = gx;
                DrawPhotoFrame_reuslt[1] = gy;
                DrawPhotoFrame_reuslt[2] = 77;
                DrawPhotoFrame_reuslt[3] = 76;
                if (g.CheckLocalMatrix())
                {
                    g.PushMatrix(kairo.unity.ui.Matrix.Translate(gx, gy));
                }//if
                else
                {
                    gx += x;
                    gy += y;
                }//if
                g.SetColor(0xe0, 0xe0, 0xe0);
                g.FillRect(gx - 1, gy - 1, 79, 78);
                g.SetColor(0x92, 0x92, 0x92);
                g.FillRect(gx + 77, gy - 1, 1, 78);
                g.SetColor(0, 0, 0);
                g.FillRect(gx, gy, 77, 76);

                if (image != null)
                {
                    // Scale 0.5 fits the 154x152 image from MakePhoto into the 77x76 well.
                    g.PushMatrix(kairo.unity.ui.Matrix.Scale(0.5f, 0.5f, 0, 0));
                    g.DrawImage(image, gx, gy);
                    g.PopMatrix();
                }//if

                if (g.CheckLocalMatrix())
                {
                    g.PopMatrix();
                }//if

                if (g.CheckLocalMatrix())
                {
                    g.PopMatrix();
                }//if

                return DrawPhotoFrame_reuslt;
        }
        /// <summary>
        /// Snaps the width down to 1 + n*6 so the 5 px bars and 1 px dividers tile exactly.
        /// Example: width 40 gives 6 bars and width 37. The track (frame 2) spans width-2, and the
        /// fill is frame 3 while point &lt; max and frame 4 once point reaches max. The cap (frame
        /// 0) and the dividers (frame 1) are drawn last, over the fill.
        /// </summary>
        public void DrawPhotoGauge(kairo.unity.ui.Graphics g, int x, int y, int width, int point, int max, int anchor = 0)
        
        {
                const int BAR_WIDTH = 5;

                int dotCount = (width - 1) / (BAR_WIDTH + 1);
                width = 1 + dotCount * (BAR_WIDTH + 1);
                int[] rect = kairo.unity.ui.Graphics.GetAnchorPosition(x, y, width, 9, anchor);
                int drawX = rect[0] + 1;
                int drawY = rect[1] + 3;
                int gaugeWidth = width - 2;
                DrawSebRepeat(g, resCom_, drawX, drawY, 200, 2, gaugeWidth);
                if (point > 0)
                {
                    // The fill length comes from Graph.Easing with point-1 of max-1 steps over
                    // 1..gaugeWidth. When point is 0 or lower, only the empty track is drawn.
                    gaugeWidth = kairo.unity.graph.Graph.Easing(1, gaugeWidth, max - 1, point - 1, 0);
                    if (point < max)
                    {
                        DrawSebRepeat(g, resCom_, drawX, drawY, 200, 3, gaugeWidth);
                    }
                    else
                    {
                        DrawSebRepeat(g, resCom_, drawX, drawY, 200, 4, gaugeWidth);
                    }//if
                }//if
                resCom_.DrawSeb(g, rect[0], rect[1], 200, 0);
                for (int i = 0; i < dotCount; i++)
                {
                    resCom_.DrawSeb(g, rect[0] + 1 + i * (BAR_WIDTH + 1), rect[1], 200, 1);
                }
        }
        /// <summary>
        /// Moves each bonus still in state 0 to state 1 once its point threshold is at or below the
        /// total in save_.ints[124]. Entries in other states, and null entries, are left unchanged.
        /// </summary>
        public void UpdatePhotoBonus()
        {
                for (int i = 0; i < photoBonusData_.Length; i++)
                {
                    data.PhotoBonusData photoData = photoBonusData_[i];
                    if (photoData == null || photoData.state_ != 0)
                    {
                        continue;
                    }//if
                    if (photoData.points_ <= (int)save_.ints[124])
                    {
                        photoData.ChangeState(1);
                    }//if
                }//for
        }
        /// <summary>
        /// Returns true only when FLAG_PHOTO_REQUEST is set and at least one bonus is in state 1,
        /// the state UpdatePhotoBonus moves reached bonuses to.
        /// </summary>
        public bool CheckAcquirePhotoBonus()
        {
                if (!Check(FLAG_PHOTO_REQUEST))
                {
                    return false;
                }//if
                for (int i = 0; i < photoBonusData_.Length; i++)
                {
                    data.PhotoBonusData photoData = photoBonusData_[i];
                    if (photoData == null || photoData.state_ != 1)
                    {
                        continue;
                    }//if
                    return true;
                }//for
                return false;
        }
        /// <summary>
        /// Returns true as soon as any item in table 9 that is exhibited in the medal shop still
        /// has its new_ flag set.
        /// </summary>
        public bool IsNewMedalshopItem()
        {
                foreach (data.ItemData item in itemDataTable_[9])
                {
                    if (item.IsExhibitMedalshop() && item.new_)
                    {
                        return true;
                    }
                }
                return false;
        }
        /// <summary>
        /// Starts at 4 and adds 6 per count in SAVEI_CHALLENGE_MEDAL. Example: 2 gives 16.
        /// </summary>
        public int GetChallengeMedal()
        {
                int n = 4 + (int)save_.ints[SAVEI_CHALLENGE_MEDAL] * 6;
                return n;
        }
        /// <summary>
        /// The cost is 3, or 5 when lockLevel is 6 or more. The stage argument does not affect the
        /// result.
        /// </summary>
        public int GetPickMedalCost(data.StageData stage, int lockLevel)
        {
                int result = 3;
                if (lockLevel >= 6)
                    result = 5;
                return result;
        }
        /// <summary>
        /// Lays the blocks out from the right edge of the game width: 63 px for medals and 53 px
        /// for points. If only one block is drawn, it ends at the right edge. If both are drawn,
        /// the point block follows the medal block after x moves by 63.
        /// </summary>
        public void DrawMedalPoint(kairo.unity.ui.Graphics g, int y, bool medal = true, bool point = true)
        {
                surface.GameView gameView = surface.GameView.GetInstance();
                int x = gameView.GetGameWidth();
                int sy = y;
                if (medal)
                {
                    x -= 63;
                }//if
                if (point)
                {
                    x -= 53;
                }//if
                if (medal)
                {
                    form.FormManager formManager = form.FormManager.GetInstance();
                    resCom_.DrawSeb(g, x, sy, RESCOM_MEDAL_BG);
                    resCom_.DrawSebAnchor(g, x + 18 + 9, sy + 1 - 4, 145, 0, 2);
                    DrawNumImage(g, 38, (long)GetMedal(), x + 50 + 10, sy + 1, 0, 4);
                    // The plus icon and touch area 39 are added only while the current form is the
                    // top form. While that touch is held, the background is redrawn with frame 1
                    // in render mode (1, 128, 128).
                    if (formManager.GetCurrentForm() == formManager.GetTopForm())
                    {
                        resCom_.DrawSebAnchor(g, x + 6, sy, RESCOM_MEDAL_PLUS, 0);
                        if (surface.GameView.GetInstance().CheckTouch(39))
                        {
                            g.SetRenderMode(1, 128, 128);
                            resCom_.DrawSeb(g, x, sy, RESCOM_MEDAL_BG, 1);
                            g.SetRenderMode();
                        }//if
                        surface.GameView.AddTouch(g, 39, x - 5, sy - 5, 80, 25, 0, kairo.unity.surface.TouchOption.Create(4));
                    }//if
                    x += 63;
                }//if
                if (point)
                {
                    resCom_.DrawSeb(g, x, sy, RESCOM_POINT_BG);
                    resCom_.DrawSebAnchor(g, x + 18, sy + 1, 106, 0, 2);
                    // The point total is read from save_.ints[15].
                    DrawNumImage(g, 38, (long)((int)save_.ints[15]), x + 50, sy + 1, 0, 4);
                }//if
        }
        /// <summary>
        /// Replaces the transient lists with new empty Vectors, nulls the caches and script state,
        /// and creates fresh game, field, battle and runway forms. It also clears reservedAllInit_
        /// and returns true in every case.
        /// </summary>
        public bool AllInit()
        {
                shopGoods_ = null;
                field_ = null;
                popupMessages_ = new java.util.Vector();
                popupScriptBuffer_ = null;
                viewportList_ = new java.util.Vector();
                vapourList_ = new java.util.Vector();
                vapourBuffer_ = new java.util.Vector();
                effect_ = new java.util.Vector();
                objects_ = new java.util.Vector();
                effectObjectBuffer_ = new java.util.Vector();
                effectObjects_ = new java.util.Vector();
                effectEvents_ = new java.util.Vector();
                imgOffScreen_ = null;
                updateStoreEnable_ = true;
                fighters_ = new java.util.Vector();
                consortList_ = null;
                challengeCoop_ = null;
                challengeOtherTeams_ = new data.Character[0][];
                emblemBuffer_ = new java.util.Vector();
                bullets_ = new java.util.Vector();
                pubObjects_ = new java.util.Vector();
                roomObjectEmphasis_ = new java.util.Vector();
                checkScriptWait_ = 0;
                checkScriptIndex_ = null;
                checkScriptData_ = null;
                auraGaugeUpCardInfo_ = null;
                frmGame_ = new form.GameForm();
                frmField_ = new form.FieldForm();
                frmBattle_ = new form.BattleForm();
                frmRunway_ = new form.RunwayForm();
                reservedAllInit_ = false;
                return true;
        }
    }
}
