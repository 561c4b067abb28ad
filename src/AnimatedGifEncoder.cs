/*
 * Encodes a series of images into an animated GIF89a file written straight to disk. Start writes
 * the signature and sets the first-frame flag. Each AddFrame reduces the image to 24-bit RGB
 * values, builds a local colour table of at most 256 entries and maps every pixel to an index in
 * it. The screen descriptor and the optional loop block are written only before the first frame.
 * The settings fields are read on each AddFrame, so a setter called between frames affects only
 * later frames. Start must come first and Finish last, because every write goes to the stream
 * Start opens.
 */
namespace AnimationGif
{
    /// <summary>
    /// Writes a GIF89a file frame by frame: Start opens the file, AddFrame writes each frame with
    /// its own colour table and a graphic control block, and Finish writes the trailer and closes
    /// it.
    /// </summary>
    public class AnimatedGifEncoder
    {
        private System.IO.Stream _出力;
        private bool _先頭フレーム = true;
        /// <summary>
        /// Disposal method, kept to three bits by SetDispose and placed in bits 2 to 4 of the
        /// graphic control block's packed byte.
        /// </summary>
        private int _破棄方法 = 0;
        // Hundredths of a second.
        private int _遅延 = 0;
        // -1 writes no looping block, 0 loops for ever.
        private int _繰り返し = -1;
        // Every _品質th pixel is counted when a frame of more than 256 colours is reduced.
        private int _品質 = 10;
        /// <summary>
        /// While this is Color.Empty, no transparent index is looked up or flagged.
        /// </summary>
        private System.Drawing.Color _透過色 = System.Drawing.Color.Empty;

        public void Start(string FileName)
        {
            // FileMode.Create replaces any existing file. Resetting the flag lets one encoder
            // write another file with its own screen descriptor.
            _出力 = new System.IO.FileStream(FileName, System.IO.FileMode.Create, System.IO.FileAccess.Write);
            _先頭フレーム = true;
            書く(System.Text.Encoding.ASCII.GetBytes("GIF89a"));
        }

        public void SetDispose(int code)
        {
            // Only the low three bits are kept (9 becomes 1), because the packed field is three
            // bits wide.
            _破棄方法 = code & 7;
        }

        public void SetFrameRate(float fps)
        {
            // A rate of 0 leaves the delay unchanged instead of dividing by zero. 25 fps gives 100
            // / 25 = 4 hundredths.
            if (fps != 0f)
            {
                _遅延 = (int)System.Math.Round(100f / fps);
            }
        }

        public void SetRepeat(int iter)
        {
            _繰り返し = iter;
        }

        public void SetDelay(int ms)
        {
            // Milliseconds become hundredths, so 250 ms gives 25. Math.Round rounds halves to
            // even, so 45 ms gives 4.
            _遅延 = (int)System.Math.Round(ms / 10f);
        }

        public void SetQuality(int quality)
        {
            // Values below 1 become 1, which counts every pixel; a stride of 0 would never advance
            // the sampling loop.
            _品質 = System.Math.Max(1, quality);
        }

        public void SetTransparent(System.Drawing.Color c)
        {
            _透過色 = c;
        }

