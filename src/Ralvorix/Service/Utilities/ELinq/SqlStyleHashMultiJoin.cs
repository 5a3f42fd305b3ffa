using System;
using System.Collections.Generic;
using Ralvorix.Service.Utilities.ELinq;

namespace Ralvorix.Service.Utilities.ELinq;

/// <summary>
/// First stage of a keyed join. It holds both sequences and the JoinType until On supplies
/// the left key.
/// </summary>
internal struct SqlStyleHashMultiJoin<T0, T1> : IPartialJoinWithRightList<T0, T1>
{
	private readonly IEnumerable<T0> m_oHashableObject;

	private readonly IEnumerable<T1> m_oPatternObject;

	private readonly JoinType m_oCriticalCaboose;

	public SqlStyleHashMultiJoin(IEnumerable<T0> hashableObject, IEnumerable<T1> patternObject, JoinType criticalCaboose)
	{
		this.m_oHashableObject = hashableObject;
		this.m_oPatternObject = patternObject;
		this.m_oCriticalCaboose = criticalCaboose;
	}

	/// <summary>
	/// Passes everything on, together with the left key selector, to the next join stage. Being a
	/// struct, this stage is copied by value.
	/// </summary>
	public IPartialJoinWithLeftKey<T0, T1, TKey> On<TKey>(Func<T0, TKey> hashableObjectKeySelector)
	{
		return new PartialJoinWithLeftKey<T0, T1, TKey>(this.m_oHashableObject, this.m_oPatternObject, hashableObjectKeySelector, this.m_oCriticalCaboose);
	}
}
