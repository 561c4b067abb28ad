/*
 * Round-trips one bitmap through AnimatedGifEncoder to a temporary GIF. It checks that up to 256
 * colours come back exact, and that more are reduced to 256 nearby colours.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Xunit;

namespace PictureMojiAnimationGif.Tests
{
    public class AnimatedGifEncoderTests
    {
        static Bitmap 書いて読む(Bitmap 元, Color 透過色)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".gif");
            AnimationGif.AnimatedGifEncoder encoder = new AnimationGif.AnimatedGifEncoder();
            encoder.Start(path);
            encoder.SetQuality(1);
            encoder.SetTransparent(透過色);
            encoder.AddFrame(元);
            encoder.Finish();
            Bitmap 読んだ = new Bitmap(path);
            // Copying into a new Bitmap lets the file-backed one be disposed, which releases the
            // file so it can be deleted.
            Bitmap 写し = new Bitmap(読んだ);
            読んだ.Dispose();
            File.Delete(path);
            return 写し;
        }

        [Fact]
        public void 色数256までは全色をそのまま書き_それを超えると256色の近い色で書く()
        {
            Bitmap 元 = new Bitmap(20, 20);
            for (int i = 0; i < 400; i++)
            {
                // i and i + 256 give the same colour, since 256 * 7 is a multiple of 256, so the
                // 400 pixels hold exactly 256 colours.
                元.SetPixel(i % 20, i / 20, Color.FromArgb(i % 256, (i * 7) % 256, 255 - i % 256));
            }
            Bitmap 読んだ = 書いて読む(元, Color.Empty);
            for (int i = 0; i < 400; i++)
            {
                Assert.Equal(元.GetPixel(i % 20, i / 20).ToArgb(), 読んだ.GetPixel(i % 20, i / 20).ToArgb());
            }

            for (int i = 0; i < 400; i++)
            {
                // Here every pixel differs: i = 44 gives (44, 0, 0) and i = 300 gives (44, 128,
                // 0), so 400 colours must shrink to 256.
                元.SetPixel(i % 20, i / 20, Color.FromArgb(i % 256, i / 256 * 128, 0));
            }
            読んだ = 書いて読む(元, Color.Empty);
            HashSet<int> 色 = new HashSet<int>();
            int 同じ = 0;
            for (int i = 0; i < 400; i++)
            {
                Color c = 読んだ.GetPixel(i % 20, i / 20);
                色.Add(c.ToArgb());
                同じ += c.ToArgb() == 元.GetPixel(i % 20, i / 20).ToArgb() ? 1 : 0;
                // Each read-back pixel may be off by at most 128 in red and green together.
                Assert.InRange(Math.Abs(c.R - i % 256) + Math.Abs(c.G - i / 256 * 128), 0, 128);
            }
            Assert.Equal(256, 色.Count);
            Assert.Equal(256, 同じ);
        }
    }
}
