/*
 * Lets the caller hand in a bitmap through 画像 and read the chosen colour from 透過色 after ShowDialog
 * returns. The bitmap is drawn stretched over 画像表示, and a press there maps back to one source
 * pixel. The swatch takes its colour from colorDialog1 instead. Both routes go through the 透過色
 * setter, which keeps _透過色 and the swatch's BackColor in step.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
namespace PictureMojiAnimationGif
{
    /// <summary>
    /// Asks for the transparent colour of a save. A click on a cell of 画像 takes that cell's
    /// colour, and the swatch opens a colour dialog. With checkBox1 unchecked, 透過色 is
    /// Color.Empty: no transparency.
    /// </summary>
    public class TransForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;

        public System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.PictureBox 画像表示;
        private System.Windows.Forms.PictureBox 透過色見本;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.ColorDialog colorDialog1;

        /// <summary>
        /// Kept even while checkBox1 is unchecked, so checking it again restores the last choice,
        /// and the colour dialog starts from it.
        /// </summary>
        private System.Drawing.Color _透過色;
        private System.Drawing.Bitmap _画像;

        public TransForm()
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
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.画像表示 = new System.Windows.Forms.PictureBox();
            this.透過色見本 = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.colorDialog1 = new System.Windows.Forms.ColorDialog();
            ((System.ComponentModel.ISupportInitialize)(this.画像表示)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.透過色見本)).BeginInit();
            this.SuspendLayout();
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new System.Drawing.Point(12, 12);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(96, 16);
            this.checkBox1.TabIndex = 0;
            this.checkBox1.Text = "透過色を使う";
            this.checkBox1.UseVisualStyleBackColor = true;
            // 
            // 画像表示
            // 
            this.画像表示.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.画像表示.Cursor = System.Windows.Forms.Cursors.Hand;
            this.画像表示.Location = new System.Drawing.Point(12, 36);
            this.画像表示.Name = "画像表示";
            this.画像表示.Size = new System.Drawing.Size(160, 160);
            this.画像表示.TabIndex = 1;
            this.画像表示.TabStop = false;
            this.画像表示.Paint += new System.Windows.Forms.PaintEventHandler(this.画像表示_Paint);
            this.画像表示.MouseDown += new System.Windows.Forms.MouseEventHandler(this.画像表示_MouseDown);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 206);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(43, 12);
            this.label1.TabIndex = 2;
            this.label1.Text = "透過色:";
            // 
            // 透過色見本
            // 
            this.透過色見本.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.透過色見本.Cursor = System.Windows.Forms.Cursors.Hand;
            this.透過色見本.Location = new System.Drawing.Point(61, 204);
            this.透過色見本.Name = "透過色見本";
            this.透過色見本.Size = new System.Drawing.Size(16, 16);
            this.透過色見本.TabIndex = 3;
            this.透過色見本.TabStop = false;
            this.透過色見本.Click += new System.EventHandler(this.透過色見本_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(16, 230);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 4;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(97, 230);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 5;
            this.buttonCancel.Text = "キャンセル";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // TransForm
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(184, 265);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.透過色見本);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.画像表示);
            this.Controls.Add(this.checkBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TransForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "透過色";
            ((System.ComponentModel.ISupportInitialize)(this.画像表示)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.透過色見本)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// The colour chosen, or Color.Empty while checkBox1 is unchecked.
        /// </summary>
        public System.Drawing.Color 透過色
        {
            get
            {
                // The checkbox is read at get time, so unchecking after a pick still yields
                // Color.Empty.
                if (!checkBox1.Checked)
                {
                    return System.Drawing.Color.Empty;
                }
                return _透過色;
            }
            set
            {
                _透過色 = value;
                透過色見本.BackColor = value;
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
                // Refresh repaints at once, so a bitmap set while the dialog is visible shows up
                // without waiting for the next paint.
                画像表示.Refresh();
            }
        }

        private void 画像表示_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            if (_画像 == null)
            {
                return;
            }
            // Each cell is drawn as a sharp square, as in the editor.
            e.Graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;
            e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
            e.Graphics.DrawImage(_画像, new System.Drawing.Rectangle(0, 0, 画像表示.ClientSize.Width, 画像表示.ClientSize.Height));
        }

        private void 画像表示_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (_画像 == null)
            {
                return;
            }
            // Scales the client point back to a source pixel by integer division: with a
            // 20-pixel-wide image in a 160-pixel-wide client, e.X = 10 gives 10 * 20 / 160 = 1.
            int x = e.X * _画像.Width / 画像表示.ClientSize.Width;
            int y = e.Y * _画像.Height / 画像表示.ClientSize.Height;
            // Skips any point that maps outside the bitmap, so GetPixel is never called out of
            // range.
            if (x >= 0 && y >= 0 && x < _画像.Width && y < _画像.Height)
            {
                透過色 = _画像.GetPixel(x, y);
            }
        }

        private void 透過色見本_Click(object sender, System.EventArgs e)
        {
            // Seeds the dialog with the stored colour, not the Color.Empty the getter may return.
            colorDialog1.Color = _透過色;
            if (colorDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                透過色 = colorDialog1.Color;
            }
        }
    }
}
