/*
 * A modal dialog that builds its own controls in the constructor and collects a name and a serial.
 * OK runs both through eSellerateEngine.ValidateSerialNumber. A nonzero result sets
 * DialogResult.OK, which closes the dialog; any other result shows an error and leaves it open for
 * another try. Cancel closes it through the form's CancelButton. After ShowDialog returns OK, a
 * caller reads Serial and SerialName.
 */
namespace galroBex.SYRERIA
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using galroBex.Licensing;

	/// <summary>
	/// Asks for a serial number and its owner's name. OK closes the dialog only when the licence
	/// engine validates the serial.
	/// </summary>
	public class EnterLicenseForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox SerialBox;
		/// <summary>
		/// Public so a caller can read the name once the dialog closes; the serial box stays
		/// private behind the trimmed Serial property.
		/// </summary>
		public System.Windows.Forms.TextBox SerialName;
		private System.Windows.Forms.Button OkButton;
		private System.Windows.Forms.Button CancelButton_;

		public EnterLicenseForm()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.SerialName = new System.Windows.Forms.TextBox();
			this.SerialBox = new System.Windows.Forms.TextBox();
			this.OkButton = new System.Windows.Forms.Button();
			this.CancelButton_ = new System.Windows.Forms.Button();
			this.label1.Location = new System.Drawing.Point(8, 11);
			this.label1.Size = new System.Drawing.Size(80, 16);
			this.label1.Text = "Name:";
			this.SerialName.Location = new System.Drawing.Point(88, 8);
			this.SerialName.Size = new System.Drawing.Size(224, 20);
			this.label2.Location = new System.Drawing.Point(8, 39);
			this.label2.Size = new System.Drawing.Size(80, 16);
			this.label2.Text = "Serial:";
			this.SerialBox.Location = new System.Drawing.Point(88, 36);
			this.SerialBox.Size = new System.Drawing.Size(224, 20);
			// OK has no DialogResult of its own, so a click does not close the form until
			// OkButton_Click assigns one.
			this.OkButton.Location = new System.Drawing.Point(156, 68);
			this.OkButton.Text = "OK";
			this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
			this.CancelButton_.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelButton_.Location = new System.Drawing.Point(237, 68);
			this.CancelButton_.Text = "Cancel";
			// Enter also goes through OkButton's click, so pressing Enter validates the same way a
			// click does.
			this.AcceptButton = this.OkButton;
			this.CancelButton = this.CancelButton_;
			this.ClientSize = new System.Drawing.Size(320, 100);
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.label1, this.SerialName, this.label2, this.SerialBox, this.OkButton, this.CancelButton_ });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Enter License Key";
		}

		/// <summary>
		/// The serial number as entered.
		/// </summary>
		public string Serial
		{
			// Trimmed, so spaces pasted around a key don't reach validation; the name is passed
			// exactly as typed.
			get { return SerialBox.Text.Trim(); }
		}

		private void OkButton_Click(object sender, System.EventArgs e)
		{
			// Any nonzero return counts as valid, and the dialog closes by assigning DialogResult.
			if (eSellerateEngine.ValidateSerialNumber(Serial, SerialName.Text, null, null) != 0)
			{
				this.DialogResult = DialogResult.OK;
			}
			else
			{
				MessageBox.Show(this, "The serial number is not valid.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
	}
}
