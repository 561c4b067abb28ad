using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
namespace PictureMojiAnimationGif
{
    /// <summary>
    /// Holds one picture, its selection state and its undo history; the three public delegate
    /// fields are how it reports out, and each is checked for null before it is called.
    /// </summary>
    public class ChildForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Cell under the pointer, or (-1, -1) while the pointer is outside the grid or has not
        /// moved yet; ChildForm_Paint reads it to choose red or blue for the axis numbers.
        /// </summary>
        System.Drawing.Point MouseXY = new System.Drawing.Point();

        /// <summary>
        /// Receives the one-pixel-per-dot preview built in pictureBoxPreview_Paint.
        /// </summary>
        public delegate void redrawevent(System.Drawing.Image image);

        /// <summary>
        /// In the calls made here the int is 0 for a left-button pick and 1 for a right-button
        /// pick.
        /// </summary>
        public delegate void GetColorEvent(System.Drawing.Color GetColor, int _ActiveColor);

        /// <summary>
        /// UndoProc calls this with both flags true after it restores the mode of the newest
        /// remaining entry.
        /// </summary>
        public delegate void ChangeOperation(ToolMode tm, bool ボタンだけ変更, bool 反映する);

        /// <summary>
        /// Pen colour of the selection outline, changed through pictureBox1's colour dialog.
        /// </summary>
        System.Drawing.Color 選択範囲色 = System.Drawing.Color.Red;

        /// <summary>
        /// Selection mask, one flag per cell at index y * DotSize + x; once a selection is
        /// finished, a true cell is one whose pixel sits in _範囲選択画像 and is drawn shifted by
        /// _ドラッグdiff.
        /// </summary>
        public bool[] _選択マスク = new bool[20 * 20];
        private bool _グリッド線を描く = true;
        private System.Drawing.Color _グリッド色 = System.Drawing.Color.DarkGray;
        private System.Drawing.Color _前景色 = System.Drawing.Color.Black;
        private System.Drawing.Color _背景色 = System.Drawing.Color.White;
        /// <summary>
        /// Outline dash style; timer1_Tick flips it between DashDot and Dash every 300 ms so the
        /// outline appears to move.
        /// </summary>
        System.Drawing.Drawing2D.DashStyle _dashStyle = System.Drawing.Drawing2D.DashStyle.DashDot;

        /// <summary>
        /// Colour that stood for transparency in the loaded image, at full alpha; Save(string, ...)
        /// overwrites it with the colour chosen when saving.
        /// </summary>
        private System.Drawing.Color _透過色 = System.Drawing.Color.White;

        /// <summary>
        /// Corner cells of a rectangle drag, in any order; they are sorted only into local copies,
        /// and after a selection is finished they are reset to the whole grid.
        /// </summary>
        private System.Drawing.Point _範囲start;
        private System.Drawing.Point _範囲end;
        /// <summary>
        /// True from a press on the Hand cursor until the release, while the floating selection
        /// follows the pointer.
        /// </summary>
        private bool _ドラッグ中;
        /// <summary>
        /// Drag origin in cells; the offset is the pointer cell minus this point, and it is moved
        /// back by the current offset when a second drag starts so the offset carries on.
        /// </summary>
        private System.Drawing.Point _ドラッグstart;
        private System.Drawing.Point _ドラッグend;
        private System.Drawing.Point _ドラッグdiff;
        /// <summary>
        /// Copies of the rectangle corners taken when the first drag of a selection starts; the
        /// 自動選択 release resets them to (0, 0).
        /// </summary>
        private System.Drawing.Point _ドラッグBasestart;
        private System.Drawing.Point _ドラッグBaseend;
        /// <summary>
        /// Set in the constructor to the full-alpha colour that replaced a zero-alpha pixel; stays
        /// Color.Empty when no such pixel was found.
        /// </summary>
        public System.Drawing.Color 透過カラーあり;
        /// <summary>
        /// Cleared whenever a new selection starts; while true, another press on the selection
        /// continues from the current offset instead of resetting it to (0, 0).
        /// </summary>
        public bool _ドラッグInit;
        /// <summary>
        /// Floating bitmap, DotSize square, holding the lifted pixels at their unshifted cells;
        /// null while nothing is lifted.
        /// </summary>
        public System.Drawing.Bitmap _範囲選択画像;
        private ToolMode _toolmode;
        /// <summary>
        /// Follows Activated and Deactivate so that only the active child hands out previews.
        /// </summary>
        private bool _IsActiv;
        /// <summary>
        /// True during a stroke of a painting tool or a rectangle drag; MouseUp, MouseLeave and
        /// leaving the grid during a move end it.
        /// </summary>
        private bool _マウスを押している途中;
        /// <summary>
        /// _画像 is the working picture; _原画 is the base UndoProc starts from, replaced here only by
        /// the constructor, button1_Click and the 原画 setter.
        /// </summary>
        private System.Drawing.Bitmap _画像;
        private System.Drawing.Bitmap _原画;
        private string _ファイル名;

        /// <summary>
        /// Sets up only the controls and the starting cursor, so _画像 and _原画 stay null until they
        /// are assigned through the 画像 and 原画 properties.
        /// </summary>
        public ChildForm()
        {
            InitializeComponent();
            MouseCursorChange(ToolMode.鉛筆);
        }

