/*
 * Dialog that lists a tournament's events and, for the chosen event, decides whether its
 * current-round pools or all its elimination bouts are to be assigned to strips. Events are
 * fetched once when the form is built, and pools are fetched again each time the selection
 * changes. Callers read SelectedEvent, Pools and UseElimBouts after the dialog closes. OK closes
 * the dialog even when no event is chosen, in which case SelectedEvent is null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using ValneTix.Api.v1;
using DorsaRen.Properties;

namespace DorsaRen
{
    public class SelectEventAndUseForm : Form, ILocalizable
    {
        public SelectEventAndUseForm( long tournID )
        {
            this.InitializeComponent();
            FontFixer.FixFonts( this );
            Cursor.Current = Cursors.WaitCursor;
            // This call blocks under a wait cursor; a null result is treated as no events.
            m_allEvents = ServiceClient.GetEvents( tournID )?.ToList() ?? new List<Event>();
            Cursor.Current = Cursors.Default;
            PopulateEvents();
        }

        private void PopulateEvents()
        {
            cbEvents.Items.Clear();
            // The blank first item means nothing is selected by default. Setting index 0 below
            // raises SelectedIndexChanged, which clears any earlier pools and elimination choice.
            cbEvents.Items.Add( "" );
            // Lists only events that have started and are not finished, limited to today's unless
            // All days is checked. They are sorted by rating level, wheelchair, type, age limit,
            // gender mix and weapon.
            var listedEvents = m_allEvents.Where( e => !e.IsFinished && e.IsStarted && ( chkAllDays.Checked || e.IsToday ) );
            cbEvents.Items.AddRange(
                listedEvents.OrderBy( e => e.RatingLevel )
                    .ThenBy( e => e.Wheelchair )
                    .ThenBy( e => e.EventType )
                    .ThenBy( e => e.AgeLimit )
                    .ThenBy( e => e.GenderMix )
                    .ThenBy( e => e.Weapon ).ToArray() );
            cbEvents.SelectedIndex = 0;
        }

        public Event SelectedEvent => cbEvents.SelectedItem as Event;
        public IEnumerable<Pool> Pools => m_pools;
        public bool UseElimBouts => m_bElimBouts;

        private void chkAllDays_CheckedChanged( object sender, EventArgs e )
        {
            PopulateEvents();
        }

        /// <summary>
        /// Shows each event by its built name; the blank item stays an empty string.
        /// </summary>
        private void cbEvents_Format( object sender, ListControlConvertEventArgs e )
        {
            Event theEvent = e.ListItem as Event;
            if ( theEvent != null )
            {
                e.Value = EventNameBuilder.BuildEventName( theEvent );
            }
        }

        private void cbEvents_SelectedIndexChanged( object sender, EventArgs e )
        {
            lblUse.Text = "";
            m_pools = null;
            m_bElimBouts = false;

            Event theEvent = cbEvents.SelectedItem as Event;
            if ( theEvent == null ) return;
            
            Cursor.Current = Cursors.WaitCursor;
            // A null pool result selects elimination bouts instead. A Team event that has pools
            // gets neither option, so Pools stays null and UseElimBouts stays false.
            m_pools = ServiceClient.GetCurrentRoundPools( theEvent.ID );
            Cursor.Current = Cursors.Default;
            if ( m_pools != null )
            {
                if ( theEvent.EventType == "Team" )
                {
                    lblUse.Text = Strings.SelectEventAndUseForm_Pools_not_supported_in_team_events;
                    m_pools = null;
                } else lblUse.Text = Strings.SelectEventAndUseForm_Pools_assigned_to_each_strip;
            }
            else
            {
                lblUse.Text = Strings.SelectEventAndUseForm_All_elimination_bouts_assigned_to_each_strip;
                m_bElimBouts = true;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( SelectEventAndUseForm ) );
            this.cbEvents = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.butCancel = new System.Windows.Forms.Button();
            this.butOk = new System.Windows.Forms.Button();
            this.lblUse = new System.Windows.Forms.Label();
            this.chkAllDays = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // cbEvents
            // 
            resources.ApplyResources( this.cbEvents, "cbEvents" );
            this.cbEvents.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbEvents.FormattingEnabled = true;
            this.cbEvents.Name = "cbEvents";
            this.cbEvents.SelectedIndexChanged += new System.EventHandler( this.cbEvents_SelectedIndexChanged );
            this.cbEvents.Format += new System.Windows.Forms.ListControlConvertEventHandler( this.cbEvents_Format );
            // 
            // label2
            // 
            resources.ApplyResources( this.label2, "label2" );
            this.label2.Name = "label2";
            // 
            // label5
            // 
            resources.ApplyResources( this.label5, "label5" );
            this.label5.Name = "label5";
            // 
            // label6
            // 
            resources.ApplyResources( this.label6, "label6" );
            this.label6.Name = "label6";
            // 
            // butCancel
            // 
            resources.ApplyResources( this.butCancel, "butCancel" );
            this.butCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.butCancel.Name = "butCancel";
            this.butCancel.UseVisualStyleBackColor = true;
            // 
            // butOk
            // 
            resources.ApplyResources( this.butOk, "butOk" );
            this.butOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.butOk.Name = "butOk";
            this.butOk.UseVisualStyleBackColor = true;
            // 
            // lblUse
            // 
            resources.ApplyResources( this.lblUse, "lblUse" );
            this.lblUse.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblUse.Name = "lblUse";
            // 
            // chkAllDays
            // 
            resources.ApplyResources( this.chkAllDays, "chkAllDays" );
            this.chkAllDays.Name = "chkAllDays";
            this.chkAllDays.UseVisualStyleBackColor = true;
            this.chkAllDays.CheckedChanged += new System.EventHandler( this.chkAllDays_CheckedChanged );
            // 
            // SelectEventAndUseForm
            // 
            resources.ApplyResources( this, "$this" );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.butCancel;
            this.ControlBox = false;
            this.Controls.Add( this.chkAllDays );
            this.Controls.Add( this.lblUse );
            this.Controls.Add( this.butCancel );
            this.Controls.Add( this.butOk );
            this.Controls.Add( this.cbEvents );
            this.Controls.Add( this.label2 );
            this.Controls.Add( this.label5 );
            this.Controls.Add( this.label6 );
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "SelectEventAndUseForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout( false );
            this.PerformLayout();
        }

        #endregion

        private bool m_bElimBouts;

        private IEnumerable<Pool> m_pools;
        private List<Event> m_allEvents;
        private IContainer components;
        private ComboBox cbEvents;
        private Label label2;
        private Label label5;
        private Label label6;
        private Button butCancel;
        private Button butOk;
        private Label lblUse;
        private CheckBox chkAllDays;
    }
}
