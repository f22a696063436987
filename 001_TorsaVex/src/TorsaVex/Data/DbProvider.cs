using System.Data.Common;

namespace TorsaVex.Data
{
    /// <summary>
    /// 数据库提供者
    /// </summary>
    public abstract class DbProvider
    {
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
