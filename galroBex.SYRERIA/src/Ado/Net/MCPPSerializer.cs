/*
 * Produces Managed C++ source that recreates a given SqlCommand. It follows the same statement
 * order and default-skipping as the C# and VB generators, but uses a pointer declaration, ->
 * member access, :: scope separators and get_Item to look up parameters by name. With the flag
 * true, types get the System::Data:: or System::Data::SqlClient:: prefix.
 */
using System.Text;
using System.Data.SqlClient;
using galroBex.SYRERIA.Core;

namespace galroBex.SYRERIA.Ado.Net
{
	public class MCPPSerializer: ISqlCommandSerializer
	{
		#region ISqlCommandSerializer Members

		public string Description
		{
			get { return "ADO.Net SqlCommand in Managed C++"; }
		}

		public string FileExtension
		{
			get { return "cpp"; }
		}

		public string Serialize(System.Data.SqlClient.SqlCommand Command, string CommandName, bool UseFullyQualifiedTypes)
		{
			StringBuilder sb = new StringBuilder();

			// The variable is declared as a pointer, so every later statement uses -> on it; for
			// example, name cmd gives SqlCommand *cmd = new SqlCommand("...");.
			sb.Append( string.Format( "{2}SqlCommand *{0} = new {2}SqlCommand(\"{1}\");\r\n",
				CommandName, Command.CommandText, UseFullyQualifiedTypes ? "System::Data::SqlClient::" : "" ));

			sb.Append( string.Format( "{0}->CommandType = {2}CommandType::{1};\r\n",
				CommandName, Command.CommandType, UseFullyQualifiedTypes ? "System::Data::" : "" ));

			if( Command.UpdatedRowSource != System.Data.UpdateRowSource.Both )
			{
				sb.Append( string.Format("{0}->UpdatedRowSource = {2}UpdateRowSource::{1};\r\n",
					CommandName, Command.UpdatedRowSource, UseFullyQualifiedTypes ? "System::Data::" : "" ));
			}

			foreach( SqlParameter p in Command.Parameters )
			{
				// Types that need a size get the size and source column in one Add call. Other
				// types get an Add followed by a separate SourceColumn assignment through
				// get_Item.
				if( Toolkit.IncludeSizeForType( p.SqlDbType ))
				{
					sb.Append(string.Format("{0}->Parameters->Add(\"{1}\", {5}SqlDbType::{2}, {3}, \"{4}\");\r\n",
						CommandName, p.ParameterName, p.SqlDbType, p.Size, p.SourceColumn, UseFullyQualifiedTypes ? "System::Data::" : "" ));
				}
				else
				{
					sb.Append( string.Format("{0}->Parameters->Add(\"{1}\", {3}SqlDbType::{2});\r\n",
						CommandName, p.ParameterName, p.SqlDbType, UseFullyQualifiedTypes ? "System::Data::" : "" ));
					sb.Append( string.Format("{0}->Parameters->get_Item(\"{1}\")->SourceColumn = \"{2}\";\r\n",
						CommandName, p.ParameterName, p.SourceColumn));
				}

				// Direction is written only when it is not Input, the default for a new parameter,
				// producing for example ParameterDirection::Output.
				if( p.Direction != System.Data.ParameterDirection.Input )
				{
					sb.Append( string.Format("{0}->Parameters->get_Item(\"{1}\")->Direction = {3}ParameterDirection::{2};\r\n",
						CommandName, p.ParameterName, p.Direction, UseFullyQualifiedTypes ? "System::Data::" : "" ));
				}
			}

			return sb.ToString();
		}

		#endregion
	}
}
