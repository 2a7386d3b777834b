// Stand-in for Microsoft.Practices.EnterpriseLibrary.Data: only the members src/ calls.
// The default database is the connection string named by <dataConfiguration defaultDatabase="..."/>
// in web.config; its providerName is resolved through DbProviderFactories (Npgsql here).
using System.Configuration;
using System.Data;
using System.Data.Common;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public class DatabaseSettings : ConfigurationSection
    {
        [ConfigurationProperty("defaultDatabase", IsRequired = true)]
        public string DefaultDatabase
        {
            get { return (string)this["defaultDatabase"]; }
        }
    }

    public class DatabaseProviderFactory
    {
        public Database CreateDefault()
        {
            DatabaseSettings settings = (DatabaseSettings)ConfigurationManager.GetSection("dataConfiguration");
            ConnectionStringSettings connection = ConfigurationManager.ConnectionStrings[settings.DefaultDatabase];
            return new Database(DbProviderFactories.GetFactory(connection.ProviderName), connection.ConnectionString);
        }
    }

    public class Database
    {
        private readonly DbProviderFactory factory;
        private readonly string connectionString;

        internal Database(DbProviderFactory factory, string connectionString)
        {
            this.factory = factory;
            this.connectionString = connectionString;
        }

        /// <summary>
        /// Internal in this stub, while Enterprise Library's GetSqlStringCommand is public and
        /// throws an ArgumentException on a null or empty query; this stub accepts any text.
        /// </summary>
        internal DbCommand GetSqlStringCommand(string sql)
        {
            DbCommand command = factory.CreateCommand();
            command.CommandText = sql;
            return command;
        }

        /// <summary>
        /// Enterprise Library throws an ArgumentException for a null or empty procedure name; this
        /// stub does not check it.
        /// </summary>
        public DbCommand GetStoredProcCommand(string storedProcedureName)
        {
            DbCommand command = GetSqlStringCommand(storedProcedureName);
            command.CommandType = CommandType.StoredProcedure;
            return command;
        }

        public void AddInParameter(DbCommand command, string name, DbType dbType, object value)
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.DbType = dbType;
            parameter.Value = value;
            command.Parameters.Add(parameter);
        }

        public IDataReader ExecuteReader(DbCommand command)
        {
            DbConnection connection = factory.CreateConnection();
            connection.ConnectionString = connectionString;
            connection.Open();
            command.Connection = connection;
            return command.ExecuteReader(CommandBehavior.CloseConnection);
        }

        /// <summary>
        /// Internal in this stub, unlike Enterprise Library's public ExecuteNonQuery.
        /// </summary>
        internal int ExecuteNonQuery(DbCommand command)
        {
            using (DbConnection connection = factory.CreateConnection())
            {
                connection.ConnectionString = connectionString;
                connection.Open();
                command.Connection = connection;
                return command.ExecuteNonQuery();
            }
        }
    }
}
