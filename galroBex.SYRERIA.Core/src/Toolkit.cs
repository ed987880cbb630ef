using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;

namespace galroBex.SYRERIA.Core
{
    public class Toolkit
    {

        /// <summary>
        /// Drops any procedure with this name, then runs SPCode on the same connection. The drop
        /// runs first, so if SPCode fails, the old procedure is already gone.
        /// </summary>
        public static void InstallStoredProcedure(string SPName, string SPCode, string ConnectionString)
        {
            SqlConnection Conn = null;
            try
            {
                // open connection
                Conn = new SqlConnection(ConnectionString);
                Conn.Open();

                // drop existing stored procedure
                SqlCommand Cmd = new SqlCommand("IF EXISTS (SELECT name FROM sysobjects WHERE name = @Name AND type = 'P') BEGIN DECLARE @Sql nvarchar(300); SET @Sql = N'DROP PROCEDURE ' + QUOTENAME(@Name); EXEC (@Sql); END", Conn);
                Cmd.Parameters.AddWithValue("@Name", (object)SPName ?? DBNull.Value);
                Cmd.ExecuteNonQuery();

                // install new
                Cmd = new SqlCommand(SPCode, Conn);
                // SPCode must be a complete CREATE PROCEDURE batch. No drop is issued if it
                // creates a different name.
                Cmd.ExecuteNonQuery();
            }
            finally
            {
                // Conn stays null if the constructor throws on a bad connection string, so the
                // check prevents a NullReferenceException here.
                if (Conn != null)
                {
                    Conn.Close();
                }
            }
        }

        /// <summary>
        /// Gets the schema table for a given SQL table, keeping only the rows whose column name
        /// (BaseColumnName) is among the ones that you pass in.
        /// </summary>
        /// <param name="TableName"></param>
        /// <param name="ConnectionString"></param>
        /// <param name="Rows"></param>
        /// <returns></returns>
        public static DataTable GetTableSchema(string TableName, string ConnectionString, string[] Rows)
        {
            // Rows are the column names to keep. Matching is case-sensitive, and a null Rows array
            // throws in AddRange.
            DataTable Schema = GetTableSchema(TableName, ConnectionString);
            StringCollection Columns = new StringCollection();
            Columns.AddRange(Rows);

            // Create a list of rows to remove
            System.Collections.ArrayList Delete = new System.Collections.ArrayList();
            // Removing rows while enumerating Schema.Rows would invalidate the enumerator, so the
            // matches are collected first and removed afterwards.
            foreach (DataRow Row in Schema.Rows)
            {
                // If it's not in the Columns collection, then mark the schema row as
                // one to remove.
                if (!Columns.Contains((string)Row["BaseColumnName"]))
                {
                    Delete.Add(Row);
                }
            }

            // Actually remove the rows that we marked to be removed in the 
            // previous loop.
            foreach (object del in Delete)
            {
                Schema.Rows.Remove((DataRow)del);
            }
            return Schema;
        }

        /// <summary>
        /// Gets the schema table for the given SQL table.
        /// </summary>
        /// <param name="TableName">Name of the SQL Server table</param>
        /// <param name="ConnectionString">ADO.NET connection string.</param>
        /// <returns>Returned DataTable will have the following columns: ColumnName, ColumnOrdinal, ColumnSize, NumericPrecision, NumericScale, DataType (like typeof(string)), ProviderType (like SqlDbType.VarChar), IsLong, AllowDBNull, IsReadOnly, IsRowVersion, IsUnique, IsKey, IsAutoIncrement, BaseSchemaName, BaseCatalogName, BaseTableName, and BaseColumnName</returns>
        public static DataTable GetTableSchema(string TableName, string ConnectionString)
        {

            SqlDataReader Reader = null;
            SqlConnection Conn = null;
            try
            {
                Conn = new SqlConnection(ConnectionString);
                Conn.Open();
                // TOP 1 keeps the read cheap; only the metadata is wanted. Doubling "]" keeps the
                // name inside the bracket quoting, and null becomes an empty name. A
                // schema-qualified name such as dbo.T is treated as a single identifier.
                SqlCommand Cmd = new SqlCommand(string.Format("SELECT TOP 1 * FROM [{0}];", (TableName ?? string.Empty).Replace("]", "]]")), Conn);
                // KeyInfo adds key, base-table and IsIdentity information to the schema table,
                // which the Find methods below depend on.
                Reader = Cmd.ExecuteReader(CommandBehavior.KeyInfo);
                DataTable dt = Reader.GetSchemaTable();
                Reader.Close();
                return dt;
            }
            finally
            {
                // Closing the reader twice is harmless, so this covers the early-exception path.
                if (Reader != null) Reader.Close();
                if (Conn != null) Conn.Close();
            }
        }

        /// <summary>
        /// Returns only the first identity column. On false, ColumnType is Variant and ColumnSize
        /// is 0.
        /// </summary>
        public static bool FindIdentityColumn(DataTable SchemaTable, out string ColumnName, out SqlDbType ColumnType, out int ColumnSize)
        {
            ColumnName = null;
            ColumnType = SqlDbType.Variant;
            ColumnSize = 0;
            foreach (DataRow Row in SchemaTable.Rows)
            {
                // Needs an IsIdentity column, which appears only when the schema came from
                // GetTableSchema's KeyInfo read.
                if ((bool)Row["IsIdentity"])
                {
                    ColumnName = (string)Row["BaseColumnName"];
                    ColumnType = (SqlDbType)Row["ProviderType"];
                    ColumnSize = (int)Row["ColumnSize"];
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first timestamp (rowversion) column. On false, ColumnType is Int and
        /// ColumnSize is 0.
        /// </summary>
        public static bool FindTimeStampColumn(DataTable SchemaTable, out string ColumnName, out SqlDbType ColumnType, out int ColumnSize)
        {
            ColumnName = null;
            ColumnType = SqlDbType.Int;
            ColumnSize = 0;
            foreach (DataRow Row in SchemaTable.Rows)
            {
                if ((SqlDbType)Row["ProviderType"] == SqlDbType.Timestamp)
                {
                    ColumnName = (string)Row["BaseColumnName"];
                    ColumnType = (SqlDbType)Row["ProviderType"];
                    ColumnSize = (int)Row["ColumnSize"];
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Example: VarChar with size 50 gives "VarChar(50)". Types outside the list get no size.
        /// </summary>
        public static string FormatSqlDbType(SqlDbType Type, int Size)
        {
            if (IncludeSizeForType(Type))
            {
                // For max-length columns the schema reports Int32.MaxValue, which is written "max".
                return string.Format("{0}({1})", Type.ToString(), Size == Int32.MaxValue ? "max" : Size.ToString());
            }
            else
            {
                return Type.ToString();
            }
        }

        public static bool IncludeSizeForType(SqlDbType Type)
        {
            switch (Type)
            {
                case SqlDbType.Char:
                case SqlDbType.NChar:
                case SqlDbType.NVarChar:
                case SqlDbType.VarBinary:
                case SqlDbType.VarChar:
                    return true;
                default:
                    return false;
            }
        }
    }
}
