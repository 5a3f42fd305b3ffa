/*
 * Relations cache whose string keys are compared ordinally, ignoring case.
 */
using System;

namespace Ralvorix.Service.Utilities.Caching
{
	public abstract class CaseInsensitiveRelationsCache<T> : RelationsCache<string, T>
	{
		protected CaseInsensitiveRelationsCache() : base(StringComparer.OrdinalIgnoreCase) { }
	}
}
