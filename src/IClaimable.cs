/*
 * Contract for claimable objects to report their MovementLimitation value.
 */
using UnityEngine;

public interface IClaimable
{
	MovementLimitation GetMovementLimitation();
}
