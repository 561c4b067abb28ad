/*
 * Exercises each drawing and selection tool of the child window by feeding mouse presses, moves
 * and releases on cells through 画面操作. Each test then reads cell colours, the selection count or
 * _選択マスク. 赤の画素 renders the whole child window to count red ruler pixels. Cells are 16 pixels
 * square in the edit box, and the pixel checks rely on that.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace PictureMojiAnimationGif.Tests
{
    /// <summary>The tools, driven through the edit box's mouse events.</summary>
    public class 編集Tests
    {
        static readonly int 黒 = Color.Black.ToArgb();
        static readonly int 白 = Color.White.ToArgb();
        static readonly int 赤 = Color.Red.ToArgb();

        [Fact]
        public void 鉛筆は左で前景色_右で背景色_ドラッグで各セルを塗る()
        {
            using (画面操作 t = new 画面操作())
            {
                t.子画面.背景色 = Color.Red;
                t.クリック(1, 1);
                t.クリック(2, 1, MouseButtons.Right);
                // Only the cells the drag passes through are painted: the diagonal step from (4,3)
                // to (5,4) leaves the corner (4,4) white.
                t.ドラッグ(3, 3, 4, 3, 5, 4);
                Assert.Equal(黒, t.色(1, 1).ToArgb());
                Assert.Equal(赤, t.色(2, 1).ToArgb());
                Assert.Equal(黒, t.色(4, 3).ToArgb());
                Assert.Equal(黒, t.色(5, 4).ToArgb());
                Assert.Equal(白, t.色(4, 4).ToArgb());
            }
        }

        [Fact]
        public void 消しゴムは左で背景色_右で前景色()
        {
            using (画面操作 t = new 画面操作())
            {
                t.クリック(1, 1);
                t.ツール(ToolMode.消しゴム);
                t.クリック(1, 1);
                t.クリック(2, 2, MouseButtons.Right);
                // A right press, move and release paint (5,4) in the foreground, black, just as a
                // right click does.
                t.押す(4, 4, MouseButtons.Right);
                t.動かす(5, 4, MouseButtons.Right);
                t.離す(5, 4, MouseButtons.Right);
                Assert.Equal(白, t.色(1, 1).ToArgb());
                Assert.Equal(黒, t.色(2, 2).ToArgb());
                Assert.Equal(黒, t.色(5, 4).ToArgb());
            }
        }

        [Fact]
        public void 入れ替えは背景色のセルだけを塗る()
        {
            using (画面操作 t = new 画面操作())
            {
                t.クリック(1, 1);
                t.子画面.前景色 = Color.Red;
                t.ツール(ToolMode.入れ替え);
                // (1,1) is black, not the background white, so clicking it with the red foreground
                // leaves it black.
                t.クリック(1, 1);
                t.ドラッグ(2, 2, 3, 2);
                // The right button also turns the white cell (6,5) red.
                t.押す(5, 5, MouseButtons.Right);
                t.動かす(6, 5, MouseButtons.Right);
                t.離す(6, 5, MouseButtons.Right);
                Assert.Equal(黒, t.色(1, 1).ToArgb());
                Assert.Equal(赤, t.色(2, 2).ToArgb());
                Assert.Equal(赤, t.色(3, 2).ToArgb());
                Assert.Equal(赤, t.色(6, 5).ToArgb());
            }
        }

        [Fact]
        public void 塗りは斜めの線で止まる4連結の領域を塗る()
        {
            using (画面操作 t = new 画面操作())
            {
                for (int i = 0; i <= 5; i++)
                {
                    // Blacks out the diagonal where x + y = 5, from (0,5) to (5,0).
                    t.クリック(i, 5 - i);
                }
                t.子画面.前景色 = Color.Red;
                t.ツール(ToolMode.塗り);
                // Red fills only cells with x + y < 5: (2,2) gives 4 and turns red, (3,2) is on
                // the line, and (3,3) gives 6 and stays white, since a 4-connected fill cannot
                // step across the diagonal gaps.
                t.クリック(0, 0);
                Assert.Equal(赤, t.色(2, 2).ToArgb());
                Assert.Equal(黒, t.色(3, 2).ToArgb());
                Assert.Equal(白, t.色(3, 3).ToArgb());
                // The first right click fills with the white background and changes nothing. After
                // the background turns blue, the same click recolours only the lower region.
                t.クリック(19, 19, MouseButtons.Right);
                t.子画面.背景色 = Color.Blue;
                t.クリック(19, 19, MouseButtons.Right);
                Assert.Equal(Color.Blue.ToArgb(), t.色(3, 3).ToArgb());
                Assert.Equal(赤, t.色(0, 0).ToArgb());
            }
        }

        [Fact]
        public void 範囲選択は矩形を浮かせ_手のカーソルで動かし_次のクリックで置く()
        {
            using (画面操作 t = new 画面操作())
            {
                t.クリック(3, 3);
                t.ツール(ToolMode.範囲選択);
                // Dragging from (2,2) to (4,4) selects the 3 by 3 square, 9 cells, and lifts the
                // black (3,3), so its place reads white.
                t.ドラッグ(2, 2, 3, 3, 4, 4);
                Assert.Equal(9, t.選択数());
                Assert.Equal(白, t.色(3, 3).ToArgb());
                // A right click outside leaves the 9-cell selection as it was.
                t.クリック(10, 10, MouseButtons.Right);
                Assert.Equal(9, t.選択数());
                t.動かす(3, 3, MouseButtons.None);
                Assert.Same(Cursors.Hand, t.子画面.Cursor);
                // Two drags move the selection 3 cells and then 1 cell right, so the black cell
                // lands at (3 + 4, 3) = (7,3) when the click at (15,15) places it.
                t.ドラッグ(3, 3, 5, 3, 6, 3);
                t.動かす(7, 4, MouseButtons.None);
                t.ドラッグ(7, 4, 8, 4);
                t.動かす(15, 15, MouseButtons.None);
                // Outside the selection the cursor stays the tool's own rather than the hand.
                Cursor 選択のカーソル = t.子画面.Cursor;
                t.動かす(16, 15, MouseButtons.None);
                Assert.Same(選択のカーソル, t.子画面.Cursor);
                t.クリック(15, 15);
                Assert.Equal(黒, t.色(7, 3).ToArgb());
                Assert.Equal(白, t.色(3, 3).ToArgb());
            }
        }

        [Fact]
        public void 範囲選択は左上へのドラッグでも押した点から選ぶ()
        {
            using (画面操作 t = new 画面操作())
            {
                t.ツール(ToolMode.範囲選択);
                // Both corners are included, so dragging from (10,10) back to (5,5) selects 6 by 6
                // = 36 cells, and _選択マスク is indexed x + y * 20.
                t.ドラッグ(10, 10, 9, 9, 7, 7, 5, 5);
                Assert.Equal(36, t.選択数());
                Assert.True(t.子画面._選択マスク[10 + 10 * 20]);
                Assert.True(t.子画面._選択マスク[5 + 5 * 20]);
            }
        }

        [Fact]
        public void 自動選択は同じ色の連結領域を選び_Shiftで足し_ドラッグで動かす()
        {
            using (画面操作 t = new 画面操作())
            {
                t.クリック(1, 1);
                t.クリック(2, 1);
                t.クリック(5, 5);
                t.クリック(8, 8);
                t.ツール(ToolMode.自動選択);
                // The touching black cells (1,1) and (2,1) form one region of 2, and the
                // Shift-click adds the lone (5,5) to make 3.
                t.クリック(1, 1);
                Assert.Equal(2, t.選択数());
                t.キー(Keys.ShiftKey | Keys.Shift);
                t.クリック(5, 5);
                Assert.Equal(3, t.選択数());
                t.動かす(5, 5, MouseButtons.None);
                // Dragging from (5,5) to (5,7) moves the whole selection two rows down, taking
                // (1,1) to (1,3) and (5,5) to (5,7).
                t.ドラッグ(5, 5, 5, 7);
                t.動かす(8, 8, MouseButtons.None);
                t.キー(Keys.ShiftKey | Keys.Shift);
                // A Shift-click on (8,8) adds it as a fourth cell without dropping the moved ones.
                t.クリック(8, 8);
                Assert.Equal(4, t.選択数());
                t.主画面.選択解除ToolStripMenuItem.PerformClick();
                // Deselecting drops the cells at their new places and leaves white where they
                // started.
                Assert.Equal(黒, t.色(1, 3).ToArgb());
                Assert.Equal(黒, t.色(5, 7).ToArgb());
                Assert.Equal(黒, t.色(8, 8).ToArgb());
                Assert.Equal(白, t.色(1, 1).ToArgb());
                Assert.Equal(白, t.色(5, 5).ToArgb());
            }
        }

        [Fact]
        public void 全消去は白紙を新しい元に戻す起点にする()
        {
            using (画面操作 t = new 画面操作())
            {
                t.クリック(1, 1);
                t.部品<Button>("button1").PerformClick();
                Assert.Equal(白, t.色(1, 1).ToArgb());
                t.主画面.元に戻すToolStripMenuItem.PerformClick();
                // Clearing with button1 starts a fresh history, so undo has nothing to step back
                // to and the cell stays white.
                Assert.Empty(t.子画面.ドット操作履歴);
                Assert.Equal(白, t.色(1, 1).ToArgb());
            }
        }

        [Fact]
        public void グリッドは切り替えられ_グリッドと選択枠の色は色の画面で選ぶ()
        {
            using (画面操作 t = new 画面操作())
            {
                // Pixel (16,8) lies on the line between cells 0 and 1 of the top row, so it shows
                // the grid colour, dark grey by default.
                Assert.Equal(Color.DarkGray.ToArgb(), 画面操作.描画(t.子画面.編集画像).GetPixel(16, 8).ToArgb());
                t.部品<CheckBox>("checkBoxグリッドを表示する").Checked = false;
                Assert.Equal(白, 画面操作.描画(t.子画面.編集画像).GetPixel(16, 8).ToArgb());
                t.部品<CheckBox>("checkBoxグリッドを表示する").Checked = true;

                // Each answer clicks the n-th child of the dialog's control whose type is named
                // BaseColorControl, then presses OK.
                Action<Form> 色を選ぶ(int n) => delegate(Form f)
                {
                    foreach (Control c in f.Controls)
                    {
                        if (c.GetType().Name == "BaseColorControl")
                        {
                            画面操作.起こす(c.Controls[n], "Click", EventArgs.Empty);
                        }
                    }
                    foreach (Control c in f.Controls)
                    {
                        if (c.Text == "OK")
                        {
                            ((Button)c).PerformClick();
                        }
                    }
                };
                // The first answer goes to the grid colour's swatch and the second to pictureBox1,
                // the selection frame's swatch.
                t.答える(色を選ぶ(0), 色を選ぶ(1));
                PictureBox グリッドの色 = t.部品<PictureBox>("グリッドの色");
                画面操作.起こす(グリッドの色, "Click", EventArgs.Empty);
                PictureBox 選択範囲色 = t.部品<PictureBox>("pictureBox1");
                画面操作.起こす(選択範囲色, "Click", EventArgs.Empty);
                Assert.NotEqual(Color.DarkGray.ToArgb(), グリッドの色.BackColor.ToArgb());
                Assert.NotEqual(Color.Red.ToArgb(), 選択範囲色.BackColor.ToArgb());

                t.ツール(ToolMode.範囲選択);
                t.クリック(2, 2);
                Bitmap b = 画面操作.描画(t.子画面.編集画像);
                Assert.Equal(グリッドの色.BackColor.ToArgb(), b.GetPixel(16, 8).ToArgb());
                // Cell (2,2) covers pixels 32 to 47, so (33,32) is on the top edge of the one-cell
                // selection frame.
                Assert.Equal(選択範囲色.BackColor.ToArgb(), b.GetPixel(33, 32).ToArgb());
            }
        }

        [Fact]
        public void カーソルのセルはラベルに出て_グリッド内では定規が赤い()
        {
            using (画面操作 t = new 画面操作())
            {
                t.動かす(3, 4, MouseButtons.None);
                // Cell coordinates are shown with two digits.
                Assert.Equal("(X,Y) = (03 , 04)", t.部品<Label>("labelCursor").Text);
                Assert.True(赤の画素(t) > 0);
                画面操作.起こす(t.子画面.編集画像, "MouseLeave", EventArgs.Empty);
                Assert.Equal("(X,Y) = (-- , --)", t.部品<Label>("labelCursor").Text);
                Assert.Equal(0, 赤の画素(t));
            }
        }

        static int 赤の画素(画面操作 t)
        {
            // The rulers: the numbers above and left of the edit box.
            Bitmap b = 画面操作.描画(t.子画面);
            // Maps the edit box's top-left corner into the child's client coordinates, so every
            // pixel to the right of it and below it is skipped and only the area above or left of
            // the box is counted.
            Point 左上 = t.子画面.PointToClient(t.子画面.編集画像.PointToScreen(Point.Empty));
            int n = 0;
            for (int x = 0; x < b.Width; x++)
            {
                for (int y = 0; y < b.Height; y++)
                {
                    if (x >= 左上.X && y >= 左上.Y)
                    {
                        continue;
                    }
                {
                    Color c = b.GetPixel(x, y);
                    n += (c.R > 200 && c.G < 80 && c.B < 80) ? 1 : 0;
                    }
                }
            }
            return n;
        }
    }
}
