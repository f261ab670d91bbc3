/*
 * Shows a compact live scoreboard for one scoring device and redraws its labels from each
 * CyranoMessage passed to UpdateState. The constructor links the form to the device through its
 * View property, closing the form clears that link, and every move copies the form's screen
 * position into the device's ViewX and ViewY. UpdateState may be called from any thread: off the
 * UI thread it re-runs itself through Invoke, and on the UI thread it writes names, clock, state,
 * lights, scores, cards, priority and period. Most fields that a message leaves null keep the
 * label's previous value, but a null state or P-card count clears that display.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DorsaRen;
using ValneTix.Cyrano;


namespace DorsaRen
{
    /// <summary>
    /// Mini scoreboard to be displayed in parallel to other forms
    /// </summary>
    internal partial class MiniStripViewForm : Form, IMiniStripView
    {
        /// <summary>
        /// Has the same signature as UpdateState, so the call can be handed to Control.Invoke and
        /// run on the UI thread.
        /// </summary>
        private delegate void UpdateFunc(CyranoMessage inMsg);

        /// <summary>
        /// This is the device shown by this form. It is also the object that receives the back-link
        /// and the window position.
        /// </summary>
        private ScoringDevice m_device;

        public MiniStripViewForm(ScoringDevice dev)
        {
            this.m_device = dev;
            // Links the device back to this form. FormClosing sets the link to null again.
            m_device.View = this;

            InitializeComponent();

            // The window title is the localized caption, a space and the strip number. For
            // example, strip 5 gives the caption followed by " 5".
            this.Text = DorsaRen.Properties.Strings.MiniStripViewForm_LiveStrip + " " + dev.StripNumber;
        }

        private void MiniStripViewForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Drops the device's reference, so the device no longer points at a form that is
            // closing.
            this.m_device.View = null;
        }

        private void MiniStripViewForm_LocationChanged(object sender, EventArgs e)
        {
            // Stores the top-left corner in the device on every move. These values can later be
            // passed back through SetLocation.
            this.m_device.ViewX = this.Location.X;
            this.m_device.ViewY = this.Location.Y;
        }

        public void UpdateState(CyranoMessage inMsg)
        {
            // A disposed form's controls can no longer be used, so messages that arrive late are
            // ignored.
            if( this.IsDisposed )
            {
                return;
            }

            // When called from another thread, Invoke runs this same method on the UI thread and
            // waits for it to finish. On that second pass InvokeRequired is false and the else
            // branch does the work.
            if( this.InvokeRequired )
            {
                // Does not hand the call over while the form is being torn down.
                if( !this.Disposing )
                {
                    UpdateFunc d = UpdateState;
                    this.Invoke(d, new object[] { inMsg });
                }
            }
            else
            {
                // Names and countries are written without null checks, so every message must carry
                // both LeftFencer and RightFencer.
                this.lblLeftFencer.Text = inMsg.LeftFencer.Name;
                this.lblRightFencer.Text = inMsg.RightFencer.Name;
                this.lblCountryLeft.Text = inMsg.LeftFencer.Country;
                this.lblCountryRight.Text = inMsg.RightFencer.Country;

                if( inMsg.Stopwatch != null )
                {
                    // Shows minutes and seconds as two digits each. For example, 3 minutes and 7
                    // seconds becomes "03:07".
                    lblClock.Text = string.Format("{0:00}:{1:00}", inMsg.Stopwatch.Minute, inMsg.Stopwatch.Second);
                }

                // States that are not listed below, and a null state, both clear the state text.
                if( inMsg.State != null )
                {
                    switch( inMsg.State )
                    {
                        case CyranoMachineState.OnBreak:
                            lblState.Text = DorsaRen.Properties.Strings.MiniStripViewForm_On_Break;
                            break;
                        case CyranoMachineState.Halted:
                            lblState.Text = DorsaRen.Properties.Strings.MiniStripViewForm_Halted;
                            break;
                        case CyranoMachineState.EndingBout:
                            lblState.Text = DorsaRen.Properties.Strings.MiniStripViewForm_Ending;
                            break;
                        case CyranoMachineState.WaitingForNewBout:
                            lblState.Text = DorsaRen.Properties.Strings.MiniStripViewForm_Waiting_for_Bout;
                            break;
                        case CyranoMachineState.MedicalBreak:
                            lblState.Text = DorsaRen.Properties.Strings.MiniStripViewForm_Medical_Break;
                            break;
                        default:
                            lblState.Text = "";
                            break;
                    }
                }
                else
                {
                    lblState.Text = "";
                }

                // The ?? operator keeps a light as it was when the message has no value for it.
                // True shows the light and false hides it.
                lblRedLeft.Visible = inMsg.LeftFencer.ScoreLightOn ?? lblRedLeft.Visible;
                lblWhiteLeft.Visible = inMsg.LeftFencer.WhiteLightOn ?? lblWhiteLeft.Visible;

                lblGreenRight.Visible = inMsg.RightFencer.ScoreLightOn ?? lblGreenRight.Visible;
                lblWhiteRight.Visible = inMsg.RightFencer.WhiteLightOn ?? lblWhiteRight.Visible;

                // A score is replaced only when the message carries one, so a missing value leaves
                // the last score shown.
                if (inMsg.LeftFencer.Score != null)
                {
                    lblScoreLeft.Text = inMsg.LeftFencer.Score.Value.ToString();
                }

                if (inMsg.RightFencer.Score != null)
                {
                    lblScoreRight.Text = inMsg.RightFencer.Score.Value.ToString();
                }

                if (inMsg.LeftFencer.NumYellowCards != null)
                {
                    // The yellow card label shows no count, only whether there is at least one
                    // yellow card.
                    lblYellowCardsLeft.Visible = (inMsg.LeftFencer.NumYellowCards.Value > 0);
                }

                if (inMsg.LeftFencer.NumRedCards != null)
                {
                    // The red card label shows the count and is hidden at zero.
                    lblRedCardsLeft.Text = inMsg.LeftFencer.NumRedCards.Value.ToString();
                    lblRedCardsLeft.Visible = inMsg.LeftFencer.NumRedCards.Value > 0;
                }

                if (inMsg.RightFencer.NumYellowCards != null)
                {
                    lblYellowCardsRight.Visible = (inMsg.RightFencer.NumYellowCards.Value > 0);
                }

                if (inMsg.RightFencer.NumRedCards != null)
                {
                    lblRedCardsRight.Text = inMsg.RightFencer.NumRedCards.Value.ToString();
                    lblRedCardsRight.Visible = inMsg.RightFencer.NumRedCards.Value > 0;
                }

                #region "P" cards
                // "P" cards for left fencer
                int nPCards = inMsg.LeftFencer.NumPCards ?? 0;
                // A null count is treated as zero, which hides the label.
                lblPCardsLeft.Visible = (nPCards > 0);
                if (nPCards > 0)
                {
                    // The count picks the look: 1 is a yellow "P", 2 is a red "P", 3 is a red
                    // "P2", and 4 or more is a white "P".
                    if (nPCards == 1)
                    {
                        lblPCardsLeft.ForeColor = Color.Yellow;
                        lblPCardsLeft.Text = "P";
                    }
                    else if (nPCards == 2)
                    {
                        lblPCardsLeft.ForeColor = Color.Red;
                        lblPCardsLeft.Text = "P";
                    }
                    else if (nPCards == 3)
                    {
                        lblPCardsLeft.ForeColor = Color.Red;
                        lblPCardsLeft.Text = "P2";
                    }
                    else
                    {
                        lblPCardsLeft.ForeColor = Color.White;
                        lblPCardsLeft.Text = "P";
                    }
                }

                // "P" cards for right fencer
                nPCards = inMsg.RightFencer.NumPCards ?? 0;
                // Uses the same count-to-look mapping as the left fencer.
                lblPCardsRight.Visible = (nPCards > 0);
                if (nPCards > 0)
                {
                    if (nPCards == 1)
                    {
                        lblPCardsRight.ForeColor = Color.Yellow;
                        lblPCardsRight.Text = "P";
                    }
                    else if (nPCards == 2)
                    {
                        lblPCardsRight.ForeColor = Color.Red;
                        lblPCardsRight.Text = "P";
                    }
                    else if (nPCards == 3)
                    {
                        lblPCardsRight.ForeColor = Color.Red;
                        lblPCardsRight.Text = "P2";
                    }
                    else
                    {
                        lblPCardsRight.ForeColor = Color.White;
                        lblPCardsRight.Text = "P";
                    }
                }
                #endregion

                if (inMsg.Priority != null)
                {
                    // Both labels are set together, so at most one is visible. A value other than
                    // Left or Right hides both, and a null priority leaves both unchanged.
                    lblPriLeft.Visible = (inMsg.Priority.Value == CyranoPriority.Left);
                    lblPriRight.Visible = (inMsg.Priority.Value == CyranoPriority.Right);
                }

                // The period is rewritten from EncounterNum on every message.
                lblPeriod.Text = inMsg.EncounterNum.ToString();
            }
        }

        public void SetLocation( int x, int y )
        {
            // If the position actually changes, LocationChanged fires and writes the new position
            // back to the device.
            this.Location = new Point(x, y);
        }



        /// <summary>
        /// Explicit interface implementation that forwards to Form.ShowInTaskbar.
        /// </summary>
        bool IMiniStripView.ShowInTaskbar
        {
            get { return this.ShowInTaskbar; }
            set { this.ShowInTaskbar = value; }
        }
    }
}
