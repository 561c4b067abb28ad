/*
 * Hosts the picture windows as MDI children and keeps the state they share: the current tool, the
 * foreground colour and the background colour. New and opened pictures go through 子画面を開く, which
 * copies that state into the child and wires its callbacks. After that, menu commands act on
 * whichever ChildForm is active. Children report back through their delegates, and those calls
 * update the colour swatches, the actual-size preview and the toolbar. Every tool change runs
 * through ツール変更, which keeps the checked button, the stored tool and the active child in step.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
namespace PictureMojiAnimationGif
{
    /// <summary>
    /// The MDI main window. It opens one ChildForm per picture, hands each the tool and the two
    /// colours, and listens to their three events.
    /// </summary>
    public class MainForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The tool and colours live here as well as in the children, so a newly opened child
        /// starts with them. The defaults match the swatch colours set in InitializeComponent.
        /// </summary>
        private ToolMode _toolmode = ToolMode.鉛筆;
        private System.Drawing.Color _前景色 = System.Drawing.Color.Black;
        private System.Drawing.Color _背景色 = System.Drawing.Color.White;

        public MainForm()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.ファイルToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.新規作成ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.開くToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.上書き保存ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.終了ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.編集ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.元に戻すToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.すべて選択ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.選択範囲の反転ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.削除ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.すべて削除ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.選択解除ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.鉛筆Button = new System.Windows.Forms.ToolStripButton();
            this.消しゴムButton = new System.Windows.Forms.ToolStripButton();
            this.入れ替えButton = new System.Windows.Forms.ToolStripButton();
            this.塗りButton = new System.Windows.Forms.ToolStripButton();
            this.スポイトButton = new System.Windows.Forms.ToolStripButton();
            this.範囲選択Button = new System.Windows.Forms.ToolStripButton();
            this.自動選択Button = new System.Windows.Forms.ToolStripButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.前景色表示 = new System.Windows.Forms.PictureBox();
            this.背景色表示 = new System.Windows.Forms.PictureBox();
            this.原寸表示 = new System.Windows.Forms.PictureBox();
            this.colorDialog1 = new System.Windows.Forms.ColorDialog();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.menuStrip1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.前景色表示)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.背景色表示)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.原寸表示)).BeginInit();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ファイルToolStripMenuItem,
            this.編集ToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.TabIndex = 0;
            // 
            // ファイルToolStripMenuItem
            // 
            this.ファイルToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.新規作成ToolStripMenuItem,
            this.開くToolStripMenuItem,
            this.上書き保存ToolStripMenuItem,
            this.終了ToolStripMenuItem});
            this.ファイルToolStripMenuItem.Name = "ファイルToolStripMenuItem";
            this.ファイルToolStripMenuItem.Text = "ファイル(&F)";
            // 
            // 新規作成ToolStripMenuItem
            // 
            this.新規作成ToolStripMenuItem.Name = "新規作成ToolStripMenuItem";
            this.新規作成ToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N)));
            this.新規作成ToolStripMenuItem.Text = "新規作成(&N)";
            this.新規作成ToolStripMenuItem.Click += new System.EventHandler(this.新規作成ToolStripMenuItem_Click);
            // 
            // 開くToolStripMenuItem
            // 
            this.開くToolStripMenuItem.Name = "開くToolStripMenuItem";
            this.開くToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
            this.開くToolStripMenuItem.Text = "開く(&O)";
            this.開くToolStripMenuItem.Click += new System.EventHandler(this.開くToolStripMenuItem_Click);
            // 
            // 上書き保存ToolStripMenuItem
            // 
            this.上書き保存ToolStripMenuItem.Name = "上書き保存ToolStripMenuItem";
            this.上書き保存ToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
            this.上書き保存ToolStripMenuItem.Text = "上書き保存(&S)";
            this.上書き保存ToolStripMenuItem.Click += new System.EventHandler(this.上書き保存ToolStripMenuItem_Click);
            // 
            // 終了ToolStripMenuItem
            // 
            this.終了ToolStripMenuItem.Name = "終了ToolStripMenuItem";
            this.終了ToolStripMenuItem.Text = "終了(&X)";
            this.終了ToolStripMenuItem.Click += new System.EventHandler(this.終了ToolStripMenuItem_Click);
            // 
            // 編集ToolStripMenuItem
            // 
            this.編集ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.元に戻すToolStripMenuItem,
            this.すべて選択ToolStripMenuItem,
            this.選択範囲の反転ToolStripMenuItem,
            this.削除ToolStripMenuItem,
            this.すべて削除ToolStripMenuItem,
            this.選択解除ToolStripMenuItem});
            this.編集ToolStripMenuItem.Name = "編集ToolStripMenuItem";
            this.編集ToolStripMenuItem.Text = "編集(&E)";
            // 
            // 元に戻すToolStripMenuItem
            // 
            this.元に戻すToolStripMenuItem.Name = "元に戻すToolStripMenuItem";
            this.元に戻すToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Z)));
            this.元に戻すToolStripMenuItem.Text = "元に戻す(&U)";
            this.元に戻すToolStripMenuItem.Click += new System.EventHandler(this.元に戻すToolStripMenuItem_Click);
            // 
            // すべて選択ToolStripMenuItem
            // 
            this.すべて選択ToolStripMenuItem.Name = "すべて選択ToolStripMenuItem";
            this.すべて選択ToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A)));
            this.すべて選択ToolStripMenuItem.Text = "すべて選択(&A)";
            this.すべて選択ToolStripMenuItem.Click += new System.EventHandler(this.すべて選択ToolStripMenuItem_Click);
            // 
            // 選択範囲の反転ToolStripMenuItem
            // 
            this.選択範囲の反転ToolStripMenuItem.Name = "選択範囲の反転ToolStripMenuItem";
            this.選択範囲の反転ToolStripMenuItem.Text = "選択範囲の反転(&I)";
            this.選択範囲の反転ToolStripMenuItem.Click += new System.EventHandler(this.選択範囲の反転ToolStripMenuItem_Click);
            // 
            // 削除ToolStripMenuItem
            // 
            this.削除ToolStripMenuItem.Name = "削除ToolStripMenuItem";
            this.削除ToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Delete;
            this.削除ToolStripMenuItem.Text = "削除(&D)";
            this.削除ToolStripMenuItem.Click += new System.EventHandler(this.削除ToolStripMenuItem_Click);
            // 
            // すべて削除ToolStripMenuItem
            // 
            this.すべて削除ToolStripMenuItem.Name = "すべて削除ToolStripMenuItem";
            this.すべて削除ToolStripMenuItem.Text = "すべて削除(&L)";
            this.すべて削除ToolStripMenuItem.Click += new System.EventHandler(this.すべて削除ToolStripMenuItem_Click);
            // 
            // 選択解除ToolStripMenuItem
            // 
            this.選択解除ToolStripMenuItem.Name = "選択解除ToolStripMenuItem";
            this.選択解除ToolStripMenuItem.Text = "選択解除(&R)";
            this.選択解除ToolStripMenuItem.Click += new System.EventHandler(this.選択解除ToolStripMenuItem_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.鉛筆Button,
            this.消しゴムButton,
            this.入れ替えButton,
            this.塗りButton,
            this.スポイトButton,
            this.範囲選択Button,
            this.自動選択Button});
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.TabIndex = 1;
            // 
            // 鉛筆Button ... 自動選択Button: the tool is in Tag, and one handler serves them all.
            // 
            this.鉛筆Button.Checked = true;
            this.鉛筆Button.Name = "鉛筆Button";
            this.鉛筆Button.Tag = ToolMode.鉛筆;
            this.鉛筆Button.Text = "鉛筆";
            this.鉛筆Button.Click += new System.EventHandler(this.ツールButton_Click);
            this.消しゴムButton.Name = "消しゴムButton";
            this.消しゴムButton.Tag = ToolMode.消しゴム;
            this.消しゴムButton.Text = "消しゴム";
            this.消しゴムButton.Click += new System.EventHandler(this.ツールButton_Click);
            this.入れ替えButton.Name = "入れ替えButton";
            this.入れ替えButton.Tag = ToolMode.入れ替え;
            this.入れ替えButton.Text = "入れ替え";
            this.入れ替えButton.Click += new System.EventHandler(this.ツールButton_Click);
            this.塗りButton.Name = "塗りButton";
            this.塗りButton.Tag = ToolMode.塗り;
            this.塗りButton.Text = "塗り";
            this.塗りButton.Click += new System.EventHandler(this.ツールButton_Click);
            this.スポイトButton.Name = "スポイトButton";
            this.スポイトButton.Tag = ToolMode.スポイト;
            this.スポイトButton.Text = "スポイト";
            this.スポイトButton.Click += new System.EventHandler(this.ツールButton_Click);
            this.範囲選択Button.Name = "範囲選択Button";
            this.範囲選択Button.Tag = ToolMode.範囲選択;
            this.範囲選択Button.Text = "範囲選択";
            this.範囲選択Button.Click += new System.EventHandler(this.ツールButton_Click);
            this.自動選択Button.Name = "自動選択Button";
            this.自動選択Button.Tag = ToolMode.自動選択;
            this.自動選択Button.Text = "自動選択";
            this.自動選択Button.Click += new System.EventHandler(this.ツールButton_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.原寸表示);
            this.panel1.Controls.Add(this.背景色表示);
            this.panel1.Controls.Add(this.前景色表示);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(48, 400);
            this.panel1.TabIndex = 2;
            // 
            // 前景色表示
            // 
            this.前景色表示.BackColor = System.Drawing.Color.Black;
            this.前景色表示.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.前景色表示.Cursor = System.Windows.Forms.Cursors.Hand;
            this.前景色表示.Location = new System.Drawing.Point(6, 6);
            this.前景色表示.Name = "前景色表示";
            this.前景色表示.Size = new System.Drawing.Size(24, 24);
            this.前景色表示.TabStop = false;
            this.前景色表示.Click += new System.EventHandler(this.色表示_Click);
            // 
            // 背景色表示
            // 
            this.背景色表示.BackColor = System.Drawing.Color.White;
            this.背景色表示.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.背景色表示.Cursor = System.Windows.Forms.Cursors.Hand;
            this.背景色表示.Location = new System.Drawing.Point(18, 18);
            this.背景色表示.Name = "背景色表示";
            this.背景色表示.Size = new System.Drawing.Size(24, 24);
            this.背景色表示.TabStop = false;
            this.背景色表示.Click += new System.EventHandler(this.色表示_Click);
            // 
            // 原寸表示
            // 
            this.原寸表示.BackColor = System.Drawing.Color.White;
            this.原寸表示.Location = new System.Drawing.Point(14, 56);
            this.原寸表示.Name = "原寸表示";
            this.原寸表示.Size = new System.Drawing.Size(20, 20);
            this.原寸表示.TabStop = false;
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.Filter = "gifファイル(*.gif)|*.gif";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(640, 480);
            // The children take this font. ChildForm is laid out for a 6×12 font, which DejaVu Sans
            // 7pt measures under Mono, so its edit box stays 320×320, 16 pixels a cell.
            this.Font = new System.Drawing.Font("DejaVu Sans", 7F);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.menuStrip1);
            this.IsMdiContainer = true;
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "MainForm";
            this.Text = "PictureMojiAnimationGif";
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.前景色表示)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.背景色表示)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.原寸表示)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem ファイルToolStripMenuItem;
        public System.Windows.Forms.ToolStripMenuItem 新規作成ToolStripMenuItem;
        public System.Windows.Forms.ToolStripMenuItem 開くToolStripMenuItem;
        public System.Windows.Forms.ToolStripMenuItem 上書き保存ToolStripMenuItem;
        public System.Windows.Forms.ToolStripMenuItem 終了ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 編集ToolStripMenuItem;
        public System.Windows.Forms.ToolStripMenuItem 元に戻すToolStripMenuItem;
        public System.Windows.Forms.ToolStripMenuItem すべて選択ToolStripMenuItem;
        public System.Windows.Forms.ToolStripMenuItem 選択範囲の反転ToolStripMenuItem;
        public System.Windows.Forms.ToolStripMenuItem 削除ToolStripMenuItem;
        public System.Windows.Forms.ToolStripMenuItem すべて削除ToolStripMenuItem;
        public System.Windows.Forms.ToolStripMenuItem 選択解除ToolStripMenuItem;
        public System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton 鉛筆Button;
        private System.Windows.Forms.ToolStripButton 消しゴムButton;
        private System.Windows.Forms.ToolStripButton 入れ替えButton;
        private System.Windows.Forms.ToolStripButton 塗りButton;
        private System.Windows.Forms.ToolStripButton スポイトButton;
        private System.Windows.Forms.ToolStripButton 範囲選択Button;
        private System.Windows.Forms.ToolStripButton 自動選択Button;
        private System.Windows.Forms.Panel panel1;
        public System.Windows.Forms.PictureBox 前景色表示;
        public System.Windows.Forms.PictureBox 背景色表示;
        public System.Windows.Forms.PictureBox 原寸表示;
        private System.Windows.Forms.ColorDialog colorDialog1;
        public System.Windows.Forms.OpenFileDialog openFileDialog1;

        /// <summary>
        /// Null when no child is open or when the active MDI child is not a ChildForm, so every
        /// handler checks for null before use.
        /// </summary>
        private ChildForm 作業中の子画面
        {
            get
            {
                return this.ActiveMdiChild as ChildForm;
            }
        }

        /// <summary>
        /// Joins a new child to this window: its three events, the current tool and colours, and
        /// its keys, which set the Ctrl, Shift and Alt flags that its mouse handlers read.
        /// </summary>
        private void 子画面を開く(ChildForm child)
        {
            child.MdiParent = this;
            // Plain assignment replaces any earlier listener, so each child has exactly this
            // window as the target of its callbacks.
            child.再描画イベント = new ChildForm.redrawevent(this.子画面_再描画);
            child.色取得イベント = new ChildForm.GetColorEvent(this.色を設定);
            child.操作変更イベント = new ChildForm.ChangeOperation(this.ツール変更);
            child.ToolMode = _toolmode;
            child.前景色 = _前景色;
            child.背景色 = _背景色;
            // The same handler runs on both press and release, so the child's flags follow the
            // modifier state each event reports.
            child.KeyDown += new System.Windows.Forms.KeyEventHandler(this.子画面_Key);
            child.KeyUp += new System.Windows.Forms.KeyEventHandler(this.子画面_Key);
            // Everything is set before Show, so the child appears already using the current tool
            // and colours.
            child.Show();
        }

        private void 子画面_Key(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            ChildForm child = (ChildForm)sender;
            child._Ctrlキーが押された = e.Control;
            child._Shiftキーが押された = e.Shift;
            child._Altキーが押された = e.Alt;
        }

        private void 新規作成ToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            子画面を開く(new ChildForm(null));
        }

        private void 開くToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                ChildForm child;
                // The child copies every pixel, so the file is not held open.
                using (System.Drawing.Image 画像 = System.Drawing.Image.FromFile(openFileDialog1.FileName))
                {
                    child = new ChildForm(画像);
                }
                // Only opened pictures get a file name; a picture made by 新規作成 has none.
                child.Text = openFileDialog1.FileName;
                child.ファイル名 = openFileDialog1.FileName;
                子画面を開く(child);
            }
        }

        private void 上書き保存ToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            if (作業中の子画面 != null)
            {
                作業中の子画面.Save();
            }
        }

        private void 終了ToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void ツールButton_Click(object sender, System.EventArgs e)
        {
            // A toolbar click always applies the tool to the active child and puts down any
            // floating selection first.
            ツール変更((ToolMode)((System.Windows.Forms.ToolStripButton)sender).Tag, false, true);
        }

        /// <summary>
        /// Checks the button of tm alone. Unless ボタンだけ変更, the active child takes tm as its tool,
        /// with its floating selection put down first when 反映する.
        /// </summary>
        public void ツール変更(ToolMode tm, bool ボタンだけ変更, bool 反映する)
        {
            // Every toolbar item is cast to ToolStripButton and its Tag is unboxed to ToolMode, so
            // an item of another type or with no Tag would throw here.
            foreach (System.Windows.Forms.ToolStripItem item in toolStrip1.Items)
            {
                ((System.Windows.Forms.ToolStripButton)item).Checked = ((ToolMode)item.Tag == tm);
            }
            if (ボタンだけ変更)
            {
                return;
            }
            // The tool is stored even when no child is open, so the next child opened takes it.
            _toolmode = tm;
            ChildForm child = 作業中の子画面;
            if (child != null)
            {
                if (反映する)
                {
                    child.選択画像反映();
                    child.選択解除();
                }
                child.ToolMode = tm;
            }
        }

        private void 色表示_Click(object sender, System.EventArgs e)
        {
            System.Windows.Forms.PictureBox 見本 = (System.Windows.Forms.PictureBox)sender;
            colorDialog1.Color = 見本.BackColor;
            if (colorDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The clicked swatch decides the target: 前景色表示 gives 0, and any other PictureBox
                // wired here gives 1.
                色を設定(colorDialog1.Color, 見本 == 前景色表示 ? 0 : 1);
            }
        }

        /// <summary>
        /// n = 0 sets 前景色 and n = 1 sets 背景色, on the swatch and on the active child. The children's
        /// 色取得イベント comes here too; its -1, sent while the eyedropper is dragged, changes neither.
        /// </summary>
        private void 色を設定(System.Drawing.Color 色, int n)
        {
            ChildForm child = 作業中の子画面;
            if (n == 0)
            {
                _前景色 = 色;
                前景色表示.BackColor = 色;
                if (child != null)
                {
                    child.前景色 = 色;
                }
            }
            if (n == 1)
            {
                _背景色 = 色;
                背景色表示.BackColor = 色;
                if (child != null)
                {
                    child.背景色 = 色;
                }
            }
        }

        /// <summary>
        /// Shows the active child's picture at actual size. The child calls this while it paints,
        /// so nothing here refreshes the child.
        /// </summary>
        private void 子画面_再描画(System.Drawing.Image image)
        {
            // The new image is shown before the old one is disposed, so the box never holds a
            // disposed image. Each call must pass a fresh image, since passing the one already
            // shown would dispose it.
            System.Drawing.Image 前の画像 = 原寸表示.Image;
            原寸表示.Image = image;
            if (前の画像 != null)
            {
                前の画像.Dispose();
            }
        }

        private void 元に戻すToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            ChildForm child = 作業中の子画面;
            // UndoProc is called only while the dot history has at least one entry.
            if (child != null && child.ドット操作履歴.Count > 0)
            {
                child.UndoProc();
            }
        }

        private void すべて選択ToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            ChildForm child = 作業中の子画面;
            if (child != null)
            {
                // Switching to 範囲選択 first puts down and clears any existing selection, and only
                // then is the whole area selected and marked both started and finished.
                ツール変更(ToolMode.範囲選択, false, true);
                child.SetAllAreaSelected();
                child.選択完了 = true;
                child.選択開始 = true;
                child.編集画像.Refresh();
            }
        }

        private void 選択範囲の反転ToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            ChildForm child = 作業中の子画面;
            if (child != null)
            {
                child.選択反転();
                child.編集画像.Refresh();
            }
        }

        private void 削除ToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            ChildForm child = 作業中の子画面;
            if (child != null)
            {
                child.範囲内を削除();
                child.編集画像.Refresh();
            }
        }

        /// <summary>
        /// 全選択削除 writes into the floating image, so it is called only while there is one.
        /// </summary>
        private void すべて削除ToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            ChildForm child = 作業中の子画面;
            if (child != null && child._範囲選択画像 != null)
            {
                child.全選択削除();
                child.編集画像.Refresh();
            }
        }

        private void 選択解除ToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            ChildForm child = 作業中の子画面;
            if (child != null)
            {
                // The same put-down-then-clear pair that ツール変更 runs, but here the current tool is
                // left as it is.
                child.選択画像反映();
                child.選択解除();
                child.編集画像.Refresh();
            }
        }
    }
}
