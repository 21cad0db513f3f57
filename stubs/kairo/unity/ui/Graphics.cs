// Stand-in for the framework's Graphics (the renderer): it draws nothing, but keeps the state its
// callers read back (colour, font, render mode, blend, matrix, clip and origin stacks) and records
// every text drawn in DrawnText with its position mapped through the origin and the matrices.
using System;
using System.Collections.Generic;

namespace kairo.unity.ui
{
    public class Graphics
    {
        // Anchor bits: 2 centres and 4 right-aligns horizontally; 32 centres and 64 bottom-aligns vertically.
        internal const int HCENTER = 2, RIGHT = 4, VCENTER = 32, BOTTOM = 64;

        // The text drawn since the host last cleared it (the form stack clears it at each full redraw).
        public static readonly List<(int x, int y, string text)> DrawnText = new List<(int x, int y, string text)>();

        private static float outlineWidth_ = 1f;

        private readonly Image target_;
        private readonly kairo.unity.graphics.MeshManager meshManager_ = new kairo.unity.graphics.MeshManager();

        private int color_;
        private readonly List<Font> fonts_ = new List<Font>();
        private int renderOperator_, renderSrcRatio_, renderDstRatio_;
        private readonly Stack<int[]> renderModes_ = new Stack<int[]>();
        private readonly Stack<int[]> blendModes_ = new Stack<int[]>();
        private readonly List<Matrix> matrices_ = new List<Matrix>();
        private float[] clip_;
        private readonly Stack<float[]> clips_ = new Stack<float[]>();
        private bool figureClipping_, figureClipMode_, figureClip_;
        private float originX_, originY_;
        private readonly Stack<float[]> origins_ = new Stack<float[]>();
        private readonly Stack<bool> localCoordinations_ = new Stack<bool>();
        private int[] renderRect_;
        private float scale_ = 1f;

        // A graphics for an image, or for the screen when target is null.
        public Graphics(Image target)
        {
            target_ = target;
            ResetRender();
        }

        // ---- colour ----

        public static int GetColorOfRGB(int r, int g, int b)
        {
            return unchecked((int)0xff000000) | ((r & 0xff) << 16) | ((g & 0xff) << 8) | (b & 0xff);
        }

        public void SetColor(int r, int g, int b)
        {
            color_ = GetColorOfRGB(r, g, b);
        }

        public void SetColor(int color)
        {
            color_ = color;
        }

        public int GetColor()
        {
            return color_;
        }

        public static void SetOutlineWidth(float width)
        {
            outlineWidth_ = width;
        }

        // ---- font ----

        // The current font (callers pass null).
        public Font GetFont(Font font)
        {
            return fonts_[fonts_.Count - 1];
        }

        public void PushFont(int size)
        {
            fonts_.Add(new Font(size));
        }

        public void PopFont()
        {
            if (fonts_.Count > 1) fonts_.RemoveAt(fonts_.Count - 1);
        }

        public int StringWidth(string str)
        {
            return GetFont(null).StringWidth(str);
        }

        // ---- render mode and blend ----

        public void SetRenderMode()
        {
            SetRenderMode(0, 255, 0);
        }

        public void SetRenderMode(int op, int srcRatio)
        {
            SetRenderMode(op, srcRatio, 255 - srcRatio);
        }

        public void SetRenderMode(int op, int srcRatio, int dstRatio)
        {
            renderOperator_ = op;
            renderSrcRatio_ = srcRatio;
            renderDstRatio_ = dstRatio;
        }

        public void PushRenderMode(int op, int srcRatio, int dstRatio)
        {
            renderModes_.Push(new int[] { renderOperator_, renderSrcRatio_, renderDstRatio_ });
            SetRenderMode(op, srcRatio, dstRatio);
        }

        public void PopRenderMode()
        {
            if (renderModes_.Count == 0) return;
            int[] mode = renderModes_.Pop();
            SetRenderMode(mode[0], mode[1], mode[2]);
        }

        public int GetRenderModeOperator()
        {
            return renderOperator_;
        }

        public int GetRenderModeSrcRatio()
        {
            return renderSrcRatio_;
        }

        public void PushBlendMode(int mode, int color)
        {
            blendModes_.Push(new int[] { mode, color });
        }

        public void PushBlendMode(int mode, int r, int g, int b, int a)
        {
            PushBlendMode(mode, ((a & 0xff) << 24) | ((r & 0xff) << 16) | ((g & 0xff) << 8) | (b & 0xff));
        }

