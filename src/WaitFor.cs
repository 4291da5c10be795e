/*
 * Shorthand that returns a new WaitForSeconds for coroutine yields, which waits in scaled game
 * time.
 */
using UnityEngine;

public static class WaitFor
{
	public static YieldInstruction Seconds(float time)
	{
		return new WaitForSeconds(time);
	}
}
