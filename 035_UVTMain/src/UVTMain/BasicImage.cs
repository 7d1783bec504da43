/*
 * Wraps a document page image, a portrait field or a plain bitmap as its own bitmap copy tagged
 * with a page side and a lighting name. SortOrder ranks images by those two tags so a caller can
 * pick a preferred one. BitmapWithCaption draws the copy on a taller white canvas with the side
 * and lighting printed underneath.
 */
using CaldaVel.MiteTia.SDK.TransactionDocument;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace UVTMain
{
    public class BasicImage
    {
        public string Id;
        public string Name;
        public Bitmap Bmp;
        public DocumentSide Side;
        public string Lighting;

        //In order to choose the best image - White front first, then NearIR front, then White back, then NIR back.
        public int SortOrder
        {
            get
            {
                // Lower is better: White front 0, NearInfrared front 5, White back 10,
                // NearInfrared back 15; any other lighting returns 99 whatever the side.
                int order = 0;

                if (Lighting != "White" && Lighting != "NearInfrared") return 99;
                if (Lighting == "White") order = 0;
                if (Lighting == "NearInfrared") order = 5;
                if(Side == DocumentSide.Back) order += 10;

                return order;
            }
        }

        public bool IsFrontWhite
        {
            get
            {
                return Side == DocumentSide.Front && Lighting == "White";
            }
        }

        public BasicImage(DocumentImage I)
        {
            // Any exception while copying is swallowed; fields assigned before the failure keep
            // their values and the rest stay at defaults, so Bmp can be null.
            try
            {
                this.Id = I.Id;
                this.Name = I.Name;
                Bmp = new Bitmap(I.Bitmap);
                this.Side = I.Side;
                this.Lighting = I.Lighting;
            }
            catch (Exception) { }
        }

        public BasicImage(DocumentField F)
        {
            try
            {
                this.Id = F.Id;
                this.Name = F.DisplayName;
                Bmp = new Bitmap((Bitmap)F.Value);
                // Portrait fields carry no side or lighting, so they are tagged as front under
                // white light and rank first in SortOrder.
                this.Side = DocumentSide.Front;
                this.Lighting = "White";
            }
            catch (Exception) { }
        }

        public BasicImage(Bitmap B, string lighting, string name)
        {
            try
            {
                // A raw bitmap has no source id, so a new GUID is generated for each instance.
                this.Id = Guid.NewGuid().ToString();
                this.Name = name;
                Bmp = new Bitmap(B);
                this.Side = DocumentSide.Front;
                this.Lighting = lighting;
            }
            catch (Exception) { }
        }

        public Bitmap BitmapWithCaption
        {
            get
            {
                string cap = this.Side.ToString() + " [" + this.Lighting + "]";

                // The canvas adds 120 px below the image and is filled white first. For a 1000x600
                // image the canvas is 1000x720, and the caption box spans y 620 to 720 with the
                // text centred in it.
                Bitmap B1 = new Bitmap(Bmp.Width, Bmp.Height + 120, Bmp.PixelFormat);
                using (Graphics g1 = Graphics.FromImage(B1))
                {
                    g1.FillRectangle(Brushes.White, 0, 0, Bmp.Width, Bmp.Height + 120);
                    g1.DrawImage(Bmp, 0, 0);
                }
                RectangleF RT = new RectangleF(0, Bmp.Height + 20, Bmp.Width, 100);

                Graphics g = Graphics.FromImage(B1);
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
                StringFormat SF = new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
                g.DrawString(cap, new Font("Tahoma", 60), Brushes.Black, RT, SF);
                g.Flush();

                return B1;
            }
        }
    }
}
