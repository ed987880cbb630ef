/*
 * The wizard's main window, laid out in code as a top panel of inputs above two editors that sit
 * side by side. Read Columns fills a checked list from the table's schema. Generate hands the
 * checked columns to the chosen builder, shows the procedure in the left editor and the serialized
 * command in the right. Install sends the left editor's current text to the server, so edits made
 * there get installed. All three go through Run, which turns exceptions into a message box; Main
 * records trial use before the window opens and may end without opening it.
 */
namespace galroBex.SYRERIA
{
	using System;
	using System.Data;
	using System.Data.SqlClient;
	using System.Drawing;
	using System.IO;
	using System.Reflection;
	using System.Windows.Forms;
	using galroBex.eDX;
	using galroBex.Licensing;
	using galroBex.SYRERIA.Ado.Net;
	using galroBex.SYRERIA.Core;

	/// <summary>
	/// The wizard's window: a table's columns, a procedure builder and a serializer; Generate
	/// shows the procedure and the code of the command that calls it, Install puts the procedure
	/// on the server.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// The licence store's container, as LicenseTracker takes it.
		/// </summary>
		public static string ContainerString = LicenseTracker.Encrypt(Path.Combine(Path.Combine(
			Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "galroBex"), "SYRERIA"));

		/// <summary>
		/// Controls are created at declaration, so they already exist when the constructor's Add
		/// calls place them.
		/// </summary>
		private TextBox ConnectionString = new TextBox();
		private TextBox TableName = new TextBox();
		private CheckedListBox Columns = new CheckedListBox();
		private ComboBox Builders = new ComboBox();
		private Label BuilderDescription = new Label();
		private TextBox ProcedureName = new TextBox();
		private ComboBox Serializers = new ComboBox();
		private CheckBox FullyQualified = new CheckBox();
		/// <summary>
		/// Each editor gets its own Librarian below, so setting one's current language leaves the
		/// other's colouring alone.
		/// </summary>
		private galroBex.eDX.eDX ProcedureText = new galroBex.eDX.eDX();
		private galroBex.eDX.eDX CommandText = new galroBex.eDX.eDX();
		private Librarian ProcedureLibrarian;
		private Librarian CommandLibrarian;

		public MainForm()
		{
			Text = "ADO.Net Stored Procedure Wizard";
			ClientSize = new Size(900, 600);

			Panel Top = new Panel();
			Top.Dock = DockStyle.Top;
			Top.Height = 200;
			Add(Top, new Label(), "Connection string:", 8, 11, 110);
			// The prefilled string must stay parseable: GenerateCode reads its Initial Catalog
			// through SqlConnectionStringBuilder.
			Add(Top, ConnectionString, "Data Source=127.0.0.1,14330;Initial Catalog=Shop;User ID=sa;Password=sa", 120, 8, 420);
			Add(Top, new Label(), "Table:", 8, 39, 110);
			Add(Top, TableName, "", 120, 36, 300);
			Button Read = (Button)Add(Top, new Button(), "Read Columns", 428, 35, 112);
			Read.Click += delegate { Run(ReadColumns); };
			// Add returns the control, so the height can be set after position and width.
			Add(Top, Columns, "", 8, 64, 532).Height = 128;
			Add(Top, new Label(), "Builder:", 552, 11, 80);
			Add(Top, Builders, "", 632, 8, 260);
			Add(Top, BuilderDescription, "", 552, 34, 340).Height = 72;
			Add(Top, new Label(), "Procedure:", 552, 111, 80);
			Add(Top, ProcedureName, "", 632, 108, 260);
			Add(Top, new Label(), "Code:", 552, 139, 80);
			Add(Top, Serializers, "", 632, 136, 260);
			Add(Top, FullyQualified, "Fully qualified types", 552, 166, 140);
			Button Generate = (Button)Add(Top, new Button(), "Generate", 694, 165, 70);
			Generate.Click += delegate { Run(GenerateCode); };
			Button Install = (Button)Add(Top, new Button(), "Install", 768, 165, 60);
			Install.Click += delegate { Run(InstallProcedure); };
			Button AboutButton = (Button)Add(Top, new Button(), "About", 832, 165, 60);
			AboutButton.Click += delegate { new About().ShowDialog(this); };

			// DropDownList confines both boxes to their items, so the casts of SelectedItem always
			// meet a builder or a serializer once an index is set.
			Builders.DropDownStyle = Serializers.DropDownStyle = ComboBoxStyle.DropDownList;
			Builders.DisplayMember = "ShortDescription";
			Builders.Items.AddRange(new object[] { new InsertReturnIdentityBuilder(), new SelectOnIdentityBuilder(), new UpdateOnIdentityBuilder(), new TimeStampBasedUpdateBuilder() });
			// Choosing a builder replaces the procedure name with the builder's suggestion,
			// overwriting anything typed.
			Builders.SelectedIndexChanged += delegate
			{
				IStoredProcedureBuilder b = (IStoredProcedureBuilder)Builders.SelectedItem;
				BuilderDescription.Text = b.Description;
				ProcedureName.Text = b.SuggestedProcedureName;
			};
			Serializers.DisplayMember = "Description";
			Serializers.Items.AddRange(new object[] { new CSSerializer(), new VBNetSerializer(), new MCPPSerializer() });
			// The chained assignment sets Serializers first, then Builders; the Builders change
			// fires the handler above, filling the description and name before the form shows.
			Builders.SelectedIndex = Serializers.SelectedIndex = 0;

			// the colouring comes from Librarian.xml beside the program; each editor has its own
			// current language
			string Xml = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Librarian.xml");
			// Deserialized twice on purpose, giving each editor an independent language setting.
			ProcedureLibrarian = Librarian.Deserialize(Xml);
			CommandLibrarian = Librarian.Deserialize(Xml);
			ProcedureText.Librarian = ProcedureLibrarian;
			// The procedure editor's language is fixed once; the command editor's language is
			// chosen after each Generate, since it depends on the serializer.
			ProcedureLibrarian.CurrentLanguage = ProcedureLibrarian.Detect("procedure.sql");
			CommandText.Librarian = CommandLibrarian;

			ProcedureText.Dock = DockStyle.Left;
			ProcedureText.Width = 450;
			CommandText.Dock = DockStyle.Fill;
			ProcedureText.Font = CommandText.Font = new Font(FontFamily.GenericMonospace, 9F);
			// Docking runs from the end of this array: Top docks first, then ProcedureText on the
			// left, the splitter beside it, and CommandText fills what remains.
			Controls.AddRange(new Control[] { CommandText, new Splitter(), ProcedureText, Top });
		}

