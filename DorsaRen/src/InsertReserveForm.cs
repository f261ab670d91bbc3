/*
 * Prints a single page split into four equal horizontal bands, each carrying the same centered
 * text: the instruction label, two blank lines, then the box text and matching label for every
 * checked box. The click handler prints only when at least one box is checked, and the page
 * handler draws with the font and centered format made once in the constructor and disposed in
 * Dispose.
 */
using System.Drawing;
using System.Drawing.Printing;
using System.Text;
using System.Windows.Forms;

namespace DorsaRen {
    internal partial class InsertReserveForm : Form, ILocalizable {
        private Font m_font;
        private StringFormat m_format;

        public InsertReserveForm() {
            InitializeComponent();
            FontFixer.FixFonts(this);
            m_font = new Font("Microsoft Sans Serif", 14, FontStyle.Regular, GraphicsUnit.Pixel);
            m_format = new StringFormat();
            m_format.Alignment = StringAlignment.Center;
            m_format.LineAlignment = StringAlignment.Center;
        }

        private void butPrint_Click(object sender, System.EventArgs e) {
            // If nothing is checked, do nothing.
            if (!chkSG.Checked && !chkFavero.Checked && !chkAllstar.Checked) {
                return;
            }

            // Raises PrintPage, which printDoc_PrintPage handles, using printDoc's current printer
            // settings.
            printDoc.Print();
        }

        private void printDoc_PrintPage(object sender, PrintPageEventArgs ppea) {
            // Mono leaves PrintableArea empty: the page's bounds stand in for it there.
            RectangleF area = ppea.PageSettings.PrintableArea.IsEmpty ? ppea.PageBounds : ppea.PageSettings.PrintableArea;
            int lineRegionWidth = (int)area.Width;
            // Each band is a quarter of the area height, truncated: a height of 1000 gives 250,
            // and band i starts at i * 250 + 16, so band 3 covers 766 to 1016.
            int lineRegionHeight = (int)(area.Height / 4f);

            // The text is rebuilt for each band, but it comes out the same for all four.
            for (int i = 0; i < 4; ++i) {
                // Get the selected boxes and match the text.
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(lblInstr.Text);
                sb.AppendLine();
                sb.AppendLine();

                if (chkSG.Checked) {
                    sb.AppendLine(chkSG.Text);
                    sb.AppendLine(lblSG.Text);
                    sb.AppendLine();
                }
                if (chkFavero.Checked) {
                    sb.AppendLine(chkFavero.Text);
                    sb.AppendLine(lblFavero.Text);
                    sb.AppendLine();
                }
                if (chkAllstar.Checked) {
                    sb.AppendLine(chkAllstar.Text);
                    sb.AppendLine(lblAllstar.Text);
                    sb.AppendLine();
                }

                RectangleF lineRegion = new RectangleF(0, i * lineRegionHeight + 16, lineRegionWidth, lineRegionHeight);
                ppea.Graphics.DrawString(sb.ToString(),
                    m_font,
                    Brushes.Black,
                    lineRegion,
                    m_format);
                // Separators go only under bands 0 to 2, so four bands get three lines.
                if (i != 3) {
                    ppea.Graphics.DrawLine(Pens.Black, lineRegion.Left, lineRegion.Bottom, lineRegion.Right, lineRegion.Bottom);
                }
            }

            // Each Print call produces exactly one page.
            ppea.HasMorePages = false;
        }
    }
}
