using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace CyveDex.Controls
{
	/// <summary>
	/// The design-time dialog that the licence providers show when the registry holds no accepted
	/// key. OK stores the key typed as "RegKey" under the control type's registry key, where the
	/// providers read it again; it judges no key itself.
	/// </summary>
	public class LicenceForm : Form
	{
		private string typeName;
		private TextBox keyBox = new TextBox();

		public LicenceForm(string typeName)
		{
			this.typeName = typeName;
			Button okButton = new Button();
			Button cancelButton = new Button();
			Label label = new Label();

			label.Text = "Enter the licence key for " + typeName;
			label.SetBounds(12, 12, 360, 20);
			keyBox.SetBounds(12, 40, 360, 20);
			okButton.Text = "OK";
			okButton.DialogResult = DialogResult.OK;
			okButton.SetBounds(216, 72, 75, 23);
			okButton.Click += new EventHandler(OnOkClick);
			cancelButton.Text = "Cancel";
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.SetBounds(297, 72, 75, 23);

			this.Text = "Licence";
			this.ClientSize = new System.Drawing.Size(384, 107);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.AcceptButton = okButton;
			this.CancelButton = cancelButton;
			this.Controls.AddRange(new System.Windows.Forms.Control[]{label, keyBox, okButton, cancelButton});
		}

		private void OnOkClick(object sender, EventArgs e)
		{
			RegistryKey key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\RHS Dordano\\"+typeName);
			key.SetValue("RegKey", keyBox.Text);
			key.Close();
		}
	}
}
