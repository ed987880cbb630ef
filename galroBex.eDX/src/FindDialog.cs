/*
 * Runs a modeless find-and-replace form against a target control that exposes search through
 * ISearchable and replace through IReplaceable. The dialog keeps one SearchContext object and
 * passes it by reference to each search or replace call. That context is cleared whenever the
 * expression or an option changes, or the target reports the search has come back to its start.
 * The form loads in a compact find layout, and the first Replace click, or OpenAsReplaceDialog at
 * load, expands it into replace mode. The find and replace combo boxes keep most-recent-first
 * histories, capped at configurable sizes, which are saved and restored through XML together with
 * the option checkboxes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO;


/**
 *
 * \file FindDialog.cs
 *
 * FindDialog Implementation
 */

#region Find Dialog class
namespace galroBex.eDX
{
	/// <summary>
	/// Summary description for FindDialog.
	/// </summary>
	public partial class FindDialog : System.Windows.Forms.Form
	{
		#region Settings serialization classes
		/// <summary>
		/// Plain data for XmlSerializer: public fields and a public parameterless constructor are
		/// what the serializer reads and writes.
		/// </summary>
		[XmlRootAttribute("FindDialogSettings",Namespace="http://www.settings.example", IsNullable=false)]
		public class Settings {
			public Settings() {}
			public bool CaseSensitive;
			public bool WholeWords;
			public bool RegExp;
			public bool Up;
			public String[] FindExpressionHistory;
			public String[] ReplaceExpressionHistory;
		}
		#endregion

		#region Data members
		protected System.Windows.Forms.Label label1;
		protected System.Windows.Forms.ComboBox Expression;
		protected System.Windows.Forms.Panel panel1;
		protected System.Windows.Forms.CheckBox MatchCase;
		protected System.Windows.Forms.CheckBox MatchWholeWord;
		protected System.Windows.Forms.CheckBox SearchUp;
		protected System.Windows.Forms.CheckBox RegExEnable;
		protected System.Windows.Forms.ComboBox ReplaceExpression;
		protected System.Windows.Forms.Label label2;
		protected System.Windows.Forms.Button FindButton;
		protected System.Windows.Forms.Button ReplaceButton;
		protected System.Windows.Forms.Button MarkAllButton;
		protected System.Windows.Forms.Button CloseButton;
		protected System.Windows.Forms.ContextMenu RegexMenu;
		/// <summary>
		/// When non-null at load, its entries seed the find combo's item list.
		/// </summary>
		protected String[] ExpressionHistory;
		protected String[] ReplaceHistory;
		protected System.Windows.Forms.Button ReplaceAllButton;
		/// <summary>
		/// Holds designer positions saved at load, so Replace_Click can put both buttons back when
		/// the dialog expands.
		/// </summary>
		protected System.Drawing.Point CloseButtonLocationSave;
		protected System.Drawing.Point MarkAllButtonLocationSave;
		protected Settings _Settings;
		private System.Windows.Forms.Button ExpressionsMenu;

		/// <summary>
		/// RegExp Chars
		/// </summary>
		private static String[] RegexMenuItems = {
													   ".\tAny single character",
													   "*\tZero or more",
													   "+\tOne or more",
													   "^\tBeginning of Line",
													   "$\tEnd of Line",
													   "\\b\tBeginning of Word",
													   "[]\tAny character in the set",
													   "[^]\tAny character not in the set",
													   "|\tOr",
													   "\\\tEscape special character",
													   "{}\tTag expression" };

	
		/// <summary>
		/// Once the control is initialized via ShowDialog,
		/// the parent can tell the control to go to replace mode.
		/// </summary>
		protected bool OpenAsReplaceDialog = false;
		/// <summary>
		/// When either the Open... API functions are called the user
		/// can switch to replace mode, where the old find dialog will disappear
		/// and a replace dialog will be shown.
		/// </summary>
		protected bool ReplaceMode = false;

		/// <summary>
		/// Searchable Target
		/// </summary>
		protected Control Target = null;

		/// <summary>
		/// Object pointer for search context, the search engine
		/// requires an up to date context parameter in the
		/// Remarks: Needs to be this object for optimization.
		/// </summary>
		protected object SearchContext = null;

		/// <summary>
		/// Search History Size.
		/// </summary>
		protected int SearchHistorySize = 10;

		/// <summary>
		/// Replace History Size.
		/// </summary>
		protected int ReplaceHistorySize = 10;
		#endregion