		/// <summary>
		/// Sets text, position and width, adds c to Parent and returns it so callers can cast it or
		/// set its height.
		/// </summary>
		private static Control Add(Control Parent, Control c, string Text, int x, int y, int Width)
		{
			c.Text = Text;
			c.Location = new Point(x, y);
			c.Width = Width;
			Parent.Controls.Add(c);
			return c;
		}

		/// <summary>
		/// Runs a job; a server error or a builder's refusal is shown, and the window stays usable.
		/// </summary>
		private void Run(MethodInvoker Job)
		{
			// Every exception is caught here, not only server errors.
			try
			{
				Job();
			}
			catch (Exception e)
			{
				MessageBox.Show(this, e.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void ReadColumns()
		{
			// The list is cleared only after the schema read succeeds, so a failed read keeps the
			// old columns.
			DataTable Schema = Toolkit.GetTableSchema(TableName.Text, ConnectionString.Text);
			Columns.Items.Clear();
			// Every column is added checked, taking its name from BaseColumnName.
			foreach (DataRow r in Schema.Rows)
				Columns.Items.Add((string)r["BaseColumnName"], true);
		}

		private void GenerateCode()
		{
			// Checked names are copied in list order; with nothing checked, the builder gets an
			// empty array.
			string[] Rows = new string[Columns.CheckedItems.Count];
			Columns.CheckedItems.CopyTo(Rows, 0);
			SqlCommand Cmd;
			string CmdName;
			// The builder returns the procedure text and hands back the command and its name
			// through out parameters.
			ProcedureText.Text = ((IStoredProcedureBuilder)Builders.SelectedItem).BuildStoredProcedureAndCommand(ProcedureName.Text,
				new SqlConnectionStringBuilder(ConnectionString.Text).InitialCatalog, TableName.Text, ConnectionString.Text, Rows, out Cmd, out CmdName);
			ISqlCommandSerializer Serializer = (ISqlCommandSerializer)Serializers.SelectedItem;
			CommandText.Text = Serializer.Serialize(Cmd, CmdName, FullyQualified.Checked);
			// The language is found from a file name with the serializer's extension, such as
			// command. plus FileExtension.
			CommandLibrarian.CurrentLanguage = CommandLibrarian.Detect("command." + Serializer.FileExtension);
		}

		private void InstallProcedure()
		{
			// Installs whatever the procedure editor holds now, including hand edits made after
			// Generate.
			Toolkit.InstallStoredProcedure(ProcedureName.Text, ProcedureText.Text, ConnectionString.Text);
			MessageBox.Show(this, "The stored procedure " + ProcedureName.Text + " was installed.", Text);
		}

		/// <summary>
		/// Records a use of the product, so that About shows the right trial day, and keeps the
		/// trial in force.
		/// </summary>
		[STAThread]
		static void Main()
		{
			// The whole resource text is used as the product id, exactly as read.
			StreamReader reader = new StreamReader(Assembly.GetEntryAssembly().GetManifestResourceStream("galroBex.SYRERIA.Info.txt"));
			string uid = reader.ReadToEnd();
			reader.Close();
			LicenseTracker lt = new LicenseTracker(ContainerString);
			// A day count of -1 is taken to mean the product is not yet known, so it is added
			// before the first use is recorded.
			if (lt.GetDaysUsed(uid) == -1)
				lt.AddProduct(uid);
			lt.RegisterUse(uid);

			// Past the 14 day trial with no key, only About's License page opens; the wizard
			// starts if a key was entered there.
			if (lt.GetDaysUsed(uid) > 14 && lt.GetSerialKeys(uid).Count == 0)
			{
				About about = new About();
				// Index 2 is the third tab, License.
				about.SelectedTab = 2;
				about.ShowDialog();
				// The keys are read again after the dialog closes; if there are still none, Main
				// returns without opening the wizard.
				if (lt.GetSerialKeys(uid).Count == 0)
					return;
			}
			Application.Run(new MainForm());
		}
	}
}
