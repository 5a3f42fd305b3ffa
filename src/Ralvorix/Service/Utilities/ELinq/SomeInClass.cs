/*
 * Filters a right-hand sequence by whether each item's key appears in a wanted list, as with SQL
 * IN and NOT IN. The filter is deferred, and the key lookup is built on first evaluation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvorix.Service.Utilities.ELinq;

namespace Ralvorix.Service.Utilities.ELinq;

internal sealed class SomeInClass<T0, T1> : IWhereKeyWithKey<T0, T1>
{
	private readonly IEnumerable<T1> m_oRightItems;

	private readonly Func<T1, T0> m_oRightKey;

	private IEnumerable<T0> m_oWantedList;

	private ILookup<T0, T0> m_oSqlStyleHashLookup;

	public SomeInClass(IEnumerable<T1> rightItems, Func<T1, T0> rightKey)
	{
		this.m_oRightItems = rightItems;
		this.m_oRightKey = rightKey;
	}

	public IEnumerable<T1> In(IEnumerable<T0> wantedList)
	{
		return this.Where(wantedList, isIn: true);
	}

	public IEnumerable<T1> NotIn(IEnumerable<T0> wantedList)
	{
		return this.Where(wantedList, isIn: false);
	}

	private ILookup<T0, T0> GetHash()
	{
		// The lookup is built from m_oWantedList on first use and then cached for every later
		// predicate call.
		return this.m_oSqlStyleHashLookup ?? (this.m_oSqlStyleHashLookup = Enumerable.ToLookup(this.m_oWantedList, (T0 x) => x));
	}

	private IEnumerable<T1> Where(IEnumerable<T0> wantedList, bool isIn)
	{
		this.m_oWantedList = wantedList;
		// The XOR flips the membership test for NotIn: with keys 1, 2, 3 and wanted {2}, In yields
		// the key-2 item while NotIn yields 1 and 3.
		return Enumerable.Where(this.m_oRightItems, (T1 x) => this.GetHash().Contains(this.m_oRightKey(x)) ^ (!isIn));
	}
}
