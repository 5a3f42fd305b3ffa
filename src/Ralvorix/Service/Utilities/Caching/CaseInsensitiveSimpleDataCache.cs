/*
 * Simple data cache whose string keys are matched ordinally, ignoring case.
 */
using System;

namespace Ralvorix.Service.Utilities.Caching
{
	public abstract class CaseInsensitiveSimpleDataCache<T> : SimpleDataCache<string, T> where T : ICachedData<string>
	{
		protected CaseInsensitiveSimpleDataCache() : base(StringComparer.OrdinalIgnoreCase) { }
	}
}