		#region Windows Forms Designer code

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		#endregion

		#region Construction
		/// <summary>
		/// Constructor
		/// </summary>
		public FindDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Created empty here; OnRegexMenuPopup refills its items each time it opens.
			RegexMenu = new ContextMenu();
			RegexMenu.Popup += new EventHandler(this.OnRegexMenuPopup);
		}

		/// <summary>
		/// Chains to the default constructor so InitializeComponent and the menu setup run before
		/// the flag is stored.
		/// </summary>
		public FindDialog(bool OpenAsReplaceDialog) : this() {
			this.OpenAsReplaceDialog = OpenAsReplaceDialog;
		}
		#endregion

		#region Hooking code
		/// <summary>
		/// Hook event handlers for the target control
		/// </summary>
		protected virtual void HookTarget() {
			// Lets OnTargetDisposed drop the reference when the target goes away, so later
			// UpdateUI calls do not query a disposed control.
			Target.Disposed += new EventHandler(this.OnTargetDisposed);
		}

		/// <summary>
		/// Unhook event handlers for the target control
		/// </summary>
		protected virtual void UnhookTarget() {
			// Removing a fresh delegate works because delegates compare equal when their target
			// object and method match.
			Target.Disposed -= new EventHandler(this.OnTargetDisposed);
		}
		#endregion // Hooking Code
		
		#region Target control
		#region Target control methods

		/// <summary>
		/// Every capability starts false, so a null target or one without the interfaces leaves
		/// Find, Mark All and the options disabled. Options the target cannot honour are also
		/// forced to the one value it supports.
		/// </summary>
		protected virtual void UpdateUI() {
			bool CanSearch = false,
				CanReplace = false,
				CanSearchUp = false,
				CanReplaceAll = false,
				
				SupportsCaseInsensitive = false,
				
				SupportsWholeWord = false,
				
				SupportsRegex = false;

			if (Target != null) {
				if (Target is ISearchable) {
					CanSearch = ((ISearchable) Target).CanSearch;
					CanSearchUp = ((ISearchable) Target).CanSearchUp;
					SupportsCaseInsensitive = ((ISearchable) Target).SupportsCaseInsensitive;
					SupportsWholeWord = ((ISearchable) Target).SupportsWholeWord;
					SupportsRegex = ((ISearchable) Target).SupportsRegex;
				}
				if (Target is IReplaceable) {
					CanReplace = ((IReplaceable) Target).CanReplace;
					CanReplaceAll = ((IReplaceable) Target).CanReplaceAll;
				}
			}

			// Find and Mark All need a non-empty expression as well as target support.
			FindButton.Enabled = Expression.Text.Length == 0 ? false : CanSearch;
			MarkAllButton.Enabled = Expression.Text.Length == 0  ? false : CanSearch;
			

			// Outside replace mode the Replace button is left alone, because its first click is
			// what switches the dialog into replace mode.
			if (ReplaceMode) {
				ReplaceButton.Enabled = ReplaceExpression.Text.Length == 0 || 
					Expression.Text.Length == 0 ? false : CanReplace;

				ReplaceAllButton.Enabled = ReplaceExpression.Text.Length == 0 || 
					Expression.Text.Length == 0 ? false : CanReplaceAll;
			}
			SearchUp.Enabled = CanSearchUp;
			if (!SearchUp.Enabled) {
				SearchUp.Checked = false;
			}
			MatchCase.Enabled = SupportsCaseInsensitive;
			if (!MatchCase.Enabled) {
				// A target that cannot ignore case gets MatchCase forced on, so BuildArgs always
				// asks for a case-sensitive search.
				MatchCase.Checked = true;
			}
			MatchWholeWord.Enabled = SupportsWholeWord;
			if (!MatchWholeWord.Enabled) {
				MatchWholeWord.Checked = false;
			}
			RegExEnable.Enabled = SupportsRegex;
			if (!RegExEnable.Enabled) {
				RegExEnable.Checked = false;
			}
		}
		#endregion

