namespace galroBex.SYRERIA
{
	public partial class About
	{
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.AboutPage = new System.Windows.Forms.TabPage();
			this.panel1 = new System.Windows.Forms.Panel();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this.button1 = new System.Windows.Forms.Button();
			this.InfoPage = new System.Windows.Forms.TabPage();
			this.panel2 = new System.Windows.Forms.Panel();
			this.richTextBox1 = new System.Windows.Forms.RichTextBox();
			this.LicensePage = new System.Windows.Forms.TabPage();
			this.panel3 = new System.Windows.Forms.Panel();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.LicenseInformationLabel = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.EnterKeyButton = new System.Windows.Forms.Button();
			this.PurchaseWizardButton = new System.Windows.Forms.Button();
			this.PurchaseOnlineButton = new System.Windows.Forms.Button();
			this.tabControl1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.AboutPage,
																					  this.InfoPage,
																					  this.LicensePage});
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			// 
			// AboutPage
			// 
			this.AboutPage.Controls.Add(this.panel1);
			this.AboutPage.Text = "About";
			// 
			// panel1
			// 
			this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.pictureBox1,
																				 this.pictureBox2,
																				 this.label1,
																				 this.linkLabel1,
																				 this.button1});
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Name = "panel1";
			// 
			// pictureBox1 (product logo, a blank placeholder)
			// 
			this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox1.Cursor = System.Windows.Forms.Cursors.Hand;
			this.pictureBox1.Location = new System.Drawing.Point(8, 8);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(48, 48);
			this.pictureBox1.Tag = "http://www.product-site.example/products/SYRERIA";
			this.pictureBox1.Click += new System.EventHandler(this.pictureBox1_Click);
			// 
			// pictureBox2 (company logo, a blank placeholder)
			// 
			this.pictureBox2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox2.Cursor = System.Windows.Forms.Cursors.Hand;
			this.pictureBox2.Location = new System.Drawing.Point(328, 8);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(64, 48);
			this.pictureBox2.Tag = "http://www.product-site.example";
			this.pictureBox2.Click += new System.EventHandler(this.pictureBox2_Click);
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Verdana", 10F, System.Drawing.FontStyle.Bold);
			this.label1.Location = new System.Drawing.Point(64, 14);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(260, 40);
			this.label1.Text = "ADO.Net Stored Procedure Wizard";
			// 
			// linkLabel1
			// 
			this.linkLabel1.Location = new System.Drawing.Point(8, 64);
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.Size = new System.Drawing.Size(384, 224);
			this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
			// 
			// button1
			// 
			this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button1.Location = new System.Drawing.Point(317, 292);
			this.button1.Name = "button1";
			this.button1.Text = "OK";
			// 
			// InfoPage
			// 
			this.InfoPage.Controls.Add(this.panel2);
			this.InfoPage.Text = "Info";
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.richTextBox1);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.Name = "panel2";
			// 
			// richTextBox1
			// 
			this.richTextBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.richTextBox1.Name = "richTextBox1";
			this.richTextBox1.ReadOnly = true;
			// 
			// LicensePage
			// 
			this.LicensePage.Controls.Add(this.panel3);
			this.LicensePage.Text = "License";
			// 
			// panel3
			// 
			this.panel3.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.groupBox1,
																				 this.label2,
																				 this.EnterKeyButton,
																				 this.PurchaseWizardButton,
																				 this.PurchaseOnlineButton});
			this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel3.Name = "panel3";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.LicenseInformationLabel);
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(384, 112);
			this.groupBox1.Text = "License Information";
			// 
			// LicenseInformationLabel
			// 
			this.LicenseInformationLabel.Location = new System.Drawing.Point(8, 20);
			this.LicenseInformationLabel.Name = "LicenseInformationLabel";
			this.LicenseInformationLabel.Size = new System.Drawing.Size(368, 84);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 132);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(384, 48);
			this.label2.Text = "Enter the license key you received, or purchase a license with the Purchase Wizard or online.";
			// 
			// EnterKeyButton
			// 
			this.EnterKeyButton.Location = new System.Drawing.Point(8, 188);
			this.EnterKeyButton.Name = "EnterKeyButton";
			this.EnterKeyButton.Size = new System.Drawing.Size(120, 23);
			this.EnterKeyButton.Text = "Enter Key...";
			this.EnterKeyButton.Click += new System.EventHandler(this.EnterKeyButton_Click);
			// 
			// PurchaseWizardButton
			// 
			this.PurchaseWizardButton.Location = new System.Drawing.Point(140, 188);
			this.PurchaseWizardButton.Name = "PurchaseWizardButton";
			this.PurchaseWizardButton.Size = new System.Drawing.Size(120, 23);
			this.PurchaseWizardButton.Text = "Purchase Wizard...";
			this.PurchaseWizardButton.Click += new System.EventHandler(this.PurchaseWizardButton_Click);
			// 
			// PurchaseOnlineButton
			// 
			this.PurchaseOnlineButton.Location = new System.Drawing.Point(272, 188);
			this.PurchaseOnlineButton.Name = "PurchaseOnlineButton";
			this.PurchaseOnlineButton.Size = new System.Drawing.Size(120, 23);
			this.PurchaseOnlineButton.Text = "Purchase Online...";
			this.PurchaseOnlineButton.Click += new System.EventHandler(this.PurchaseOnlineButton_Click);
			// 
			// About
			// 
			this.AcceptButton = this.button1;
			this.ClientSize = new System.Drawing.Size(408, 352);
			this.Controls.Add(this.tabControl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "About";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About";
			this.tabControl1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
