using System;

namespace TorsaVex.Data
{
    /// <summary>
    /// 关系类
    /// </summary>
    [Serializable]
    public class TableRelation
    {
        /// <summary>
        /// 获取或设置数据源
        /// </summary>
        public ISourceTable DataSource { get; set; }

        /// <summary>
        /// 获取或设置父表名
        /// </summary>
        public string ParentName { get; set; }

        /// <summary>
        /// 获取或设置关联表名
        /// </summary>
        public string ChildName { get; set; }

        /// <summary>
        /// Leaves DataSource, ParentName and ChildName null until they are assigned through the
        /// properties.
        /// </summary>
        public TableRelation()
        {
        }

        /// <summary>
        /// 初始化类
        /// </summary>
        /// <param name="source">数据源</param>
        /// <param name="relationName">关系名</param>
        public TableRelation(ISourceTable source, string relationName)
            : this(source, relationName, relationName)
        {
        }

        /// <summary>
        /// 初始化类
        /// </summary>
        /// <param name="source">数据源</param>
        /// <param name="parentName">父表名</param>
        /// <param name="childName">字表名</param>
        public TableRelation(ISourceTable source, string parentName, string childName)
        {
            // Values are stored as given with no null or empty checks. When built through the
            // two-argument constructor, ParentName and ChildName hold the same relation name.
            this.DataSource = source;
            this.ParentName = parentName;
            this.ChildName = childName;
        }
    }
}
