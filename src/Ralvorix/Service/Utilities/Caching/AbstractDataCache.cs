/*
 * Base for in-memory caches keyed by K. Subclasses fill the protected Cache in Update(conn) under
 * Locker, and readers call GetData under a read lock. Update(conn, lastUpdate) serializes
 * refreshes on a separate lock and reloads only when the stamp passed in differs from the one
 * stored after the last reload.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using Ralvorix.Service.Utilities.Logging;

namespace Ralvorix.Service.Utilities.Caching
{
	public abstract class AbstractDataCache<K, T> : IDataCache<K, T> where K : IComparable<K> where T : ICachedData<K>
	{
		protected readonly Dictionary<K, T> Cache;

		protected readonly ReaderWriterLockSlim Locker = new ReaderWriterLockSlim();

		/// <summary>
		/// Starts at DateTime.MinValue, not null. A first call that passes null therefore reloads,
		/// while a first call that passes MinValue is skipped.
		/// </summary>
		private DateTime? m_lastUpdate = new DateTime();

		private readonly object m_updateLock = new object();

		protected AbstractDataCache()
		{
			Cache = new Dictionary<K, T>();
		}

		protected AbstractDataCache(IEqualityComparer<K> comparer)
		{
			Cache = new Dictionary<K, T>(comparer);
		}

		public abstract void Update(IDbConnection conn);
		
		public bool Update(IDbConnection conn, DateTime? lastUpdate)
		{
			lock (m_updateLock)
			{
				if (m_lastUpdate == lastUpdate)
				{
					return false;
				}

				LogLine("Updating cache for " + GetType().Name);
				Update(conn);
				// Stored only after Update(conn) returns, so a reload that throws keeps the old
				// stamp and the next call retries.
				m_lastUpdate = lastUpdate;

				return true;
			}
		}

		private static void LogLine(string msg, Exception ex = null, LogLevel logLevel = LogLevel.Debug)
		{
			Logging.Logging.LogSection(LogSection.LogCacheUpdate, logLevel, ex, msg);
		}

		public T GetData(K id)
		{
			Locker.EnterReadLock();
			try
			{
				return Cache.ContainsKey(id) ? Cache[id] : default(T);
			}
			finally
			{
				Locker.ExitReadLock();
			}
		}

		public IEnumerable<T> GetData()
		{
			Locker.EnterReadLock();
			try
			{
				// Copies the values so that callers can enumerate them after the lock is released.
				return new List<T>(Cache.Values);
			}
			finally
			{
				Locker.ExitReadLock();
			}
		}
	}
}
