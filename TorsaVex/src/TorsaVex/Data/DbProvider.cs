/*
 * Builds parameterized commands, runs them with connection handling and interceptor hooks, and
 * inserts rows returning their new identity, leaving dialect details to subclasses.
 * CreateSqlCommand turns {0}, {1}… placeholders into named parameters made by CreateParameter.
 * Each public Execute method hands its own run delegate and hook pair to the private Execute. That
 * method opens a connection when the command has none, calls PrepareCommand, and runs every
 * registered interceptor's before hook, then the command, then every after hook. Insert composes
 * its SQL from Quote, FormatIdentityName and RowAutoID, and SupportBatch decides between one
 * batched command and two commands on one connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using TorsaVex.Data.Data.Interception;

namespace TorsaVex.Data
{
    /// <summary>
    /// 数据库提供者
    /// </summary>
    public abstract class DbProvider
    {
        /// <summary>
        /// Set only by the constructor; the three tokens shape every quoted name and parameter name
        /// this class emits.
        /// </summary>
        private string connectionString;
        private DbProviderFactory dbFactory;
        private char leftToken;
        private char rightToken;
        private char paramPrefixToken;

        /// <summary>
        /// 初始化提供者
        /// </summary>
        /// <param name="connectionString">连接字符串</param>
        /// <param name="dbFactory">数据库工厂</param>
        /// <param name="leftToken">名称左引号</param>
        /// <param name="rightToken">名称右引号</param>
        /// <param name="paramPrefixToken">参数前缀</param>
        protected DbProvider(string connectionString, DbProviderFactory dbFactory, char leftToken, char rightToken, char paramPrefixToken)
        {
            this.connectionString = connectionString;
            this.dbFactory = dbFactory;
            this.leftToken = leftToken;
            this.rightToken = rightToken;
            this.paramPrefixToken = paramPrefixToken;
        }

        /// <summary>
        /// 创建带参数的命令
        /// </summary>
        /// <param name="sql">SQL语句，{0}、{1}……依次替换为参数</param>
        /// <param name="values">参数值</param>
        public DbCommand CreateSqlCommand(string sql, params object[] values)
        {
            DbCommand cmd = this.dbFactory.CreateCommand();
            // Placeholders are replaced one index at a time: with a '@' prefix and two values, "id
            // = {0} or id = {1}" becomes "id = @p0 or id = @p1", with parameters added in that
            // order. "{1}" is not a substring of "{10}", so ten or more values still map
            // correctly. A placeholder with no value stays in the text, and a value with no
            // placeholder still gets a parameter.
            for (int index = 0; index < values.Length; index++)
            {
                string parameterName = this.paramPrefixToken + "p" + index;
                sql = sql.Replace("{" + index + "}", parameterName);
                cmd.Parameters.Add(this.CreateParameter(parameterName, values[index]));
            }
            // The command has no connection yet; Execute supplies one unless the caller sets it
            // first.
            cmd.CommandText = sql;
            return cmd;
        }

        /// <summary>
        /// 执行命令，返回受影响的行数
        /// </summary>
        /// <param name="cmd">命令</param>
        public int ExecuteNonQuery(DbCommand cmd)
        {
            // The behavior argument is ignored here; for non-readers the connection is closed in
            // Execute's finally block.
            return this.Execute(cmd, (command, behavior) => command.ExecuteNonQuery(),
                (interceptor, command, context) => interceptor.NonQueryExecuting(command, context),
                (interceptor, command, context) => interceptor.NonQueryExecuted(command, context));
        }

        /// <summary>
        /// 执行命令，返回读取器；命令自带连接时，连接随读取器关闭而关闭
        /// </summary>
        /// <param name="cmd">命令</param>
        public IDataReader ExecuteReader(DbCommand cmd)
        {
            // The behavior is passed through, so a reader on a connection Execute opened gets
            // CommandBehavior.CloseConnection and closes that connection when the reader is
            // closed.
            return this.Execute<IDataReader>(cmd, (command, behavior) => command.ExecuteReader(behavior),
                (interceptor, command, context) => interceptor.ReaderExecuting(command, context),
                (interceptor, command, context) => interceptor.ReaderExecuted(command, context));
        }

        /// <summary>
        /// 执行命令，返回第一行第一列
        /// </summary>
        /// <param name="cmd">命令</param>
        public object ExecuteScalar(DbCommand cmd)
        {
            return this.Execute(cmd, (command, behavior) => command.ExecuteScalar(),
                (interceptor, command, context) => interceptor.ScalarExecuting(command, context),
                (interceptor, command, context) => interceptor.ScalarExecuted(command, context));
        }

        /// <summary>
        /// 执行命令，返回数据表
        /// </summary>
        /// <param name="cmd">命令</param>
        public DataTable ExecuteDataTable(DbCommand cmd)
        {
            // Runs as Execute<object> because the data hooks take an object context, and the
            // result is cast back to DataTable. The adapter fills from the command's already open
            // connection, which Execute then closes if it opened it.
            return (DataTable)this.Execute<object>(cmd, (command, behavior) =>
                {
                    DbDataAdapter adapter = this.dbFactory.CreateDataAdapter();
                    adapter.SelectCommand = command;
                    DataTable table = new DataTable();
                    adapter.Fill(table);
                    return table;
                },
                (interceptor, command, context) => interceptor.DataExecuting(command, context),
                (interceptor, command, context) => interceptor.DataExecuted(command, context));
        }

        /// <summary>
        /// 插入一行，返回新行的标识
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <param name="identityField">标识字段</param>
        /// <param name="sequenceName">标识的序列名</param>
        /// <param name="fields">字段</param>
        /// <param name="values">字段的值</param>
        public object Insert(string tableName, string identityField, string sequenceName, string[] fields, object[] values)
        {
            var names = new List<string>();
            var holders = new List<string>();
            // With fields {"name","price"}, the column list is the two quoted names and the value
            // list is {0},{1}, so values bind by position and must line up with fields.
            for (int index = 0; index < fields.Length; index++)
            {
                names.Add(this.Quote(fields[index]));
                holders.Add("{" + index + "}");
            }

            // 不自动增长时由序列取值；自动增长时由数据库填入
            if (!this.UseAutoIncrement)
            {
                names.Add(this.Quote(identityField));
                // The formatted sequence expression goes into the statement as SQL text rather
                // than as a bound value.
                holders.Add(this.FormatIdentityName(sequenceName));
            }

            string sql = string.Format("insert into {0} ({1}) values ({2})", this.Quote(tableName), string.Join(",", names), string.Join(",", holders));
            // RowAutoID receives the sequence name in {0} here, before CreateSqlCommand sees the
            // text.
            string autoIdSql = string.Format(this.RowAutoID, sequenceName);
            if (this.SupportBatch)
            {
                // Both statements run as one command on one connection, and the scalar it yields
                // is returned as the new identity.
                return this.ExecuteScalar(this.CreateSqlCommand(sql + ";" + autoIdSql, values));
            }

            // 不支持批量时在同一连接上读取标识，因为序列的当前值只在本会话中可见
            using (DbConnection connection = this.OpenConnection())
            {
                DbCommand insert = this.CreateSqlCommand(sql, values);
                // Because both commands already have a connection, Execute does not own it and
                // leaves it open between the insert and the select; the using block closes it.
                insert.Connection = connection;
                this.ExecuteNonQuery(insert);
                DbCommand select = this.CreateSqlCommand(autoIdSql);
                select.Connection = connection;
                return this.ExecuteScalar(select);
            }
        }

        /// <summary>
        /// 用名称引号括起名称
        /// </summary>
        /// <param name="name">名称</param>
        private string Quote(string name)
        {
            return this.leftToken + name + this.rightToken;
        }

        /// <summary>
        /// 打开一个新连接
        /// </summary>
        private DbConnection OpenConnection()
        {
            // The caller owns the returned open connection and must close it.
            DbConnection connection = this.dbFactory.CreateConnection();
            connection.ConnectionString = this.connectionString;
            connection.Open();
            return connection;
        }

        /// <summary>
        /// 执行命令：命令没有连接时打开一个并在执行后关闭（读取器则随其关闭），
        /// 执行前后依次调用各拦截器
        /// </summary>
        /// <param name="cmd">命令</param>
        /// <param name="run">执行命令，参数为命令与读取器的行为</param>
        /// <param name="executing">执行前的钩子</param>
        /// <param name="executed">执行后的钩子</param>
        private TResult Execute<TResult>(DbCommand cmd, Func<DbCommand, CommandBehavior, TResult> run,
            Action<IDbCommandInterceptor, DbCommand, DbCommandInterceptionContext<TResult>> executing,
            Action<IDbCommandInterceptor, DbCommand, DbCommandInterceptionContext<TResult>> executed)
        {
            // A connection the caller supplied is left open afterwards; only a connection opened
            // here is closed, either here or by its reader.
            bool ownConnection = cmd.Connection == null;
            if (ownConnection)
            {
                cmd.Connection = this.OpenConnection();
            }

            // One context is shared by all hooks of a call. Before hooks see Result at its default
            // (0 for non-queries, null otherwise), and after hooks see the value run returned.
            var context = new DbCommandInterceptionContext<TResult>();
            try
            {
                // PrepareCommand may return a different command, and that command is the one the
                // hooks see and the one that runs.
                cmd = this.PrepareCommand(cmd);
                // The interceptors are fetched once, so the before and after hooks run over the
                // same list.
                IDbCommandInterceptor[] interceptors = DbInterception.GetInterceptors();
                foreach (IDbCommandInterceptor interceptor in interceptors)
                {
                    executing(interceptor, cmd, context);
                }

                // An exception from run skips the after hooks and reaches finally with Result
                // still at its default.
                context.Result = run(cmd, ownConnection ? CommandBehavior.CloseConnection : CommandBehavior.Default);
                foreach (IDbCommandInterceptor interceptor in interceptors)
                {
                    executed(interceptor, cmd, context);
                }

                return context.Result;
            }
            finally
            {
                // A reader needs its connection open to be read, and CloseConnection closes that
                // connection later. Any other result, and a failure before a reader exists, closes
                // it here.
                if (ownConnection && !(context.Result is IDataReader))
                {
                    cmd.Connection.Close();
                }
            }
        }

        /// <summary>
        /// 是否支持批量执行
        /// </summary>
        protected abstract bool SupportBatch { get; }

        /// <summary>
        /// 是否由数据库自动增长标识
        /// </summary>
        protected abstract bool UseAutoIncrement { get; }

        /// <summary>
        /// 读取新标识的SQL，{0}为序列名
        /// </summary>
        protected abstract string RowAutoID { get; }

        /// <summary>
        /// 格式化标识字段的取值
        /// </summary>
        /// <param name="name">序列名</param>
        protected abstract string FormatIdentityName(string name);

        /// <summary>
        /// 创建参数
        /// </summary>
        /// <param name="parameterName">参数名</param>
        /// <param name="val">参数值</param>
        protected abstract DbParameter CreateParameter(string parameterName, object val);

        /// <summary>
        /// 执行前调整命令
        /// </summary>
        /// <param name="cmd">命令</param>
        protected virtual DbCommand PrepareCommand(DbCommand cmd)
        {
            // By default the command passes through unchanged.
            return cmd;
        }

        /// <summary>
        /// 创建分页查询
        /// </summary>
        /// <param name="query">查询</param>
        /// <param name="itemCount">每页条数</param>
        /// <param name="skipCount">跳过条数</param>
        protected internal abstract QuerySection<T> CreatePageQuery<T>(QuerySection<T> query, int itemCount, int skipCount);
    }
}
