using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace DorsaRen
{
    /// <summary>
    /// Utility class to use the DPI of the scoreboard display device to 
    /// fix the font size of the controller's forms.  
    /// </summary>
    static class FontFixer
    {
        /// <summary>
        /// DPI of the Scoreboard Display device
        /// </summary>
        public static float ScreenDPI { get; set; }

        /// <summary>
        /// Resize the fonts of items on the given control based on the scoreboard screen DPI
        /// </summary>
        /// <param name="c">The form who's controls will be resized</param>
        public static void FixFonts(Control c)
        {
            // If we are using a 96DPI screen, then don't resize anything
            if (ScreenDPI > 97f)
            {
                // ScreenDPI stays 0 until a DpiTestForm has loaded, so before then nothing is
                // resized.
                SetFonts(c);
            }
        }

        /// <summary>
        /// Recursively resize controls and their children to match the scoreboard DPI
        /// </summary>
        /// <param name="container">The control who's children will be resized</param>
        private static void SetFonts(Control container)
        {
            // Only leaf controls get a new font. Containers are recursed into and keep their own
            // Font.
            foreach (Control c in container.Controls)
            {
                if (c.Controls.Count > 0)
                {
                    SetFonts(c);
                }
                else
                {
                    // Scales the size by 96/DPI, so 12 pt at 144 DPI becomes 12 × 96 / 144 = 8 pt.
                    // Only family and size are passed, so the new font has regular style. Each
                    // call shrinks the fonts again, so each form should be fixed only once.
                    c.Font = new Font(c.Font.FontFamily, c.Font.SizeInPoints * 96f / ScreenDPI);
                }
            }
        }
    }

    /// <summary>
    /// Dummy Form that is used just to get the DPI of the scoreboard system
    /// </summary>
    public class DpiTestForm : Form
    {
        private System.ComponentModel.IContainer components = null;

        public DpiTestForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// WinForms event called when the Form is being constructed.
        /// This just gets the DPI of the monitor it is on
        /// </summary>
        private void DpiTestForm_Load(object sender, EventArgs e)
        {
            Graphics g = this.CreateGraphics();
            using (g)
            {
                // The larger of the horizontal and vertical DPI is used for scaling.
                FontFixer.ScreenDPI = Math.Max(g.DpiX, g.DpiY);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DpiTestForm));
            this.SuspendLayout();
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ControlBox = false;
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DpiTestForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new EventHandler(this.DpiTestForm_Load);
            this.ResumeLayout(false);
        }
    }
}
