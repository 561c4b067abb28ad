namespace AnimationGif
{
    /// <summary>
    /// Paints FillColor over the 4-connected region of pixels whose ARGB equals that of the pixel
    /// at Pt. Pixels are compared by ARGB, as ChildForm does, not by Color equality.
    /// </summary>
    public class FloodFiller
    {
        public System.Drawing.Bitmap Bmp;
        public System.Drawing.Color FillColor;
        public System.Drawing.Point Pt;

        public void FloodFill()
        {
            int 対象色 = Bmp.GetPixel(Pt.X, Pt.Y).ToArgb();
            // Each pixel is visited once, so the fill ends even when FillColor reads back as the
            // target colour.
            bool[] 訪問済み = new bool[Bmp.Width * Bmp.Height];
            System.Collections.Generic.Stack<System.Drawing.Point> 残り = new System.Collections.Generic.Stack<System.Drawing.Point>();
            残り.Push(Pt);
            while (残り.Count > 0)
            {
                System.Drawing.Point p = 残り.Pop();
                if (p.X < 0 || p.Y < 0 || p.X >= Bmp.Width || p.Y >= Bmp.Height || 訪問済み[p.X + p.Y * Bmp.Width])
                {
                    continue;
                }
                訪問済み[p.X + p.Y * Bmp.Width] = true;
                if (Bmp.GetPixel(p.X, p.Y).ToArgb() != 対象色)
                {
                    continue;
                }
                Bmp.SetPixel(p.X, p.Y, FillColor);
                残り.Push(new System.Drawing.Point(p.X + 1, p.Y));
                残り.Push(new System.Drawing.Point(p.X - 1, p.Y));
                残り.Push(new System.Drawing.Point(p.X, p.Y + 1));
                残り.Push(new System.Drawing.Point(p.X, p.Y - 1));
            }
        }
    }
}
