/*
 * Rebuilds a keyed cache from a database table. A subclass supplies the query (LoadData) and the
 * row-to-item mapping (CreateData). Update runs the query, then empties and refills the inherited
 * Cache while holding the inherited write lock. Items are keyed by their ID, and IsValid lets a
 * subclass drop items before they are stored.
 */
using System.Collections.Generic;
using System.Data;
using Ralvorix.Service.Utilities.Logging;

namespace Ralvorix.Service.Utilities.Caching
{
    public abstract class SimpleDataCache<K, T> : AbstractDataCache<K, T>
        where K : System.IComparable<K> where T : ICachedData<K>
    {
        protected abstract DataTable LoadData(IDbConnection conn);
        protected abstract T CreateData(DataRow data);

        protected SimpleDataCache() { }
        protected SimpleDataCache(IEqualityComparer<K> comparer) : base(comparer) { }

        /// <summary>
        /// The table is loaded before the write lock is taken, so readers are not held up by the
        /// query, and a LoadData failure leaves the old contents in place. Once the lock is held
        /// the cache is cleared first, so an empty table leaves an empty cache.
        /// </summary>
        public override void Update(IDbConnection conn)
        {
            using (DataTable dataTable = LoadData(conn))
            {
                Locker.EnterWriteLock();
                try
                {
                    Cache.Clear();
                    foreach (DataRow row in dataTable.Rows)
                    {
                        try
                        {
                            T data = CreateData(row);
                            if (IsValid(data))
                            {
                                // Items sharing an ID overwrite each other, so the last such row
                                // in table order wins.
                                Cache[data.ID] = data;
                            }
                        }
                        catch (System.Exception ex)
                        {
                            string message = "Failed to import component";
                            // A failing row is logged and skipped. Column 1 is added to the
                            // message only when the row has more than one column.
                            bool hasName = row.ItemArray.Length > 1;
                            if (hasName)
                            {
                                message = message + " '" + row[1] + "'";
                            }
                            Logging.Logging.DBG(ex, message);
                        }
                    }
                }
                finally
                {
                    Locker.ExitWriteLock();
                }
            }
        }

        protected virtual bool IsValid(T data) { return true; }
    }
}
