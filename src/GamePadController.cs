/*
 * Static registry owning a fixed set of MAX_CONTROLLERS GamePad instances, created on first Init
 * or GetGamePad call. UpdateGamePads advances InControl, activates idle pads that see input, and
 * deactivates active pads idle past TIME_TO_INACTIVITY. It then lets each active cursor collect or
 * attract registered collectables and rebuilds a shared bitfield of held face and shoulder
 * buttons. GamePad instances add and remove themselves from the active list through
 * AddActiveGamePad and RemoveActiveGamePad.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[UnityEngine.AddComponentMenu("CloudsAndSheep/Interact/GamePadController")]
public abstract class GamePadController {

	public const float CURSOR_SPEED = 750.0f;
    public const float TIME_TO_INACTIVITY = 5.0f;

	public const int MAX_CONTROLLERS = 2;

	private static GamePad[] sGamePads;
	private static List<GamePad> sActiveGamePads = new List<GamePad>();
	private static bool sIsInitialized = false;

    /// <summary>
    /// Collectables tested against each active cursor in UpdateGamePads.
    /// </summary>
    public static List<CollectableInputHandler> mCollectableObjects = new List<CollectableInputHandler>();

	//Bitfield
	private static int mCurrentlyPressedButtons = 0;

	/// <summary>
	/// The flag is set before setup, so repeated calls, including the lazy one in GetGamePad,
	/// create the pads once.
	/// </summary>
	public static void Init()
	{
		if (sIsInitialized)
		{
			return;
		}
		sIsInitialized = true;

        InControl.InputManager.Setup();

        sGamePads = new GamePad[MAX_CONTROLLERS];
		for (int i = 0; i < sGamePads.Length; i++)
		{
			sGamePads[i] = new GamePad(i);
		}
    }

    public static void UpdateGamePads()
    {
		InControl.InputManager.Update();
		mCurrentlyPressedButtons = 0;

		for (int i = 0; i < MAX_CONTROLLERS; i++)
		{
			GamePad gamePad = GetGamePad(i);
			if (!gamePad.IsActive())
			{
				if (gamePad.GetAnyButtonPressed() || gamePad.GetAnyAxisMoved())
				{
					AddActiveGamePad(gamePad);
					gamePad.SetIsActive(true);
				}
				continue;
			}

			// A pad claimed by a handler other than its own cursor never times out, however long
			// it stays idle.
			bool timedOut = gamePad.UpdateLastInputTime() && (!gamePad.IsClaimed() || gamePad.IsClaimedBy(gamePad.GetCursorInputHandler()));
			if (timedOut)
			{
				RemoveActiveGamePad(gamePad);
				gamePad.SetIsActive(false);
				continue;
			}

			// Casts a ray from the main camera through the cursor, or the shop highlight, to be
			// intersected with each collectable's depth.
			UnityEngine.Ray ray = UnityEngine.Camera.main.ScreenPointToRay(gamePad.GetCursorScreenPosition());
            
			// 1.2 Units to each side
			float collectableDistance = 1.2f * 1.2f;

			// 0.2 Units in each direction
			float collectCollectableDistance = 0.2f * 0.2f;

			foreach(CollectableInputHandler co in mCollectableObjects)
			{
                ResourceInputHandler resourceinputhandler = co as ResourceInputHandler;
                if(resourceinputhandler != null && (resourceinputhandler.isCollected || resourceinputhandler.DoNotCollect))
                {
                    continue;
                }

				// Solving origin.z + t*direction.z = co.z gives the ray point at the collectable's
				// depth; squared distance avoids a square root. Example: 0.5 units away gives
				// 0.25, under 1.44 but over 0.04, so the collectable is attracted if it allows it;
				// 0.1 away gives 0.01 and it is collected.
				float t = (co.transform.position.z - ray.origin.z) / ray.direction.z;
				UnityEngine.Vector3 rayPoint = ray.origin + t * ray.direction;
				UnityEngine.Vector3 dir = rayPoint - co.transform.position;
				float squaredDistance = dir.sqrMagnitude;

				if (squaredDistance < collectableDistance)
				{
					if (squaredDistance < collectCollectableDistance)
					{
						co.CollectWithGamepad(gamePad);
					}
					else if (co.CanBeAttracted())
					{
						co.MoveTowards(gamePad, collectableDistance);
					}
				}
			}
		}

		// Second pass rebuilds the bitfield by OR-ing across active pads: A=1, B=2, X=4, Y=8, left
		// shoulder=16, right shoulder=32. Example: A on one pad and Y on the other gives 9.
		for (int i = 0; i < MAX_CONTROLLERS; i++)
		{
			GamePad gamePad = GetGamePad(i);

			if (!gamePad.IsActive())
			{
				continue;
			}

			if (gamePad.GetButton(GamePadButton.kButtonA))
			{
				mCurrentlyPressedButtons |= 1;
			}

			if (gamePad.GetButton(GamePadButton.kButtonB))
			{
				mCurrentlyPressedButtons |= 2;
			}

			if (gamePad.GetButton(GamePadButton.kButtonX))
			{
				mCurrentlyPressedButtons |= 4;
			}

			if (gamePad.GetButton(GamePadButton.kButtonY))
			{
				mCurrentlyPressedButtons |= 8;
			}

			if (gamePad.GetButton(GamePadButton.kButtonLeftShoulderUpper))
			{
				mCurrentlyPressedButtons |= 16;
			}

			if (gamePad.GetButton(GamePadButton.kButtonRightShoulderUpper))
			{
				mCurrentlyPressedButtons |= 32;
			}
		}
	}

	public static int GetPressedButtons()
	{
		return mCurrentlyPressedButtons;
	}

	/// <summary>
	/// Returns the live list itself, so callers see later additions and removals.
	/// </summary>
	public static List<GamePad> GetActiveGamePads()
	{
		return sActiveGamePads;
	}

	/// <summary>
	/// Initialises on first use and returns null for indices outside 0 to MAX_CONTROLLERS-1.
	/// </summary>
	public static GamePad GetGamePad(int index)
	{
		if (!sIsInitialized)
		{
			Init();
		}

		if (index < 0 || index >= MAX_CONTROLLERS)
		{
			return null;
		}

		return sGamePads[index];
	}

	/// <summary>
	/// Ignores duplicates, so UpdateGamePads and GamePad.SetIsActive can both add the same pad.
	/// </summary>
	public static void AddActiveGamePad(GamePad gamePad)
	{
		if (!sActiveGamePads.Contains(gamePad))
		{
			sActiveGamePads.Add(gamePad);
		}
	}

	public static void RemoveActiveGamePad(GamePad gamePad)
	{
		sActiveGamePads.Remove(gamePad);
	}
}