        public void PopBlendMode()
        {
            if (blendModes_.Count > 0) blendModes_.Pop();
        }

        // ---- matrices ----

        // Pushes a copy of m (identity for null); drawing maps through every pushed matrix, the
        // last pushed applied first.
        public void PushMatrix(Matrix m)
        {
            matrices_.Add(m == null ? new Matrix() : m.Copy());
        }

        public void PopMatrix()
        {
            if (matrices_.Count > 0) matrices_.RemoveAt(matrices_.Count - 1);
        }

        // Replaces the last pushed matrix (pushes it when none is pushed).
        public void SetMatrix(Matrix m)
        {
            PopMatrix();
            PushMatrix(m);
        }

        // A copy of the last pushed matrix, written into dst when one is given.
        public Matrix GetMatrix(Matrix dst)
        {
            Matrix top = matrices_.Count > 0 ? matrices_[matrices_.Count - 1] : new Matrix();
            if (dst == null) return top.Copy();
            dst.Set(top);
            return dst;
        }

        // All pushed matrices combined, written into dst when one is given.
        public Matrix GetLocalMatrix(Matrix dst)
        {
            Matrix total = new Matrix();
            foreach (Matrix m in matrices_)
            {
                total.PreConcat(m);
            }
            if (dst == null) return total;
            dst.Set(total);
            return dst;
        }

        // Whether any matrix is pushed.
        public bool CheckLocalMatrix()
        {
            return matrices_.Count > 0;
        }

        // With a matrix pushed, x and y become a pushed translation and are set to 0, so drawing
        // is relative to them; EndLocalCoordination undoes it.
        public void BeginLocalCoordination(ref int x, ref int y)
        {
            bool local = CheckLocalMatrix();
            if (local)
            {
                PushMatrix(Matrix.Translate(x, y));
                x = y = 0;
            }
            localCoordinations_.Push(local);
        }

        public void BeginLocalCoordination(ref float x, ref float y)
        {
            bool local = CheckLocalMatrix();
            if (local)
            {
                PushMatrix(Matrix.Translate(x, y));
                x = y = 0;
            }
            localCoordinations_.Push(local);
        }

        public void EndLocalCoordination()
        {
            if (localCoordinations_.Count > 0 && localCoordinations_.Pop())
            {
                PopMatrix();
            }
        }

        // Maps x,y pairs in place from drawing coordinates to this graphics' own coordinates
        // (through the matrices, then the origin).
        public void TransformPoints(float[] pts)
        {
            GetLocalMatrix(null).MapPoints(pts);
            for (int i = 0; i + 1 < pts.Length; i += 2)
            {
                pts[i] += originX_;
                pts[i + 1] += originY_;
            }
        }

        // ---- origin ----

        public void SetOrigin(float x, float y)
        {
            originX_ = x;
            originY_ = y;
        }

        public void PushOrigin(float x, float y, bool relative)
        {
            origins_.Push(new float[] { originX_, originY_ });
            if (relative)
            {
                originX_ += x;
                originY_ += y;
            }
            else
            {
                SetOrigin(x, y);
            }
        }

        public void PopOrigin()
        {
            if (origins_.Count == 0) return;
            float[] o = origins_.Pop();
            SetOrigin(o[0], o[1]);
        }

        // ---- clip ----

        public void SetClip(float x, float y, float width, float height)
        {
            clip_ = new float[] { x, y, width, height };
        }

        public void ClearClip()
        {
            clip_ = null;
        }

        public void PushClip(float x, float y, float width, float height)
        {
            clips_.Push(clip_);
            SetClip(x, y, width, height);
        }

        public void PopClip()
        {
            if (clips_.Count > 0) clip_ = clips_.Pop();
        }

        // Pushes the intersection of the current clip and the rectangle.
        public void ClipRect(float x, float y, float width, float height)
        {
            ClipRect(x, y, width, height, true);
        }

        public void ClipRect(float x, float y, float width, float height, bool push)
        {
            if (push) clips_.Push(clip_);
            if (clip_ != null)
            {
                float left = Math.Max(x, clip_[0]), top = Math.Max(y, clip_[1]);
                float right = Math.Min(x + width, clip_[0] + clip_[2]);
                float bottom = Math.Min(y + height, clip_[1] + clip_[3]);
                clip_ = new float[] { left, top, Math.Max(right - left, 0), Math.Max(bottom - top, 0) };
            }
            else
            {
                SetClip(x, y, width, height);
            }
        }

