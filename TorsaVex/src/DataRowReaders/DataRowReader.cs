using System;
using System.Data;
using System.Collections.Generic;
using TorsaVex.Data;

namespace DataRowReaders
{
    /// <summary>
    /// Row读取器
    /// </summary>
    [Serializable]
    internal class DataRowReader : IRowReader
    {
        /// <summary>
        /// Holds the lowercase form of every column name, in table order. It is filled once in the
        /// constructor, so columns added to the table later are not seen by name lookups.
        /// </summary>
        private List<string> columnNames;
        private DataRow row;

        /// <summary>
        /// 初始化RowReader
        /// </summary>
        /// <param name="row"></param>
        public DataRowReader(DataRow row)
        {
            // The row must not be null. Its Table is read right away, so a null row throws here
            // instead of on the first read.
            this.row = row;
            this.columnNames = new List<string>();

            foreach (DataColumn column in row.Table.Columns)
            {
                // Names are stored lowercased so that the Contains checks below, which also
                // lowercase the caller's name, match without regard to case. For example, a column
                // "UserName" is stored as "username" and is found by "USERNAME".
                columnNames.Add(column.ColumnName.ToLower());
            }
        }

        /// <summary>
        /// 返回数据源
        /// </summary>
        public object DataSource
        {
            // Returns the row itself, not a copy, so changes made through it show up in later
            // reads.
            get { return row; }
        }

        #region IRowReader 成员

        /// <summary>
        /// 根据位置判断是否DBNull
        /// </summary>
        /// <param name="index"></param>
        public bool IsDBNull(int index)
        {
            // Reads by position without any range check. An index outside the table's columns
            // throws instead of reporting null.
            return row[index] == DBNull.Value;
        }

        /// <summary>
        /// 根据位置返回对应值
        /// </summary>
        /// <param name="index"></param>
        public object this[int index]
        {
            get { return GetValue(index); }
        }

        /// <summary>
        /// 根据位置返回对应的值
        /// </summary>
        /// <param name="index"></param>
        public object GetValue(int index)
        {
            // Reads by position without the missing-column guard that the name overloads have, so
            // a bad index throws.
            object value = row[index];
            // Database null becomes a plain null, so callers test for one kind of empty value
            // only.
            if (value == DBNull.Value)
                return null;

            return value;
        }

        /// <summary>
        /// 根据位置返回对应值的类型
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="index"></param>
        public TResult GetValue<TResult>(int index)
        {
            // The conversion receives null for a database null. What it returns for a value type
            // such as int is up to ConvertValue.
            return DataUtils.ConvertValue<TResult>(this.GetValue(index));
        }

        /// <summary>
        /// 根据名称返回对应值
        /// </summary>
        /// <param name="field">取值名称</param>
        public object this[string field]
        {
            get { return GetValue(field); }
        }

        /// <summary>
        /// 根据名称判断是否DBNull
        /// </summary>
        /// <param name="field">取值名称</param>
        public bool IsDBNull(string field)
        {
            // A null or empty name counts as a null value rather than an error.
            if (string.IsNullOrEmpty(field)) return true;
            // A name that is not a column of the table counts as null, so callers can probe
            // optional columns without catching exceptions.
            if (!this.columnNames.Contains(field.ToLower())) return true;
            // Runs only after the name is known to exist. The row indexer then resolves it against
            // the table's own columns.
            return row[field] == DBNull.Value;
        }

        /// <summary>
        /// 根据名称返回对应的值
        /// </summary>
        /// <param name="field">取值名称</param>
        public object GetValue(string field)
        {
            // A null or empty name gives null, matching IsDBNull(string), which reports true for
            // the same input.
            if (string.IsNullOrEmpty(field)) return null;
            // An unknown column gives null instead of the exception the row indexer would throw.
            // This lets one reader serve queries whose column sets differ.
            if (!this.columnNames.Contains(field.ToLower())) return null;

            // The name is passed exactly as the caller gave it, not lowercased. Only the existence
            // check above uses the lowercased list.
            object value = row[field];
            if (value == DBNull.Value)
                return null;

            return value;
        }

        /// <summary>
        /// 根据名称返回对应值的类型
        /// </summary>
        /// <param name="field">取值名称</param>
        public TResult GetValue<TResult>(string field)
        {
            // Missing columns, empty names and database nulls all reach the conversion as null, so
            // every typed getter below treats them alike.
            return DataUtils.ConvertValue<TResult>(this.GetValue(field));
        }

        /// <summary>
        /// 返回String
        /// </summary>
        /// <param name="field">取值名称</param>
        public string GetString(string field)
        {
            // Every typed getter by name funnels through GetValue<TResult>(string), so changes to
            // null or missing-column handling there apply to all of them.
            return this.GetValue<string>(field);
        }

        /// <summary>
        /// 返回Byte[]
        /// </summary>
        /// <param name="field">取值名称</param>
        public byte[] GetBytes(string field)
        {
            return this.GetValue<byte[]>(field);
        }

        /// <summary>
        /// 返回Int16
        /// </summary>
        /// <param name="field">取值名称</param>
        public short GetInt16(string field)
        {
            return this.GetValue<short>(field);
        }

