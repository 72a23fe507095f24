/*
 * Integration tests against a live MySQL server. xUnit creates a new class instance for each test,
 * so the constructor rebuilds test_item and its stored procedure before every test. Most tests
 * seed two rows through InsertTwo and then check one DataAccess method: counts, scalar values,
 * DataSet rows, reader order, connection reuse, and that server errors reach the caller as
 * MySqlException.
 */
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;
using Xunit;

namespace Website.Data.Tests
{
    public class DataAccessTests
    {
        public DataAccessTests()
        {
            // Dropping and recreating the table restarts the auto-increment, so the seeded rows
            // always get ids 1 and 2, which later asserts depend on.
            DataAccess.ExecuteNonQuery(CommandType.Text, "DROP TABLE IF EXISTS test_item; CREATE TABLE test_item (id INT AUTO_INCREMENT PRIMARY KEY, name VARCHAR(50) NOT NULL)");
            // The procedure parameter is named p_name with no @ prefix, and calls at test time
            // must use that same name.
            DataAccess.ExecuteNonQuery(CommandType.Text, "DROP PROCEDURE IF EXISTS test_item_named; CREATE PROCEDURE test_item_named(IN p_name VARCHAR(50)) SELECT id, name FROM test_item WHERE name = p_name");
        }

        /// <summary>
        /// Wraps one parameter in the array form that the parameterised DataAccess overloads take.
        /// </summary>
        private static MySqlParameter[] Params(string name, object value)
        {
            return new MySqlParameter[] { new MySqlParameter(name, value) };
        }

        private static void InsertTwo()
        {
            // ExecuteNonQuery returns the affected row count, which is 1 for each single-row
            // insert.
            Assert.Equal(1, DataAccess.ExecuteNonQuery(CommandType.Text, "INSERT INTO test_item (name) VALUES ('first')"));
            Assert.Equal(1, DataAccess.ExecuteNonQuery(CommandType.Text, "INSERT INTO test_item (name) VALUES (@name)", Params("@name", "second")));
        }

        /// <summary>
        /// Drains the reader into a list, then closes it and asserts that it closed, because
        /// callers pass readers straight in and never close them themselves.
        /// </summary>
        private static List<string> ReadNames(MySqlDataReader oReader)
        {
            List<string> oNames = new List<string>();
            while (oReader.Read())
            {
                oNames.Add(oReader.GetString(0));
            }
            oReader.Close();
            Assert.True(oReader.IsClosed);
            return oNames;
        }

        [Fact]
        public void ExecuteNonQuery_CommitsEachInsert()
        {
            InsertTwo();
            DataSet ds = DataAccess.ExecuteDataSet(CommandType.Text, "SELECT name FROM test_item ORDER BY id");
            Assert.Equal("first", ds.Tables[0].Rows[0]["name"]);
            Assert.Equal("second", ds.Tables[0].Rows[1]["name"]);
        }

        [Fact]
        public void ExecuteScalar_ReturnsCountAndPickedValue()
        {
            InsertTwo();
            // MySQL returns COUNT(*) as a 64-bit integer, so the expected value is 2L; a boxed int
            // 2 would not compare equal.
            Assert.Equal(2L, DataAccess.ExecuteScalar(CommandType.Text, "SELECT COUNT(*) FROM test_item"));
            // Id 2 is always the second insert because the table is recreated for each test.
            Assert.Equal("second", DataAccess.ExecuteScalar(CommandType.Text, "SELECT name FROM test_item WHERE id = @id", Params("@id", 2)));
        }

        [Fact]
        public void ExecuteDataSet_FillsRowsOfQueryAndStoredProcedure()
        {
            InsertTwo();
            DataSet ds = DataAccess.ExecuteDataSet(CommandType.Text, "SELECT id, name FROM test_item ORDER BY id");
            Assert.Equal(2, ds.Tables[0].Rows.Count);
            ds = DataAccess.ExecuteDataSet(CommandType.StoredProcedure, "test_item_named", Params("p_name", "second"));
            Assert.Single(ds.Tables[0].Rows);
            // The id column is INT, so the value comes back as an int and compares equal to 2.
            Assert.Equal(2, ds.Tables[0].Rows[0]["id"]);
        }

        [Fact]
        public void ExecuteReader_ReadsRowsInOrderUntilClosed()
        {
            InsertTwo();
            // Counts the server's current sessions; this is compared before and after the reader
            // calls below.
            const string Connections = "SELECT COUNT(*) FROM information_schema.PROCESSLIST";
            object oBefore = DataAccess.ExecuteScalar(CommandType.Text, Connections);
            Assert.Equal(new[] { "first", "second" }, ReadNames(DataAccess.ExecuteReader(CommandType.Text, "SELECT name FROM test_item ORDER BY id")));
            Assert.Equal(new[] { "second" }, ReadNames(DataAccess.ExecuteReader(CommandType.Text, "SELECT name FROM test_item WHERE id > @id", Params("@id", 1))));
            // The error surfaces from the ExecuteReader call itself, not from a later Read, both
            // with and without parameters.
            Assert.Throws<MySqlException>(() => DataAccess.ExecuteReader(CommandType.StoredProcedure, "missing_procedure"));
            Assert.Throws<MySqlException>(() => DataAccess.ExecuteReader(CommandType.StoredProcedure, "missing_procedure", Params("p_name", "second")));
            // closed and failed readers gave their connections back, so no new one was opened
            Assert.Equal(oBefore, DataAccess.ExecuteScalar(CommandType.Text, Connections));
        }

        [Fact]
        public void EachMethod_PassesServerErrorToCaller()
        {
            // The server rejects a query on a nonexistent table, and each of the four methods
            // should pass that error through.
            const string CommandText = "SELECT * FROM missing_table";
            Assert.Throws<MySqlException>(() => DataAccess.ExecuteDataSet(CommandType.Text, CommandText));
            Assert.Throws<MySqlException>(() => DataAccess.ExecuteScalar(CommandType.Text, CommandText));
            Assert.Throws<MySqlException>(() => DataAccess.ExecuteNonQuery(CommandType.Text, CommandText));
            Assert.Throws<MySqlException>(() => DataAccess.ExecuteReader(CommandType.Text, CommandText));
        }
    }
}
