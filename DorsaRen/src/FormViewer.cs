/*
 * Preview window that lists every type in the entry assembly implementing ILocalizable and shows
 * the selected one in a window beside itself. Selecting a type closes the previous window, creates
 * the type through its parameterless constructor and wraps it in a plain Form if it is not a Form.
 * Choosing a language, from the combo box or from a radio button whose text is a culture name,
 * sets the thread's UI culture and then recreates the shown window. m_curForm is the state these
 * steps share.
 */
using ValneTix.Common;
using DorsaRen;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace DorsaRen
{
	public partial class FormViewer : Form
	{
        /// <summary>
        /// The window now shown for the selected type, or null; each selection closes it before
        /// opening the next one.
        /// </summary>
        Form m_curForm;
        /// <summary>
        /// Kept so OnRadioChanged can find a culture by name; the combo box is filled from a second
        /// GetAvailableCultures call.
        /// </summary>
        List<CultureInfo> m_allLangs;

		public FormViewer()
		{
			InitializeComponent();

			m_allLangs = CultureManager.GetAvailableCultures().ToList();
			cbLanguage.Items.AddRange(CultureManager.GetAvailableCultures().ToArray());
			cbLanguage.SelectedItem = CultureManager.CurrentCulture;

			lbForms.Items.AddRange(GetFormList());
		}

		private void lbForms_SelectedIndexChanged(object sender, EventArgs e)
		{
            if (m_curForm != null)
            {
                m_curForm.Close();
                m_curForm = null;
            }
		    Type t = lbForms.SelectedItem as Type;
			if (t == null) return;
			try
			{
				// A type without a parameterless constructor, or one that is not a Control, throws
				// here, and the error goes only to the console.
				Control c = (Control)Activator.CreateInstance(t);
				Form form;

				if (t.IsSubclassOf(typeof(Form))) 
				{
					form = (Form)c;
				}
				else
				{
					// A non-Form control is hosted in a new Form whose client area matches its
					// size, anchored on all sides so it follows the window's size.
					form = new Form();
					form.SuspendLayout();
					form.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
					form.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
					form.ClientSize = new Size(c.Width, c.Height);
					form.Controls.Add(c);
					c.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
					form.ResumeLayout(false);
					form.Text = t.FullName;
				}
				// Placed 8 pixels right of the viewer's right edge and aligned with its top.
				form.StartPosition = FormStartPosition.Manual;
                form.Location = new Point(this.Right + 8, this.Top);
				form.Show();
                m_curForm = form;

                // Show activates the new window, so focus is taken back to the list.
                lbForms.Focus();
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}

		private void cbLanguage_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The constructor's initial selection reaches this handler while m_curForm is still
			// null, so it returns without touching the culture.
			if (m_curForm == null) return;

			CultureInfo cultureInfo = cbLanguage.SelectedItem as CultureInfo;
			if (cultureInfo == null) return;

			if (!object.Equals(cultureInfo, Thread.CurrentThread.CurrentUICulture))
			{
				Thread.CurrentThread.CurrentUICulture = cultureInfo;
			}
			ChangeLanguage(cultureInfo);
			// Calling the selection handler directly closes the current window and recreates it
			// under the new culture.
			lbForms_SelectedIndexChanged(null, null);
			cbLanguage.Focus();
		}

		private void OnRadioChanged(object sender, EventArgs e)
		{
			Control ctl = (Control)sender;
			// A radio button's Text must equal a culture Name exactly; if none matches, the combo
			// box is left unchanged.
			CultureInfo culture = m_allLangs.FirstOrDefault(l => l.Name == ctl.Text);
			if (culture != null)
			{
				cbLanguage.SelectedItem = culture;
            }
		}

		private Type[] GetFormList()
		{
			List<Type> iForms = new List<Type>();
			Type[] types = Assembly.GetEntryAssembly().GetTypes();
			foreach (Type t in types)
			{
				// Matches by the interface's full name, so every type in the entry assembly
				// implementing ILocalizable is listed, whether it is a Form or not.
				if (t.GetInterface(typeof(ILocalizable).FullName) != null)
				{
					iForms.Add(t);
				}
			}

			return iForms.ToArray();
		}

		private void ChangeLanguage(CultureInfo cultureInfo)
		{
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				if (!object.Equals(cultureInfo, Thread.CurrentThread.CurrentUICulture))
				{
					Thread.CurrentThread.CurrentUICulture = cultureInfo;
					// The resource manager is built for the shown window's type and applied to
					// this viewer and its child controls.
					ComponentResourceManager resources = new ComponentResourceManager(m_curForm.GetType());
					SuspendAllLayout(this);

					resources.ApplyResources(this, "$this");
					ForEachChildControl(this, resources);

					ResumeAllLayout(this);
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine("Error changing language: " + ex.Message);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		private void ForEachChildControl(Control parentControl, ComponentResourceManager resources)
		{
			Control.ControlCollection childControls = parentControl.Controls;
			var cnt = childControls.Count;
			for (int i = 0; i < cnt; i++)
			{
				Control child = childControls[i];
				// Each control reads its resources under its own Name, and nested containers are
				// walked depth first.
				resources.ApplyResources(child, child.Name);

				if (child.HasChildren)
				{
					ForEachChildControl(child, resources);
				}
			}
		}

		private void SuspendAllLayout(Control parentControl)
		{
			parentControl.SuspendLayout();
			foreach (Control childControl in parentControl.Controls)
			{
				SuspendAllLayout(childControl);
			}
		}
		/// <summary>
		/// Children are resumed first and the parent last, the reverse order of SuspendAllLayout.
		/// </summary>
		private void ResumeAllLayout(Control parentControl)
		{
			foreach (Control childControl in parentControl.Controls)
			{
				ResumeAllLayout(childControl);
			}
			parentControl.ResumeLayout(false);
			parentControl.PerformLayout();
		}
	}
}