        public void AddFrame(System.Drawing.Image im)
        {
            using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(im))
            {
                int w = bmp.Width;
                int h = bmp.Height;
                int[] 画素 = new int[w * h];
                for (int y = 0; y < h; y++)
                {
                    for (int x = 0; x < w; x++)
                    {
                        // Alpha is masked off, so pixels that differ only in alpha become one
                        // colour. The array is row-major.
                        画素[x + y * w] = bmp.GetPixel(x, y).ToArgb() & 0xFFFFFF;
                    }
                }
                System.Collections.Generic.List<int> 色表 = 色表を作る(画素);
                // The table holds 2^(bits) entries, at least 2, as the format needs.
                int bits = 1;
                while ((1 << bits) < 色表.Count)
                {
                    bits++;
                }
                byte[] 索引 = new byte[画素.Length];
                // Caches the table index for each distinct colour, so the nearest-colour search
                // runs once per colour rather than once per pixel.
                System.Collections.Generic.Dictionary<int, int> 索引表 = new System.Collections.Generic.Dictionary<int, int>();
                for (int i = 0; i < 画素.Length; i++)
                {
                    int n;
                    if (!索引表.TryGetValue(画素[i], out n))
                    {
                        n = 近い色(色表, 画素[i]);
                        索引表[画素[i]] = n;
                    }
                    // Indexes stay below 256 because the table never holds more than 256 colours.
                    索引[i] = (byte)n;
                }
                int 透過索引 = -1;
                if (_透過色 != System.Drawing.Color.Empty)
                {
                    // This is -1 when the colour is absent from this frame's table, or was dropped
                    // by the reduction; the frame is then written without a transparency flag.
                    透過索引 = 色表.IndexOf(_透過色.ToArgb() & 0xFFFFFF);
                }

                if (_先頭フレーム)
                {
                    // Logical screen descriptor without a global colour table.
                    書く短整数(w);
                    書く短整数(h);
                    // Packed field 0 (no global table), background index 0 and aspect ratio 0.
                    書く(new byte[] { 0, 0, 0 });
                    // The loop block holds a 3-byte sub-block (id 1, then the 16-bit count) and a
                    // zero terminator. The screen size is taken from the first frame alone.
                    if (_繰り返し >= 0)
                    {
                        書く(new byte[] { 0x21, 0xFF, 11 });
                        書く(System.Text.Encoding.ASCII.GetBytes("NETSCAPE2.0"));
                        書く(new byte[] { 3, 1 });
                        書く短整数(_繰り返し);
                        書く(new byte[] { 0 });
                    }
                    _先頭フレーム = false;
                }
                // Graphic control extension.
                書く(new byte[] { 0x21, 0xF9, 4, (byte)((_破棄方法 << 2) | (透過索引 >= 0 ? 1 : 0)) });
                // The packed byte before this holds the disposal in bits 2 to 4 and the
                // transparency flag in bit 0, so disposal 2 with transparency gives 9.
                書く短整数(_遅延);
                書く(new byte[] { (byte)(透過索引 >= 0 ? 透過索引 : 0), 0 });
                // Image descriptor with a local colour table.
                書く(new byte[] { 0x2C, 0, 0, 0, 0 });
                書く短整数(w);
                書く短整数(h);
                // Local-table flag 0x80 plus a size exponent of bits - 1. Five colours give bits
                // 3, the byte 0x82 and 8 entries, the last 3 of them padded with black.
                書く(new byte[] { (byte)(0x80 | (bits - 1)) });
                for (int i = 0; i < (1 << bits); i++)
                {
                    int c = i < 色表.Count ? 色表[i] : 0;
                    書く(new byte[] { (byte)(c >> 16), (byte)(c >> 8), (byte)c });
                }
                // GIF needs a minimum code size of at least 2, so two-colour frames are coded with
                // 2.
                LZWで書く(索引, System.Math.Max(2, bits));
            }
        }

        public void Finish()
        {
            // Writes the trailer byte. The stream is then closed and dropped, so any further
            // AddFrame needs Start first.
            書く(new byte[] { 0x3B });
            _出力.Close();
            _出力 = null;
        }

        /// <summary>
        /// The frame's own colours in order of appearance. Past 256, the 256 most frequent of every
        /// _品質th pixel are kept, and the other colours are drawn with the nearest of them.
        /// </summary>
        private System.Collections.Generic.List<int> 色表を作る(int[] 画素)
        {
            System.Collections.Generic.List<int> 色表 = new System.Collections.Generic.List<int>();
            System.Collections.Generic.Dictionary<int, int> 頻度 = new System.Collections.Generic.Dictionary<int, int>();
            foreach (int c in 画素)
            {
                // Here 頻度 serves only as a seen-set; every count stays 0 until the sampling pass.
                if (!頻度.ContainsKey(c))
                {
                    頻度[c] = 0;
                    色表.Add(c);
                }
            }
            if (色表.Count <= 256)
            {
                return 色表;
            }
            // With 10,000 pixels at quality 10, indices 0, 10 … 9990 are counted, 1000 samples in
            // all. Colours that are never sampled keep a count of 0 and sort last.
            for (int i = 0; i < 画素.Length; i += _品質)
            {
                頻度[画素[i]]++;
            }
            色表.Sort(delegate(int a, int b) { return 頻度[b].CompareTo(頻度[a]); });
            return 色表.GetRange(0, 256);
        }

