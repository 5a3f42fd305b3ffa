/*
 * Cache entry that pairs a key with its related values. ToList copies the sequence, so later
 * changes to the source do not appear here, and a null sequence throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralvorix.Service.Utilities.Caching
{
	public class CachedRelation<K, V> : ICachedData<K> where K : IComparable<K>
	{
		private readonly K m_Id;

		private readonly IEnumerable<V> m_Rels;

		public CachedRelation(K id, IEnumerable<V> relations)
		{
			m_Rels = relations.ToList();
			m_Id = id;
		}
		
		public K ID => m_Id;

		public IEnumerable<V> Relations => m_Rels;
	}
}
