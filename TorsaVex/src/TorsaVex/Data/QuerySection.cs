/*
 * Holds query text and its positional values against a provider and runs them into a DataTable,
 * either whole or one page at a time. Each run builds a new command from the stored text.
 */
using System.Data;

namespace TorsaVex.Data
{
    /// <summary>
    /// 查询节
    /// </summary>
    /// <typeparam name="T">查询的实体类型</typeparam>
    public class QuerySection<T>
    {
        private DbProvider dbProvider;
        private string queryString;
        private object[] values;

        /// <summary>
        /// 初始化查询
        /// </summary>
        /// <param name="dbProvider">数据库提供者</param>
        /// <param name="queryString">查询语句，{0}、{1}……为参数</param>
        /// <param name="values">参数值</param>
        public QuerySection(DbProvider dbProvider, string queryString, params object[] values)
        {
            this.dbProvider = dbProvider;
            this.queryString = queryString;
            this.values = values;
        }

        /// <summary>
        /// 在查询末尾追加SQL
        /// </summary>
        /// <param name="sql">追加的SQL</param>
        public QuerySection<T> End(string sql)
        {
            // Changes this instance and returns it for chaining, so the appended text is part of
            // every later run.
            this.queryString += " " + sql;
            return this;
        }

        /// <summary>
        /// 执行查询，返回数据表
        /// </summary>
        public DataTable ToTable()
        {
            return this.dbProvider.ExecuteDataTable(this.dbProvider.CreateSqlCommand(this.queryString, this.values));
        }

        /// <summary>
        /// 执行分页查询，返回数据表；本查询不变，可再次分页
        /// </summary>
        /// <param name="itemCount">每页条数</param>
        /// <param name="skipCount">跳过条数</param>
        public DataTable ToTable(int itemCount, int skipCount)
        {
            // Paging works on a copy, so any change CreatePageQuery makes to the text leaves this
            // section reusable. The values array is shared by reference, not copied.
            var query = new QuerySection<T>(this.dbProvider, this.queryString, this.values);
            return this.dbProvider.CreatePageQuery(query, itemCount, skipCount).ToTable();
        }
    }
}
