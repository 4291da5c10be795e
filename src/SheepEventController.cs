/*
 * Per-sheep event hub: components subscribe to the typed events, and code raises one by passing
 * its name to Throw. Throw invokes the event only if it has subscribers, and an unknown name
 * throws a UnityException.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("CloudsAndSheep/Sheep/SheepEventController")]
public class SheepEventController : MonoBehaviour
{
	public delegate void SheepTapped();
	public event SheepTapped OnSheepTapped;
	
	public delegate void GamePadHighlighted();
	public event GamePadHighlighted OnGamePadHighlighted;
	
	public delegate void GamePadSelected();
	public event GamePadSelected OnGamePadSelected;
	
	public delegate void CollisionUpdate(List<CollisionInformation> collisions);
	public event CollisionUpdate OnCollisionUpdate;

	public delegate void SheepInputUpdate();
	public event SheepInputUpdate OnSheepInputUpdate;
	
	public delegate void SheepRolling();
	public event SheepRolling OnSheepRolling;

	public delegate void SheepFalling();
	public event SheepFalling OnSheepFalling;
	
	public delegate void SheepDied();
	public event SheepDied OnSheepDied;
	public event SheepDied OnSheepFlashed;

	public delegate void SheepFlashed();

	/// <summary>
	/// Names must match the case labels exactly, including case.
	/// </summary>
	public void Throw(string eventName, params object[] prams)
	{
		switch (eventName)
		{
			case "OnSheepTapped":
				if (OnSheepTapped != null)
					OnSheepTapped();
				break;
			case "OnGamePadHighlighted":
				if (OnGamePadHighlighted != null)
					OnGamePadHighlighted();
				break;
			case "OnGamePadSelected":
				if (OnGamePadSelected != null)
					OnGamePadSelected();
				break;
			case "OnCollisionUpdate":
				// The collision list must be the first extra argument; any other type makes this
				// cast throw.
				if (OnCollisionUpdate != null)
					OnCollisionUpdate((List<CollisionInformation>)prams[0]);
				break;
			case "OnSheepInputUpdate":
				if (OnSheepInputUpdate != null)
					OnSheepInputUpdate();
				break;
			case "OnSheepRolling":
				if (OnSheepRolling != null)
					OnSheepRolling();
				break;
			case "OnSheepFalling":
				if (OnSheepFalling != null)
					OnSheepFalling();
				break;
			case "OnSheepDied":
				if (OnSheepDied != null)
					OnSheepDied();
				break;
            // OnSheepFlashed uses the parameterless SheepDied delegate type.
            case "OnSheepFlashed":
                if (OnSheepFlashed != null)
                    OnSheepFlashed();
                break;
			default:
				throw new UnityException("Unsupported event has been Thrown: " + eventName);
		}
	}
}
