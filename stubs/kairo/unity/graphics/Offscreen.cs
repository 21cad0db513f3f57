// Stand-in for the framework's Offscreen: an image that a render method draws into. The render
// runs at most once a frame, when the image is asked for. Nothing is really drawn, but the text a
// render records is kept with the image and recorded again on the frames its render skips
// (returns false), since the image still shows it.
using System;
using System.Collections.Generic;
using kairo.unity.ui;

namespace kairo.unity.graphics
{
    public class Offscreen : UnityEngine.Object
    {
        public delegate bool RenderMethod(Graphics g, Offscreen offscreen);

        public delegate void GetLayoutMethod(out int width, out int height, out Image.Format format, out Image.Filter filterMode);

        private static int frame_;

        private RenderMethod dynamicRender_;
        private RenderMethod staticRender_;
        private GetLayoutMethod layout_;
        private int depth_;
        private Image image_;
        private bool empty_ = true;
        private int renderedFrame_ = -1;
        private List<(int x, int y, string text)> text_ = new List<(int x, int y, string text)>();

        private Offscreen(Image image)
        {
            image_ = image;
        }

        // dynamicRender draws the content; staticRender (may be null) is run when the image is
        // made; layout gives the image's size and format.
        public static Offscreen CreateOffscreen(RenderMethod dynamicRender, RenderMethod staticRender, GetLayoutMethod layout, int depth)
        {
            Offscreen offscreen = new Offscreen(null);
            offscreen.dynamicRender_ = dynamicRender;
            offscreen.staticRender_ = staticRender;
            offscreen.layout_ = layout;
            offscreen.depth_ = depth;
            offscreen.MakeImage();
            return offscreen;
        }

        // Runs render once into image.
        public static void Render(Image image, RenderMethod render)
        {
            Offscreen offscreen = new Offscreen(image);
            render(image.GetGraphics(), offscreen);
        }

        // Called by the form stack when a new frame is drawn.
        internal static void NextFrame()
        {
            frame_++;
        }

        public Image Image
        {
            get
            {
                if (dynamicRender_ != null && renderedFrame_ != frame_)
                {
                    renderedFrame_ = frame_;
                    RenderNow();
                }
                return image_;
            }
        }

        // True until a render has drawn something, and again after Clear.
        public bool IsEmpty
        {
            get { return empty_; }
        }

        public void Clear(int r, int g, int b, int a)
        {
            image_.Fill(((a & 0xff) << 24) | ((r & 0xff) << 16) | ((g & 0xff) << 8) | (b & 0xff));
            empty_ = true;
            text_.Clear();
        }

        public void Dispose()
        {
            if (image_ != null) image_.Dispose();
            dynamicRender_ = null;
            staticRender_ = null;
        }

        private void MakeImage()
        {
            int width, height;
            Image.Format format;
            Image.Filter filter;
            layout_(out width, out height, out format, out filter);
            image_ = Image.CreateImage(width, height, format, filter);
            if (staticRender_ != null) staticRender_(image_.GetGraphics(), this);
        }

        private void RenderNow()
        {
            int width, height;
            Image.Format format;
            Image.Filter filter;
            layout_(out width, out height, out format, out filter);
            if (width != image_.GetWidth() || height != image_.GetHeight())
            {
                MakeImage();
                empty_ = true;
                text_.Clear();
            }
            int start = Graphics.DrawnText.Count;
            if (dynamicRender_(image_.GetGraphics(), this))
            {
                empty_ = false;
                text_ = Graphics.DrawnText.GetRange(start, Graphics.DrawnText.Count - start);
            }
            else
            {
                Graphics.DrawnText.RemoveRange(start, Graphics.DrawnText.Count - start);
                Graphics.DrawnText.AddRange(text_);
            }
        }
    }
}
