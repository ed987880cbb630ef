using System.Data.SqlClient;

namespace galroBex.SYRERIA.Core
{
    /// <summary>
    /// Generates the text of a stored procedure plus a matching SqlCommand that calls it.
    /// </summary>
    public interface IStoredProcedureBuilder
    {
        /// <summary>
        /// Gets a one-liner description of what this builder does (eg. for a dropdown list)
        /// </summary>
        string ShortDescription { get; }

        /// <summary>
        /// Gets a short descriptive paragraph describing what this builder does and maybe how.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Gets a suggested name for the stored procedure that this builder will create, based
        /// on the settings/parameters that have been passed into this object.
        /// </summary>
        /// <remarks>This should be the name that the user sees, when they're only allowed one chance to enter it.</remarks>
        string SuggestedProcedureName { get; }

        /// <summary>
        /// Rows limits the procedure to the named columns, as in Toolkit.GetTableSchema. The return
        /// value is the procedure source, and Cmd and CmdName describe the command that calls it.
        /// </summary>
        string BuildStoredProcedureAndCommand(string ProcedureName, string DatabaseName, string TableName, string ConnectionString, string[] Rows, out SqlCommand Cmd, out string CmdName);
    }
}
