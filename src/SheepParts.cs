/*
 * Marker components let other code locate sheep body parts with GetComponent or
 * GetComponentInChildren; for example, SheepMover finds the back right leg and SheepNameDisplay
 * finds the body this way. Only SheepPart and SheepPartHead carry logic.
 */
using UnityEngine;

public abstract class SheepPart : MonoBehaviour
{
	/// <summary>
	/// Returns the GameObject of the first T on this object or its children, logging and returning
	/// null if none exists.
	/// </summary>
	private GameObject Find<T> () where T : MonoBehaviour
	{
		var reference = this.GetComponentInChildren<T>();
		if ( reference == null )
		{
			this.Log ( true, "Cannot find {0}", typeof(T).Name );
			return null;
		}
		return reference.gameObject;
	}
}

public class SheepPartPoisonFX : SheepPart {}
public class SheepPartTail : MonoBehaviour { }
public class SheepPartTailCollider : MonoBehaviour { }
public class SheepPartTailSource : MonoBehaviour {}
public class SheepPartBody : MonoBehaviour {}
public class SheepPartEarLeft : MonoBehaviour {}
public class SheepPartEarRight : MonoBehaviour {}
public class SheepPartWoolOverlay : MonoBehaviour { }

public class SheepPartHead : MonoBehaviour
{
	/// <summary>
	/// Returns false when there is no collider. Otherwise it tests the collider's world-space
	/// axis-aligned bounds, which can be larger than its actual shape.
	/// </summary>
	public bool GetTouchAreaHit ( Vector3 worldPos )
	{
		if ( GetComponent<Collider> () == null )
			return false;
	
		return GetComponent<Collider>().bounds.Contains( worldPos );
	}
}

public class SheepPartEyesMale : MonoBehaviour
{
	void Start ()
	{
	}

	void Update ()
	{
	}
}

public class SheepPartEyesFemale : MonoBehaviour
{
	void Start ()
	{
	}

	void Update ()
	{
	}
}

public class SheepPartLegLeftFront : MonoBehaviour { };
public class SheepPartLegRightFront : MonoBehaviour { };
public class SheepPartLegLeftBack : MonoBehaviour { };
public class SheepPartLegRightBack : MonoBehaviour { };
public class SheepPartFoot : MonoBehaviour {}
