/*
 * Gives tests a PostgreSQL provider from TORSAVEX_PG and fails fast with a clear message when that
 * variable is empty or missing.
 */
using System;
using TorsaVex.Data.PostgreSQL;

namespace TorsaVex.Tests
{
    /// <summary>
    /// 连接到 with-postgres.sh 启动的服务器
    /// </summary>
    public static class Db
    {
        public static PostgreSQLProvider Provider()
        {
            string connectionString = Environment.GetEnvironmentVariable("TORSAVEX_PG");
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new InvalidOperationException("TORSAVEX_PG is not set: run the tests through with-postgres.sh");
            }
            return new PostgreSQLProvider(connectionString);
        }
    }
}