        public void SetFigureClipBegin(bool begin)
        {
            figureClipping_ = begin;
        }

        public void SetFigureClipEnd()
        {
            figureClipping_ = false;
            figureClip_ = true;
        }

        public void SetFigureClipMode(bool mode)
        {
            figureClipMode_ = mode;
        }

        public void ClearFigureClip()
        {
            figureClipping_ = false;
            figureClip_ = false;
        }

        // ---- render target ----

        // True for the screen, false for a graphics drawing into an image.
        public bool IsGUI()
        {
            return target_ == null;
        }

        public void ResetRender()
        {
            color_ = GetColorOfRGB(0, 0, 0);
            fonts_.Clear();
            fonts_.Add(new Font());
            SetRenderMode();
            renderModes_.Clear();
            blendModes_.Clear();
            matrices_.Clear();
            clip_ = null;
            clips_.Clear();
            figureClipping_ = figureClip_ = false;
            originX_ = originY_ = 0;
            origins_.Clear();
            localCoordinations_.Clear();
            renderRect_ = null;
            scale_ = 1f;
        }

        // Where the game area sits on the device, and its scale; recorded text stays in game coordinates.
        public void SetRenderRect(int x, int y, int width, int height)
        {
            renderRect_ = new int[] { x, y, width, height };
        }

        public void Scale(float scale)
        {
            scale_ = scale;
        }

        public kairo.unity.graphics.MeshManager GetMeshManager()
        {
            return meshManager_;
        }

        public void Dispose(bool disposeTarget)
        {
            if (disposeTarget && target_ != null) target_.Dispose();
        }

        // ---- text (recorded) ----

        public void DrawString(string str, float x, float y)
        {
            Record(str, x, y);
        }

        public void DrawString(string str, float x, float y, int anchor)
        {
            Record(str, x, y);
        }

        // A number drawn as its decimal text.
        public void DrawString(long value, float x, float y)
        {
            Record(value.ToString(), x, y);
        }

        public void DrawString(long value, float x, float y, int anchor)
        {
            Record(value.ToString(), x, y);
        }

        public void DrawString2(string str, float x, float y, int anchor)
        {
            Record(str, x, y);
        }

        public void DrawStringBold(string str, float x, float y, int outlineColor)
        {
            Record(str, x, y);
        }

        public void DrawStringBold(string str, float x, float y, int outlineColor, int anchor)
        {
            Record(str, x, y);
        }

        // Text fitted into width.
        public void DrawText(string str, float x, float y, float width, int anchor)
        {
            Record(str, x, y);
        }

        private void Record(string str, float x, float y)
        {
            if (str == null) return;
            float[] p = { x, y };
            TransformPoints(p);
            DrawnText.Add(((int)Math.Round(p[0]), (int)Math.Round(p[1]), str));
        }

        // Anchored top-left of a width x height box at x,y.
        public static int[] GetAnchorPosition(int x, int y, int width, int height, int anchor)
        {
            float[] p = GetAnchorPositionF(x, y, width, height, anchor);
            return new int[] { (int)p[0], (int)p[1] };
        }

        public static float[] GetAnchorPositionF(float x, float y, float width, float height, int anchor)
        {
            if ((anchor & HCENTER) != 0) x -= width / 2;
            else if ((anchor & RIGHT) != 0) x -= width;
            if ((anchor & VCENTER) != 0) y -= height / 2;
            else if ((anchor & BOTTOM) != 0) y -= height;
            return new float[] { x, y };
        }

        // ---- shapes and images (nothing is drawn) ----

        public void FillRect(float x, float y, float width, float height)
        {
        }

        public void DrawRect(float x, float y, float width, float height)
        {
        }

        public void DrawRect2(float x, float y, float width, float height)
        {
        }

        public void DrawLine(float x1, float y1, float x2, float y2, float width)
        {
        }

        public void FillArc(float x, float y, float width, float height, int startAngle, int arcAngle)
        {
        }

        public void DrawImage(Image image, float x, float y)
        {
        }

        public void DrawImage(Image image, float x, float y, int srcX, int srcY, int width, int height)
        {
        }

        public void DrawScaledImage(Image image, float x, float y, float width, float height, int srcX, int srcY, int srcWidth, int srcHeight)
        {
        }

        public void DrawPolygons(Image image, float[] vertices, float[] uvs, int[] colors, int[] indices, object option)
        {
        }
    }
}
