/*
 * Tests the global interceptor registry and the hook calls the provider makes.
 * RecordingInterceptor logs each hook's name and the Result it saw, in call order. One test checks
 * the null checks, duplicates, removal and snapshot copies of the registry. The other runs each
 * command kind against the database and compares the logged sequence.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TorsaVex.Data.Data.Interception;
using Xunit;

namespace TorsaVex.Tests
{
    /// <summary>
    /// 记录每次调用的拦截器
    /// </summary>
    public class RecordingInterceptor : IDbCommandInterceptor
    {
        /// <summary>
        /// 按调用顺序记录的钩子名与当时的结果
        /// </summary>
        public List<(string Hook, object Result)> Calls = new List<(string, object)>();

        public void NonQueryExecuting(IDbCommand command, DbCommandInterceptionContext<int> context) { Calls.Add(("NonQueryExecuting", context.Result)); }
        public void NonQueryExecuted(IDbCommand command, DbCommandInterceptionContext<int> context) { Calls.Add(("NonQueryExecuted", context.Result)); }
        public void ReaderExecuting(IDbCommand command, DbCommandInterceptionContext<IDataReader> context) { Calls.Add(("ReaderExecuting", context.Result)); }
        public void ReaderExecuted(IDbCommand command, DbCommandInterceptionContext<IDataReader> context) { Calls.Add(("ReaderExecuted", context.Result)); }
        public void ScalarExecuting(IDbCommand command, DbCommandInterceptionContext<object> context) { Calls.Add(("ScalarExecuting", context.Result)); }
        public void ScalarExecuted(IDbCommand command, DbCommandInterceptionContext<object> context) { Calls.Add(("ScalarExecuted", context.Result)); }
        public void DataExecuting(IDbCommand command, DbCommandInterceptionContext<object> context) { Calls.Add(("DataExecuting", context.Result)); }
        public void DataExecuted(IDbCommand command, DbCommandInterceptionContext<object> context) { Calls.Add(("DataExecuted", context.Result)); }
    }

    /// <summary>
    /// The registry is global, and sharing a collection with ProviderTests keeps xUnit from running
    /// these classes in parallel, where one test's interceptor would record the other's commands.
    /// </summary>
    [Collection("DbInterception")]
    public class InterceptionTests
    {
        [Fact]
        public void RegistryRefusesNullListsDuplicatesAndHandsOutSnapshots()
        {
            Assert.Throws<ArgumentNullException>(() => DbInterception.Add(null));
            Assert.Throws<ArgumentNullException>(() => DbInterception.Remove(null));

            var interceptor = new RecordingInterceptor();
            DbInterception.Add(interceptor);
            // The same instance added twice is kept twice.
            DbInterception.Add(interceptor);
            var snapshot = DbInterception.GetInterceptors();
            Assert.Equal(new IDbCommandInterceptor[] { interceptor, interceptor }, snapshot);

            // Remove drops one occurrence, leaving the other.
            DbInterception.Remove(interceptor);
            Assert.Equal(new IDbCommandInterceptor[] { interceptor }, DbInterception.GetInterceptors());

            var other = new RecordingInterceptor();
            DbInterception.Add(other);
            // The array taken earlier still has both entries after Remove and Add, so
            // GetInterceptors returns a copy rather than the live list.
            Assert.Equal(2, snapshot.Length);
            Assert.Same(interceptor, snapshot[1]);

            DbInterception.Remove(interceptor);
            DbInterception.Remove(other);
            // Ends with the registry empty, which later tests in the collection rely on.
            Assert.Empty(DbInterception.GetInterceptors());
        }

        [Fact]
        public void InterceptorSeesEachCommandKindBeforeAndAfterWithItsResult()
        {
            var db = Db.Provider();
            db.ExecuteNonQuery(db.CreateSqlCommand("create table intercepted (n int)"));
            var interceptor = new RecordingInterceptor();
            DbInterception.Add(interceptor);
            try
            {
                // Two values fill two parameters, so two rows are inserted and 2 is returned.
                int count = db.ExecuteNonQuery(db.CreateSqlCommand("insert into intercepted values ({0}), ({1})", 1, 2));
                object sum = db.ExecuteScalar(db.CreateSqlCommand("select sum(n) from intercepted"));
                DataTable table = db.ExecuteDataTable(db.CreateSqlCommand("select n from intercepted"));
                IDataReader reader = db.ExecuteReader(db.CreateSqlCommand("select n from intercepted"));
                // The command had no connection, so disposing the reader also closes the
                // connection Execute opened.
                reader.Dispose();

                Assert.Equal(2, count);
                // Each before hook sees the default result (0 for the int context, null for the
                // others), and each after hook sees the actual result, including the same reader
                // instance.
                Assert.Equal(new (string, object)[]
                {
                    ("NonQueryExecuting", 0), ("NonQueryExecuted", 2),
                    ("ScalarExecuting", null), ("ScalarExecuted", sum),
                    ("DataExecuting", null), ("DataExecuted", table),
                    ("ReaderExecuting", null), ("ReaderExecuted", reader),
                }, interceptor.Calls);
            }
            finally
            {
                DbInterception.Remove(interceptor);
            }

            db.ExecuteNonQuery(db.CreateSqlCommand("delete from intercepted"));
            // After removal the delete is not recorded, so the count stays at eight.
            Assert.Equal(8, interceptor.Calls.Count);
        }
    }
}
