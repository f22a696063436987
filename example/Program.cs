/*
 * Runs a small demonstration against PostgreSQL using the connection string from TORSAVEX_PG. A
 * printing interceptor echoes each command's text and result. The program creates a fruit table,
 * inserts four rows printing each new id, sets one price to null, prints the second page of two
 * rows and a count, and then drops the table.
 */
using System;
using System.Data;
using TorsaVex.Data;
using TorsaVex.Data.Data.Interception;
using TorsaVex.Data.PostgreSQL;

namespace Example
{
    /// <summary>
    /// 打印每条命令及其结果的拦截器
    /// </summary>
    class PrintingInterceptor : IDbCommandInterceptor
    {
        public void NonQueryExecuting(IDbCommand command, DbCommandInterceptionContext<int> context) { Before(command); }
        public void NonQueryExecuted(IDbCommand command, DbCommandInterceptionContext<int> context) { After(context.Result + " rows affected"); }
        public void ReaderExecuting(IDbCommand command, DbCommandInterceptionContext<IDataReader> context) { Before(command); }
        public void ReaderExecuted(IDbCommand command, DbCommandInterceptionContext<IDataReader> context) { After("a reader"); }
        public void ScalarExecuting(IDbCommand command, DbCommandInterceptionContext<object> context) { Before(command); }
        public void ScalarExecuted(IDbCommand command, DbCommandInterceptionContext<object> context) { After(context.Result); }
        public void DataExecuting(IDbCommand command, DbCommandInterceptionContext<object> context) { Before(command); }
        /// <summary>
        /// The data hooks carry an object context, so the result is cast to DataTable to count its
        /// rows.
        /// </summary>
        public void DataExecuted(IDbCommand command, DbCommandInterceptionContext<object> context) { After(((DataTable)context.Result).Rows.Count + " rows"); }

        static void Before(IDbCommand command) { Console.WriteLine("> " + command.CommandText); }
        static void After(object result) { Console.WriteLine("  = " + result); }
    }

    class Program
    {
        static void Main()
        {
            var db = new PostgreSQLProvider(Environment.GetEnvironmentVariable("TORSAVEX_PG"));
            // Registered before any command runs, so every call below is printed.
            DbInterception.Add(new PrintingInterceptor());

            db.ExecuteNonQuery(db.CreateSqlCommand("create table fruit (id serial primary key, name varchar(20), price int)"));
            string[] fields = { "name", "price" };
            foreach (var fruit in new[] { ("apple", 3), ("pear", 4), ("plum", 2), ("fig", 6) })
            {
                Console.WriteLine("new id: " + db.Insert("fruit", "id", "fruit_id_seq", fields, new object[] { fruit.Item1, fruit.Item2 }));
            }
            // Passing null as {0} binds a null parameter, so plum's price becomes SQL NULL.
            db.ExecuteNonQuery(db.CreateSqlCommand("update fruit set price = {0} where name = {1}", null, "plum"));

            Console.WriteLine("page 2 of 2 rows:");
            // On the fresh table the serial ids are 1 to 4 in insert order, so ToTable(2, 2) skips
            // apple and pear and returns plum (id 3) and fig (id 4).
            foreach (DataRow row in new QuerySection<object>(db, "select id, name, price from fruit order by id").ToTable(2, 2).Rows)
            {
                // Plum's null price comes back as DBNull.Value and prints as "null".
                Console.WriteLine("  {0} {1} {2}", row["id"], row["name"], row["price"] == DBNull.Value ? "null" : row["price"]);
            }
            // Plum's price is null, so three of the four rows are counted.
            Console.WriteLine("count: " + db.ExecuteScalar(db.CreateSqlCommand("select count(*) from fruit where price is not null")));
            db.ExecuteNonQuery(db.CreateSqlCommand("drop table fruit"));
        }
    }
}
