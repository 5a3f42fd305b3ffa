/*
 * A cache keyed by ID, refreshed from a database connection and an optional last-update time, then
 * read whole or by ID.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Ralvorix.Service.Utilities.Caching
{
    public interface IDataCache<in K, out T> where K : IComparable<K> where T : ICachedData<K>
    {
        void Update(IDbConnection conn);
        bool Update(IDbConnection conn, DateTime? lastUpdate);
        IEnumerable<T> GetData();
        T GetData(K ID);
    }
}
