using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace PictureMojiAnimationGif.Tests
{
    /// <summary>
    /// Drives the program as a user would: a MainForm with one new picture, the edit box's mouse
    /// events raised at cell centres, and modal boxes answered from a timer.
    /// </summary>
    public class 画面操作 : IDisposable
    {
        public readonly MainForm 主画面 = new MainForm();
        public readonly ChildForm 子画面;
        /// <summary>The types of the modal boxes answered so far, in order.</summary>
        public readonly List<string> 答えた画面 = new List<string>();
        private readonly Queue<Action<Form>> _答え = new Queue<Action<Form>>();
        private readonly Timer _タイマー = new Timer();
        private bool _答え中;
        private Form _見た画面;
        private int _見た回数;

        public 画面操作()
        {
            主画面.Show();
            主画面.新規作成ToolStripMenuItem.PerformClick();
            Application.DoEvents();
            子画面 = (ChildForm)主画面.ActiveMdiChild;
            // Each modal box takes the next answer; one with no answer left is cancelled, so a
            // test never hangs on one.
            _タイマー.Interval = 50;
            _タイマー.Tick += delegate
            {
                // An answer may run a message loop of its own: a tick inside it does nothing.
                if (_答え中)
                {
                    return;
                }
                foreach (Form f in Application.OpenForms)
                {
                    if (f.Modal && f.Visible)
                    {
                        // A box is answered once it has stood for a quarter of a second: Mono's
                        // file dialog can hang when it is accepted while it still fills itself.
                        if (f != _見た画面)
                        {
                            _見た画面 = f;
                            _見た回数 = 0;
                        }
                        if (++_見た回数 < 5)
                        {
                            return;
                        }
                        _見た画面 = null;
                        答えた画面.Add(f.GetType().Name);
                        _答え中 = true;
                        if (_答え.Count > 0)
                        {
                            _答え.Dequeue()(f);
                        }
                        else
                        {
                            f.DialogResult = DialogResult.Cancel;
                        }
                        _答え中 = false;
                        return;
                    }
                }
            };
            _タイマー.Start();
        }

        public void Dispose()
        {
            _タイマー.Dispose();
            主画面.Dispose();
        }

        /// <summary>Answers the next modal boxes, in turn.</summary>
        public void 答える(params Action<Form>[] 答え)
        {
            foreach (Action<Form> a in 答え)
            {
                _答え.Enqueue(a);
            }
        }

        public static Action<Form> 結果(DialogResult r)
        {
            return delegate(Form f) { f.DialogResult = r; };
        }

        /// <summary>Types the path into a file dialog and accepts it.</summary>
        public static Action<Form> ファイル名(string path)
        {
            return delegate(Form f)
            {
                foreach (Control c in f.Controls)
                {
                    if (c is ComboBox && ((ComboBox)c).DropDownStyle == ComboBoxStyle.DropDown)
                    {
                        c.Text = path;
                    }
                }
                ((Button)f.AcceptButton).PerformClick();
            };
        }

        public static void 起こす(Control c, string 名前, EventArgs e)
        {
            typeof(Control).GetMethod("On" + 名前, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });
        }

        public void マウス(string 種類, int x, int y, MouseButtons b)
        {
            起こす(子画面.編集画像, "Mouse" + 種類, new MouseEventArgs(b, 1, x * 16 + 8, y * 16 + 8, 0));
        }

        public void 押す(int x, int y, MouseButtons b = MouseButtons.Left)
        {
            マウス("Down", x, y, b);
        }

        public void 動かす(int x, int y, MouseButtons b = MouseButtons.Left)
        {
            マウス("Move", x, y, b);
        }

        public void 離す(int x, int y, MouseButtons b = MouseButtons.Left)
        {
            マウス("Up", x, y, b);
        }

        public void クリック(int x, int y, MouseButtons b = MouseButtons.Left)
        {
            押す(x, y, b);
            離す(x, y, b);
        }

        /// <summary>Presses at the first cell, moves through the others and releases at the last.</summary>
        public void ドラッグ(params int[] 座標)
        {
            押す(座標[0], 座標[1]);
            for (int i = 2; i < 座標.Length; i += 2)
            {
                動かす(座標[i], 座標[i + 1]);
            }
            離す(座標[座標.Length - 2], 座標[座標.Length - 1]);
        }

        /// <summary>A key held on the child, as its KeyDown reaches the main window.</summary>
        public void キー(Keys k)
        {
            起こす(子画面, "KeyDown", new KeyEventArgs(k));
        }

        public void ツール(ToolMode tm)
        {
            foreach (ToolStripItem item in 主画面.toolStrip1.Items)
            {
                if ((ToolMode)item.Tag == tm)
                {
                    item.PerformClick();
                }
            }
        }

        public Color 色(int x, int y)
        {
            return 子画面.画像.GetPixel(x, y);
        }

        public T 部品<T>(string 名前) where T : Control
        {
            return (T)子画面.Controls[名前];
        }

        public int 選択数()
        {
            int n = 0;
            foreach (bool b in 子画面._選択マスク)
            {
                n += b ? 1 : 0;
            }
            return n;
        }

        public static Bitmap 描画(Control c)
        {
            Bitmap b = new Bitmap(c.Width, c.Height);
            c.DrawToBitmap(b, new Rectangle(0, 0, c.Width, c.Height));
            return b;
        }
    }
}
