/*
 * Drives the main window and its MDI child through 画面操作: menu items are fired with PerformClick,
 * cells are clicked by their coordinates, and dialogs that open take their answers, in order, from
 * the list given to 答える beforehand. 答えた画面 records the type name of each answered dialog, and
 * several tests compare it to check the order of prompts. Each file goes to its own temporary path
 * and is deleted at the end of the test.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace PictureMojiAnimationGif.Tests
{
    /// <summary>The jobs that go through the main window: its menus, buttons and swatches.</summary>
    public class 主画面Tests
    {
        static readonly int 黒 = Color.Black.ToArgb();
        static readonly int 白 = Color.White.ToArgb();

        /// <summary>
        /// A new GUID per call gives each test its own file.
        /// </summary>
        static string 一時ファイル()
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".gif");
        }

        [Fact]
        public void 新規作成は白い20x20の画像をグリッドと原寸表示つきで開く()
        {
            using (画面操作 t = new 画面操作())
            {
                Assert.Same(t.主画面, t.子画面.MdiParent);
                Assert.Equal(new Size(20, 20), t.子画面.画像.Size);
                for (int x = 0; x < 20; x++)
                {
                    for (int y = 0; y < 20; y++)
                    {
                        Assert.Equal(白, t.色(x, y).ToArgb());
                    }
                }
                // 320 pixels for 20 cells means each cell is drawn 16 pixels square.
                Assert.Equal(new Size(320, 320), t.子画面.編集画像.Size);
                Assert.True(t.子画面.グリッド線を描く);
                Assert.Equal(new Size(20, 20), t.部品<PictureBox>("原寸表示画面").Size);
            }
        }

        [Fact]
        public void 開くは透明な画素を不透明な透過色にして新しい画面に出す()
        {
            string path = 一時ファイル();
            using (Bitmap 元 = new Bitmap(4, 3))
            {
                using (Graphics g = Graphics.FromImage(元))
                {
                    g.Clear(Color.Blue);
                }
                元.SetPixel(1, 1, Color.Black);
                AnimationGif.AnimatedGifEncoder encoder = new AnimationGif.AnimatedGifEncoder();
                encoder.Start(path);
                // Blue is written as the GIF's transparent colour, and the test expects it back as
                // opaque blue in the image and as the window's 透過色.
                encoder.SetTransparent(Color.Blue);
                encoder.AddFrame(元);
                encoder.Finish();
            }
            using (画面操作 t = new 画面操作())
            {
                t.答える(画面操作.ファイル名(path));
                t.主画面.開くToolStripMenuItem.PerformClick();
                ChildForm 開いた画面 = (ChildForm)t.主画面.ActiveMdiChild;
                // Opening creates a new child window rather than loading into the current one.
                Assert.NotSame(t.子画面, 開いた画面);
                Assert.Equal(path, 開いた画面.Text);
                Assert.Equal(path, 開いた画面.ファイル名);
                Assert.Equal(Color.Blue.ToArgb(), 開いた画面.画像.GetPixel(0, 0).ToArgb());
                Assert.Equal(黒, 開いた画面.画像.GetPixel(1, 1).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), 開いた画面.透過色.ToArgb());
            }
            File.Delete(path);
        }

        [Fact]
        public void スポイトとCtrlクリックは画面の色を主画面の前景色と背景色にする()
        {
            using (画面操作 t = new 画面操作())
            {
                // With the pencil, a left click paints (1,1) in the starting foreground colour,
                // black.
                t.クリック(1, 1);
                t.ツール(ToolMode.スポイト);
                // The eyedropper puts the right-clicked cell's colour into the background and the
                // left-clicked cell's colour into the foreground, updating both the main window's
                // swatches and the child.
                t.クリック(1, 1, MouseButtons.Right);
                t.クリック(0, 0);
                Assert.Equal(黒, t.主画面.背景色表示.BackColor.ToArgb());
                Assert.Equal(黒, t.子画面.背景色.ToArgb());
                Assert.Equal(白, t.主画面.前景色表示.BackColor.ToArgb());
                Assert.Equal(白, t.子画面.前景色.ToArgb());

                // The drag passes -1: neither colour changes.
                t.ドラッグ(0, 0, 1, 1);
                Assert.Equal(白, t.主画面.前景色表示.BackColor.ToArgb());

                t.ツール(ToolMode.鉛筆);
                // Holding Ctrl turns the pencil's left click into a pick: the foreground becomes
                // black and the cell keeps its colour.
                t.キー(Keys.ControlKey | Keys.Control);
                t.クリック(1, 1);
                Assert.Equal(黒, t.主画面.前景色表示.BackColor.ToArgb());
                Assert.Equal(黒, t.色(1, 1).ToArgb());
            }
        }

        [Fact]
        public void 選択の命令はすべて選択_反転_削除_すべて削除_選択解除()
        {
            using (画面操作 t = new 画面操作())
            {
                t.クリック(1, 1);
                t.クリック(2, 2);
                t.ツール(ToolMode.範囲選択);
                // A click, a hover and a drag with the range tool select (1,1) alone and move it
                // three cells right, so after inversion every cell but (4,1) is selected: 400 - 1
                // = 399.
                t.クリック(1, 1);
                t.動かす(1, 1, MouseButtons.None);
                t.ドラッグ(1, 1, 4, 1);
                t.主画面.選択範囲の反転ToolStripMenuItem.PerformClick();
                Assert.Equal(399, t.選択数());
                Assert.False(t.子画面._選択マスク[4 + 1 * 20]);
                // Deleting the inverted selection whitens (2,2), while the moved black cell stays
                // at (4,1) and its old place (1,1) is white.
                t.主画面.削除ToolStripMenuItem.PerformClick();
                Assert.Equal(0, t.選択数());
                Assert.Equal(黒, t.色(4, 1).ToArgb());
                Assert.Equal(白, t.色(1, 1).ToArgb());
                Assert.Equal(白, t.色(2, 2).ToArgb());

                t.主画面.すべて選択ToolStripMenuItem.PerformClick();
                Assert.Equal(400, t.選択数());
                // While selected, (4,1) reads white, and 選択解除 puts the black cell back.
                Assert.Equal(白, t.色(4, 1).ToArgb());
                t.主画面.選択解除ToolStripMenuItem.PerformClick();
                Assert.Equal(0, t.選択数());
                Assert.Equal(黒, t.色(4, 1).ToArgb());

                t.主画面.すべて選択ToolStripMenuItem.PerformClick();
                // Deleting everything while it is selected leaves nothing to put back.
                t.主画面.すべて削除ToolStripMenuItem.PerformClick();
                t.主画面.選択解除ToolStripMenuItem.PerformClick();
                Assert.Equal(白, t.色(4, 1).ToArgb());
            }
        }

        [Fact]
        public void 元に戻すは一段ずつ開いた時の画像まで戻る()
        {
            using (画面操作 t = new 画面操作())
            {
                t.クリック(1, 1);
                t.クリック(2, 2);
                t.クリック(3, 3);
                t.主画面.元に戻すToolStripMenuItem.PerformClick();
                Assert.Equal(黒, t.色(2, 2).ToArgb());
                Assert.Equal(白, t.色(3, 3).ToArgb());
                t.主画面.元に戻すToolStripMenuItem.PerformClick();
                Assert.Equal(黒, t.色(1, 1).ToArgb());
                Assert.Equal(白, t.色(2, 2).ToArgb());
                // The fourth undo has no step left and leaves the opened white image unchanged.
                t.主画面.元に戻すToolStripMenuItem.PerformClick();
                t.主画面.元に戻すToolStripMenuItem.PerformClick();
                Assert.Equal(白, t.色(1, 1).ToArgb());
            }
        }

        [Fact]
        public void ツールの切り替えはカーソルを変え_元に戻すとボタンが道具に従う()
        {
            using (画面操作 t = new 画面操作())
            {
                Cursor 鉛筆のカーソル = t.子画面.Cursor;
                t.ツール(ToolMode.範囲選択);
                // Each tool sets its own cursor, and timer1 is on for 範囲選択 and off for 消しゴム.
                Assert.NotSame(鉛筆のカーソル, t.子画面.Cursor);
                Assert.True(t.子画面.timer1.Enabled);

                t.ツール(ToolMode.消しゴム);
                Assert.False(t.子画面.timer1.Enabled);
                t.ドラッグ(1, 1, 2, 1, 3, 1);
                t.ツール(ToolMode.塗り);
                t.クリック(10, 10);
                // After the fill is undone the tool is 消しゴム again, and the toolbar buttons, whose
                // Tag holds their ToolMode, follow so that only the 消しゴム button is checked.
                t.主画面.元に戻すToolStripMenuItem.PerformClick();
                Assert.Equal(ToolMode.消しゴム, t.子画面.ToolMode);
                foreach (ToolStripButton b in t.主画面.toolStrip1.Items)
                {
                    Assert.Equal((ToolMode)b.Tag == ToolMode.消しゴム, b.Checked);
                }
            }
        }

        [Fact]
        public void 原寸表示は子画面と主画面に描いた画像を出す()
        {
            using (画面操作 t = new 画面操作())
            {
                t.クリック(1, 1);
                // Pending messages are run so the main window's preview has taken the new stroke
                // before it is read.
                Application.DoEvents();
                Bitmap 主画面の表示 = (Bitmap)t.主画面.原寸表示.Image;
                Assert.Equal(new Size(20, 20), 主画面の表示.Size);
                Assert.Equal(黒, 主画面の表示.GetPixel(1, 1).ToArgb());
                Assert.Equal(白, 主画面の表示.GetPixel(2, 1).ToArgb());
                // The child's preview box, rendered to a bitmap, shows the same black cell.
                Assert.Equal(黒, 画面操作.描画(t.部品<PictureBox>("原寸表示画面")).GetPixel(1, 1).ToArgb());
            }
        }

        [Fact]
        public void 保存は初回に名前と透過色を尋ね_GIFを書き_題名をパスにし_次は同じファイルに書く()
        {
            string path = 一時ファイル();
            using (画面操作 t = new 画面操作())
            {
                t.クリック(1, 1);
                // The first save answers three prompts in order: the file name, the
                // transparent-colour dialog with its offered colour, and a message box.
                t.答える(画面操作.ファイル名(path), 画面操作.結果(DialogResult.OK), 画面操作.結果(DialogResult.OK));
                t.主画面.上書き保存ToolStripMenuItem.PerformClick();
                Assert.Equal(path, t.子画面.Text);
                using (Bitmap 保存 = new Bitmap(path))
                {
                    Assert.Equal(黒, 保存.GetPixel(1, 1).ToArgb());
                    // With the colour the dialog offers, the untouched white cell reads back with
                    // alpha 0.
                    Assert.Equal(0, 保存.GetPixel(0, 0).A);
                }

                t.クリック(2, 2);
                // Once the window has a file name, saving skips the file dialog and asks only for
                // the transparent colour and the message box.
                t.答える(画面操作.結果(DialogResult.OK), 画面操作.結果(DialogResult.OK));
                t.主画面.上書き保存ToolStripMenuItem.PerformClick();
                Assert.Equal(new[] { "DialogForm", "TransForm", "MessageBoxForm", "TransForm", "MessageBoxForm" }, t.答えた画面);
                using (Bitmap 保存 = new Bitmap(path))
                {
                    Assert.Equal(黒, 保存.GetPixel(2, 2).ToArgb());
                }
            }
            File.Delete(path);
        }

        [Fact]
        public void 透過色の画面でチェックを外すと透過なしで保存し_セルのクリックで透過色を取る()
        {
            string path = 一時ファイル();
            using (画面操作 t = new 画面操作())
            {
                t.クリック(1, 1);
                // Setting ファイル名 directly skips the file dialog, so the first answer goes to
                // TransForm.
                t.子画面.ファイル名 = path;
                Color 取った色 = Color.Empty;
                t.答える(delegate(Form f)
                {
                    TransForm tf = (TransForm)f;
                    PictureBox 画像表示 = (PictureBox)tf.Controls["画像表示"];
                    // Presses just past the first cell's width and height in the dialog's picture,
                    // which maps to source pixel (1,1), the black cell.
                    画面操作.起こす(画像表示, "MouseDown", new MouseEventArgs(MouseButtons.Left, 1, 画像表示.ClientSize.Width / 20 + 2, 画像表示.ClientSize.Height / 20 + 2, 0));
                    取った色 = tf.透過色;
                    // Unchecking after the pick makes 透過色 read Color.Empty, so the save has no
                    // transparency and (0,0) reads back opaque.
                    tf.checkBox1.Checked = false;
                    tf.DialogResult = DialogResult.OK;
                }, 画面操作.結果(DialogResult.OK));
                t.主画面.上書き保存ToolStripMenuItem.PerformClick();
                Assert.Equal(黒, 取った色.ToArgb());
                using (Bitmap 保存 = new Bitmap(path))
                {
                    Assert.Equal(255, 保存.GetPixel(0, 0).A);
                    Assert.Equal(黒, 保存.GetPixel(1, 1).ToArgb());
                }
            }
            File.Delete(path);
        }

        [Fact]
        public void 閉じる時に保存を尋ね_キャンセルは残り_はいは保存し_いいえは閉じる()
        {
            string path = 一時ファイル();
            using (画面操作 t = new 画面操作())
            {
                // Cancel on the close prompt keeps the window open and undisposed.
                t.答える(画面操作.結果(DialogResult.Cancel));
                t.子画面.Close();
                Assert.False(t.子画面.IsDisposed);
                Assert.Contains(t.子画面, t.主画面.MdiChildren);

                // Yes runs the whole first-save sequence before the window closes.
                t.答える(画面操作.結果(DialogResult.Yes), 画面操作.ファイル名(path), 画面操作.結果(DialogResult.OK), 画面操作.結果(DialogResult.OK));
                t.子画面.Close();
                Assert.DoesNotContain(t.子画面, t.主画面.MdiChildren);
                Assert.True(File.Exists(path));

                t.主画面.新規作成ToolStripMenuItem.PerformClick();
                Form 二枚目 = t.主画面.ActiveMdiChild;
                // No closes the second window with no further prompts, as the recorded list ends
                // with its single message box.
                t.答える(画面操作.結果(DialogResult.No));
                二枚目.Close();
                Assert.Empty(t.主画面.MdiChildren);
                Assert.Equal(new[] { "MessageBoxForm", "MessageBoxForm", "DialogForm", "TransForm", "MessageBoxForm", "MessageBoxForm" }, t.答えた画面);
            }
            File.Delete(path);
        }
    }
}