        /// <summary>
        /// Builds both bitmaps as DotSize-square 32bpp copies of the input with zero-alpha pixels
        /// replaced by an opaque colour; a null input gives a blank white canvas instead.
        /// </summary>
        public ChildForm(System.Drawing.Image 画像)
        {
            InitializeComponent();
            // With no image the canvas starts white and gets the 8bpp default palette from
            // GetColorPalette(256); _原画 is a clone, so undoing everything returns to white.
            if (画像 == null)
            {
                _ファイル名 = "";
                _画像 = new System.Drawing.Bitmap(DotSize, DotSize, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(_画像);
                g.Clear(System.Drawing.Color.White);
                _画像.Palette = GetColorPalette(256);
                _原画 = (System.Drawing.Bitmap)_画像.Clone();
                g.Dispose();
                return;
            }
            透過カラーあり = System.Drawing.Color.Empty;
            _ファイル名 = "";
            _画像 = (System.Drawing.Bitmap)画像.Clone();
            // Makes the palette opaque and learns which entry was transparent, so pixels that
            // still read as zero alpha below can be given that colour.
            透過色 = 透過を非透過に変更(_画像);
            ColorPalette palette = _画像.Palette;
            // Copying pixel by pixel into a new 32bpp bitmap leaves no indexed format behind; the
            // loops visit the source's own width and height while the target is DotSize square, so
            // the source must not be larger than that.
            System.Drawing.Bitmap work_img = new System.Drawing.Bitmap(DotSize, DotSize, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            System.Drawing.Graphics work_g = System.Drawing.Graphics.FromImage(work_img);
            work_g.Clear(System.Drawing.Color.White);
            work_g.Dispose();
            for (int x = 0; x < _画像.Width; x++)
            {
                for (int y = 0; y < _画像.Height; y++)
                {
                    System.Drawing.Color work_c = _画像.GetPixel(x, y);
                    if (work_c.A == 0)
                    {
                        // A zero-alpha pixel becomes 透過色 at full alpha, and 透過カラーあり records it.
                        work_c = System.Drawing.Color.FromArgb(255, 透過色);
                        透過カラーあり = work_c;
                    }
                    work_img.SetPixel(x, y, work_c);
                }
            }
            // The source palette is put back on the copy once the pixel work is done.
            _画像 = (System.Drawing.Bitmap)work_img.Clone();
            _画像.Palette = palette;

            // _原画 goes through the same steps from the untouched input, so both bitmaps start
            // equal.
            _原画 = (System.Drawing.Bitmap)画像.Clone();
            透過色 = 透過を非透過に変更(_原画);
            palette = _原画.Palette;
            work_img = new System.Drawing.Bitmap(DotSize, DotSize, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            work_g = System.Drawing.Graphics.FromImage(work_img);
            work_g.Clear(System.Drawing.Color.White);
            work_g.Dispose();
            for (int x = 0; x < _原画.Width; x++)
            {
                for (int y = 0; y < _原画.Height; y++)
                {
                    System.Drawing.Color work_c = _原画.GetPixel(x, y);
                    if (work_c.A == 0)
                    {
                        work_c = System.Drawing.Color.FromArgb(255, 透過色);
                    }
                    work_img.SetPixel(x, y, work_c);
                }
            }
            _原画 = (System.Drawing.Bitmap)work_img.Clone();
            _原画.Palette = palette;
        }

        /// <summary>
        /// Disposing the designer container also disposes timer1, which was created in it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: 編集画像 is 320 pixels square, DotSize times the default _倍率 of 16; timer1
        /// ticks every 300 ms; the dot-size bar (4 to 16) and its label are hidden; equal minimum
        /// and maximum sizes fix the form size.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChildForm));
            this.編集画像 = new System.Windows.Forms.PictureBox();
            this.原寸表示画面 = new System.Windows.Forms.PictureBox();
            this.checkBoxグリッドを表示する = new System.Windows.Forms.CheckBox();
            this.グリッドの色 = new System.Windows.Forms.PictureBox();
            this.colorDialog1 = new System.Windows.Forms.ColorDialog();
            this.labelCursor = new System.Windows.Forms.Label();
            this.ドットの大きさ変更バー = new System.Windows.Forms.TrackBar();
            this.label6 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.button1 = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.編集画像)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.原寸表示画面)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.グリッドの色)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ドットの大きさ変更バー)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // 編集画像
            // 
            this.編集画像.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.編集画像.Location = new System.Drawing.Point(14, 12);
            this.編集画像.Name = "編集画像";
            this.編集画像.Size = new System.Drawing.Size(320, 320);
            this.編集画像.TabIndex = 0;
            this.編集画像.TabStop = false;
            this.編集画像.MouseLeave += new System.EventHandler(this.編集画像_MouseLeave);
            this.編集画像.MouseDown += new System.Windows.Forms.MouseEventHandler(this.編集画像_MouseDown);
            this.編集画像.MouseMove += new System.Windows.Forms.MouseEventHandler(this.編集画像_MouseMove);
            this.編集画像.Paint += new System.Windows.Forms.PaintEventHandler(this.編集画像_Paint);
            this.編集画像.MouseUp += new System.Windows.Forms.MouseEventHandler(this.編集画像_MouseUp);
            // 
            // 原寸表示画面
            // 
            this.原寸表示画面.BackColor = System.Drawing.Color.White;
            this.原寸表示画面.Location = new System.Drawing.Point(339, 12);
            this.原寸表示画面.Name = "原寸表示画面";
            this.原寸表示画面.Size = new System.Drawing.Size(20, 20);
            this.原寸表示画面.TabIndex = 1;
            this.原寸表示画面.TabStop = false;
            this.原寸表示画面.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBoxPreview_Paint);
            // 
            // checkBoxグリッドを表示する
            // 
            this.checkBoxグリッドを表示する.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.checkBoxグリッドを表示する.AutoSize = true;
            this.checkBoxグリッドを表示する.Checked = true;
            this.checkBoxグリッドを表示する.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxグリッドを表示する.Cursor = System.Windows.Forms.Cursors.Hand;
            this.checkBoxグリッドを表示する.Location = new System.Drawing.Point(89, 341);
            this.checkBoxグリッドを表示する.Name = "checkBoxグリッドを表示する";
            this.checkBoxグリッドを表示する.Size = new System.Drawing.Size(56, 16);
            this.checkBoxグリッドを表示する.TabIndex = 0;
            this.checkBoxグリッドを表示する.Text = "グリッド";
            this.checkBoxグリッドを表示する.UseVisualStyleBackColor = true;
            this.checkBoxグリッドを表示する.CheckedChanged += new System.EventHandler(this.checkBoxグリッドを表示する_CheckedChanged);
            // 
            // グリッドの色
            // 
            this.グリッドの色.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.グリッドの色.BackColor = System.Drawing.Color.DarkGray;
            this.グリッドの色.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.グリッドの色.Cursor = System.Windows.Forms.Cursors.Hand;
            this.グリッドの色.Location = new System.Drawing.Point(167, 342);
            this.グリッドの色.Name = "グリッドの色";
            this.グリッドの色.Size = new System.Drawing.Size(10, 13);
            this.グリッドの色.TabIndex = 9;
            this.グリッドの色.TabStop = false;
            this.グリッドの色.Click += new System.EventHandler(this.グリッドの色_Click);
            // 
            // labelCursor
            // 
            this.labelCursor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelCursor.AutoSize = true;
            this.labelCursor.Location = new System.Drawing.Point(3, 342);
            this.labelCursor.Name = "labelCursor";
            this.labelCursor.Size = new System.Drawing.Size(63, 12);
            this.labelCursor.TabIndex = 11;
            this.labelCursor.Text = "(x,y) = (x,y)";
            // 
            // ドットの大きさ変更バー
            // 
            this.ドットの大きさ変更バー.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ドットの大きさ変更バー.AutoSize = false;
            this.ドットの大きさ変更バー.Cursor = System.Windows.Forms.Cursors.Hand;
            this.ドットの大きさ変更バー.LargeChange = 1;
            this.ドットの大きさ変更バー.Location = new System.Drawing.Point(45, 354);
            this.ドットの大きさ変更バー.Maximum = 16;
            this.ドットの大きさ変更バー.Minimum = 4;
            this.ドットの大きさ変更バー.Name = "ドットの大きさ変更バー";
            this.ドットの大きさ変更バー.Size = new System.Drawing.Size(57, 18);
            this.ドットの大きさ変更バー.TabIndex = 12;
            this.ドットの大きさ変更バー.TickStyle = System.Windows.Forms.TickStyle.None;
            this.ドットの大きさ変更バー.Value = 16;
            this.ドットの大きさ変更バー.Visible = false;
            this.ドットの大きさ変更バー.Scroll += new System.EventHandler(this.ドットの大きさ変更バー_Scroll);
            // 
            // label6
            // 
            this.label6.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(3, 354);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(36, 12);
            this.label6.TabIndex = 15;
            this.label6.Text = "大きさ:";
            this.label6.Visible = false;
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(146, 342);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(19, 12);
            this.label2.TabIndex = 20;
            this.label2.Text = "色:";
            // 
            // timer1
            // 
            this.timer1.Interval = 300;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(189, 342);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(67, 12);
            this.label1.TabIndex = 22;
            this.label1.Text = "選択範囲色:";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.pictureBox1.BackColor = System.Drawing.Color.Red;
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBox1.Location = new System.Drawing.Point(257, 341);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(10, 13);
            this.pictureBox1.TabIndex = 21;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Click += new System.EventHandler(this.pictureBox1_Click);
            // 
            // button1
            // 
            this.button1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.button1.Location = new System.Drawing.Point(277, 338);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(76, 19);
            this.button1.TabIndex = 23;
            this.button1.Text = "全消去";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // ChildForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(365, 366);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.ドットの大きさ変更バー);
            this.Controls.Add(this.labelCursor);
            this.Controls.Add(this.グリッドの色);
            this.Controls.Add(this.原寸表示画面);
            this.Controls.Add(this.checkBoxグリッドを表示する);
            this.Controls.Add(this.編集画像);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(381, 403);
            this.MinimumSize = new System.Drawing.Size(381, 403);
            this.Name = "ChildForm";
            this.Text = "ChildForm";
            this.Deactivate += new System.EventHandler(this.ChildForm_Deactivate);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.ChildForm_Paint);
            this.Activated += new System.EventHandler(this.ChildForm_Activated);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ChildForm_FormClosing);
            this.Load += new System.EventHandler(this.ChildForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.編集画像)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.原寸表示画面)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.グリッドの色)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ドットの大きさ変更バー)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Returns the default palette of a 1 by 1 indexed bitmap whose depth fits nColors: up to 2
        /// gives 1bpp, 3 to 16 gives 4bpp, above 16 gives 8bpp, so 256 yields the 8bpp palette and
        /// 0 yields the 1bpp one.
        /// </summary>
        protected System.Drawing.Imaging.ColorPalette GetColorPalette(uint nColors)
        {
            System.Drawing.Imaging.PixelFormat bitscolordepth = System.Drawing.Imaging.PixelFormat.Format1bppIndexed;
            if (nColors > 2)
            {
                bitscolordepth = System.Drawing.Imaging.PixelFormat.Format4bppIndexed;
            }
            if (nColors > 16)
            {
                bitscolordepth = System.Drawing.Imaging.PixelFormat.Format8bppIndexed;
            }
            ColorPalette palette;
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(1, 1, bitscolordepth);
            palette = bitmap.Palette;
            bitmap.Dispose();
            return palette;
        }

        /// <summary>
        /// Loads the cursor for a mode from the assembly's embedded .Cur resources and turns timer1
        /// on only for the selection modes, whose outline needs the dash animation; modes without a
        /// case keep the current cursor and timer state. Each call makes a new Cursor object, which
        /// is why comparing this.Cursor with Cursors.Hand elsewhere tells the Hand cursor apart
        /// from any tool cursor.
        /// </summary>
        public void MouseCursorChange(ToolMode tm)
        {
            System.Reflection.Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            switch (tm)
            {
                case ToolMode.スポイト:
                    timer1.Enabled = false;
                    this.Cursor = new System.Windows.Forms.Cursor(myAssembly.GetManifestResourceStream("PictureMojiAnimationGif.Cur.spoi.Cur"));
                    break;
                case ToolMode.鉛筆:
                    timer1.Enabled = false;
                    this.Cursor = new System.Windows.Forms.Cursor(myAssembly.GetManifestResourceStream("PictureMojiAnimationGif.Cur.enpitu.Cur"));
                    break;
                // 入れ替え shares the cursor of 消しゴム.
                case ToolMode.入れ替え:
                case ToolMode.消しゴム:
                    timer1.Enabled = false;
                    this.Cursor = new System.Windows.Forms.Cursor(myAssembly.GetManifestResourceStream("PictureMojiAnimationGif.Cur.keshigomu.Cur"));
                    break;
                case ToolMode.塗り:
                    timer1.Enabled = false;
                    this.Cursor = new System.Windows.Forms.Cursor(myAssembly.GetManifestResourceStream("PictureMojiAnimationGif.Cur.baketu.Cur"));
                    break;
                case ToolMode.範囲選択:
                    timer1.Enabled = true;
                    this.Cursor = new System.Windows.Forms.Cursor(myAssembly.GetManifestResourceStream("PictureMojiAnimationGif.Cur.sentakuhan.Cur"));
                    break;
                // The two カーソルだけ変更 modes are passed here only from MouseMove, to bring a tool
                // cursor back after the Hand cursor; ToolMode itself is not changed by them.
                case ToolMode.自動選択カーソルだけ変更:
                    timer1.Enabled = true;
                    this.Cursor = new System.Windows.Forms.Cursor(myAssembly.GetManifestResourceStream("PictureMojiAnimationGif.Cur.zidow.Cur"));
                    break;
                case ToolMode.範囲選択カーソルだけ変更:
                    timer1.Enabled = true;
                    this.Cursor = new System.Windows.Forms.Cursor(myAssembly.GetManifestResourceStream("PictureMojiAnimationGif.Cur.sentakuhan.Cur"));
                    break;
                case ToolMode.自動選択:
                    timer1.Enabled = true;
                    this.Cursor = new System.Windows.Forms.Cursor(myAssembly.GetManifestResourceStream("PictureMojiAnimationGif.Cur.zidow.Cur"));
                    break;
            }
            // Repaints so the new cursor state and timer state show at once.
            編集画像.Refresh();
        }

        /// <summary>
        /// Cells per side. The mask arrays are sized 20 * 20 in their initializers, so this must
        /// stay 20.
        /// </summary>
        private int DotSize = 20;
        /// <summary>
        /// Screen pixels per cell; mouse coordinates are divided by it to get cells, so with 16 an
        /// x of 100 gives cell 6. The dot-size bar can change it.
        /// </summary>
        private int _倍率 = 16;

        /// <summary>
        /// One undo entry. Painting entries use X, Y and 色; 範囲消去 uses 選択マスク and 色; selection
        /// entries use 選択マスク, ドラッグdiff and 範囲選択画像; each entry recorded here also stores スナップショット,
        /// the picture after the step.
        /// </summary>
        public class 操作履歴
        {
            public ToolMode 操作;
            public int X;
            public int Y;
            public System.Drawing.Color 色;
            public System.Drawing.Point ドラッグdiff;
            public System.Drawing.Bitmap 範囲選択画像;
            public System.Drawing.Bitmap スナップショット;
            /// <summary>
            /// Every entry gets its own 400-cell array, so copying into it keeps the mask as it was
            /// at that moment.
            /// </summary>
            public bool[] 選択マスク = new bool[20 * 20];
        }
        /// <summary>
        /// Undo history in the order the steps happened; UndoProc drops the last entry and rebuilds
        /// from the rest, and button1_Click clears it.
        /// </summary>
        public System.Collections.ArrayList ドット操作履歴 = new System.Collections.ArrayList();

        /// <summary>
        /// Forces every palette entry to full alpha with its RGB unchanged and returns, at full
        /// alpha, the colour of the last entry that had zero alpha; returns Color.Empty when the
        /// palette has no entries or none was transparent.
        /// </summary>
        private System.Drawing.Color 透過を非透過に変更(System.Drawing.Bitmap img)
        {
            System.Drawing.Color return_color = System.Drawing.Color.Empty;
            ColorPalette work_colorpal = img.Palette;
            if (work_colorpal.Entries.Length > 0)
            {
                for (int i = 0; i < work_colorpal.Entries.Length; i++)
                {
                    System.Drawing.Color work_c = work_colorpal.Entries[i];
                    if (work_c.A == 0)
                    {
                        return_color = System.Drawing.Color.FromArgb(255, work_c);
                    }
                    // Every entry is rewritten, not only the transparent ones.
                    work_colorpal.Entries[i] = System.Drawing.Color.FromArgb(255, work_c.R, work_c.G, work_c.B);
                }
                // Assigning the palette back is what makes the changed entries reach the image,
                // since the Palette getter hands out a copy.
                img.Palette = work_colorpal;
                return return_color;
            }
            return System.Drawing.Color.Empty;
        }
        /// <summary>
        /// Draws the enlarged picture, then in selection modes the floating pixels at their offset,
        /// then the grid, then the selection outline, and finally repaints the preview so both
        /// views stay in step.
        /// </summary>
        private void 編集画像_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            // Half-pixel offset with nearest-neighbour keeps each cell a sharp square; a 20 by 20
            // image drawn into 320 by 320 gives exact 16-pixel blocks.
            e.Graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;
            e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
            e.Graphics.DrawImage(_画像, new System.Drawing.Rectangle(new System.Drawing.Point(0, 0), new System.Drawing.Size(_倍率 * DotSize, _倍率 * DotSize)));

            // Cell size on screen is taken from the control height, 320 / 20 = 16, which matches
            // _倍率 while the control is sized _倍率 * DotSize, as the dot-size bar keeps it.
            int GrData = 編集画像.Height / DotSize;

            // Lifted pixels are drawn only in these two modes; in other modes those cells show the
            // _背景色 left in _画像 while the pixels stay in _範囲選択画像.
            if ((this.ToolMode == ToolMode.範囲選択) || this.ToolMode == ToolMode.自動選択)
            {
                if (_範囲選択画像 != null)
                {
                    int DiffX = _ドラッグdiff.X;
                    int DiffY = _ドラッグdiff.Y;
                    for (int x = 0; x < DotSize; x++)
                    {
                        for (int y = 0; y < DotSize; y++)
                        {
                            using (System.Drawing.SolidBrush b = new System.Drawing.SolidBrush(_範囲選択画像.GetPixel(x, y)))
                            {
                                // Only masked cells are painted; a cell shifted past the grid
                                // lands outside the visible area.
                                if (_選択マスク[x + (y * DotSize)])
                                {
                                    e.Graphics.FillRectangle(b, (x + DiffX) * GrData, (y + DiffY) * GrData, GrData, GrData);
                                }
                            }
                        }
                    }
                }
            }
            // With DotSize 20 the lines fall at 0, 16, ... 304 pixels; the far edges are left to
            // the control's border.
            if (_グリッド線を描く)
            {
                for (int i = 0; i < DotSize; i++)
                {
                    using (System.Drawing.Pen p = new System.Drawing.Pen(_グリッド色))
                    {

                        int Pos = 編集画像.Height / DotSize * i;
                        e.Graphics.DrawLine(p, 0, Pos, 編集画像.Width, Pos);
                        e.Graphics.DrawLine(p, Pos, 0, Pos, 編集画像.Height);
                    }
                }
            }
            // && binds tighter than ||, so the outline shows in 自動選択, in 選択変更, and in 範囲選択 only
            // once a selection has been started.
            if ((_toolmode == ToolMode.自動選択) || (_toolmode == ToolMode.範囲選択) && _選択開始 || _toolmode == ToolMode.選択変更)
            {
                int DiffX = _ドラッグdiff.X;
                int DiffY = _ドラッグdiff.Y;
                for (int x = 0; x < DotSize; x++)
                {
                    for (int y = 0; y < DotSize; y++)
                    {
                        if (_選択マスク[(y * DotSize) + x])
                        {
                            using (System.Drawing.Pen p = new System.Drawing.Pen(選択範囲色, 2))
                            {
                                p.DashStyle = _dashStyle;
                                // Each selected cell draws only the sides that face an unselected
                                // cell or the grid edge, so a block gets one outline around it;
                                // right and bottom sides sit 2 pixels in so the 2-pixel pen stays
                                // inside the cell. For a single cell (3, 4) with no offset the
                                // sides are at x = 48 and 62 and y = 64 and 78.
                                if ((x != 0 && _選択マスク[(x - 1) + y * DotSize] == false) || x == 0)
                                    e.Graphics.DrawLine(p, (x + DiffX) * GrData, (y + DiffY) * GrData, (x + DiffX) * GrData, (y + DiffY + 1) * GrData);
                                if ((x != DotSize - 1 && _選択マスク[(x + 1) + y * DotSize] == false) || x == DotSize - 1)
                                    e.Graphics.DrawLine(p, (x + DiffX + 1) * GrData - 2, (y + DiffY) * GrData, (x + DiffX + 1) * GrData - 2, (y + DiffY + 1) * GrData);

                                if ((y != 0 && _選択マスク[x + (y - 1) * DotSize] == false) || y == 0)
                                    e.Graphics.DrawLine(p, (x + DiffX) * GrData, (y + DiffY) * GrData, (x + DiffX + 1) * GrData, (y + DiffY) * GrData);
                                if ((y != DotSize - 1 && _選択マスク[x + (y + 1) * DotSize] == false) || y == DotSize - 1)
                                    e.Graphics.DrawLine(p, (x + DiffX) * GrData, (y + DiffY + 1) * GrData - 2, (x + DiffX + 1) * GrData, (y + DiffY + 1) * GrData - 2);
                            }
                        }
                    }
                }

            }
            // Repainting the preview on every edit-view repaint keeps it, and the copy sent to the
            // owner, up to date.
            原寸表示画面.Refresh();
        }
        private System.Windows.Forms.PictureBox 原寸表示画面;
        private System.Windows.Forms.CheckBox checkBoxグリッドを表示する;
        private PictureBox グリッドの色;
        private ColorDialog colorDialog1;
        private Label labelCursor;
        private Label label6;
        public PictureBox 編集画像;
        public TrackBar ドットの大きさ変更バー;
        private Label label2;
        public Timer timer1;
        private Label label1;
        private PictureBox pictureBox1;
        private SaveFileDialog saveFileDialog1;
        private Button button1;
        public redrawevent 再描画イベント;
        public GetColorEvent 色取得イベント;
        public ChangeOperation 操作変更イベント;

        /// <summary>
        /// Writes each masked cell of the floating image into _画像 at its cell plus _ドラッグdiff and
        /// builds the mask at the new positions; cells that land outside the grid are dropped from
        /// both. With an offset of (2, 0), a cell in column 19 would go to column 21 and is lost.
        /// Does nothing while there is no floating image.
        /// </summary>
        public void 選択画像反映()
        {
            if (_範囲選択画像 != null)
            {
                bool[] 移動後マスク = new bool[DotSize * DotSize];
                for (int x = 0; x < DotSize; x++)
                {
                    for (int y = 0; y < DotSize; y++)
                    {
                        if (_選択マスク[DotSize * y + x] == true)
                        {
                            // The first test bounds only the flat index; the second checks each
                            // axis, so a shifted column cannot wrap into a neighbouring row.
                            if ((((y + _ドラッグdiff.Y) * DotSize) + (x + _ドラッグdiff.X) >= 0) && (((y + _ドラッグdiff.Y) * DotSize) + (x + _ドラッグdiff.X) <= DotSize * DotSize - 1))
                            {
                                if (((x + _ドラッグdiff.X) >= 0) && ((y + _ドラッグdiff.Y) >= 0) && ((x + _ドラッグdiff.X) < DotSize) && ((y + _ドラッグdiff.Y) < DotSize))
                                {
                                    _画像.SetPixel(x + _ドラッグdiff.X, y + _ドラッグdiff.Y, _範囲選択画像.GetPixel(x, y));
                                    移動後マスク[DotSize * (y + _ドラッグdiff.Y) + x + _ドラッグdiff.X] = true;
                                }
                            }
                        }
                    }
                }
                // The offset is zeroed because the pixels now live in _画像, and the mask moves with
                // them. The floating image is left as it is, so callers that want a clean state
                // follow this with 選択解除.
                移動後マスク.CopyTo(_選択マスク, 0);
                _ドラッグdiff.X = 0;
                _ドラッグdiff.Y = 0;
            }
        }
        /// <summary>
        /// Starts an action at the pressed cell: picks a colour, paints one cell, floods an area,
        /// or begins a rectangle, an auto selection or a drag of the floating selection. Painting
        /// actions add their entry with a snapshot at once, so MouseMove can compare the next cell
        /// with it.
        /// </summary>
        private void 編集画像_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Keeps a second press from being handled while this one is still running; every
            // return path below clears the flag again.
            if (this.実行中 == true) return;
            this.実行中 = true;

            操作履歴 koumoku = new 操作履歴();
            koumoku.操作 = this.ToolMode;
            // Pixel to cell: with _倍率 16, e.X = 37 gives cell 2.
            koumoku.X = e.X / _倍率;
            koumoku.Y = e.Y / _倍率;

            // With the Ctrl flag set and a non-selection tool, a press reports the colour under
            // the cell instead of drawing, 1 for right and 0 for left; MouseUp clears the flag.
            if (e.Button == System.Windows.Forms.MouseButtons.Right && _Ctrlキーが押された && this.ToolMode != ToolMode.範囲選択 && this.ToolMode != ToolMode.自動選択)
            {
                if (色取得イベント != null)
                {
                    色取得イベント(_画像.GetPixel(e.X / _倍率, e.Y / _倍率), 1);
                }
                this.実行中 = false;
                return;
            }
            if (e.Button == System.Windows.Forms.MouseButtons.Left && _Ctrlキーが押された && this.ToolMode != ToolMode.範囲選択 && this.ToolMode != ToolMode.自動選択)
            {
                if (色取得イベント != null)
                {
                    色取得イベント(_画像.GetPixel(e.X / _倍率, e.Y / _倍率), 0);
                }
                this.実行中 = false;
                return;
            }

            // Left paints with _前景色 and right with _背景色; any other button leaves 色 at its default
            // value.
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                koumoku.色 = _背景色;
            }
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                koumoku.色 = _前景色;
            }
            // The painting cases and a new 範囲選択 rectangle set _マウスを押している途中 so MouseMove carries
            // the action on; スポイト and 塗り act once per press.
            switch (this.ToolMode)
            {
                case ToolMode.スポイト:
                    if (色取得イベント != null)
                    {
                        if (e.Button == System.Windows.Forms.MouseButtons.Right)
                        {
                            色取得イベント(_画像.GetPixel(koumoku.X, koumoku.Y), 1);
                        }
                        if (e.Button == System.Windows.Forms.MouseButtons.Left)
                        {
                            色取得イベント(_画像.GetPixel(koumoku.X, koumoku.Y), 0);
                        }
                    }
                    break;
                // 消しゴム swaps the buttons: left writes _背景色 and right writes _前景色.
                case ToolMode.消しゴム:
                    if (e.Button == System.Windows.Forms.MouseButtons.Right)
                    {
                        koumoku.色 = _前景色;
                    }
                    if (e.Button == System.Windows.Forms.MouseButtons.Left)
                    {
                        koumoku.色 = _背景色;
                    }
                    _マウスを押している途中 = true;

                    this._画像.SetPixel(koumoku.X, koumoku.Y, koumoku.色);

                    // The snapshot is taken after the dot is set, so it holds the picture as it
                    // is after this entry.
                    koumoku.スナップショット = (System.Drawing.Bitmap)_画像.Clone();
                    ドット操作履歴.Add(koumoku);
                    break;
                case ToolMode.鉛筆:
                    _マウスを押している途中 = true;

                    this._画像.SetPixel(koumoku.X, koumoku.Y, koumoku.色);

                    koumoku.スナップショット = (System.Drawing.Bitmap)_画像.Clone();
                    ドット操作履歴.Add(koumoku);
                    break;
                // 入れ替え only changes a cell whose ARGB equals _背景色, writing _前景色 whichever button
                // is used; any other cell is left alone and no entry is added, but the stroke
                // still goes on.
                case ToolMode.入れ替え:
                    _マウスを押している途中 = true;
                    System.Drawing.Color 押し続け色 = _画像.GetPixel(koumoku.X, koumoku.Y);
                    if (押し続け色.A == _背景色.A && 押し続け色.R == _背景色.R && 押し続け色.G == _背景色.G && 押し続け色.B == _背景色.B)
                    {

                        _マウスを押している途中 = true;
                        koumoku.色 = _前景色;

                        this._画像.SetPixel(koumoku.X, koumoku.Y, koumoku.色);

                        koumoku.スナップショット = (System.Drawing.Bitmap)_画像.Clone();
                        ドット操作履歴.Add(koumoku);
                    }
                    break;
                // FloodFiller is given _画像 itself rather than a copy and nothing is read back, so
                // whatever FloodFill changes lands in the working picture, starting from the
                // pressed cell.
                case ToolMode.塗り:
                    if (e.Button == System.Windows.Forms.MouseButtons.Right)
                    {
                        AnimationGif.FloodFiller ff = new AnimationGif.FloodFiller();
                        ff.Bmp = _画像;
                        ff.FillColor = _背景色;
                        ff.Pt = new System.Drawing.Point(e.X / _倍率, e.Y / _倍率);
                        ff.FloodFill();
                        koumoku.色 = _背景色;

                        koumoku.スナップショット = (System.Drawing.Bitmap)_画像.Clone();
                        ドット操作履歴.Add(koumoku);
                    }
                    if (e.Button == System.Windows.Forms.MouseButtons.Left)
                    {
                        AnimationGif.FloodFiller ff = new AnimationGif.FloodFiller();
                        ff.Bmp = _画像;
                        ff.FillColor = _前景色;
                        ff.Pt = new System.Drawing.Point(e.X / _倍率, e.Y / _倍率);
                        ff.FloodFill();
                        koumoku.色 = _前景色;

                        koumoku.スナップショット = (System.Drawing.Bitmap)_画像.Clone();
                        ドット操作履歴.Add(koumoku);
                    }

                    break;
                // A left press either starts a new rectangle or, when MouseMove has set the Hand
                // cursor over a finished selection, starts moving it.
                case ToolMode.範囲選択:

                    if (e.Button == System.Windows.Forms.MouseButtons.Left)
                    {
                        // Before a new rectangle the current floating pixels are written back and
                        // the selection is cleared, so nothing lifted is lost.
                        if (this.Cursor != System.Windows.Forms.Cursors.Hand)
                        {
                            選択画像反映();
                            this.選択解除();
                            _ドラッグ中 = false;

                            _マウスを押している途中 = false;
                            _ドラッグInit = false;

                            // Whether or not a selection was finished, start and end become the
                            // pressed cell and the selection is marked unfinished.
                            if (!_選択開始)
                            {
                                _選択開始 = true;
                            }
                            if (!_選択完了)
                            {
                                _マウスを押している途中 = true;
                                _範囲start = new System.Drawing.Point(e.X / _倍率, e.Y / _倍率);
                                _範囲end = new System.Drawing.Point(e.X / _倍率, e.Y / _倍率);
                                _選択完了 = false;
                            }
                            else
                            {
                                _マウスを押している途中 = true;
                                _範囲start = new System.Drawing.Point(e.X / _倍率, e.Y / _倍率);
                                _範囲end = new System.Drawing.Point(e.X / _倍率, e.Y / _倍率);
                                _選択完了 = false;
                            }
                        }
                        else
                        {
                            _ドラッグ中 = true;
                            // The start point and base range are captured once per selection. _ドラッグInit
                            // is cleared again when a new selection starts. A later drag moves the
                            // start point so that the offset goes on from where it is.
                            if (!_ドラッグInit)
                            {
                                _ドラッグInit = true;
                                _ドラッグstart = new System.Drawing.Point(e.X / _倍率, e.Y / _倍率);
                                _ドラッグend = new System.Drawing.Point(e.X / _倍率, e.Y / _倍率);
                                _ドラッグdiff = new System.Drawing.Point(0, 0);
                                _ドラッグBasestart = _範囲start;
                                _ドラッグBaseend = _範囲end;
                            }
                            else
                            {
                                // Example: an earlier drag left the offset at (3, 1); pressing at
                                // cell (9, 7) puts the start at (6, 6), so moving to (10, 7) gives
                                // an offset of (4, 1).
                                _ドラッグstart = new System.Drawing.Point(e.X / _倍率 - _ドラッグdiff.X, e.Y / _倍率 - _ドラッグdiff.Y);
                            }
                        }
                    }

                    break;
                // 自動選択 picks its region on release, not here; a press only commits and clears the
                // old selection, unless Shift is held, or starts a move over the Hand cursor.
                case ToolMode.自動選択:
                    if (e.Button == System.Windows.Forms.MouseButtons.Left)
                    {
                        if (this.Cursor != System.Windows.Forms.Cursors.Hand)
                        {
                            // With Shift held the current selection is kept, so the release can
                            // add the new region to it.
                            if (!_Shiftキーが押された)
                            {
                                選択画像反映();
                                this.選択解除();
                                _ドラッグ中 = false;
                                _マウスを押している途中 = false;
                                _ドラッグInit = false;
                            }
                        }
                        else
                        {
                            _ドラッグ中 = true;
                            if (!_ドラッグInit)
                            {
                                _ドラッグInit = true;
                                _ドラッグstart = new System.Drawing.Point(e.X / _倍率, e.Y / _倍率);
                                _ドラッグend = new System.Drawing.Point(e.X / _倍率, e.Y / _倍率);
                                _ドラッグdiff = new System.Drawing.Point(0, 0);
                                _ドラッグBasestart = _範囲start;
                                _ドラッグBaseend = _範囲end;
                            }
                            else
                            {
                                _ドラッグstart = new System.Drawing.Point(e.X / _倍率 - _ドラッグdiff.X, e.Y / _倍率 - _ドラッグdiff.Y);
                            }
                        }
                    }
                    break;
            }
            // One repaint after whichever action ran; the guard flag is released last.
            編集画像.Refresh();
            this.実行中 = false;
        }

        /// <summary>
        /// Updates the coordinate label and MouseXY, carries on a stroke or rectangle while
        /// _マウスを押している途中 is set, and otherwise, in selection modes, either moves the floating
        /// selection or switches between the Hand cursor and the tool cursor.
        /// </summary>
        private void 編集画像_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            int mouseX = e.X / _倍率;
            int mouseY = e.Y / _倍率;

            // Outside the grid the label shows dashes and nothing else happens, so a stroke pauses
            // there; MouseXY becomes (-1, -1) for the axis colours.
            if (mouseX > DotSize - 1 || mouseY > DotSize - 1 || mouseX < 0 || mouseY < 0)
            {
                labelCursor.Text = "(X,Y) = (-- , --)";
                MouseXY = new System.Drawing.Point(-1, -1);
                return;
            }
            else
            {
                // Format d2 pads to two digits, so cell 5 shows as 05.
                labelCursor.Text = string.Format("(X,Y) = ({0:d2} , {1:d2})", e.X / _倍率, e.Y / _倍率);
                MouseXY = new System.Drawing.Point(e.X / _倍率, e.Y / _倍率);
            }
            if (_マウスを押している途中 == true)
            {
                bool ok = false;
                int 要素カウンタ = ドット操作履歴.Count - 1;

                // With an empty history every tool but 範囲選択 stops here, because the next check
                // reads the last entry.
                if (要素カウンタ < 0 && this.ToolMode != ToolMode.範囲選択)
                {
                    return;
                }
                // Painting tools skip a move that stays in the cell of the last entry, so staying
                // in one cell adds no further entries.
                if (this.ToolMode != ToolMode.範囲選択 && this.ToolMode != ToolMode.自動選択)
                {
                    if (((操作履歴)ドット操作履歴[要素カウンタ]).X == e.X / _倍率 && ((操作履歴)ドット操作履歴[要素カウンタ]).Y == e.Y / _倍率)
                    {
                        ok = false;
                    }
                    else
                    {
                        ok = true;
                    }
                }
                else
                {
                    ok = true;
                }

                if (ok == true)
                {
                    操作履歴 koumoku = new 操作履歴();
                    koumoku.操作 = this.ToolMode;
                    koumoku.X = e.X / _倍率;
                    koumoku.Y = e.Y / _倍率;
                    if (koumoku.X > DotSize - 1 || koumoku.Y > DotSize - 1 || koumoku.X < 0 || koumoku.Y < 0)
                    {
                        _マウスを押している途中 = false;
                        return;
                    }
                    if (e.Button == System.Windows.Forms.MouseButtons.Right)
                    {
                        koumoku.色 = _背景色;
                    }
                    if (e.Button == System.Windows.Forms.MouseButtons.Left)
                    {
                        koumoku.色 = _前景色;
                    }
                    switch (this.ToolMode)
                    {
                        case ToolMode.スポイト:
                            if (色取得イベント != null)
                            {
                                色取得イベント(_画像.GetPixel(koumoku.X, koumoku.Y), -1);
                            }
                            break;
                        case ToolMode.鉛筆:
                            _マウスを押している途中 = true;
                            _選択マスク.CopyTo(koumoku.選択マスク, 0);

                            this._画像.SetPixel(koumoku.X, koumoku.Y, koumoku.色);

                            koumoku.スナップショット = (System.Drawing.Bitmap)_画像.Clone();
                            ドット操作履歴.Add(koumoku);

                            編集画像.Refresh();
                            break;
                        case ToolMode.消しゴム:
                            // 消しゴム again writes _前景色 only for the right button; left and any other
                            // button give _背景色.
                            koumoku.色 = e.Button == System.Windows.Forms.MouseButtons.Right ? _前景色 : _背景色;
                            _マウスを押している途中 = true;
                            _選択マスク.CopyTo(koumoku.選択マスク, 0);

                            this._画像.SetPixel(koumoku.X, koumoku.Y, koumoku.色);

                            koumoku.スナップショット = (System.Drawing.Bitmap)_画像.Clone();
                            ドット操作履歴.Add(koumoku);
                            編集画像.Refresh();
                            break;
                        // As on the press, only a cell equal to _背景色 in all four ARGB parts is
                        // changed and recorded.
                        case ToolMode.入れ替え:
                            System.Drawing.Color 押し続け色 = _画像.GetPixel(koumoku.X, koumoku.Y);
                            if (押し続け色.A == _背景色.A && 押し続け色.R == _背景色.R && 押し続け色.G == _背景色.G && 押し続け色.B == _背景色.B)
                            {
                                _マウスを押している途中 = true;
                                koumoku.色 = _前景色;
                                _選択マスク.CopyTo(koumoku.選択マスク, 0);

                                this._画像.SetPixel(koumoku.X, koumoku.Y, koumoku.色);

                                koumoku.スナップショット = (System.Drawing.Bitmap)_画像.Clone();
                                ドット操作履歴.Add(koumoku);
                                編集画像.Refresh();
                            }
                            break;
                        case ToolMode.範囲選択:
                            // While the rectangle is unfinished each move rebuilds the whole mask
                            // from the start cell to the pointer cell, with the corners sorted
                            // into local copies so dragging left or up works: start (7, 3) and end
                            // (2, 5) select columns 2 to 7 and rows 3 to 5, 18 cells. No pixels
                            // are lifted until the release.
                            if (_選択完了 == false)
                            {
                                _範囲end = new System.Drawing.Point(e.X / _倍率, e.Y / _倍率);
                                System.Drawing.Point[] temp_range = new System.Drawing.Point[2];
                                temp_range[0] = _範囲start;
                                temp_range[1] = _範囲end;
                                if (temp_range[0].X > temp_range[1].X)
                                {
                                    int temp_x;
                                    temp_x = temp_range[0].X;
                                    temp_range[0].X = temp_range[1].X;
                                    temp_range[1].X = temp_x;
                                }
                                if (temp_range[0].Y > temp_range[1].Y)
                                {
                                    int temp_y;
                                    temp_y = temp_range[0].Y;
                                    temp_range[0].Y = temp_range[1].Y;
                                    temp_range[1].Y = temp_y;
                                }
                                for (int x = 0; x < DotSize; x++)
                                {
                                    for (int y = 0; y < DotSize; y++)
                                    {
                                        if (x >= temp_range[0].X && x <= temp_range[1].X && y >= temp_range[0].Y && y <= temp_range[1].Y)
                                        {
                                            _選択マスク[(y * DotSize) + x] = true;
                                        }
                                        else
                                        {
                                            _選択マスク[(y * DotSize) + x] = false;
                                        }
                                    }
                                }
                            }
                            編集画像.Refresh();

                            break;
                    }
                }
                return;
            }
            // Without a stroke under way, the selection modes handle hovering and moving here.
            if (this.ToolMode == ToolMode.自動選択 || this.ToolMode == ToolMode.範囲選択)
            {
                if (!_ドラッグ中)
                {
                    int X = e.X / _倍率;
                    int Y = e.Y / _倍率;
                    // Shifts the pointer cell back by the offset to find which mask cell is shown
                    // under it: with an offset of (3, 1), pointer cell (10, 6) reads index 7 + 5 *
                    // 20 = 107, cell (7, 5).
                    int 位置 = (X - _ドラッグdiff.X) + ((Y - _ドラッグdiff.Y) * DotSize);
                    if (位置 >= 0 && 位置 <= DotSize * DotSize - 1)
                    {
                        // MouseDown tests for the Hand cursor to choose between moving and
                        // starting anew, so it is set only over a finished selection.
                        if (_選択マスク[位置] == true && _選択完了 == true)
                        {
                            if (this.Cursor != System.Windows.Forms.Cursors.Hand)
                            {
                                this.Cursor = System.Windows.Forms.Cursors.Hand;
                            }
                        }
                        else if (this.Cursor == System.Windows.Forms.Cursors.Hand)
                        {
                            // The tool's cursor is loaded again only when leaving the selection.
                            if (this.ToolMode == ToolMode.自動選択)
                            {
                                MouseCursorChange(ToolMode.自動選択カーソルだけ変更);
                            }
                            if (this.ToolMode == ToolMode.範囲選択)
                            {
                                MouseCursorChange(ToolMode.範囲選択カーソルだけ変更);
                            }
                        }
                    }
                    else if (this.Cursor == System.Windows.Forms.Cursors.Hand)
                    {
                        if (this.ToolMode == ToolMode.自動選択)
                        {
                            MouseCursorChange(ToolMode.自動選択カーソルだけ変更);
                        }
                        if (this.ToolMode == ToolMode.範囲選択)
                        {
                            MouseCursorChange(ToolMode.範囲選択カーソルだけ変更);
                        }
                    }

                }
                else
                {
                    // During a move the offset is the pointer cell minus _ドラッグstart; it may be
                    // negative or carry cells past the grid, and those cells are dropped when
                    // 選択画像反映 writes the selection back.
                    _ドラッグend = new System.Drawing.Point(e.X / _倍率, e.Y / _倍率);
                    _ドラッグdiff = new System.Drawing.Point(_ドラッグend.X - _ドラッグstart.X, _ドラッグend.Y - _ドラッグstart.Y);
                }
            }
        }

        /// <summary>
        /// Clears every mask cell and disposes the floating bitmap without writing it back, so
        /// pixels lifted from _画像 are lost unless 選択画像反映 ran first, as it does before the calls in
        /// MouseDown.
        /// </summary>
        public void 選択解除()
        {
            for (int y = 0; y < DotSize; y++)
            {
                for (int x = 0; x < DotSize; x++)
                {
                    _選択マスク[y * DotSize + x] = false;
                }
            }
            if (_範囲選択画像 != null)
            {
                _範囲選択画像.Dispose();
                _範囲選択画像 = null;
            }
        }

        /// <summary>
        /// Commits the current floating pixels, then makes every unselected cell selected by
        /// lifting its pixel into a new floating bitmap and clearing it to _背景色, while cells that
        /// were selected become plain; the mask read here is the one 選択画像反映 moved to the new
        /// positions.
        /// </summary>
        public void 選択反転()
        {
            選択画像反映();
            編集画像.Refresh();
            if (_範囲選択画像 != null)
            {
                _範囲選択画像.Dispose();
            }
            // A Bitmap made without a format argument is 32bpp ARGB, so cells never written stay
            // fully transparent.
            _範囲選択画像 = new System.Drawing.Bitmap(DotSize, DotSize);
            for (int x = 0; x < DotSize; x++)
            {
                for (int y = 0; y < DotSize; y++)
                {
                    if (_選択マスク[y * DotSize + x] == false)
                    {
                        _選択マスク[y * DotSize + x] = true;
                        _範囲選択画像.SetPixel(x, y, _画像.GetPixel(x, y));
                        _画像.SetPixel(x, y, _背景色);
                    }
                    else
                    {
                        _選択マスク[y * DotSize + x] = false;
                    }
                }
            }
            編集画像.Refresh();
        }
        /// <summary>
        /// Selects every cell and lifts the whole picture into a new floating bitmap, leaving _画像
        /// all _背景色; an existing floating bitmap is disposed without being written back, and no
        /// history entry or finished flag is set here.
        /// </summary>
        public void SetAllAreaSelected()
        {
            for (int x = 0; x < DotSize; x++)
            {
                for (int y = 0; y < DotSize; y++)
                {
                    _選択マスク[y * DotSize + x] = true;
                }
            }
            if (_範囲選択画像 != null)
            {
                _範囲選択画像.Dispose();
            }
            _範囲選択画像 = new System.Drawing.Bitmap(DotSize, DotSize);
            for (int x = 0; x < DotSize; x++)
            {
                for (int y = 0; y < DotSize; y++)
                {
                    _範囲選択画像.SetPixel(x, y, _画像.GetPixel(x, y));
                    _画像.SetPixel(x, y, _背景色);
                }
            }
        }
        /// <summary>
        /// This only acts on a finished selection. The snapshot is taken after erasing, and the
        /// entry is recorded as 範囲消去 so that UndoProc can replay it with the stored mask and
        /// colour.
        /// </summary>
        public void 範囲内を削除()
        {
            if (_選択完了)
            {
                操作履歴 koumoku = new 操作履歴();
                koumoku.操作 = ToolMode.範囲消去;
                koumoku.X = 0;
                koumoku.Y = 0;
                koumoku.色 = _背景色;
                _選択マスク.CopyTo(koumoku.選択マスク, 0);
                koumoku.ドラッグdiff = _ドラッグdiff;

                for (int x = 0; x < DotSize; x++)
                {
                    for (int y = 0; y < DotSize; y++)
                    {
                        // Only the unshifted mask cells of _画像 are set to _背景色 and unmarked; the
                        // lifted pixels are discarded with the floating bitmap further down, so
                        // the selection's content is removed.
                        if (_選択マスク[y * DotSize + x])
                        {
                            _画像.SetPixel(x, y, _背景色);
                            _選択マスク[y * DotSize + x] = false;
                        }
                    }
                }
                koumoku.スナップショット = (System.Drawing.Bitmap)_画像.Clone();

                ドット操作履歴.Add(koumoku);
                _選択完了 = false;
                _選択開始 = false;


                // The range and both selection flags are reset, so the next press starts a fresh
                // selection.
                _範囲end = new System.Drawing.Point(DotSize, DotSize);
                _範囲start = new System.Drawing.Point(0, 0);

                // Reloading the tool cursor replaces a Hand cursor left from hovering over the
                // selection.
                MouseCursorChange(this.ToolMode);

                if (_範囲選択画像 != null)
                {
                    _範囲選択画像.Dispose();
                    _範囲選択画像 = null;
                }
                編集画像.Refresh();
            }
        }
        /// <summary>
        /// Sets the whole picture and the floating bitmap to _背景色 and leaves every cell selected,
        /// adding a 範囲消去 entry whose stored mask is the one from before this call. Needs a finished
        /// selection and an existing floating bitmap, because _範囲選択画像 is written directly.
        /// </summary>
        public void 全選択削除()
        {
            if (_選択完了)
            {
                操作履歴 koumoku = new 操作履歴();
                koumoku.操作 = ToolMode.範囲消去;
                koumoku.X = 0;
                koumoku.Y = 0;
                koumoku.色 = _背景色;
                _選択マスク.CopyTo(koumoku.選択マスク, 0);
                koumoku.ドラッグdiff = _ドラッグdiff;

                for (int x = 0; x < DotSize; x++)
                {
                    for (int y = 0; y < DotSize; y++)
                    {
                        _選択マスク[y * DotSize + x] = true;
                        _画像.SetPixel(x, y, _背景色);
                        _範囲選択画像.SetPixel(x, y, _背景色);
                    }
                }
                koumoku.スナップショット = (System.Drawing.Bitmap)_画像.Clone();

                ドット操作履歴.Add(koumoku);

                // Unlike 範囲内を削除, the selection stays finished and covers the full grid.
                _選択完了 = true;
                _選択開始 = true;


                _範囲start = new System.Drawing.Point(0, 0);
                _範囲end = new System.Drawing.Point(DotSize - 1, DotSize - 1);
                MouseCursorChange(this.ToolMode);
                編集画像.Refresh();
            }
        }

        public bool 選択完了
        {
            get
            {
                return _選択完了;
            }
            set
            {
                _選択完了 = value;
            }
        }

        public System.Drawing.Color 透過色
        {
            get
            {
                return _透過色;
            }
            set
            {
                _透過色 = value;
            }
        }
        /// <summary>
        /// _選択開始 is set by the first 範囲選択 press and gates the outline in that mode; _選択完了 is set on
        /// release, gates the Hand cursor and is required by both delete methods.
        /// </summary>
        bool _選択開始 = false;
        bool _選択完了 = false;

        /// <summary>
        /// Re-entrance guard used only by 編集画像_MouseDown.
        /// </summary>
        bool 実行中 = false;

        /// <summary>
        /// This class never sets these true; MouseUp clears the Ctrl and Shift flags after each
        /// release.
        /// </summary>
        public bool _Ctrlキーが押された = false;
        public bool _Altキーが押された = false;
        public bool _Shiftキーが押された = false;
        public System.Drawing.Point 範囲選択start
        {
            get
            {
                return _範囲start;
            }
            set
            {
                _範囲start = value;
            }
        }
        public System.Drawing.Point 範囲選択end
        {
            get
            {
                return _範囲end;
            }
            set
            {
                _範囲end = value;
            }
        }

        public string ファイル名
        {
            get
            {
                return _ファイル名;
            }
            set
            {
                _ファイル名 = value;
            }
        }

        public int 倍率
        {
            get
            {
                return _倍率;
            }
            set
            {
                _倍率 = value;
            }
        }

        /// <summary>
        /// Setting the mode also reloads the cursor and switches the outline timer through
        /// MouseCursorChange.
        /// </summary>
        public ToolMode ToolMode
        {
            get
            {
                return _toolmode;
            }
            set
            {
                _toolmode = value;
                MouseCursorChange(_toolmode);
            }
        }

        public System.Drawing.Bitmap 画像
        {
            get
            {
                return _画像;
            }
            set
            {
                _画像 = value;
            }
        }

        public System.Drawing.Bitmap 原画
        {
            get
            {
                return _原画;
            }
            set
            {
                _原画 = value;
            }
        }

        public System.Drawing.Color 前景色
        {
            get
            {
                return _前景色;
            }
            set
            {
                _前景色 = value;
            }
        }

        public System.Drawing.Color 背景色
        {
            get
            {
                return _背景色;
            }
            set
            {
                _背景色 = value;
            }
        }

        /// <summary>
        /// Write-only; lets the owner set or reset the flag that gates the 範囲選択 outline.
        /// </summary>
        public bool 選択開始
        {
            set
            {
                _選択開始 = value;
            }
        }

        /// <summary>
        /// Setting it repaints at once; the grid checkbox drives it.
        /// </summary>
        public bool グリッド線を描く
        {
            get
            {
                return _グリッド線を描く;
            }
            set
            {
                _グリッド線を描く = value;
                編集画像.Refresh();
            }
        }

        /// <summary>
        /// Ends strokes and drags and finishes selections: 自動選択 selects the cells FloodFill changes
        /// from the released cell, 範囲選択 lifts the dragged rectangle, and a finished 自動選択 move is
        /// recorded. Each finished selection adds a 選択変更 entry with the mask, a copy of the
        /// floating bitmap, the offset and a snapshot.
        /// </summary>
        private void 編集画像_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            _マウスを押している途中 = false;
            _Ctrlキーが押された = false;
            if (this.ToolMode == ToolMode.自動選択 && e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                if (_ドラッグ中 == false)
                {
                    _選択完了 = true;
                    _マウスを押している途中 = false;
                    if (_Shiftキーが押された && _範囲選択画像 != null)
                    {
                        // A moved selection is put down where it shows and lifted again there,
                        // so the region added below joins it in that place.
                        選択画像反映();
                        // After the write-back the offset is zero, so this loop lifts each
                        // selected cell from where it now lies.
                        for (int x = 0; x < DotSize; x++)
                        {
                            for (int y = 0; y < DotSize; y++)
                            {
                                if (_選択マスク[y * DotSize + x] == true)
                                {
                                    _範囲選択画像.SetPixel(x, y, _画像.GetPixel(x, y));
                                    _画像.SetPixel(x, y, _背景色);
                                }
                            }
                        }
                    }
                    // The fill runs on a composed copy, _画像 with the lifted pixels laid back at
                    // their offset, so the region follows what is on screen and _画像 itself is not
                    // filled.
                    AnimationGif.FloodFiller ff = new AnimationGif.FloodFiller();
                    ff.Bmp = (System.Drawing.Bitmap)_画像.Clone();
                    for (int x = 0; x < DotSize; x++)
                    {
                        for (int y = 0; y < DotSize; y++)
                        {
                            if (_選択マスク[y * DotSize + x] == true)
                            {
                                if ((((y + _ドラッグdiff.Y) * DotSize) + (x + _ドラッグdiff.X) >= 0) && (((y + _ドラッグdiff.Y) * DotSize) + (x + _ドラッグdiff.X) <= DotSize * DotSize - 1))
                                {
                                    if (((x + _ドラッグdiff.X) >= 0) && ((y + _ドラッグdiff.Y) >= 0) && ((x + _ドラッグdiff.X) < DotSize) && ((y + _ドラッグdiff.Y) < DotSize))
                                    {
                                        ff.Bmp.SetPixel(x + _ドラッグdiff.X, y + _ドラッグdiff.Y, _範囲選択画像.GetPixel(x, y));
                                    }
                                }
                            }
                        }
                    }
                    // The fill colour has zero alpha, so it differs from any opaque pixel and each
                    // opaque cell the fill reaches reads as changed below.
                    ff.FillColor = System.Drawing.Color.FromArgb(0, 255, 255, 255);
                    ff.Pt = new System.Drawing.Point(e.X / _倍率, e.Y / _倍率);
                    // b is a copy taken before the fill; comparing it cell by cell with ff.Bmp
                    // afterwards shows which cells FloodFill changed.
                    using (System.Drawing.Bitmap b = new Bitmap(ff.Bmp))
                    {
                        ff.FloodFill();
                        // Without Shift a fresh floating bitmap replaces the old one; with Shift
                        // the old one is kept and new cells are added to it.
                        if (!_Shiftキーが押された)
                        {
                            if (_範囲選択画像 != null)
                            {
                                _範囲選択画像.Dispose();
                            }
                            _範囲選択画像 = new System.Drawing.Bitmap(DotSize, DotSize);
                        }
                        if (_範囲選択画像 == null)
                        {
                            _範囲選択画像 = new System.Drawing.Bitmap(DotSize, DotSize);
                        }
                        for (int x = 0; x < DotSize; x++)
                        {
                            for (int y = 0; y < DotSize; y++)
                            {
                                // A changed cell joins the selection: its pixel moves from _画像
                                // into the floating bitmap and _画像 gets _背景色 there.
                                if (b.GetPixel(x, y) != ff.Bmp.GetPixel(x, y))
                                {
                                    _選択マスク[y * DotSize + x] = true;
                                    _範囲選択画像.SetPixel(x, y, _画像.GetPixel(x, y));
                                    _画像.SetPixel(x, y, _背景色);
                                }
                                else
                                {
                                    // Only without Shift are unchanged cells cleared from the mask
                                    // and made transparent in the floating bitmap, which keeps the
                                    // earlier selection when adding.
                                    if (!_Shiftキーが押された)
                                    {
                                        _選択マスク[y * DotSize + x] = false;
                                        _範囲選択画像.SetPixel(x, y, System.Drawing.Color.FromArgb(0, 0, 0, 0));
                                    }
                                }
                            }
                        }
                    }
                    {
                        操作履歴 koumoku = new 操作履歴();
                        koumoku.操作 = ToolMode.選択変更;
                        koumoku.X = 0;
                        koumoku.Y = 0;
                        koumoku.色 = _背景色;
                        _選択マスク.CopyTo(koumoku.選択マスク, 0);
                        koumoku.範囲選択画像 = (System.Drawing.Bitmap)_範囲選択画像.Clone();
                        koumoku.ドラッグdiff = _ドラッグdiff;
                        koumoku.スナップショット = (System.Drawing.Bitmap)_画像.Clone();

                        ドット操作履歴.Add(koumoku);

                        // The drag state is zeroed and the range set to the whole grid, as the new
                        // selection's pixels sit unshifted in the floating bitmap.
                        _ドラッグstart = new System.Drawing.Point(0, 0);
                        _ドラッグend = new System.Drawing.Point(0, 0);
                        _ドラッグdiff = new System.Drawing.Point(0, 0);
                        _ドラッグBasestart = new System.Drawing.Point(0, 0);
                        _ドラッグBaseend = new System.Drawing.Point(0, 0);
                        _ドラッグ中 = false;
                        _範囲start = new System.Drawing.Point(0, 0);
                        _範囲end = new System.Drawing.Point(DotSize - 1, DotSize - 1);
                    }
                }
                else
                {
                    // A finished move keeps its offset, and the entry stores it so UndoProc can
                    // restore where the selection was shown.
                    _選択完了 = true;
                    _マウスを押している途中 = false;
                    _ドラッグ中 = false;
                    操作履歴 koumoku = new 操作履歴();
                    koumoku.操作 = ToolMode.選択変更;
                    koumoku.X = 0;
                    koumoku.Y = 0;
                    koumoku.色 = _背景色;
                    _選択マスク.CopyTo(koumoku.選択マスク, 0);
                    koumoku.範囲選択画像 = (System.Drawing.Bitmap)_範囲選択画像.Clone();
                    koumoku.ドラッグdiff = _ドラッグdiff;
                    koumoku.スナップショット = (System.Drawing.Bitmap)_画像.Clone();

                    ドット操作履歴.Add(koumoku);
                }
            }

            // For 範囲選択 a release finishes the selection either way; only a rectangle drag, not a
            // move, adds a history entry.
            if (this.ToolMode == ToolMode.範囲選択 && e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                _選択完了 = true;
                if (_ドラッグ中 == false)
                {
                    // The release cell is the far corner; cells past the grid are harmless because
                    // only cells 0 to 19 are visited, so releasing at cell 25 selects up to column
                    // 19.
                    _範囲end = new System.Drawing.Point(e.X / _倍率, e.Y / _倍率);
                    System.Drawing.Point[] temp_range = new System.Drawing.Point[2];
                    temp_range[0] = _範囲start;
                    temp_range[1] = _範囲end;
                    if (temp_range[0].X > temp_range[1].X)
                    {
                        int temp_x;
                        temp_x = temp_range[0].X;
                        temp_range[0].X = temp_range[1].X;
                        temp_range[1].X = temp_x;
                    }
                    if (temp_range[0].Y > temp_range[1].Y)
                    {
                        int temp_y;
                        temp_y = temp_range[0].Y;
                        temp_range[0].Y = temp_range[1].Y;
                        temp_range[1].Y = temp_y;
                    }
                    // The stored range is reset to the full grid; the sorted copies still hold the
                    // real rectangle for the loop.
                    _範囲start = new System.Drawing.Point(0, 0);
                    _範囲end = new System.Drawing.Point(DotSize - 1, DotSize - 1);
                    if (_範囲選択画像 != null)
                    {
                        _範囲選択画像.Dispose();
                    }
                    // Inside the rectangle each pixel is lifted into a new transparent floating
                    // bitmap and _画像 gets _背景色; outside it the mask is cleared.
                    _範囲選択画像 = new System.Drawing.Bitmap(DotSize, DotSize);
                    for (int x = 0; x < DotSize; x++)
                    {
                        for (int y = 0; y < DotSize; y++)
                        {
                            if (x >= temp_range[0].X && x <= temp_range[1].X && y >= temp_range[0].Y && y <= temp_range[1].Y)
                            {
                                _選択マスク[(y * DotSize) + x] = true;
                                _範囲選択画像.SetPixel(x, y, _画像.GetPixel(x, y));
                                _画像.SetPixel(x, y, _背景色);
                            }
                            else
                            {
                                _選択マスク[(y * DotSize) + x] = false;
                            }
                        }
                    }
                    操作履歴 koumoku = new 操作履歴();
                    koumoku.操作 = ToolMode.選択変更;
                    koumoku.X = 0;
                    koumoku.Y = 0;
                    koumoku.色 = _背景色;
                    _選択マスク.CopyTo(koumoku.選択マスク, 0);
                    koumoku.範囲選択画像 = (System.Drawing.Bitmap)_範囲選択画像.Clone();
                    koumoku.ドラッグdiff = _ドラッグdiff;
                    koumoku.スナップショット = (System.Drawing.Bitmap)_画像.Clone();

                    ドット操作履歴.Add(koumoku);
                }
                else
                {
                    // Ending a move keeps _ドラッグdiff, so the selection stays where it was dropped
                    // until it is written back.
                    _ドラッグ中 = false;
                }
            }
            // Shift applies only to the press just finished.
            _Shiftキーが押された = false;
        }

        /// <summary>
        /// Undoes the last entry by rebuilding from _原画: the entry is removed, the rest are
        /// replayed in order, then the newest remaining entry's snapshot and floating bitmap
        /// replace the result and its mode becomes the current tool. With no entries left, the
        /// selection is cleared and the picture returns to _原画. The history must hold at least one
        /// entry when this is called.
        /// </summary>
        public void UndoProc()
        {
            _画像.Dispose();
            _画像 = (Bitmap)_原画.Clone();

            ドット操作履歴.RemoveAt(ドット操作履歴.Count - 1);

            // Replay: painting entries set their cell, 塗り floods again from its cell, 範囲消去 clears
            // its stored mask cells and restores that mask, and selection entries restore the mask
            // and offset.
            foreach (操作履歴 履歴項目 in ドット操作履歴)
            {
                switch (履歴項目.操作)
                {
                    case ToolMode.鉛筆:
                    case ToolMode.入れ替え:
                    case ToolMode.消しゴム:
                        _画像.SetPixel(履歴項目.X, 履歴項目.Y, 履歴項目.色);
                        break;
                    case ToolMode.塗り:
                        AnimationGif.FloodFiller ff = new AnimationGif.FloodFiller();
                        ff.Bmp = _画像;
                        ff.FillColor = 履歴項目.色;
                        ff.Pt = new System.Drawing.Point(履歴項目.X, 履歴項目.Y);
                        ff.FloodFill();
                        break;
                    case ToolMode.範囲消去:
                        for (int x = 0; x < DotSize; x++)
                        {
                            for (int y = 0; y < DotSize; y++)
                            {
                                if (履歴項目.選択マスク[y * DotSize + x])
                                {
                                    _画像.SetPixel(x, y, 履歴項目.色);
                                }
                            }
                        }
                        履歴項目.選択マスク.CopyTo(_選択マスク, 0);
                        break;
                    case ToolMode.範囲選択:
                    case ToolMode.自動選択:
                    case ToolMode.選択変更:
                        履歴項目.選択マスク.CopyTo(_選択マスク, 0);
                        _ドラッグdiff = 履歴項目.ドラッグdiff;
                        break;
                }


            }
            // The newest remaining entry decides the final picture, floating bitmap and tool.
            if (ドット操作履歴.Count != 0)
            {
                操作履歴 最後の履歴 = (操作履歴)ドット操作履歴[ドット操作履歴.Count - 1];
                if (最後の履歴.範囲選択画像 != null)
                    _範囲選択画像 = (Bitmap)最後の履歴.範囲選択画像.Clone();
                // When that entry has a snapshot, as every entry recorded here does, the replayed
                // picture is replaced by a copy of it.
                if (最後の履歴.スナップショット != null)
                    _画像 = new Bitmap(最後の履歴.スナップショット);
                // Setting ToolMode reloads the cursor; a 選択変更 entry is shown as the 自動選択 tool, and
                // the owner is told through 操作変更イベント.
                this.ToolMode = 最後の履歴.操作;
                if (操作変更イベント != null)
                {
                    if (this.ToolMode == ToolMode.選択変更)
                    {
                        this.ToolMode = ToolMode.自動選択;
                        操作変更イベント(ToolMode.自動選択, true, true);
                    }
                    else
                    {
                        操作変更イベント(this.ToolMode, true, true);
                    }

                }
            }
            else
            {
                // No entries left: any selection is dropped and the picture becomes a fresh copy
                // of _原画.
                選択解除();
                _画像 = new Bitmap(_原画);
            }
            編集画像.Refresh();

        }

        /// <summary>
        /// Builds a DotSize-square image at one pixel per cell, composing the floating selection in
        /// selection modes as the edit view does, and draws the same composition into the preview
        /// box.
        /// </summary>
        private void pictureBoxPreview_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            System.Drawing.Bitmap preview = new System.Drawing.Bitmap(DotSize, DotSize);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(preview);
            g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
            g.DrawImage(_画像, new System.Drawing.Rectangle(new System.Drawing.Point(0, 0), new System.Drawing.Size(DotSize, DotSize)));
            if ((this.ToolMode == ToolMode.範囲選択) || this.ToolMode == ToolMode.自動選択)
            {
                if (_範囲選択画像 != null)
                {
                    int DiffX = _ドラッグdiff.X;
                    int DiffY = _ドラッグdiff.Y;
                    for (int x = 0; x < DotSize; x++)
                    {
                        for (int y = 0; y < DotSize; y++)
                        {
                            using (System.Drawing.SolidBrush b = new System.Drawing.SolidBrush(_範囲選択画像.GetPixel(x, y)))
                            {
                                if (_選択マスク[x + (y * DotSize)])
                                {
                                    // One pixel per cell, shifted by the offset.
                                    g.FillRectangle(b, x + DiffX, y + DiffY, 1, 1);
                                }
                            }
                        }
                    }
                }
            }
            g.Dispose();
            e.Graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;
            e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
            // The box gets the same composition drawn straight onto its surface.
            e.Graphics.DrawImage(_画像, new System.Drawing.Rectangle(new System.Drawing.Point(0, 0), new System.Drawing.Size(DotSize, DotSize)));
            if ((this.ToolMode == ToolMode.範囲選択) || this.ToolMode == ToolMode.自動選択)
            {
                if (_範囲選択画像 != null)
                {
                    int DiffX = _ドラッグdiff.X;
                    int DiffY = _ドラッグdiff.Y;
                    for (int x = 0; x < DotSize; x++)
                    {
                        for (int y = 0; y < DotSize; y++)
                        {
                            using (System.Drawing.SolidBrush b = new System.Drawing.SolidBrush(_範囲選択画像.GetPixel(x, y)))
                            {
                                if (_選択マスク[x + (y * DotSize)])
                                {
                                    e.Graphics.FillRectangle(b, x + DiffX, y + DiffY, 1, 1);
                                }
                            }
                        }
                    }
                }
            }
            // The preview bitmap is sent to the listener only while this form is active, so only
            // the active child reports its picture. The listener owns it from then on.
            if (再描画イベント != null && _IsActiv)
            {
                preview.Palette = GetColorPalette(256);
                再描画イベント(preview);
            }
            else
            {
                preview.Dispose();
            }
        }

        /// <summary>
        /// Goes through the property so the view repaints along with the change.
        /// </summary>
        private void checkBoxグリッドを表示する_CheckedChanged(object sender, System.EventArgs e)
        {
            グリッド線を描く = checkBoxグリッドを表示する.Checked;
        }

        /// <summary>
        /// Picks the grid colour and shows it on the swatch; cancelling keeps the old one.
        /// </summary>
        private void グリッドの色_Click(object sender, System.EventArgs e)
        {
            colorDialog1.Color = グリッドの色.BackColor;
            if (colorDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                グリッドの色.BackColor = colorDialog1.Color;
                _グリッド色 = colorDialog1.Color;
                編集画像.Refresh();
            }
        }

        /// <summary>
        /// Changes the cell size and resizes the edit view to match, so a value of 8 gives a
        /// 160-pixel square; the bar is hidden in the designer.
        /// </summary>
        private void ドットの大きさ変更バー_Scroll(object sender, System.EventArgs e)
        {
            _倍率 = ドットの大きさ変更バー.Value;
            編集画像.Size = new System.Drawing.Size(_倍率 * DotSize, _倍率 * DotSize);
            this.Refresh();
        }

        /// <summary>
        /// Draws the column numbers along the top and the row numbers down the left, each centred
        /// on its cell's left or top grid line, in a font 0.6 times the cell size (9.6 pixels at
        /// 16); all numbers are red while the pointer is over the grid and blue otherwise.
        /// </summary>
        private void ChildForm_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            using (System.Drawing.Font font = new System.Drawing.Font("System", _倍率 * 0.6f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel))
            {
                for (int i = 0; i < DotSize; i++)
                {
                    System.Drawing.Size textSize = System.Windows.Forms.TextRenderer.MeasureText(i.ToString(), font);
                    System.Drawing.PointF xPos = new System.Drawing.PointF(i * _倍率 + 編集画像.Left - textSize.Width / 2, 0f);
                    if (MouseXY.X != -1)
                    {
                        e.Graphics.DrawString(i.ToString(), font, System.Drawing.Brushes.Red, xPos);
                    }
                    else
                    {
                        e.Graphics.DrawString(i.ToString(), font, System.Drawing.Brushes.Blue, xPos);
                    }
                    System.Drawing.PointF yPos = new System.Drawing.PointF(0f, i * _倍率 + 編集画像.Top - textSize.Height / 2);
                    if (MouseXY.Y != -1)
                    {
                        e.Graphics.DrawString(i.ToString(), font, System.Drawing.Brushes.Red, yPos);
                    }
                    else
                    {
                        e.Graphics.DrawString(i.ToString(), font, System.Drawing.Brushes.Blue, yPos);
                    }
                }
            }
            編集画像.Refresh();
        }

        private void ChildForm_Activated(object sender, System.EventArgs e)
        {
            _IsActiv = true;
        }

        private void ChildForm_Deactivate(object sender, System.EventArgs e)
        {
            _IsActiv = false;
        }

        /// <summary>
        /// Writes the picture as a one-frame GIF with the given transparent colour, repeat 0, delay
        /// 0 and quality 20, then shows a confirmation and keeps the path as title and file name;
        /// the colour becomes 透過色 so a later save offers it again.
        /// </summary>
        public void Save(string FileName, System.Drawing.Imaging.ImageFormat img, System.Drawing.Color trans)
        {
            _透過色 = trans;
            AnimationGif.AnimatedGifEncoder encoder = new AnimationGif.AnimatedGifEncoder();
            encoder.Start(FileName);
            encoder.SetDispose(0);
            encoder.SetFrameRate(1f);
            encoder.SetRepeat(0);
            encoder.SetDelay(0);
            encoder.SetQuality(20);
            encoder.SetTransparent(trans);
            // A fresh 8bpp bitmap supplies the default indexed palette that is set on _画像 before
            // encoding.
            System.Drawing.Bitmap work_img = new System.Drawing.Bitmap(20, 20, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            _画像.Palette = work_img.Palette;
            encoder.AddFrame(_画像);
            encoder.Finish();
            System.Windows.Forms.MessageBox.Show(FileName + " に保存しました。", System.Windows.Forms.Application.ProductName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
            this.Text = FileName;
            _ファイル名 = FileName;
        }

        /// <summary>
        /// Saves to the known file name after the TransForm dialog, or first asks for a name when
        /// there is none; only names ending in .gif, in any case, are saved, and another extension
        /// or a cancelled dialog saves nothing.
        /// </summary>
        public void Save()
        {
            if (ファイル名 != "")
            {
                if (System.IO.Path.GetExtension(ファイル名).ToUpper() == ".GIF")
                {
                    TransForm tf = new TransForm();
                    // When a transparent colour is known, the dialog starts with it checked and
                    // gets a copy of the picture.
                    if (透過色 != System.Drawing.Color.Empty)
                    {
                        tf.checkBox1.Checked = true;
                        tf.透過色 = 透過色;
                        tf.画像 = (System.Drawing.Bitmap)画像.Clone();
                    }
                    if (tf.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        Save(ファイル名, System.Drawing.Imaging.ImageFormat.Gif, tf.透過色);
                        return;
                    }
                }
            }
            else
            {
                // The dialog suggests the form title as the name, and the chosen path is kept in
                // ファイル名 before the extension check.
                saveFileDialog1.Filter = "gifファイル(*.gif)|*.gif";
                saveFileDialog1.FilterIndex = 0;
                saveFileDialog1.DefaultExt = "gif";
                saveFileDialog1.FileName = this.Text;
                if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    ファイル名 = saveFileDialog1.FileName;
                    if (System.IO.Path.GetExtension(ファイル名).ToUpper() == ".GIF")
                    {
                        TransForm tf = new TransForm();
                        if (透過色 != System.Drawing.Color.Empty)
                        {
                            tf.checkBox1.Checked = true;
                            tf.透過色 = 透過色;
                            tf.画像 = (System.Drawing.Bitmap)画像.Clone();
                        }
                        if (tf.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            Save(ファイル名, System.Drawing.Imaging.ImageFormat.Gif, tf.透過色);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// In selection modes each tick alternates the dash style, and the repaint makes the
        /// outline appear to march; in other modes it only repaints.
        /// </summary>
        private void timer1_Tick(object sender, System.EventArgs e)
        {
            if (_toolmode == ToolMode.範囲選択 || _toolmode == ToolMode.自動選択)
            {
                if (_dashStyle == System.Drawing.Drawing2D.DashStyle.DashDot)
                {
                    _dashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                }
                else
                {
                    _dashStyle = System.Drawing.Drawing2D.DashStyle.DashDot;
                }
            }
            編集画像.Refresh();
        }

        /// <summary>
        /// Picks the outline colour and shows it on the swatch.
        /// </summary>
        private void pictureBox1_Click(object sender, System.EventArgs e)
        {
            colorDialog1.Color = pictureBox1.BackColor;
            if (colorDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                pictureBox1.BackColor = colorDialog1.Color;
                選択範囲色 = colorDialog1.Color;
                編集画像.Refresh();
            }
        }

        /// <summary>
        /// Asks about saving before closing: Yes saves and closes, No closes, Cancel keeps the form
        /// open; a Yes whose save dialog is cancelled still closes.
        /// </summary>
        private void ChildForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(this.Text + " への変更内容をファイルに保存しますか？", System.Windows.Forms.Application.ProductName, System.Windows.Forms.MessageBoxButtons.YesNoCancel, System.Windows.Forms.MessageBoxIcon.Question);
            if (result == System.Windows.Forms.DialogResult.Yes)
            {
                Save();
            }
            if (result == System.Windows.Forms.DialogResult.Cancel)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Clears the history and replaces both bitmaps with a blank white canvas, so undo cannot
        /// reach anything from before; the mask and floating bitmap are not touched.
        /// </summary>
        private void button1_Click(object sender, System.EventArgs e)
        {
            ドット操作履歴.Clear();
            _画像 = new System.Drawing.Bitmap(DotSize, DotSize, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(_画像);
            g.Clear(System.Drawing.Color.White);
            _画像.Palette = GetColorPalette(256);
            _原画 = (System.Drawing.Bitmap)_画像.Clone();
            g.Dispose();
            this.Refresh();
        }

        /// <summary>
        /// Starts with the pointer treated as outside the grid.
        /// </summary>
        private void ChildForm_Load(object sender, System.EventArgs e)
        {
            labelCursor.Text = "(X,Y) = (-- , --)";
            MouseXY = new System.Drawing.Point(-1, -1);
        }

        /// <summary>
        /// Leaving the view also ends any stroke, so coming back with the button held paints
        /// nothing until a new press.
        /// </summary>
        private void 編集画像_MouseLeave(object sender, System.EventArgs e)
        {
            labelCursor.Text = "(X,Y) = (-- , --)";
            MouseXY = new System.Drawing.Point(-1, -1);
            _マウスを押している途中 = false;
        }
    }
}
