/*
 * Adapts the generic DbProvider to PostgreSQL through Npgsql. The overrides turn batching off and
 * auto-increment on, and supply sequence templates for new and current identity values. They also
 * build parameters with enums sent as integers, retype Guid and string parameters before the base
 * class prepares a command, and append limit/offset clauses for paging.
 */
using System;
using System.Data;
using System.Data.Common;
using Npgsql;
using NpgsqlTypes;

namespace TorsaVex.Data.PostgreSQL
{
    public class PostgreSQLProvider : DbProvider
    {
        public PostgreSQLProvider(string connectionString)
            : base(connectionString, NpgsqlFactory.Instance, '"', '"', '@')
        {
        }

        protected override bool SupportBatch
        {
            get { return false; }
        }

        protected override bool UseAutoIncrement
        {
            get { return true; }
        }

        protected override string RowAutoID
        {
            // The {0} placeholder takes a sequence name; currval returns the value that nextval
            // last produced for that sequence in the current session.
            get { return "select currval('{0}')"; }
        }

        protected override string FormatIdentityName(string name)
        {
            // For the name order_seq this returns nextval('order_seq').
            return string.Format("nextval('{0}')", name);
        }

        protected override DbParameter CreateParameter(string parameterName, object val)
        {
            var dbparam = new NpgsqlParameter();
            dbparam.ParameterName = parameterName;

            if (val == null || val == DBNull.Value)
                dbparam.Value = DBNull.Value;
            else if (val.GetType().IsEnum)
            {
                // Sends the enum's numeric value, so an enum member whose value is 2 is bound as
                // the int 2.
                dbparam.Value = Convert.ToInt32(val);
            }
            else
            {
                dbparam.Value = val;
            }
            return dbparam;
        }

        protected override DbCommand PrepareCommand(DbCommand cmd)
        {

            foreach (NpgsqlParameter param in cmd.Parameters)
            {
                // Output, return-value and null parameters keep their existing types and values.
                if (param.Direction != ParameterDirection.Output && param.Direction != ParameterDirection.ReturnValue && param.Value != DBNull.Value)
                {
                    if (param.DbType == DbType.Guid)
                    {
                        // A Guid is sent as its 36-character string form, made of 32 hex digits
                        // and four hyphens.
                        param.NpgsqlDbType = NpgsqlDbType.Char;
                        param.Size = 36;
                        param.Value = param.Value.ToString();
                    }
                    else if (param.DbType == DbType.AnsiStringFixedLength || param.DbType == DbType.AnsiString || param.DbType == DbType.String)
                    {
                        // A string whose declared Size exceeds 4000 is bound as text; any other
                        // string, including one with Size 0, is bound as varchar.
                        if (param.Size > 4000)
                        {
                            param.NpgsqlDbType = NpgsqlDbType.Text;
                        }
                        else
                        {
                            param.NpgsqlDbType = NpgsqlDbType.Varchar;
                        }
                    }
                }
            }

            return base.PrepareCommand(cmd);
        }

        protected override QuerySection<T> CreatePageQuery<T>(QuerySection<T> query, int itemCount, int skipCount)
        {
            // With nothing to skip, only a limit is appended, so itemCount 20 gives "limit 20",
            // while skipCount 40 gives "limit 20 offset 40".
            if (skipCount == 0)
            {
                query.End("limit " + itemCount);
                return query;
            }

            query.End(string.Format("limit {0} offset {1}", itemCount, skipCount));

            return query;
        }
    }
}