        private int 近い色(System.Collections.Generic.List<int> 色表, int c)
        {
            int 最良 = 0;
            int 最小距離 = int.MaxValue;
            for (int i = 0; i < 色表.Count; i++)
            {
                int dr = ((色表[i] >> 16) & 0xFF) - ((c >> 16) & 0xFF);
                int dg = ((色表[i] >> 8) & 0xFF) - ((c >> 8) & 0xFF);
                int db = (色表[i] & 0xFF) - (c & 0xFF);
                // The squared RGB distance is at most 3 × 255² = 195075, so it fits an int. The
                // strict less-than keeps the lowest index on ties, and an exact match wins with
                // distance 0.
                int 距離 = dr * dr + dg * dg + db * db;
                if (距離 < 最小距離)
                {
                    最小距離 = 距離;
                    最良 = i;
                }
            }
            return 最良;
        }

        /// <summary>
        /// Variable-length LZW as the GIF format defines it, packed least significant bit first
        /// into sub-blocks of at most 255 bytes.
        /// </summary>
        private void LZWで書く(byte[] 索引, int 最小符号長)
        {
            // With 最小符号長 2 the clear code is 4, the end code 5, the first free code 6, and the
            // starting width 3 bits.
            int clear = 1 << 最小符号長;
            int 次の符号 = clear + 2;
            int 符号長 = 最小符号長 + 1;
            System.Collections.Generic.Dictionary<int, int> 辞書 = new System.Collections.Generic.Dictionary<int, int>();
            System.Collections.Generic.List<byte> 出力 = new System.Collections.Generic.List<byte>();
            int 蓄積 = 0;
            int 蓄積ビット = 0;
            // Packs each code least significant bit first. 蓄積 holds fewer than 8 leftover bits
            // plus at most 12 new ones, and each full byte is moved to 出力 as soon as it fills.
            System.Action<int> 符号を出す = delegate(int code)
            {
                蓄積 |= code << 蓄積ビット;
                蓄積ビット += 符号長;
                while (蓄積ビット >= 8)
                {
                    出力.Add((byte)蓄積);
                    蓄積 >>= 8;
                    蓄積ビット -= 8;
                }
            };
            符号を出す(clear);
            int 前 = 索引[0];
            for (int i = 1; i < 索引.Length; i++)
            {
                // A prefix code is below 4096 (12 bits), so shifting it by 8 and adding the next
                // index gives one key per prefix and byte.
                int 鍵 = (前 << 8) | 索引[i];
                int code;
                if (辞書.TryGetValue(鍵, out code))
                {
                    前 = code;
                    continue;
                }
                符号を出す(前);
                if (次の符号 < 4096)
                {
                    辞書[鍵] = 次の符号++;
                    // The width grows once the next code passes the current limit. At width 3,
                    // storing code 8 makes 次の符号 9 > 8, so the width becomes 4; it never exceeds
                    // 12.
                    if (次の符号 > (1 << 符号長) && 符号長 < 12)
                    {
                        符号長++;
                    }
                }
                else
                {
                    // The table is full. A clear code, written at the old width, resets the
                    // decoder, and the pair just seen is not stored.
                    符号を出す(clear);
                    辞書.Clear();
                    次の符号 = clear + 2;
                    符号長 = 最小符号長 + 1;
                }
                前 = 索引[i];
            }
            // Writes the pending string's code, then the end code clear + 1, then any partly
            // filled byte.
            符号を出す(前);
            符号を出す(clear + 1);
            if (蓄積ビット > 0)
            {
                出力.Add((byte)蓄積);
            }
            書く(new byte[] { (byte)最小符号長 });
            // The data goes out in length-prefixed sub-blocks of at most 255 bytes, so 600 bytes
            // become 255, 255 and 90. A zero-length block then ends the image.
            for (int i = 0; i < 出力.Count; i += 255)
            {
                int n = System.Math.Min(255, 出力.Count - i);
                書く(new byte[] { (byte)n });
                書く(出力.GetRange(i, n).ToArray());
            }
            書く(new byte[] { 0 });
        }

        private void 書く短整数(int v)
        {
            // Little-endian, low 16 bits only: 300 is written as 0x2C, then 0x01.
            書く(new byte[] { (byte)v, (byte)(v >> 8) });
        }

        private void 書く(byte[] data)
        {
            _出力.Write(data, 0, data.Length);
        }
    }
}
