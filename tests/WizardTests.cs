/*
 * Runs the four stored procedure builders against the Orders and Plain tables of a
 * SqlServerFixture and checks the procedure text, command name and SqlCommand each one returns. It
 * then turns one command into C#, VB.NET and Managed C++ code with the three serializers. Build
 * calls a builder with the procedure name Proc1 and the database Shop, checks that the command
 * calls that procedure, and strips the generated header from the text. Param compares one
 * parameter of a command with its expected name, type, size, source column and direction.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using galroBex.SYRERIA;
using galroBex.SYRERIA.Ado.Net;
using galroBex.SYRERIA.Core;
using Xunit;

namespace galroBex.Tests
{
	/// <summary>
	/// The builders and serializers as MainForm calls them, against the SQL Server stand-in.
	/// </summary>
	public class WizardTests : IClassFixture<SqlServerFixture>
	{
		readonly SqlServerFixture Server;

		public WizardTests(SqlServerFixture Server)
		{
			this.Server = Server;
		}

		/// <summary>
		/// Every column of Orders except Remark.
		/// </summary>
		static readonly string[] All = { "OrderID", "Customer", "Note", "Total", "Placed", "Paid", "Stamp" };

		string Build(IStoredProcedureBuilder b, string Table, string[] Rows, out SqlCommand Cmd, out string CmdName)
		{
			string text = b.BuildStoredProcedureAndCommand("Proc1", "Shop", Table, Server.ConnectionString, Rows, out Cmd, out CmdName);
			Assert.Equal("Proc1", Cmd.CommandText);
			Assert.Equal(CommandType.StoredProcedure, Cmd.CommandType);
			// the text after the generated header comment
			return text.Substring(text.IndexOf("*/\r\n\r\n") + 6);
		}

		static void Param(SqlCommand Cmd, int i, string Name, SqlDbType Type, int Size, string Source, ParameterDirection Direction)
		{
			SqlParameter p = Cmd.Parameters[i];
			Assert.Equal(Name, p.ParameterName);
			Assert.Equal(Type, p.SqlDbType);
			Assert.Equal(Size, p.Size);
			Assert.Equal(Source, p.SourceColumn);
			Assert.Equal(Direction, p.Direction);
		}

		[Fact]
		public void InsertReturnIdentity()
		{
			SqlCommand Cmd; string CmdName;
			string text = Build(new InsertReturnIdentityBuilder(), "Orders", All, out Cmd, out CmdName);
			// Stamp is among the chosen columns but gets no parameter, and OrderID, as OUTPUT,
			// stays out of the INSERT and is set from SCOPE_IDENTITY(), giving six parameters for
			// seven columns.
			Assert.Equal("CREATE PROCEDURE Proc1\r\n@OrderID Int OUTPUT,\r\n@Customer NVarChar(40)\r\n, @Note VarChar(200)\r\n, @Total Money\r\n, @Placed DateTime\r\n, @Paid Bit\r\n AS \r\n" +
				"INSERT INTO [Orders] ([Customer], [Note], [Total], [Placed], [Paid])\r\nVALUES (@Customer, @Note, @Total, @Placed, @Paid)\r\n\r\n" +
				"SELECT @OrderID = SCOPE_IDENTITY()\r\n\r\nRETURN\r\n", text);
			Assert.Equal("InsertCmd", CmdName);
			// Both maps output parameters back to the row, so @OrderID reaches the OrderID column
			// through its SourceColumn.
			Assert.Equal(UpdateRowSource.Both, Cmd.UpdatedRowSource);
			Assert.Equal(6, Cmd.Parameters.Count);
			Param(Cmd, 0, "@OrderID", SqlDbType.Int, 4, "OrderID", ParameterDirection.Output);
			Param(Cmd, 1, "@Customer", SqlDbType.NVarChar, 40, "Customer", ParameterDirection.Input);
			Param(Cmd, 5, "@Paid", SqlDbType.Bit, 1, "Paid", ParameterDirection.Input);
		}

		[Fact]
		public void SelectOnIdentity()
		{
			SqlCommand Cmd; string CmdName;
			string text = Build(new SelectOnIdentityBuilder(), "Orders", new string[] { "OrderID", "Customer", "Stamp" }, out Cmd, out CmdName);
			// Only the identity becomes a parameter; the other chosen columns, Stamp included, are
			// only selected.
			Assert.Equal("CREATE PROCEDURE Proc1\r\n@OrderID Int\r\nAS\r\nSELECT\r\n[OrderID]\r\n, [Customer]\r\n, [Stamp]\r\nFROM [Orders]\r\nWHERE [OrderID]=@OrderID\r\n\r\nRETURN\r\n", text);
			Assert.Equal(1, Cmd.Parameters.Count);
			Param(Cmd, 0, "@OrderID", SqlDbType.Int, 4, "OrderID", ParameterDirection.Input);
		}

		[Fact]
		public void UpdateOnIdentity()
		{
			SqlCommand Cmd; string CmdName;
			string text = Build(new UpdateOnIdentityBuilder(), "Orders", new string[] { "OrderID", "Note", "Paid", "Stamp", "Remark" }, out Cmd, out CmdName);
			// Stamp is left out of both the parameters and the SET list, which leaves four
			// parameters; nvarchar(max) is written as NVarChar(max).
			Assert.Equal("CREATE PROCEDURE Proc1\r\n@OrderID Int\r\n, @Note VarChar(200)\r\n, @Paid Bit\r\n, @Remark NVarChar(max)\r\n AS \r\nUPDATE [Orders] SET\r\n[Note] = @Note\r\n, [Paid] = @Paid\r\n, [Remark] = @Remark\r\n\r\nWHERE [OrderID]=@OrderID\r\n\r\nRETURN\r\n", text);
			Assert.Equal("UpdateCmd", CmdName);
			Assert.Equal(UpdateRowSource.None, Cmd.UpdatedRowSource);
			Assert.Equal(4, Cmd.Parameters.Count);
			Param(Cmd, 1, "@Note", SqlDbType.VarChar, 200, "Note", ParameterDirection.Input);
		}

		[Fact]
		public void TimeStampBasedUpdate()
		{
			SqlCommand Cmd; string CmdName;
			string text = Build(new TimeStampBasedUpdateBuilder(), "Orders", new string[] { "OrderID", "Total", "Stamp" }, out Cmd, out CmdName);
			// @DBTS comes first; the WHERE needs the row's stamp to still equal @Stamp, and
			// afterwards @DBTS holds the row's new stamp when a row was updated, or the passed-in
			// stamp when none was.
			Assert.Equal("CREATE PROCEDURE Proc1\r\n@DBTS Timestamp OUTPUT\r\n, @OrderID Int\r\n, @Total Money\r\n, @Stamp Timestamp\r\n AS \r\n" +
				"UPDATE [Orders] SET\r\n[Total] = @Total\r\n\r\nWHERE [Stamp]=@Stamp AND [OrderID]=@OrderID\r\n\r\n" +
				"IF @@ROWCOUNT != 0\r\n  SELECT @DBTS=[Stamp] FROM [Orders] WHERE [OrderID]=@OrderID\r\nELSE\r\n  SELECT @DBTS=@Stamp\r\n\r\nRETURN\r\n", text);
			// With OutputParameters and @DBTS sourced from Stamp, the new stamp is written back
			// into the row's Stamp column.
			Assert.Equal(UpdateRowSource.OutputParameters, Cmd.UpdatedRowSource);
			Assert.Equal(4, Cmd.Parameters.Count);
			Param(Cmd, 0, "@DBTS", SqlDbType.Timestamp, 8, "Stamp", ParameterDirection.Output);
			Param(Cmd, 3, "@Stamp", SqlDbType.Timestamp, 8, "Stamp", ParameterDirection.Input);
		}

		[Fact]
		public void BuildersRefuseWhatTheyCannotBuild()
		{
			SqlCommand Cmd; string CmdName;
			IStoredProcedureBuilder[] builders = { new InsertReturnIdentityBuilder(), new SelectOnIdentityBuilder(), new UpdateOnIdentityBuilder(), new TimeStampBasedUpdateBuilder() };
			foreach (IStoredProcedureBuilder b in builders)
			{
				// no identity column
				Assert.Throws<NotSupportedException>(() => Build(b, "Plain", new string[] { "Code", "Data" }, out Cmd, out CmdName));
				// nothing but the identity (and the timestamp) left
				string[] left = b is TimeStampBasedUpdateBuilder ? new string[] { "OrderID", "Stamp" } : new string[] { "OrderID" };
				Assert.Throws<NotSupportedException>(() => Build(b, "Orders", left, out Cmd, out CmdName));
			}
			// no timestamp column
			Assert.Throws<NotSupportedException>(() => Build(new TimeStampBasedUpdateBuilder(), "Orders", new string[] { "OrderID", "Note" }, out Cmd, out CmdName));
		}

		[Fact]
		public void SerializersWithAndWithoutQualifiedTypes()
		{
			SqlCommand Cmd; string CmdName;
			Build(new TimeStampBasedUpdateBuilder(), "Orders", new string[] { "OrderID", "Note", "Stamp" }, out Cmd, out CmdName);

			// With false the serializer writes short type names; with true it writes them with
			// their full namespaces, as the qualified assertions below show.
			string cs = new CSSerializer().Serialize(Cmd, CmdName, false);
			Assert.StartsWith("SqlCommand UpdateCmd = new SqlCommand(\"Proc1\");\r\nUpdateCmd.CommandType = CommandType.StoredProcedure;\r\nUpdateCmd.UpdatedRowSource = UpdateRowSource.OutputParameters;\r\n" +
				"UpdateCmd.Parameters.Add(\"@DBTS\", SqlDbType.Timestamp);\r\nUpdateCmd.Parameters[\"@DBTS\"].SourceColumn = \"Stamp\";\r\nUpdateCmd.Parameters[\"@DBTS\"].Direction = ParameterDirection.Output;\r\n", cs);
			// A parameter with a size is added in one call carrying type, size and source column,
			// while @DBTS gets its SourceColumn and Direction on separate lines.
			Assert.Contains("UpdateCmd.Parameters.Add(\"@Note\", SqlDbType.VarChar, 200, \"Note\");\r\n", cs);
			string csq = new CSSerializer().Serialize(Cmd, CmdName, true);
			Assert.StartsWith("System.Data.SqlClient.SqlCommand UpdateCmd = new System.Data.SqlClient.SqlCommand(\"Proc1\");\r\nUpdateCmd.CommandType = System.Data.CommandType.StoredProcedure;\r\n", csq);
			Assert.Contains("Add(\"@Note\", System.Data.SqlDbType.VarChar, 200, \"Note\")", csq);

			// VB.NET output declares with Dim ... As New and indexes parameters with parentheses.
			string vb = new VBNetSerializer().Serialize(Cmd, CmdName, false);
			Assert.StartsWith("Dim UpdateCmd As New SqlCommand(\"Proc1\")\r\nUpdateCmd.CommandType = CommandType.StoredProcedure\r\n", vb);
			Assert.Contains("UpdateCmd.Parameters(\"@DBTS\").Direction = ParameterDirection.Output\r\n", vb);
			Assert.Contains("ParameterDirection.Output", vb);
			Assert.Contains("New System.Data.SqlClient.SqlCommand(", new VBNetSerializer().Serialize(Cmd, CmdName, true));

			// Managed C++ output declares a pointer, uses -> for members and :: for enum values,
			// and reaches a parameter through get_Item.
			string cpp = new MCPPSerializer().Serialize(Cmd, CmdName, false);
			Assert.StartsWith("SqlCommand *UpdateCmd = new SqlCommand(\"Proc1\");\r\nUpdateCmd->CommandType = CommandType::StoredProcedure;\r\n", cpp);
			Assert.Contains("UpdateCmd->Parameters->get_Item(\"@DBTS\")->SourceColumn = \"Stamp\";\r\n", cpp);
			Assert.Contains("System::Data::SqlClient::SqlCommand *UpdateCmd", new MCPPSerializer().Serialize(Cmd, CmdName, true));
		}
	}
}
