/*
 * Runs the PostgreSQL provider against a live server to check parameter values, connection
 * closing, identities returned by Insert, and paging. SequenceProvider switches Insert to its
 * sequence path, so both identity paths are covered. Each test creates the tables it uses.
 */
using System;
using System.Data;
using System.Linq;
using TorsaVex.Data;
using TorsaVex.Data.PostgreSQL;
using Xunit;

namespace TorsaVex.Tests
{
    [Collection("DbInterception")]
    public class ProviderTests
    {
        [Fact]
        public void ParametersGoOutRetypedAndOwnConnectionsClose()
        {
            var db = Db.Provider();
            db.ExecuteNonQuery(db.CreateSqlCommand("create table params (id char(36), kind int, note varchar(20))"));
            var id = Guid.NewGuid();
            // A Guid, an enum and a null go in as parameter values, one per column.
            var insert = db.CreateSqlCommand("insert into params values ({0}, {1}, {2})", id, DayOfWeek.Friday, null);
            Assert.Equal(1, db.ExecuteNonQuery(insert));
            // Execute opened this connection, so it is closed afterwards even though the command
            // keeps a reference to it.
            Assert.Equal(ConnectionState.Closed, insert.Connection.State);

            DataRow row = db.ExecuteDataTable(db.CreateSqlCommand("select id, kind, note from params")).Rows[0];
            // The Guid is expected back as its 36-character text, which fills char(36) without
            // padding.
            Assert.Equal(id.ToString(), row["id"]);
            // DayOfWeek.Friday has the underlying value 5.
            Assert.Equal(5, row["kind"]);
            Assert.Equal(DBNull.Value, row["note"]);

            Assert.Equal(5, db.ExecuteScalar(db.CreateSqlCommand("select kind from params where id = {0}", id)));
            var select = db.CreateSqlCommand("select note from params where kind = {0}", DayOfWeek.Friday);
            using (IDataReader reader = db.ExecuteReader(select))
            {
                // While the reader is open, its connection stays open.
                Assert.Equal(ConnectionState.Open, select.Connection.State);
                Assert.True(reader.Read());
                Assert.True(reader.IsDBNull(0));
            }
            // Closing the reader closed the connection through CommandBehavior.CloseConnection.
            Assert.Equal(ConnectionState.Closed, select.Connection.State);
        }

        [Fact]
        public void InsertReturnsEachNewSerialId()
        {
            var db = Db.Provider();
            db.ExecuteNonQuery(db.CreateSqlCommand("create table item (id serial primary key, name varchar(20), qty int)"));
            string[] fields = { "name", "qty" };
            // The serial column gives 1, 2 and 3 in turn, and each identity comes back as a long.
            Assert.Equal(1L, db.Insert("item", "id", "item_id_seq", fields, new object[] { "a", 10 }));
            Assert.Equal(2L, db.Insert("item", "id", "item_id_seq", fields, new object[] { "b", 20 }));
            // A null value stores SQL NULL in qty.
            Assert.Equal(3L, db.Insert("item", "id", "item_id_seq", fields, new object[] { "c", null }));

            DataTable table = db.ExecuteDataTable(db.CreateSqlCommand("select id, name, qty from item order by id"));
            Assert.Equal(new object[] { 1, "a", 10, 2, "b", 20, 3, "c", DBNull.Value },
                table.Rows.Cast<DataRow>().SelectMany(row => row.ItemArray));

            db.ExecuteNonQuery(db.CreateSqlCommand("create sequence code_seq start 7"));
            db.ExecuteNonQuery(db.CreateSqlCommand("create table code (id bigint primary key, name varchar(20))"));
            var bySequence = new SequenceProvider(Environment.GetEnvironmentVariable("TORSAVEX_PG"));
            // With UseAutoIncrement false, Insert adds id with the value formatted from code_seq,
            // and the sequence starts at 7, so the first row gets 7.
            Assert.Equal(7L, bySequence.Insert("code", "id", "code_seq", new[] { "name" }, new object[] { "x" }));
            Assert.Equal(7L, db.ExecuteScalar(db.CreateSqlCommand("select id from code where name = {0}", "x")));
        }

        /// <summary>
        /// 不自动增长、由序列取标识的提供程序
        /// </summary>
        private class SequenceProvider : PostgreSQLProvider
        {
            public SequenceProvider(string connectionString)
                : base(connectionString)
            {
            }

            /// <summary>
            /// Switches Insert to the path that fills the identity from a sequence.
            /// </summary>
            protected override bool UseAutoIncrement
            {
                get { return false; }
            }
        }

        [Fact]
        public void PagesLimitAndSkipAndLeaveTheSectionReusable()
        {
            var db = Db.Provider();
            db.ExecuteNonQuery(db.CreateSqlCommand("create table paged (id int)"));
            db.ExecuteNonQuery(db.CreateSqlCommand("insert into paged select generate_series(1, 5)"));
            var query = new QuerySection<object>(db, "select id from paged where id > {0} order by id", 0);

            // With five rows, taking two and skipping none gives 1 and 2, and skipping two gives 3
            // and 4.
            Assert.Equal(new object[] { 1, 2 }, query.ToTable(2, 0).Rows.Cast<DataRow>().Select(row => row[0]));
            Assert.Equal(new object[] { 3, 4 }, query.ToTable(2, 2).Rows.Cast<DataRow>().Select(row => row[0]));
            // The unpaged run still returns all five rows, so paging left the section unchanged.
            Assert.Equal(5, query.ToTable().Rows.Count);
        }
    }
}
