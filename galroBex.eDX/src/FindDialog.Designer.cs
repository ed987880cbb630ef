namespace galroBex.eDX
{
	public partial class FindDialog
	{
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.Expression = new System.Windows.Forms.ComboBox();
			this.ExpressionsMenu = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.ReplaceExpression = new System.Windows.Forms.ComboBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.MatchCase = new System.Windows.Forms.CheckBox();
			this.MatchWholeWord = new System.Windows.Forms.CheckBox();
			this.SearchUp = new System.Windows.Forms.CheckBox();
			this.RegExEnable = new System.Windows.Forms.CheckBox();
			this.FindButton = new System.Windows.Forms.Button();
			this.ReplaceButton = new System.Windows.Forms.Button();
			this.ReplaceAllButton = new System.Windows.Forms.Button();
			this.MarkAllButton = new System.Windows.Forms.Button();
			this.CloseButton = new System.Windows.Forms.Button();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 11);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(80, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Fi&nd what:";
			// 
			// Expression
			// 
			this.Expression.Location = new System.Drawing.Point(88, 8);
			this.Expression.Name = "Expression";
			this.Expression.Size = new System.Drawing.Size(176, 21);
			this.Expression.TabIndex = 1;
			this.Expression.TextChanged += new System.EventHandler(this.Expression_TextChanged);
			// 
			// ExpressionsMenu
			// 
			this.ExpressionsMenu.Enabled = false;
			this.ExpressionsMenu.Location = new System.Drawing.Point(268, 7);
			this.ExpressionsMenu.Name = "ExpressionsMenu";
			this.ExpressionsMenu.Size = new System.Drawing.Size(24, 23);
			this.ExpressionsMenu.TabIndex = 2;
			this.ExpressionsMenu.Text = ">";
			this.ExpressionsMenu.Click += new System.EventHandler(this.ExpressionsMenu_Click);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 40);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(80, 16);
			this.label2.TabIndex = 3;
			this.label2.Text = "Re&place with:";
			this.label2.Visible = false;
			// 
			// ReplaceExpression
			// 
			this.ReplaceExpression.Location = new System.Drawing.Point(88, 37);
			this.ReplaceExpression.Name = "ReplaceExpression";
			this.ReplaceExpression.Size = new System.Drawing.Size(176, 21);
			this.ReplaceExpression.TabIndex = 4;
			this.ReplaceExpression.Visible = false;
			this.ReplaceExpression.TextChanged += new System.EventHandler(this.ReplaceExpression_TextChanged);
			// 
			// panel1
			// 
			this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.MatchCase,
																				 this.MatchWholeWord,
																				 this.SearchUp,
																				 this.RegExEnable});
			this.panel1.Location = new System.Drawing.Point(8, 36);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(296, 48);
			this.panel1.TabIndex = 5;
			// 
			// MatchCase
			// 
			this.MatchCase.Location = new System.Drawing.Point(0, 0);
			this.MatchCase.Name = "MatchCase";
			this.MatchCase.Size = new System.Drawing.Size(140, 24);
			this.MatchCase.TabIndex = 0;
			this.MatchCase.Text = "Match &case";
			this.MatchCase.CheckedChanged += new System.EventHandler(this.MatchCase_CheckedChanged);
			// 
			// MatchWholeWord
			// 
			this.MatchWholeWord.Location = new System.Drawing.Point(0, 24);
			this.MatchWholeWord.Name = "MatchWholeWord";
			this.MatchWholeWord.Size = new System.Drawing.Size(140, 24);
			this.MatchWholeWord.TabIndex = 1;
			this.MatchWholeWord.Text = "Match &whole word";
			this.MatchWholeWord.CheckedChanged += new System.EventHandler(this.MatchWholeWord_CheckedChanged);
			// 
			// SearchUp
			// 
			this.SearchUp.Location = new System.Drawing.Point(140, 0);
			this.SearchUp.Name = "SearchUp";
			this.SearchUp.Size = new System.Drawing.Size(156, 24);
			this.SearchUp.TabIndex = 2;
			this.SearchUp.Text = "Search &up";
			this.SearchUp.CheckedChanged += new System.EventHandler(this.SearchUp_CheckedChanged);
			// 
			// RegExEnable
			// 
			this.RegExEnable.Location = new System.Drawing.Point(140, 24);
			this.RegExEnable.Name = "RegExEnable";
			this.RegExEnable.Size = new System.Drawing.Size(156, 24);
			this.RegExEnable.TabIndex = 3;
			this.RegExEnable.Text = "&Regular expressions";
			this.RegExEnable.CheckedChanged += new System.EventHandler(this.RegExEnable_CheckedChanged);
			// 
			// FindButton
			// 
			this.FindButton.Location = new System.Drawing.Point(312, 7);
			this.FindButton.Name = "FindButton";
			this.FindButton.Size = new System.Drawing.Size(88, 23);
			this.FindButton.TabIndex = 6;
			this.FindButton.Text = "&Find Next";
			this.FindButton.Click += new System.EventHandler(this.Find_Click);
			// 
			// ReplaceButton
			// 
			this.ReplaceButton.Location = new System.Drawing.Point(312, 35);
			this.ReplaceButton.Name = "ReplaceButton";
			this.ReplaceButton.Size = new System.Drawing.Size(88, 23);
			this.ReplaceButton.TabIndex = 7;
			this.ReplaceButton.Text = "R&eplace";
			this.ReplaceButton.Click += new System.EventHandler(this.Replace_Click);
			// 
			// ReplaceAllButton
			// 
			this.ReplaceAllButton.Location = new System.Drawing.Point(312, 63);
			this.ReplaceAllButton.Name = "ReplaceAllButton";
			this.ReplaceAllButton.Size = new System.Drawing.Size(88, 23);
			this.ReplaceAllButton.TabIndex = 8;
			this.ReplaceAllButton.Text = "Replace &All";
			this.ReplaceAllButton.Visible = false;
			this.ReplaceAllButton.Click += new System.EventHandler(this.ReplaceAllButton_Click);
			// 
			// MarkAllButton
			// 
			this.MarkAllButton.Location = new System.Drawing.Point(312, 91);
			this.MarkAllButton.Name = "MarkAllButton";
			this.MarkAllButton.Size = new System.Drawing.Size(88, 23);
			this.MarkAllButton.TabIndex = 9;
			this.MarkAllButton.Text = "&Mark All";
			this.MarkAllButton.Click += new System.EventHandler(this.MarkAll_Click);
			// 
			// CloseButton
			// 
			this.CloseButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CloseButton.Location = new System.Drawing.Point(312, 119);
			this.CloseButton.Name = "CloseButton";
			this.CloseButton.Size = new System.Drawing.Size(88, 23);
			this.CloseButton.TabIndex = 10;
			this.CloseButton.Text = "Close";
			this.CloseButton.Click += new System.EventHandler(this.CloseButton_Click);
			// 
			// FindDialog
			// 
			this.AcceptButton = this.FindButton;
			this.CancelButton = this.CloseButton;
			this.ClientSize = new System.Drawing.Size(408, 150);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.label1,
																		  this.Expression,
																		  this.ExpressionsMenu,
																		  this.label2,
																		  this.ReplaceExpression,
																		  this.panel1,
																		  this.FindButton,
																		  this.ReplaceButton,
																		  this.ReplaceAllButton,
																		  this.MarkAllButton,
																		  this.CloseButton});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FindDialog";
			this.ShowInTaskbar = false;
			this.Text = "Find";
			this.Activated += new System.EventHandler(this.FindDialog_Activated);
			this.Load += new System.EventHandler(this.FindDialog_Load);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
