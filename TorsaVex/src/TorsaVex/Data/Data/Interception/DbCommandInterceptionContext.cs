namespace TorsaVex.Data.Data.Interception
{
    /// <summary>
    /// 命令拦截上下文
    /// </summary>
    /// <typeparam name="TResult">命令的结果类型</typeparam>
    public class DbCommandInterceptionContext<TResult>
    {
        /// <summary>
        /// 获取或设置命令的执行结果
        /// </summary>
        public TResult Result { get; set; }
    }
}
