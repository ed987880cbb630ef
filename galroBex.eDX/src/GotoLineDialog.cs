/*
 * Asks the user for a line number between 1 and a given line count and returns it as a zero-based
 * index.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace galroBex.eDX
{
	/// <summary>
	/// Summary description for GotoLineDialog.
	/// </summary>
	public class GotoLineDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button Ok;
		private System.Windows.Forms.Button Cancel;
		/// <summary>
		/// Used only at load, to set the upper bound and the label text.
		/// </summary>
		private uint LineCount = 0;

		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.NumericUpDown numericUpDown1;

		public GotoLineDialog(uint LineCount)
		{
			InitializeComponent();
			this.LineCount = LineCount;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing ) {
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}



		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.Ok = new System.Windows.Forms.Button();
			this.Cancel = new System.Windows.Forms.Button();
			this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(200, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "Line Number:";
			// 
			// Ok
			// 
			this.Ok.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.Ok.Location = new System.Drawing.Point(64, 64);
			this.Ok.Name = "Ok";
			this.Ok.TabIndex = 2;
			this.Ok.Text = "OK";
			// 
			// Cancel
			// 
			this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel.Location = new System.Drawing.Point(144, 64);
			this.Cancel.Name = "Cancel";
			this.Cancel.TabIndex = 3;
			this.Cancel.Text = "Cancel";
			// 
			// numericUpDown1
			// 
			this.numericUpDown1.Location = new System.Drawing.Point(8, 32);
			this.numericUpDown1.Name = "numericUpDown1";
			this.numericUpDown1.Size = new System.Drawing.Size(216, 20);
			this.numericUpDown1.TabIndex = 0;
			// 
			// GotoLineDialog
			// 
			this.AcceptButton = this.Ok;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.Cancel;
			this.ClientSize = new System.Drawing.Size(232, 96);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.numericUpDown1,
																		  this.Cancel,
																		  this.Ok,
																		  this.label1});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "GotoLineDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Go To Line";
			this.Load += new System.EventHandler(this.GotoLineDialog_Load);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Range and label are set at Load, so LineCount from the constructor is already stored.
		/// </summary>
		private void GotoLineDialog_Load(object sender, System.EventArgs e)
		{
			label1.Text = "Line number (1 - "+LineCount + "):";

			numericUpDown1.Minimum = 1;
			numericUpDown1.Maximum = LineCount;
		}

		public uint LineNumber {
			get {
				// Converts the 1-based input to a zero-based index; entering 25 returns 24.
				return (uint)numericUpDown1.Value-1;
			}
		}
	}
}
