/*
 * Keeps one process-wide list of command interceptors that callers register and unregister, with
 * every change and read done under a single lock, and hands readers a copy of the list.
 */
using System;
using System.Collections.Generic;

namespace TorsaVex.Data.Data.Interception
{
    public class DbInterception
    {
        private static volatile List<IDbCommandInterceptor> _interceptors
            = new List<IDbCommandInterceptor>();

        private static readonly object _lockObject = new object();

        public static void Add(IDbCommandInterceptor interceptor)
        {
            if (interceptor == null)
            {
                throw new ArgumentNullException();
            }

            lock (_lockObject)
            {
                // Duplicates are not checked, so adding one interceptor twice registers it twice,
                // and Remove then drops only its first occurrence.
                _interceptors.Add(interceptor);
                _interceptors.TrimExcess();
            }
        }

        public static void Remove(IDbCommandInterceptor interceptor)
        {
            if (interceptor == null)
            {
                throw new ArgumentNullException();
            }

            lock (_lockObject)
            {
                _interceptors.Remove(interceptor);
                _interceptors.TrimExcess();
            }
        }

        public static IDbCommandInterceptor[] GetInterceptors()
        {
            lock (_lockObject)
            {
                // Returns a fresh array, so callers can loop over it while other threads add or
                // remove interceptors.
                return _interceptors.ToArray();
            }
        }
    }
}
