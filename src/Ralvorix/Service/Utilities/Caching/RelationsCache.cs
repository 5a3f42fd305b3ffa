/*
 * Rebuilds a cache of one-to-many relations from a two-column table. Update loads the rows with
 * LoadData and groups each "Second" value under its "First" key in a local dictionary. It then
 * replaces the whole cache content under the write lock, so readers see either the old set or the
 * new one.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Ralvorix.Service.Utilities.Caching
{
	public abstract class RelationsCache<K, V> : AbstractDataCache<K, CachedRelation<K, V>> where K : IComparable<K>
	{
		protected abstract DataTable LoadData(IDbConnection conn);

		protected RelationsCache(IEqualityComparer<K> comparer) : base(comparer) { }
		
		protected RelationsCache() { }

		public override void Update(IDbConnection conn)
		{
			Dictionary<K, List<V>> d;
			using (var scheduleTable = LoadData(conn))
			{
				Locker.EnterReadLock();
				try
				{
					// Uses the cache's own comparer, so keys that differ only in case merge in the
					// case-insensitive subclasses.
					d = new Dictionary<K, List<V>>(Cache.Comparer);
				}
				finally
				{
					Locker.ExitReadLock();
				}
				foreach (DataRow row in scheduleTable.Rows)
				{
					var id = Utils.FixDbNull<K>(row["First"]);
					var rel = Utils.FixDbNull<V>(row["Second"]);
					if (!d.ContainsKey(id))
					{
						d[id] = new List<V>();
					}
					// Duplicate pairs are kept as repeated entries in the list.
					d[id].Add(rel);
				}
			}

			Locker.EnterWriteLock();
			try
			{
				Cache.Clear();
				foreach (var kvp in d)
				{
					Cache.Add(kvp.Key, new CachedRelation<K, V>(kvp.Key, kvp.Value));
				}
			}
			finally
			{
				Locker.ExitWriteLock();
			}
		}
	}
}
