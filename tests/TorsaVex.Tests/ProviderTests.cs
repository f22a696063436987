using System;
using System.Data;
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
            var insert = db.CreateSqlCommand("insert into params values ({0}, {1}, {2})", id, DayOfWeek.Friday, null);
            Assert.Equal(1, db.ExecuteNonQuery(insert));
            Assert.Equal(ConnectionState.Closed, insert.Connection.State);

            DataRow row = db.ExecuteDataTable(db.CreateSqlCommand("select id, kind, note from params")).Rows[0];
            Assert.Equal(id.ToString(), row["id"]);
            Assert.Equal(5, row["kind"]);
            Assert.Equal(DBNull.Value, row["note"]);

            Assert.Equal(5, db.ExecuteScalar(db.CreateSqlCommand("select kind from params where id = {0}", id)));
            var select = db.CreateSqlCommand("select note from params where kind = {0}", DayOfWeek.Friday);
            using (IDataReader reader = db.ExecuteReader(select))
            {
                Assert.Equal(ConnectionState.Open, select.Connection.State);
                Assert.True(reader.Read());
                Assert.True(reader.IsDBNull(0));
            }
            Assert.Equal(ConnectionState.Closed, select.Connection.State);
        }
    }
}
