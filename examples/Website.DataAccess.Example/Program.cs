/*
 * Creates a demo table if it is absent and adds one row from a literal and one through an @name
 * parameter. It then reads the table back three ways: a count from ExecuteScalar, a DataSet from
 * ExecuteDataSet and a MySqlDataReader from ExecuteReader.
 */
using System;
using System.Data;
using MySql.Data.MySqlClient;

namespace Website.Data.Example
{
    internal static class Program
    {
        private static void Main()
        {
            DataAccess.ExecuteNonQuery(CommandType.Text, "CREATE TABLE IF NOT EXISTS example_item (id INT AUTO_INCREMENT PRIMARY KEY, name VARCHAR(50) NOT NULL)");
            DataAccess.ExecuteNonQuery(CommandType.Text, "INSERT INTO example_item (name) VALUES ('first')");
            // The parameter name must match the @name placeholder in the SQL text of the next
            // call.
            MySqlParameter[] oParams = { new MySqlParameter("@name", "second") };
            DataAccess.ExecuteNonQuery(CommandType.Text, "INSERT INTO example_item (name) VALUES (@name)", oParams);

            // The table is never emptied, so the count grows by two on each run: 2 after the first
            // run, 4 after the second.
            Console.WriteLine("Rows: " + DataAccess.ExecuteScalar(CommandType.Text, "SELECT COUNT(*) FROM example_item"));
            DataSet ds = DataAccess.ExecuteDataSet(CommandType.Text, "SELECT id, name FROM example_item ORDER BY id");
            foreach (DataRow oRow in ds.Tables[0].Rows)
            {
                Console.WriteLine("DataSet: " + oRow["id"] + " " + oRow["name"]);
            }

            MySqlDataReader oReader = DataAccess.ExecuteReader(CommandType.Text, "SELECT id, name FROM example_item ORDER BY id");
            while (oReader.Read())
            {
                Console.WriteLine("Reader: " + oReader["id"] + " " + oReader["name"]);
            }
            // The reader is handed to the caller open, so the caller has to close it here.
            oReader.Close();
        }
    }
}
