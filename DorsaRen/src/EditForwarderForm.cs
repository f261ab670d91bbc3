using System;
using System.Net;
using System.Windows.Forms;
using ValneTix.Cyrano;

using DorsaRen.Properties;

namespace DorsaRen
{
    /// <summary>
    /// Adds or edits one forwarder: the strip whose messages are forwarded ("*" for all strips),
    /// the address and port they go to, and a note. A new forwarder is returned in Data; an edited
    /// one is changed in place through ForwardData.Update and returned in Data as well. Nothing is
    /// created or changed unless every check passes.
    /// </summary>
    internal partial class EditForwarderForm : Form, ILocalizable
    {
        private readonly ForwardData m_data;

        /// <summary>
        /// data is the forwarder to edit, or null for a new one.
        /// </summary>
        public EditForwarderForm(ForwardData data)
        {
            InitializeComponent();
            FontFixer.FixFonts(this);

            m_data = data;
            if (data != null)
            {
                txtStrip.Text = data.Strip;
                txtAddress.Text = data.Address == null ? "" : data.Address.ToString();
                txtPort.Text = data.Port.ToString();
                txtNote.Text = data.Note;
            }
            else
            {
                txtPort.Text = CyranoConnection.kCyranoPort.ToString();
            }
        }

        /// <summary>
        /// The new or edited forwarder after OK; null otherwise.
        /// </summary>
        public ForwardData Data { get; private set; }

        private void ShowError(string message)
        {
            MessageBox.Show(this, message, Strings.NewDeviceForm_Error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private void butOk_Click(object sender, EventArgs e)
        {
            // Every failed check leaves the dialog open and the forwarder untouched.
            string strip = txtStrip.Text.Trim();
            string ipText = txtAddress.Text.Trim();
            string portText = txtPort.Text.Trim();
            string note = txtNote.Text.Trim();

            if (string.IsNullOrEmpty(strip))
            {
                ShowError(Strings.NewDeviceForm_Please_enter_a_strip_number_of_16_characters_or_less_);
                return;
            }
            if (strip.Length > 16)
            {
                ShowError(Strings.NewDeviceForm_Strip_numbers_must_be_16_characters_or_less_);
                return;
            }
            IPAddress ip;
            if (!IPAddress.TryParse(ipText, out ip))
            {
                ShowError(Strings.NewDeviceForm_Please_enter_a_valid_IP_address_in_the_form_of_xxx_xxx_xxx_xxx);
                return;
            }
            int port;
            // Ports 0 through 65535 inclusive are accepted.
            if (!int.TryParse(portText, out port) || port < 0 || port > 65535)
            {
                ShowError(Strings.NewDeviceForm_Please_enter_a_valid_port_number_between_0_and_65535);
                return;
            }

            if (m_data == null)
            {
                Data = new ForwardData(strip, ip.ToString(), port.ToString(), note);
            }
            else
            {
                m_data.Update(strip, ip.ToString(), port.ToString(), note);
                Data = m_data;
            }
            DialogResult = DialogResult.OK;
        }
    }
}
