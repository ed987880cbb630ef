/*
 * Turns an existing SqlCommand into C# source text that rebuilds it. It writes a declaration built
 * from the command text, then the CommandType, then statements that re-add each parameter.
 * Settings left at SqlCommand defaults (UpdatedRowSource Both, Direction Input) are skipped. Each
 * statement ends with CRLF, and the flag only adds namespace prefixes to type names.
 */
using System.Text;
using System.Data.SqlClient;
using galroBex.SYRERIA.Core;

namespace galroBex.SYRERIA.Ado.Net
{
	public class CSSerializer: ISqlCommandSerializer
	{
		#region ISqlCommandSerializer Members

		public string Description
		{
			get { return "ADO.Net SqlCommand in C#"; }
		}

		public string FileExtension
		{
			get { return "cs"; }
		}

		public string Serialize(System.Data.SqlClient.SqlCommand Command, string CommandName, bool UseFullyQualifiedTypes)
		{
			StringBuilder sb = new StringBuilder();

			// Example: name cmd, text GetUser and flag false give SqlCommand cmd = new
			// SqlCommand("GetUser"); with a CRLF after it.
			sb.Append( string.Format( "{2}SqlCommand {0} = new {2}SqlCommand(\"{1}\");\r\n",
				CommandName, Command.CommandText, UseFullyQualifiedTypes ? "System.Data.SqlClient." : "" ));

			sb.Append( string.Format( "{0}.CommandType = {2}CommandType.{1};\r\n",
				CommandName, Command.CommandType, UseFullyQualifiedTypes ? "System.Data." : "" ));

			if( Command.UpdatedRowSource != System.Data.UpdateRowSource.Both )
			{
				sb.Append( string.Format("{0}.UpdatedRowSource = {2}UpdateRowSource.{1};\r\n",
					CommandName, Command.UpdatedRowSource, UseFullyQualifiedTypes ? "System.Data." : "" ));
			}

			foreach( SqlParameter p in Command.Parameters )
			{
				// When the helper reports that the type takes a size, the size and source column
				// go into the four-argument Add. Otherwise the two-argument Add is followed by a
				// separate SourceColumn assignment that indexes the parameter by name.
				if( Toolkit.IncludeSizeForType( p.SqlDbType ))
				{
					sb.Append(string.Format("{0}.Parameters.Add(\"{1}\", {5}SqlDbType.{2}, {3}, \"{4}\");\r\n",
						CommandName, p.ParameterName, p.SqlDbType, p.Size, p.SourceColumn, UseFullyQualifiedTypes ? "System.Data." : "" ));
				}
				else
				{
					sb.Append( string.Format("{0}.Parameters.Add(\"{1}\", {3}SqlDbType.{2});\r\n",
						CommandName, p.ParameterName, p.SqlDbType, UseFullyQualifiedTypes ? "System.Data." : "" ));
					sb.Append( string.Format("{0}.Parameters[\"{1}\"].SourceColumn = \"{2}\";\r\n",
						CommandName, p.ParameterName, p.SourceColumn));
				}

				if( p.Direction != System.Data.ParameterDirection.Input )
				{
					sb.Append( string.Format("{0}.Parameters[\"{1}\"].Direction = {3}ParameterDirection.{2};\r\n",
						CommandName, p.ParameterName, p.Direction, UseFullyQualifiedTypes ? "System.Data." : "" ));
				}
			}

			return sb.ToString();
		}

		#endregion
	}
}