		/// <summary>
		/// Target control
		/// </summary>
		public Control TargetControl {
			get {
				return Target;
			}
			// The old target is unhooked before the swap so its Disposed event no longer reaches
			// this dialog.
			set {
				if (Target != null) {
					UnhookTarget();
				}
				Target = value;
				if (Target != null) {
					HookTarget();
					UpdateUI();
				}
			}
			
		}
		#endregion // Target control
		
		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Unhooking here removes the dialog's handler from the target's Disposed event.
			if( disposing ) {
				if (Target != null) {
					UnhookTarget();
					Target = null;
				}
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region GUI Form handlers
		/// <summary>
		/// Configure the GUI after load and before acceptance
		/// </summary>
		protected void FindDialog_Load(object sender, System.EventArgs e)
		{
			// Any preset history is added before the layout change and before the first item is
			// selected below.
			if (ExpressionHistory != null) {
				Expression.Items.AddRange(ExpressionHistory);
			}

			// Order matters: each location is saved before it is overwritten. Close moves into
			// Mark All's slot, then Mark All moves into Replace All's slot.
			CloseButtonLocationSave = CloseButton.Location;
			CloseButton.Location = MarkAllButton.Location;
			MarkAllButtonLocationSave = MarkAllButton.Location;
			MarkAllButton.Location = ReplaceAllButton.Location;


			// Shrinks the form by half a button height; with a 23-pixel button, 23 / 2 is 11 in
			// integer division.
			this.Size = new Size(
				this.Size.Width,
				this.Size.Height - CloseButton.Size.Height / 2);
			
			// With ReplaceMode still false, this call only runs the expand-to-replace layout and
			// replaces nothing.
			if (OpenAsReplaceDialog) 
				Replace_Click(this, null);

			// Selects the most recent history entry, which the history methods keep at index 0.
			if (Expression.Items.Count != 0)
				Expression.SelectedIndex = 0;
			if (ReplaceExpression.Items.Count != 0)
				ReplaceExpression.SelectedIndex = 0;

			
		}

		/// <summary>
		/// Find the next occurrence of the given expression
		/// </summary>
		protected void Find_Click(object sender, System.EventArgs e)
		{
			// Recording the history first moves the current expression to the top before
			// searching.
			AddSearchHistoryItem();
			
			ISearchable s = (ISearchable) Target;

			MatchResult r = s.SearchAndSelect(ref SearchContext, BuildArgs());
			// Dropping the context after StartReached makes the next Find begin a fresh pass.
			if (r == MatchResult.StartReached) {
				SearchContext = null;
			}
			
		}

		/// <summary>
		/// Replace the current selection and select the next occurrence of the expression.
		/// </summary>
		protected void Replace_Click(object sender, System.EventArgs e)
		{
			// The first call only switches modes. It restores the saved button positions and grows
			// the form by one combo height plus 10 pixels, then returns without replacing.
			if (!ReplaceMode) {
				ReplaceAllButton.Visible = true;
				/* Enlarge the dialog and make the Replace controls visible */
				ReplaceButton.Image = null;
				
				CloseButton.Location = CloseButtonLocationSave;
				MarkAllButton.Location = MarkAllButtonLocationSave;
				// Moves the options panel down one combo height to make room for the replace row.
				panel1.Location = new Point(panel1.Location.X, panel1.Location.Y + Expression.Size.Height);
				ReplaceExpression.Visible = true;
				label2.Visible = true;
				Expression.Focus();
				this.Size = new Size(
					this.Size.Width,
					this.Size.Height + Expression.Size.Height + 10);
				
				ReplaceMode = true;
				UpdateUI();
				return;
			}
			// From the second call on, each click replaces the current match and selects the next
			// one.
			AddReplaceHistoryItem();

			IReplaceable t = (IReplaceable) Target;
			ReplaceResult r = t.ReplaceSearchAndSelect(ref SearchContext, BuildArgs(), ReplaceExpression.Text);

			// Either start-reached result clears the context, so the next call starts a new pass.
			if (r.MatchResult == MatchResult.StartReached ||
				r.MatchResult == MatchResult.MatchReplacedStartReached) {
				SearchContext = null;
			}
		}

		/// <summary>
		/// Adds both expressions to their histories and leaves SearchContext untouched.
		/// </summary>
		private void ReplaceAllButton_Click(object sender, System.EventArgs e)
		{
			AddSearchHistoryItem();
			AddReplaceHistoryItem();

			IReplaceable t = (IReplaceable) Target;
			t.ReplaceAll(BuildArgs(), ReplaceExpression.Text);
		}

		/// <summary>
		/// Mark all occurrences of a given expression
		/// </summary>
		protected void MarkAll_Click(object sender, System.EventArgs e)
		{
			AddSearchHistoryItem();
			ISearchable s = (ISearchable) Target;
			s.SearchAndMark(BuildArgs());
		}

		/// <summary>
		/// Close the dialog
		/// </summary>
		protected void CloseButton_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// A new expression makes any existing context invalid, so it is discarded.
		/// </summary>
		protected void Expression_TextChanged(object sender, System.EventArgs e)
		{
			SearchContext = null;
			UpdateUI();
		}

		/// <summary>
		/// The replacement text is not part of the search, so only button states are refreshed.
		/// </summary>
		protected void ReplaceExpression_TextChanged(object sender, System.EventArgs e)
		{
			UpdateUI();
		}
		#endregion

		/// <summary>
		/// Refreshes the buttons on each activation to reflect the current target and text.
		/// </summary>
		private void FindDialog_Activated(object sender, System.EventArgs e)
		{
			UpdateUI();
		}

		/// <summary>
		/// Event handler for the target's Disposed event.
		/// </summary>
		protected void OnTargetDisposed(object sender, EventArgs e)
		{
			// Only the field is cleared; UpdateUI then treats the dialog as having no target.
			Target = null;
		}

		/// <summary>
		/// Any change to a search option discards the context, so the next search starts fresh with
		/// the new arguments.
		/// </summary>
		protected void MatchCase_CheckedChanged(object sender, System.EventArgs e)
		{
			SearchContext = null;
		}

		protected void MatchWholeWord_CheckedChanged(object sender, System.EventArgs e)
		{
			SearchContext = null;
		}

		protected void SearchUp_CheckedChanged(object sender, System.EventArgs e)
		{
			SearchContext = null;
		}

		protected void RegExEnable_CheckedChanged(object sender, System.EventArgs e)
		{
			SearchContext = null;
			// The expressions menu button is usable only while regular expressions are on.
			this.ExpressionsMenu.Enabled = this.RegExEnable.Checked;
		}

		/// <summary>
		/// Copies at most MaxCount items. For example, 12 items with MaxCount 10 give a 10-element
		/// array.
		/// </summary>
		protected virtual String[] ComboBoxObjectCollection2Array(ComboBox.ObjectCollection collection, int MaxCount) {
			// The cast to String throws InvalidCastException if the combo holds a non-string item.
			String[] result = new String[Math.Min(collection.Count, MaxCount)];
			for (int i =0; i < Math.Min(collection.Count, MaxCount); i++) {
				result[i] = (String) collection[i];
			}

			return result;
		}
		/// <summary>
		/// Each entry holds the token before the tab and a description after it; every item shares
		/// one click handler.
		/// </summary>
		protected virtual void AddRegexItems() {
			MenuItem item;
			foreach (String entry in RegexMenuItems) {
				item = new MenuItem();
				item.Text = entry;
				item.Click +=new EventHandler(this.OnRegexMenuItemClick);
				RegexMenu.MenuItems.Add(item);
			}
		}

		/// <summary>
		/// Replaces both combo histories with the saved ones, then restores the four option
		/// checkboxes.
		/// </summary>
		public virtual void ReadSettings(Stream stm) {
			XmlSerializer xs = new XmlSerializer(typeof(Settings));
			TextReader reader = new StreamReader(stm);
			_Settings = (Settings) xs.Deserialize(reader);
				
			this.Expression.Items.Clear();
			this.Expression.Items.AddRange(_Settings.FindExpressionHistory);
			this.ReplaceExpression.Items.Clear();
			this.ReplaceExpression.Items.AddRange(_Settings.ReplaceExpressionHistory);

			this.MatchCase.Checked = _Settings.CaseSensitive;
			this.MatchWholeWord.Checked = _Settings.WholeWords;
			this.RegExEnable.Checked = _Settings.RegExp;
			this.SearchUp.Checked = _Settings.Up;
		}
		/// <summary>
		/// Reuses the Settings object from ReadSettings if there is one, otherwise creates it. Each
		/// history is trimmed to its size limit before serializing.
		/// </summary>
		public virtual void WriteSettings(Stream stm) {
			if (_Settings == null) {
				_Settings = new Settings();
			}
			
			this._Settings.FindExpressionHistory = ComboBoxObjectCollection2Array(this.Expression.Items, this.SearchHistorySize);
			this._Settings.ReplaceExpressionHistory = ComboBoxObjectCollection2Array(this.ReplaceExpression.Items, this.ReplaceHistorySize);

			this._Settings.CaseSensitive = this.MatchCase.Checked;
			this._Settings.WholeWords = this.MatchWholeWord.Checked;
			this._Settings.RegExp = this.RegExEnable.Checked;
			this._Settings.Up = this.SearchUp.Checked;

			XmlSerializer xs = new XmlSerializer(typeof(Settings));
			TextWriter writer = new StreamWriter(stm);
			xs.Serialize(writer, _Settings);
		}

		/// <summary>
		/// FindStringExact ignores case. The text is treated three ways: not found, it is inserted
		/// at 0 and the last item is evicted if over the limit (10 items plus 1 new gives 11, so
		/// index 10 goes); found at x&gt;0, it is moved to 0; already at 0, nothing changes.
		/// </summary>
		protected virtual void AddSearchHistoryItem() {
			int x = this.Expression.FindStringExact(this.Expression.Text);

			if (x == -1) {
				this.Expression.Items.Insert(0,this.Expression.Text);
				if (this.Expression.Items.Count > this.SearchHistorySize) {
					this.Expression.Items.RemoveAt(this.BestEvictItem(this.Expression));
				}
			} else if (x != 0) {
				// Move it up. No need to change the count.
				String str = this.Expression.Text;
				// For items {"b","a","c"} and text "a": x is 1, so removal and reinsertion give
				// {"a","b","c"}.
				this.Expression.Items.RemoveAt(x);
				this.Expression.Items.Insert(0,str);
				// Reselects the moved entry at its new position.
				this.Expression.SelectedIndex = 0;
			}
		}
		/// <summary>
		/// Same three-case history update as AddSearchHistoryItem, applied to the replace combo
		/// with ReplaceHistorySize.
		/// </summary>
		protected virtual void AddReplaceHistoryItem() {
			int x = this.ReplaceExpression.FindStringExact(this.ReplaceExpression.Text);
			

			if (x == -1) {
				this.ReplaceExpression.Items.Insert(0,this.ReplaceExpression.Text);
				if (this.ReplaceExpression.Items.Count > this.ReplaceHistorySize) {
					this.ReplaceExpression.Items.RemoveAt(this.BestEvictItem(this.ReplaceExpression));
				}
			} else if (x != 0) {
				// Move it up. No need to change the count.
				String str = this.ReplaceExpression.Text;
				this.ReplaceExpression.Items.RemoveAt(x);
				this.ReplaceExpression.Items.Insert(0,str);
				this.ReplaceExpression.SelectedIndex = 0;
			}

		}

		/// <summary>
		/// builds a SearchArguments from the dialogs input controls
		/// </summary>
		/// <returns>the filled SearchArguments</returns>
		protected virtual SearchArguments BuildArgs() {
			// Builds a fresh snapshot of the expression and the four options on each call.
			SearchArguments Args = new SearchArguments();
			Args.CaseSensitive = MatchCase.Checked;
			Args.Expression = Expression.Text;
			Args.RegExp = RegExEnable.Checked;
			Args.WholeWords = MatchWholeWord.Checked;
			Args.Up = SearchUp.Checked;
			return Args;
		}


		/// <summary>
		/// New entries go in at index 0, so the last index holds the oldest one.
		/// </summary>
		protected virtual int BestEvictItem(ComboBox combo) {
			return combo.Items.Count - 1;
		}

		private void OnRegexMenuPopup(object sender, EventArgs e)
		{
			// Clearing before rebuilding stops items piling up on each popup.
			this.RegexMenu.MenuItems.Clear();
			this.AddRegexItems();
		}
		private void OnRegexMenuItemClick(object sender, EventArgs e)
		{
			MenuItem item = (MenuItem) sender;
			// Keeps the text before the tab; "[^]\tAny character not in the set" yields "[^]". The
			// token is appended to the end of the expression, not at the caret.
			String str = item.Text.Substring(0, item.Text.IndexOf('\t'));
			this.Expression.Text += str;
		}

		private void ExpressionsMenu_Click(object sender, EventArgs e)
		{
			// The button's Location is in the form's client coordinates, which is the space Show
			// expects when given this form.
			RegexMenu.Show(this, ExpressionsMenu.Location);
		}

		public virtual int SearchExpressionHistorySize {
			get { return SearchHistorySize;}
			// A new limit does not trim existing items. It applies at the next insert, which
			// removes one item, and in WriteSettings.
			set { SearchHistorySize = value;}
			
		}
		public virtual int ReplaceExpressionHistorySize {
			get { return ReplaceHistorySize;}
			set { ReplaceHistorySize = value;}
		}
	}
}
#endregion
