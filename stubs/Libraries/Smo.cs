// Plain stand-in for SQL Server Management Objects: SQL Server cannot run on these machines and SMO
// does not run on Mono. ExecuteNonQuery splits the script into its GO batches and touches no
// database.
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;

namespace Microsoft.SqlServer.Management.Common
{
    public class ServerConnection
    {
        public ServerConnection(SqlConnection sqlConnection)
        {
        }

        /// <summary>Returns the number of batches, the script being split on lines holding only GO.</summary>
        public int ExecuteNonQuery(string sqlCommand)
        {
            return Regex.Split(sqlCommand, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase)
                .Count(batch => !string.IsNullOrWhiteSpace(batch));
        }
    }
}

namespace Microsoft.SqlServer.Management.Smo
{
    using Microsoft.SqlServer.Management.Common;

    public class Server
    {
        public Server(ServerConnection serverConnection)
        {
            ConnectionContext = serverConnection;
        }

        public ServerConnection ConnectionContext { get; }
    }
}
