namespace TorsaVex.Data
{
    /// <summary>
    /// 数据源表
    /// </summary>
    public interface ISourceTable
    {
    }
}
