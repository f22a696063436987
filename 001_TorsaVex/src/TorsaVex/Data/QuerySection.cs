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
            this.queryString += " " + sql;
            return this;
        }
    }
}
