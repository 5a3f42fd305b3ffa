/*
 * Cacheable record of a field's id, wait days and change-tracking flag, keyed by ID.
 */
namespace Ralvorix.Service.Utilities.BaseClasses
{
	public class WaitTimeField : Caching.ICachedData<int>
	{
		public WaitTimeField(int id, string name, int waitDays, bool trackChanges)
		{
			ID = id;
			TrackChanges = trackChanges;
			Waitdays = waitDays;
			// Stored lower-cased with the invariant culture. A null name throws here.
			Name = name.ToLowerInvariant();
		}

		public int ID { get; }
		
		public string Name { get; }
		
		public bool TrackChanges { get; }

		public int Waitdays { get; }
	}
}
