using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

namespace TimestampRecords
{
    /// <summary>
    /// A list of names paired with a time that the caller sets. The time is never set here.
    /// </summary>
    sealed class TimestampedNames
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<string> GetNames() { return names; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DateTime GetCreatedAt() { return createdAt; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCreatedAt(DateTime value) { createdAt = value; }
        DateTime createdAt;
        IList<string> names;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TimestampedNames()
        {
            // The list starts empty, never null. createdAt keeps its default value until
            // SetCreatedAt is called.
            names = new List<string>();
        }
    }
}