        /// <summary>
        /// 返回Int32
        /// </summary>
        /// <param name="field">取值名称</param>
        public int GetInt32(string field)
        {
            return this.GetValue<int>(field);
        }

        /// <summary>
        /// 返回Int64
        /// </summary>
        /// <param name="field">取值名称</param>
        public long GetInt64(string field)
        {
            return this.GetValue<long>(field);
        }

        /// <summary>
        /// 返回Decimal
        /// </summary>
        /// <param name="field">取值名称</param>
        public decimal GetDecimal(string field)
        {
            return this.GetValue<decimal>(field);
        }

        /// <summary>
        /// 返回Double
        /// </summary>
        /// <param name="field">取值名称</param>
        public double GetDouble(string field)
        {
            return this.GetValue<double>(field);
        }

        /// <summary>
        /// 返回Float
        /// </summary>
        /// <param name="field">取值名称</param>
        public float GetFloat(string field)
        {
            return this.GetValue<float>(field);
        }

        /// <summary>
        /// 返回Byte
        /// </summary>
        /// <param name="field">取值名称</param>
        public byte GetByte(string field)
        {
            return this.GetValue<byte>(field);
        }

        /// <summary>
        /// 返回Boolean
        /// </summary>
        /// <param name="field">取值名称</param>
        public bool GetBoolean(string field)
        {
            return this.GetValue<bool>(field);
        }

        /// <summary>
        /// 返回DateTime
        /// </summary>
        /// <param name="field">取值名称</param>
        public DateTime GetDateTime(string field)
        {
            return this.GetValue<DateTime>(field);
        }

        /// <summary>
        /// 返回Guid
        /// </summary>
        /// <param name="field">取值名称</param>
        public Guid GetGuid(string field)
        {
            // The stored value is handed to ConvertValue as it is. Whether a string is parsed into
            // a Guid is up to ConvertValue.
            return this.GetValue<Guid>(field);
        }

        /// <summary>
        /// 根据字段判断是否DBNull
        /// </summary>
        /// <param name="field">取值字段</param>
        public bool IsDBNull(Field field)
        {
            // Field lookups use OriginalName, the column name as it appears in the result, so they
            // follow the same rule that treats a missing column as null. The field itself must not
            // be null.
            return this.IsDBNull(field.OriginalName);
        }

        /// <summary>
        /// 根据字段返回对应的值
        /// </summary>
        /// <param name="field">取值字段</param>
        public object GetValue(Field field)
        {
            return this.GetValue(field.OriginalName);
        }

        /// <summary>
        /// 根据字段返回对应值的类型
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="field">取值字段</param>
        public TResult GetValue<TResult>(Field field)
        {
            // Every Field overload delegates to the matching name overload, so there is a single
            // place that handles names.
            return this.GetValue<TResult>(field.OriginalName);
        }

        /// <summary>
        /// 返回String
        /// </summary>
        /// <param name="field">取值字段</param>
        public string GetString(Field field)
        {
            return this.GetString(field.OriginalName);
        }

        /// <summary>
        /// 返回Byte[]
        /// </summary>
        /// <param name="field">取值字段</param>
        public byte[] GetBytes(Field field)
        {
            return this.GetBytes(field.OriginalName);
        }

        /// <summary>
        /// 返回Int16
        /// </summary>
        /// <param name="field">取值字段</param>
        public short GetInt16(Field field)
        {
            return this.GetInt16(field.OriginalName);
        }

        /// <summary>
        /// 返回Int32
        /// </summary>
        /// <param name="field">取值字段</param>
        public int GetInt32(Field field)
        {
            return this.GetInt32(field.OriginalName);
        }

        /// <summary>
        /// 返回Int64
        /// </summary>
        /// <param name="field">取值字段</param>
        public long GetInt64(Field field)
        {
            return this.GetInt64(field.OriginalName);
        }
       
        /// <summary>
        /// 返回Decimal
        /// </summary>
        /// <param name="field">取值字段</param>
        public decimal GetDecimal(Field field)
        {
            return this.GetDecimal(field.OriginalName);
        }

        /// <summary>
        /// 返回Double
        /// </summary>
        /// <param name="field">取值字段</param>
        public double GetDouble(Field field)
        {
            return this.GetDouble(field.OriginalName);
        }

        /// <summary>
        /// 返回Float
        /// </summary>
        /// <param name="field">取值字段</param>
        public float GetFloat(Field field)
        {
            return this.GetFloat(field.OriginalName);
        }

        /// <summary>
        /// 返回Byte
        /// </summary>
        /// <param name="field">取值字段</param>
        public byte GetByte(Field field)
        {
            return this.GetByte(field.OriginalName);
        }

        /// <summary>
        /// 返回Boolean
        /// </summary>
        /// <param name="field">取值字段</param>
        public bool GetBoolean(Field field)
        {
            return this.GetBoolean(field.OriginalName);
        }

        /// <summary>
        /// 返回DateTime
        /// </summary>
        /// <param name="field">取值字段</param>
        public DateTime GetDateTime(Field field)
        {
            return this.GetDateTime(field.OriginalName);
        }

        /// <summary>
        /// 返回Guid
        /// </summary>
        /// <param name="field">取值字段</param>
        public Guid GetGuid(Field field)
        {
            return this.GetGuid(field.OriginalName);
        }

        #endregion
    }
}
