/*
 * Offers a one-time revive challenge only while the object pool reports at least one plain or
 * special tombstone on the pasture. The reward grows with the truncated difficulty plus two.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Bring a dead sheep back from its tombstone.
/// </summary>
public class ChallengeReviveSheep : Challenge
{
	protected override int GetRewardAmount(float difficulty)
	{
		return (int)difficulty + 2;
	}

	protected override int GetAmountOfRepititions(float difficulty)
	{
		// A single time is enough.
		return 1;
	}

	public override bool IsAvailable()
	{
		ObjectPool objectPool = ObjectPool.GetInstance();
		List<GameObject> tombstones = objectPool.GetObjectsInPasture(ObjectPool.ObjectType.kPropTombstone);
		List<GameObject> specialTombstones = objectPool.GetObjectsInPasture(ObjectPool.ObjectType.kPropTombstoneSpecial);
		// Either kind of tombstone is enough. A null list from the pool counts as empty, so
		// neither Count is read on null.
		return (tombstones != null && tombstones.Count > 0) || (specialTombstones != null && specialTombstones.Count > 0);
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_REVIVE_SHEEP, "number", targetAmount.ToString());
	}
}
