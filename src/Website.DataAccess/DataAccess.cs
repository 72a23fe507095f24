/*
 * Runs MySQL commands for callers through static helpers, with connection details read from the
 * application's configuration entry "MySqlConnectionString". Every public method builds a fresh,
 * unopened connection through GetMysqlConnection, configures a command with the given type and
 * text, and optionally copies a parameter array into it. Dataset and scalar/non-query calls
 * release the connection before returning. Reader calls hand the open connection to the returned
 * reader, so the caller must close that reader.
 */
using System;
using System.Configuration;
using System.Data;
using MySql.Data.MySqlClient;

namespace Website.Data
{
    public sealed class DataAccess
    {
        /// <summary>
        /// The private constructor stops instances from being created, so members are reached only
        /// through the class name.
        /// </summary>
        private DataAccess()
        {
        }

        /// <summary>
        /// If the configuration has no entry with this name, the indexer yields null and reading
        /// ConnectionString throws, which is rethrown to the caller.
        /// </summary>
        private static string GetConnectionString()
        {
            try
            {
                string ConnectionString = ConfigurationManager.ConnectionStrings["MySqlConnectionString"].ConnectionString.ToString();
                return ConnectionString;
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Each call returns a new connection object that is not yet open; callers own it and are
        /// responsible for opening and closing it.
        /// </summary>
        private static MySqlConnection GetMysqlConnection()
        {
            try
            {
                string ConnectionString = GetConnectionString();
                MySqlConnection oMySqlConnection = new MySqlConnection(ConnectionString);
                return oMySqlConnection;
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Fill opens the closed connection itself and closes it again when done, so no explicit
        /// Open or Close appears here; each result set from the command becomes one table in the
        /// returned DataSet.
        /// </summary>
        public static DataSet ExecuteDataSet(CommandType cmdType, string CommandText)
        {
            try
            {
                DataSet ds = new DataSet();
                MySqlDataAdapter da = new MySqlDataAdapter();
                MySqlCommand sqlCommand = new MySqlCommand();
                sqlCommand.Connection = GetMysqlConnection();
                sqlCommand.CommandType = cmdType;
                sqlCommand.CommandText = CommandText;
                da.SelectCommand = sqlCommand;
                da.Fill(ds);
                return ds;
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// A null parameter array throws when its Length is read, while an empty array simply adds
        /// no parameters.
        /// </summary>
        public static DataSet ExecuteDataSet(CommandType cmdType, string CommandText, MySqlParameter[] mysqlParams)
        {
            try
            {
                DataSet ds = new DataSet();
                MySqlDataAdapter da = new MySqlDataAdapter();
                MySqlCommand sqlCommand = new MySqlCommand();
                sqlCommand.Connection = GetMysqlConnection();
                sqlCommand.CommandType = cmdType;
                sqlCommand.CommandText = CommandText;

                for (int i = 0; i < mysqlParams.Length; i++)
                {
                    sqlCommand.Parameters.Add(mysqlParams[i]);
                }

                da.SelectCommand = sqlCommand;
                da.Fill(ds);
                return ds;
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Returns the first column of the first row, null when the query returns no rows, and
        /// DBNull when that column holds a database null.
        /// </summary>
        public static Object ExecuteScalar(CommandType cmdType, string CommandText)
        {
            MySqlConnection oMysqlConnection = GetMysqlConnection();
            try
            {
                Object aResult;
                MySqlCommand oMysqlCommand = new MySqlCommand();
                oMysqlCommand.Connection = oMysqlConnection;
                oMysqlCommand.CommandType = cmdType;
                oMysqlCommand.CommandText = CommandText;
                oMysqlConnection.Open();
                aResult = oMysqlCommand.ExecuteScalar();
                return aResult;
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                // Runs on success and on failure alike, so the connection is released even when
                // the command throws.
                oMysqlConnection.Close();
            }
        }

        /// <summary>
        /// Same flow as the overload without parameters; the parameters are attached before the
        /// connection opens.
        /// </summary>
        public static Object ExecuteScalar(CommandType cmdType, string CommandText, MySqlParameter[] mysqlParams)
        {
            MySqlConnection oMysqlConnection = GetMysqlConnection();
            try
            {
                Object aResult;
                MySqlCommand oMysqlCommand = new MySqlCommand();
                oMysqlCommand.Connection = oMysqlConnection;
                oMysqlCommand.CommandType = cmdType;
                oMysqlCommand.CommandText = CommandText;

                for (int i = 0; i < mysqlParams.Length; i++)
                {
                    oMysqlCommand.Parameters.Add(mysqlParams[i]);
                }

                oMysqlConnection.Open();

                aResult = oMysqlCommand.ExecuteScalar();
                return aResult;
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                oMysqlConnection.Close();
            }
        }

        /// <summary>
        /// Returns the number of rows affected as reported by the provider.
        /// </summary>
        public static int ExecuteNonQuery(CommandType cmdType, string CommandText)
        {
            MySqlConnection oMysqlConnection = GetMysqlConnection();
            try
            {
                int iResult;
                MySqlCommand oMysqlCommand = new MySqlCommand();
                oMysqlCommand.Connection = oMysqlConnection;
                oMysqlCommand.CommandType = cmdType;
                oMysqlCommand.CommandText = CommandText;
                oMysqlConnection.Open();
                 // The transaction is started only after Open, because BeginTransaction needs an
                 // open connection.
                 var Transaction = oMysqlConnection.BeginTransaction();
                iResult = oMysqlCommand.ExecuteNonQuery();
                // Commit is reached only when ExecuteNonQuery returns without throwing; otherwise
                // the finally block closes the connection with the transaction never committed.
                Transaction.Commit();
                return iResult;
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                oMysqlConnection.Close();
            }
        }

        /// <summary>
        /// Same open, transaction and commit order as the overload above, with parameters added to
        /// the command before the connection opens.
        /// </summary>
        public static int ExecuteNonQuery(CommandType cmdType, string CommandText, MySqlParameter[] mysqlParams)
        {
            MySqlConnection oMysqlConnection = GetMysqlConnection();
            try
            {
                int iResult;
                MySqlCommand oMysqlCommand = new MySqlCommand();
                oMysqlCommand.Connection = oMysqlConnection;
                oMysqlCommand.CommandType = cmdType;
                oMysqlCommand.CommandText = CommandText;

                for (int i = 0; i < mysqlParams.Length; i++)
                {
                    oMysqlCommand.Parameters.Add(mysqlParams[i]);
                }

                oMysqlConnection.Open();
                var Transaction = oMysqlConnection.BeginTransaction();
                iResult = oMysqlCommand.ExecuteNonQuery();
                Transaction.Commit();
                return iResult;
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                oMysqlConnection.Close();
            }
        }

        /// <summary>
        /// There is no finally block here, because closing the connection before returning would
        /// leave the reader unusable.
        /// </summary>
        public static MySqlDataReader ExecuteReader(CommandType cmdType, string CommandText)
        {
            MySqlConnection oMysqlConnection = GetMysqlConnection();
            try
            {
                MySqlDataReader oMysqlDataReader;
                MySqlCommand oMysqlCommand = new MySqlCommand();
                oMysqlCommand.Connection = oMysqlConnection;
                oMysqlCommand.CommandType = cmdType;
                oMysqlCommand.CommandText = CommandText;
                oMysqlConnection.Open();
                // CloseConnection ties the connection's lifetime to the reader: closing or
                // disposing the reader closes the connection, so the caller must always do so.
                oMysqlDataReader = oMysqlCommand.ExecuteReader(CommandBehavior.CloseConnection);
                return oMysqlDataReader;
            }
            catch (Exception ex)
            {
                // When opening or executing fails, no reader exists to own the connection, so it
                // is closed here before rethrowing.
                oMysqlConnection.Close();
                throw (ex);
            }
        }

        /// <summary>
        /// Parameters are attached before Open; after that, the reader owns the connection exactly
        /// as in the overload without parameters.
        /// </summary>
        public static MySqlDataReader ExecuteReader(CommandType cmdType, string CommandText, MySqlParameter[] mysqlParams)
        {
            MySqlConnection oMysqlConnection = GetMysqlConnection();
            try
            {
                MySqlDataReader oMysqlDataReader;
                MySqlCommand oMysqlCommand = new MySqlCommand();
                oMysqlCommand.Connection = oMysqlConnection;
                oMysqlCommand.CommandType = cmdType;
                oMysqlCommand.CommandText = CommandText;

                for (int i = 0; i < mysqlParams.Length; i++)
                {
                    oMysqlCommand.Parameters.Add(mysqlParams[i]);
                }

                oMysqlConnection.Open();
                oMysqlDataReader = oMysqlCommand.ExecuteReader(CommandBehavior.CloseConnection);
                return oMysqlDataReader;
            }
            catch (Exception ex)
            {
                // Reached if a parameter add, the open or the execute fails; the connection is
                // closed because no reader will ever close it.
                oMysqlConnection.Close();
                throw (ex);
            }
        }
    }
}
