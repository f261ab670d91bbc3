/*
 * Lists the given tournaments by name, preselects the first one, and returns the chosen item
 * through Tournament after OK or a double-click. When the list is empty, OK is disabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ValneTix.Api.v1;

namespace DorsaRen
{
    internal partial class SelectTournamentForm : Form, ILocalizable
    {
        public SelectTournamentForm(IEnumerable<Tournament> tourns)
        {
            InitializeComponent();
            FontFixer.FixFonts(this);

            lbTourns.Items.AddRange(tourns.ToArray());
            if( lbTourns.Items.Count > 0 )
            {
                lbTourns.SelectedIndex = 0;
            }
            else
            {
                // With no items there is nothing to choose, so OK is turned off.
                butOk.Enabled = false;
            }
        }

        public Tournament Tournament
        {
            get { return lbTourns.SelectedItem as Tournament; }
        }

        /// <summary>
        /// Shows each tournament's Name instead of its ToString text.
        /// </summary>
        private void lbTourns_Format(object sender, ListControlConvertEventArgs e)
        {
            var t = e.ListItem as Tournament;
            if (t != null)
            {
                e.Value = t.Name;
            }
        }

        private void lbTourns_DoubleClick(object sender, EventArgs e)
        {
            // A double-click closes the dialog with OK only when a Tournament is actually
            // selected.
            if (lbTourns.SelectedItem is Tournament)
                DialogResult = DialogResult.OK;
        }
    }
}
