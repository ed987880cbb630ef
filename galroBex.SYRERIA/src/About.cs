namespace galroBex.SYRERIA
{
	using System;
	using System.IO;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Reflection;
	using galroBex.Licensing;
	using System.Collections.Specialized;
	using System.Diagnostics;

	public partial class About : System.Windows.Forms.Form
	{
		/// <summary>
		/// Return codes from eSellerateEngine.Purchase that this dialog reacts to.
		/// </summary>
		private const int PurchaseSucceeded = 0;
		private const int PurchaseExeCorrupted = 2;

		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage AboutPage;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.LinkLabel linkLabel1;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TabPage InfoPage;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.RichTextBox richTextBox1;
		private System.Windows.Forms.TabPage LicensePage;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Label LicenseInformationLabel;
		private System.Windows.Forms.Button EnterKeyButton;
		private System.Windows.Forms.Button PurchaseWizardButton;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button PurchaseOnlineButton;
		private System.Windows.Forms.GroupBox groupBox1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public About()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Set Copyright defaults
			linkLabel1.Text = "Copyright (c) 2003 galroBex. All rights reserved \n \nStored Procedure Wizard is an integrated Microsoft SQL Server Stored Procedure and corresponding Source Code Generator. \n \nThe program may be freely distributed as long as the distribution package and copyright information remains unchanged. \n \nPlease visit the product homepage for updates and technical support. \n \n \nThis product uses the galroBex eDX Edit Control for syntax colouring SQL, CSharp, Visual Basic .Net and MC++ Code.";
			// The start offset and the length count characters in linkLabel1.Text, so editing the
			// text above shifts which words are clickable. These numbers must then be moved with
			// it.
			linkLabel1.Links.Add(314,16, "http://www.product-site.example/products/SYRERIA");
			// The LinkData string is what linkLabel1_LinkClicked hands to Process.Start.
			linkLabel1.Links.Add(402,16, "http://www.product-site.example/products/edx");

			// A missing resource or malformed RTF only leaves the info page empty. The finally
			// block closes the stream even when reading throws.
			Stream file = null;
			try
			{
				// Load rich text information file
				file = Assembly.GetExecutingAssembly().GetManifestResourceStream(@"galroBex.SYRERIA.res.information.rtf");
				StreamReader reader = new StreamReader(file);
				richTextBox1.Rtf = reader.ReadToEnd();
				reader.Close();
			}
			catch (Exception)
			{
			}
			finally
			{
				if (file != null)
				{
					file.Close();
				}
			}

			//////////////////////////////////////////////////////////////////////
			//
			//  C H E C K   L I C E N S I N G
			//
			//////////////////////////////////////////////////////////////////////

			UpdateLicenseInfo();
		}

		/// <summary>
		/// The caller can open the dialog on a chosen page by its zero-based tab index.
		/// </summary>
		public int SelectedTab
		{
			get
			{
				return (tabControl1.SelectedIndex);
			}
			set
			{
				tabControl1.SelectedIndex = value;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Child components are only released on an explicit dispose, not from the finalizer.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		//************************************************************************

		private void pictureBox2_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The control's Tag supplies the target passed to the shell. Launch failures are
				// ignored.
				Process.Start(((PictureBox)sender).Tag.ToString());
			}
			catch (Exception)
			{
			}
		}

		private void pictureBox1_Click(object sender, System.EventArgs e)
		{
			Process.Start(((PictureBox)sender).Tag.ToString());
		}

		private void linkLabel1_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				System.Diagnostics.Process.Start(e.Link.LinkData.ToString());
			}
			catch (Exception)
			{
			}
		}

		private void UpdateLicenseInfo()
		{
			// Any failure leaves the label at its previous text.
			try
			{
				// Check if there is a serial
				LicenseTracker lt = new LicenseTracker(MainForm.ContainerString);
				// The uid read from this embedded resource must be the same one used when
				// registering keys, or the lookup will find none.
				StreamReader reader = new StreamReader(Assembly.GetEntryAssembly().GetManifestResourceStream("galroBex.SYRERIA.Info.txt"));
				string uid = reader.ReadToEnd();
				System.Xml.XmlNodeList keyNodes = lt.GetSerialKeys(uid);
				if (keyNodes.Count > 0)
				{

					// The owner's name ({1}) is shown before the key ({0}). Only the first
					// registered key is reported.
					LicenseInformationLabel.Text = string.Format("Licensed to: {1}\r\n\r\n{0}", keyNodes[0].Attributes["Key"].Value, keyNodes[0].Attributes["Name"].Value);
				}
				else
				{
					int daysUsed = lt.GetDaysUsed(uid);
					// Arguments are swapped against placeholder order. {1} is the day, {0} is the
					// 14-day length. RegisterUse counts the first day of use as 1, so the count is
					// the day itself.
					LicenseInformationLabel.Text = string.Format("Trial Version\r\n\r\nYou are on day {1} of your {0} day trial period", 14, daysUsed);
				}
				
			}
			catch (Exception)
			{
			}
		}

		private void EnterKeyButton_Click(object sender, System.EventArgs e)
		{
			EnterLicenseForm f = new EnterLicenseForm();
			// A key is only stored when the entry dialog is confirmed.
			if (f.ShowDialog() == DialogResult.OK)
			{
				LicenseTracker lt = new LicenseTracker(MainForm.ContainerString);
				StreamReader reader = new StreamReader(Assembly.GetEntryAssembly().GetManifestResourceStream("galroBex.SYRERIA.Info.txt"));
				string uid = reader.ReadToEnd();
				lt.RegisterSerialKey(uid, f.Serial, f.SerialName.Text);
				// Re-reads the stored keys so the label switches from trial to licensed.
				UpdateLicenseInfo();
			}
		}

		private void PurchaseWizardButton_Click(object sender, System.EventArgs e)
		{
			StringCollection newAccountInfoIDsCollection = new StringCollection();
			StringCollection serialNumbersCollection = new StringCollection();
			StringCollection serialNamesCollection = new StringCollection();
			string parameterList = null;

			switch (eSellerateEngine.Purchase(
						    "YOUR_PUBLISHER_ID",	// Required; your eSellerate vendor ID
						    "YOUR_PRODUCT_ID",	// Required; the product we'll issue the license for
						    parameterList,		// Optional; custom parameters that eSellerate will pass to your app
						    null,				// Optional; the customer's ID number, if known.  If null, the user will be prompted.
						    null,				// Optional; the customer's password, if known.  Password is only required for returning customers; if left null, they'll be shown a "new account" screen.
						    null,				// Optional; the number of serial numbers to issue
						    false,				// True indicates that we should start in the new account screens
						    null,				// Optional; a string containing tab-delimited new customer registration data, which the user can edit
						    null,				// Optional; if you don't want to prompt the user for their password, you can pass the SHA1-encoded version here
						    null,				// Optional; if you don't want to prompt the user for their password, you can pass the crypt-encoded version here
						    "YOUR_ACCOUNT_TEMPLATE_ID",	// Optional; the account template we'll use for new customer registration
						    null,				// Optional; the affiliate ID if the customer arrived from an affiliate site
						    ref newAccountInfoIDsCollection,	// Output from eSellerate
						    ref serialNumbersCollection,	// Output from eSellerate
						    ref serialNamesCollection		// Output from eSellerate
						    ))
			{
				case PurchaseSucceeded:
					// Only the first serial is registered. Its name is taken from the same
					// position in the names collection.
					if (serialNumbersCollection.Count > 0)
					{
						LicenseTracker lt = new LicenseTracker(MainForm.ContainerString);
						StreamReader reader = new StreamReader(Assembly.GetEntryAssembly().GetManifestResourceStream("galroBex.SYRERIA.Info.txt"));
						string uid = reader.ReadToEnd();
						lt.RegisterSerialKey(uid, serialNumbersCollection[0], serialNamesCollection[0]);
						UpdateLicenseInfo();
					}
					break;

				// Result codes other than these two are ignored without a message.
				case PurchaseExeCorrupted:
					MessageBox.Show("Your ADO.Net Stored Procedure Wizard installation has been corrupted.\r\n\r\nPlease run setup and try again.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					break;
			}
		}

		private void PurchaseOnlineButton_Click(object sender, System.EventArgs e)
		{
            try
			{
				Process.Start("http://store.esellerate.net/s.asp?s=YOUR_STORE_ID");
			}
			catch (Exception)
			{
			}
		}

	}
}
