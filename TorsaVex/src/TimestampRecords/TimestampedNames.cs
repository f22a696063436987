/*
 * Pairs a list of names, empty from construction, with a creation time that stays
 * default(DateTime) until SetCreatedAt sets it.
 */
using System;
using System.Collections.Generic;

namespace TimestampRecords
{
    sealed class TimestampedNames
    {
        /// <summary>
        /// Returns the stored list itself, so a caller's changes alter this object's names.
        /// </summary>
        public IList<string> GetNames() { return names; }
        public DateTime GetCreatedAt() { return createdAt; }
        public void SetCreatedAt(DateTime value) { createdAt = value; }
        DateTime createdAt;
        IList<string> names;

        public TimestampedNames()
        {
            names = new List<string>();
        }
    }
}
