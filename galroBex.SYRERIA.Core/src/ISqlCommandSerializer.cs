using System.Data.SqlClient;

namespace galroBex.SYRERIA.Core
{
    /// <summary>
    /// Serializes a given SQL command to a string.
    /// </summary>
    public interface ISqlCommandSerializer
    {
        /// <summary>
        /// Human-readable name of this output format.
        /// </summary>
        string Description { get; }
        string FileExtension { get; }
        /// <summary>
        /// UseFullyQualifiedTypes selects whether type names are written fully qualified.
        /// </summary>
        string Serialize(SqlCommand Command, string CommandName, bool UseFullyQualifiedTypes);
    }
}
