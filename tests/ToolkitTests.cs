/*
 * Tests Toolkit's schema lookup, its identity and timestamp searches and its stored procedure
 * installation against a SqlServerStandIn server. SqlServerFixture starts that server once for
 * each test class and creates the Orders and Plain tables. The tests read the schema rows Toolkit
 * returns, and Installed queries sysobjects directly. All tests in a class share one server, so a
 * procedure installed by one test is still there for the others.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using galroBex.SYRERIA.Core;
using galroBex.Stubs.SqlServer;
using Xunit;

namespace galroBex.Tests
{
	/// <summary>
	/// The SQL Server stand-in on a free loopback port, with a table that has an identity, a
	/// timestamp and other columns, and one that has neither.
	/// </summary>
	public class SqlServerFixture
	{
		public readonly string ConnectionString;

		public SqlServerFixture()
		{
			SqlServerStandIn s = new SqlServerStandIn(0);
			s.Start();
			// Pooling=false makes each SqlConnection, such as each one Run opens, a new physical
			// connection instead of one taken from a pool.
			ConnectionString = "Data Source=127.0.0.1," + s.Port + ";Initial Catalog=Shop;User ID=sa;Password=pw;Pooling=false";
			Run("CREATE TABLE [Orders] ([OrderID] int IDENTITY(1,1) NOT NULL PRIMARY KEY, [Customer] nvarchar(40) NOT NULL, " +
				"[Note] varchar(200) NULL, [Total] money, [Placed] datetime NOT NULL, [Paid] bit NOT NULL, [Stamp] timestamp, [Remark] nvarchar(max))");
			Run("CREATE TABLE [Plain] ([Code] char(4) NOT NULL, [Data] varbinary(16), [Ref] uniqueidentifier, [Amount] decimal(10,2), " +
				"[Ratio] float, [Rate] real, [Fee] smallmoney, [Seen] smalldatetime, [Body] nvarchar(max), [Raw] varbinary(max), CONSTRAINT PK_Plain PRIMARY KEY (Code))");
		}

		public void Run(string Sql)
		{
			using (SqlConnection c = new SqlConnection(ConnectionString))
			{
				c.Open();
				new SqlCommand(Sql, c).ExecuteNonQuery();
			}
		}
	}

	public class ToolkitTests : IClassFixture<SqlServerFixture>
	{
		readonly SqlServerFixture Server;

		public ToolkitTests(SqlServerFixture Server)
		{
			this.Server = Server;
		}

		[Fact]
		public void GetTableSchemaWithAndWithoutRowsFilter()
		{
			DataTable s = Toolkit.GetTableSchema("Orders", Server.ConnectionString);
			Assert.Equal(8, s.Rows.Count);
			// Schema rows follow the table's column order, so row 6 is the seventh column, Stamp.
			DataRow id = s.Rows[0], customer = s.Rows[1], stamp = s.Rows[6];
			Assert.Equal("OrderID", id["BaseColumnName"]);
			Assert.Equal((int)SqlDbType.Int, (int)id["ProviderType"]);
			// ColumnSize is 4 for int but 40 for nvarchar(40), so for that column it counts
			// characters, not bytes.
			Assert.Equal(4, id["ColumnSize"]);
			Assert.True((bool)id["IsIdentity"]);
			Assert.True((bool)id["IsAutoIncrement"]);
			Assert.True((bool)id["IsKey"]);
			Assert.False((bool)id["AllowDBNull"]);
			Assert.Equal((int)SqlDbType.NVarChar, (int)customer["ProviderType"]);
			Assert.Equal(40, customer["ColumnSize"]);
			Assert.False((bool)customer["IsKey"]);
			Assert.True((bool)s.Rows[2]["AllowDBNull"]);
			Assert.True((bool)stamp["IsRowVersion"]);
			Assert.Equal((int)SqlDbType.Timestamp, (int)stamp["ProviderType"]);

			// The filter picks columns by name, but the rows keep table order: Customer comes
			// before Stamp, though the array lists Stamp first.
			DataTable f = Toolkit.GetTableSchema("Orders", Server.ConnectionString, new string[] { "Stamp", "Customer" });
			Assert.Equal(2, f.Rows.Count);
			Assert.Equal("Customer", f.Rows[0]["BaseColumnName"]);
			Assert.Equal("Stamp", f.Rows[1]["BaseColumnName"]);

			// the types of any ordinary table, max-length columns with a large ColumnSize
			DataTable p = Toolkit.GetTableSchema("Plain", Server.ConnectionString);
			// Rows 4 to 9 of Plain are the columns Ratio through Raw.
			Assert.Equal(new SqlDbType[] { SqlDbType.Float, SqlDbType.Real, SqlDbType.SmallMoney, SqlDbType.SmallDateTime, SqlDbType.NVarChar, SqlDbType.VarBinary },
				new SqlDbType[] { (SqlDbType)p.Rows[4]["ProviderType"], (SqlDbType)p.Rows[5]["ProviderType"], (SqlDbType)p.Rows[6]["ProviderType"],
				(SqlDbType)p.Rows[7]["ProviderType"], (SqlDbType)p.Rows[8]["ProviderType"], (SqlDbType)p.Rows[9]["ProviderType"] });
			Assert.Equal(int.MaxValue, p.Rows[8]["ColumnSize"]);
			Assert.Equal(int.MaxValue, p.Rows[9]["ColumnSize"]);
		}

		[Fact]
		public void FindIdentityAndTimeStampColumns()
		{
			DataTable s = Toolkit.GetTableSchema("Orders", Server.ConnectionString);
			string name; SqlDbType type; int size;
			Assert.True(Toolkit.FindIdentityColumn(s, out name, out type, out size));
			Assert.Equal("OrderID", name);
			Assert.Equal(SqlDbType.Int, type);
			Assert.True(Toolkit.FindTimeStampColumn(s, out name, out type, out size));
			Assert.Equal("Stamp", name);
			Assert.Equal(8, size);

			DataTable p = Toolkit.GetTableSchema("Plain", Server.ConnectionString);
			Assert.True((bool)p.Rows[0]["IsKey"]);
			// Plain's key column Code is not an identity, so both searches fail, and their out
			// values then differ: Variant and a null name for the identity search, Int and size 0
			// for the timestamp search.
			Assert.False(Toolkit.FindIdentityColumn(p, out name, out type, out size));
			Assert.Null(name);
			Assert.Equal(SqlDbType.Variant, type);
			Assert.False(Toolkit.FindTimeStampColumn(p, out name, out type, out size));
			Assert.Equal(SqlDbType.Int, type);
			Assert.Equal(0, size);
		}

		/// <summary>
		/// Counts the rows of sysobjects of type 'P', that is stored procedures, with the given
		/// name, and sets Found to the last name read, or to null when there is none.
		/// </summary>
		internal static int Installed(string ConnectionString, string Name, out string Found)
		{
			using (SqlConnection c = new SqlConnection(ConnectionString))
			{
				c.Open();
				SqlCommand cmd = new SqlCommand("SELECT name FROM sysobjects WHERE name = @Name AND type = 'P'", c);
				cmd.Parameters.AddWithValue("@Name", Name);
				Found = null;
				int n = 0;
				using (SqlDataReader r = cmd.ExecuteReader())
					while (r.Read()) { Found = r.GetString(0); n++; }
				return n;
			}
		}

		[Fact]
		public void InstallStoredProcedureTwiceReplacesTheFirst()
		{
			string found;
			Assert.Equal(0, Installed(Server.ConnectionString, "GetOrders", out found));
			// The second body has a comment line before CREATE; finding one row afterwards shows
			// that it replaced the first procedure instead of adding a second.
			Toolkit.InstallStoredProcedure("GetOrders", "CREATE PROCEDURE GetOrders AS SELECT TOP 1 * FROM [Orders]", Server.ConnectionString);
			Toolkit.InstallStoredProcedure("GetOrders", "/* again */\r\nCREATE PROCEDURE GetOrders AS RETURN", Server.ConnectionString);
			Assert.Equal(1, Installed(Server.ConnectionString, "GetOrders", out found));
			Assert.Equal("GetOrders", found);
		}

		[Fact]
		public void UnknownTableRaisesSqlException()
		{
			SqlException e = Assert.Throws<SqlException>(() => Toolkit.GetTableSchema("Missing", Server.ConnectionString));
			// 208 is SQL Server's error number for an invalid object name.
			Assert.Equal(208, e.Number);
		}
	}
}
