namespace TorsaVex.Data
{
    /// <summary>
    /// 字段类型
    /// </summary>
    public enum FieldType
    {
        /// <summary>
        /// 所有字段
        /// </summary>
        All = 0,

        /// <summary>
        /// 非主键字段
        /// </summary>
        NotPrimaryKey = 1,

        /// <summary>
        /// 非自动增长型字段
        /// </summary>
        NotIdentity = 2,

        /// <summary>
        /// 主键字段
        /// </summary>
        PrimaryKey = 3,

        /// <summary>
        /// 自动增长型字段
        /// </summary>
        Identity = 4
    }
}
