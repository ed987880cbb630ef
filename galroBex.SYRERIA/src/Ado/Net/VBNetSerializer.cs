/*
 * Emits Visual Basic .NET statements that rebuild a SqlCommand. It writes a Dim ... As New
 * declaration and the CommandType, plus an UpdatedRowSource line only when the value differs from
 * Both. Then, for each parameter, it writes an Add call, a SourceColumn line when needed, and a
 * Direction line when the direction is not Input. Statements end only with CRLF, and parameters
 * are looked up with parentheses.
 */
using System.Text;
using System.Data.SqlClient;
using galroBex.SYRERIA.Core;

namespace galroBex.SYRERIA.Ado.Net
{
	public class VBNetSerializer: ISqlCommandSerializer
	{
		#region ISqlCommandSerializer Members

		public string Description
		{
			get { return "ADO.Net SqlCommand in Visual Basic .Net"; }
		}

		public string FileExtension
		{
			get { return "vb"; }
		}

		public string Serialize(System.Data.SqlClient.SqlCommand Command, string CommandName, bool UseFullyQualifiedTypes)
		{
			StringBuilder sb = new StringBuilder();

			// Example: name cmd, text GetUser and flag true give Dim cmd As New
			// System.Data.SqlClient.SqlCommand("GetUser").
			sb.Append( string.Format( "Dim {0} As New {2}SqlCommand(\"{1}\")\r\n",
				CommandName, Command.CommandText, UseFullyQualifiedTypes ? "System.Data.SqlClient." : "" ));

			// Enum values are formatted by their names, so a command type of StoredProcedure comes
			// out as CommandType.StoredProcedure.
			sb.Append( string.Format( "{0}.CommandType = {2}CommandType.{1}\r\n",
				CommandName, Command.CommandType, UseFullyQualifiedTypes ? "System.Data." : "" ));

			if( Command.UpdatedRowSource != System.Data.UpdateRowSource.Both )
			{
				sb.Append( string.Format("{0}.UpdatedRowSource = {2}UpdateRowSource.{1}\r\n",
					CommandName, Command.UpdatedRowSource, UseFullyQualifiedTypes ? "System.Data." : "" ));
			}

			foreach( SqlParameter p in Command.Parameters )
			{
				if( Toolkit.IncludeSizeForType( p.SqlDbType ))
				{
					sb.Append(string.Format("{0}.Parameters.Add(\"{1}\", {5}SqlDbType.{2}, {3}, \"{4}\")\r\n",
						CommandName, p.ParameterName, p.SqlDbType, p.Size, p.SourceColumn, UseFullyQualifiedTypes ? "System.Data." : "" ));
				}
				else
				{
					sb.Append( string.Format("{0}.Parameters.Add(\"{1}\", {3}SqlDbType.{2})\r\n",
						CommandName, p.ParameterName, p.SqlDbType, UseFullyQualifiedTypes ? "System.Data." : "" ));
					sb.Append( string.Format("{0}.Parameters(\"{1}\").SourceColumn = \"{2}\"\r\n",
						CommandName, p.ParameterName, p.SourceColumn));
				}

				if( p.Direction != System.Data.ParameterDirection.Input )
				{
					sb.Append( string.Format("{0}.Parameters(\"{1}\").Direction = {3}ParameterDirection.{2}\r\n",
						CommandName, p.ParameterName, p.Direction, UseFullyQualifiedTypes ? "System.Data." : "" ));
				}
			}

			return sb.ToString();
		}

		#endregion
	}
}
