/*
 * Declares the hooks an interceptor implements: a before and an after call for each kind of
 * command run (non-query, reader, scalar, data), each given the command and a context typed by
 * that kind's result.
 */
using System.Data;

namespace TorsaVex.Data.Data.Interception
{
    public interface IDbCommandInterceptor
    {
        void NonQueryExecuting(IDbCommand command, DbCommandInterceptionContext<int> dbCommandInterceptionContext);

        void NonQueryExecuted(IDbCommand command, DbCommandInterceptionContext<int> dbCommandInterceptionContext);

        void ReaderExecuting(IDbCommand command, DbCommandInterceptionContext<IDataReader> dbCommandInterceptionContext);

        void ReaderExecuted(IDbCommand command, DbCommandInterceptionContext<IDataReader> dbCommandInterceptionContext);

        /// <summary>
        /// Here the executed hook comes before its executing hook, but declaration order in an
        /// interface does not change what implementers must provide.
        /// </summary>
        void ScalarExecuted(IDbCommand command, DbCommandInterceptionContext<object> dbCommandInterceptionContext);

        void ScalarExecuting(IDbCommand command, DbCommandInterceptionContext<object> dbCommandInterceptionContext);

        void DataExecuting(IDbCommand command, DbCommandInterceptionContext<object> dbCommandInterceptionContext);

        void DataExecuted(IDbCommand command, DbCommandInterceptionContext<object> dbCommandInterceptionContext);
    }
}
