using System;
using System.Collections;
using UnityEngine;
using DarkTonic.MasterAudio;

/// <summary>
/// Small helpers shared by many scripts: texts with shadows, touches, waits in real time, screen
/// and world positions, collider bounds and editor gizmos.
/// </summary>
public static class Helper
{
	public const float cmPerInch = 2.54f;

	/// <summary>
	/// How far a text shadow sits behind its text when no depth is given.
	/// </summary>
	private const float TEXT_SHADOW_DEPTH = 0.005f;

	/// <summary>
	/// Distance in front of the UI camera at which cursor corners are placed.
	/// </summary>
	private const float CURSOR_DEPTH = 0.1f;

	private static Transform mSoundRoot;

	/// <summary>
	/// Pairs a value with an integer key; a list of them sorts by ascending key.
	/// </summary>
	public class SortingHelper : IComparable<SortingHelper>
	{
		public int key;
		public object value;

		public SortingHelper(int key, object value)
		{
			this.key = key;
			this.value = value;
		}

		public int CompareTo(SortingHelper other)
		{
			return key.CompareTo(other.key);
		}
	}

	#region Text

	/// <summary>
	/// Adds a white text in the given material, and the font that belongs to that material, to
	/// textObject.
	/// </summary>
	public static CCText CreateText(GameObject textObject, Material material, string text)
	{
		CCText ccText = textObject.AddComponent<CCText>();
		ccText.Text = text;
		ccText.GetComponent<Renderer>().sharedMaterial = material;
		ccText.Font = BitmapManager.GetFont(material);
		ccText.Color = Color.white;
		return ccText;
	}

	/// <summary>
	/// Copies the text on textObject into a new object beside it, drawn in the shadow material and
	/// moved by offset. The shadow sits behind the text; a negative depth moves it further back.
	/// The shadow keeps the text, anchors and alignment of the moment it is made.
	/// </summary>
	public static GameObject CreateTextShadow(GameObject textObject, Material material, Vector2 offset, float depth = 0f, Color? color = null)
	{
		CCText text = textObject.GetComponent<CCText>();

		GameObject shadowObject = new GameObject(textObject.name + "_Shadow");
		shadowObject.layer = textObject.layer;
		shadowObject.transform.parent = textObject.transform.parent;
		shadowObject.transform.localPosition = textObject.transform.localPosition + new Vector3(offset.x, offset.y, TEXT_SHADOW_DEPTH - depth);
		shadowObject.transform.localRotation = textObject.transform.localRotation;
		shadowObject.transform.localScale = textObject.transform.localScale;

		CCText shadow = CreateText(shadowObject, material, text.Text);
		shadow.Alignment = text.Alignment;
		shadow.HorizontalAnchor = text.HorizontalAnchor;
		shadow.VerticalAnchor = text.VerticalAnchor;
		shadow.LineHeight = text.LineHeight;
		if (color.HasValue)
		{
			shadow.Color = color.Value;
		}
		return shadowObject;
	}

	/// <summary>
	/// A shadow right behind the text, used as its outline.
	/// </summary>
	public static GameObject CreateTextBackground(GameObject textObject, Material material, float depth = 0f)
	{
		return CreateTextShadow(textObject, material, Vector2.zero, depth);
	}

	#endregion

	#region Time

	public static IEnumerator WaitForRealSeconds(float seconds)
	{
		// Real time goes on while the time scale is 0, so this also ends during a pause.
		float end = Time.realtimeSinceStartup + seconds;
		while (Time.realtimeSinceStartup < end)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Runs action once the current frame is rendered; the coroutine runs on owner.
	/// </summary>
	public static void CallAtEndOfFrame(Action action, MonoBehaviour owner)
	{
		owner.StartCoroutine(CallAtEndOfFrameCoroutine(action));
	}

	public static void CallAtEndOfFrame<T>(Action<T> action, T value, MonoBehaviour owner)
	{
		owner.StartCoroutine(CallAtEndOfFrameCoroutine(() => action(value)));
	}

	private static IEnumerator CallAtEndOfFrameCoroutine(Action action)
	{
		yield return new WaitForEndOfFrame();
		action();
	}

	#endregion

	#region Sound

	/// <summary>
	/// Plays the sound at position as soon as the game is no longer paused.
	/// </summary>
	public static void PlaySoundWhenUnpaused(MonoBehaviour owner, string soundGroup, Vector3 position)
	{
		owner.StartCoroutine(PlaySoundWhenUnpausedCoroutine(soundGroup, position));
	}

	private static IEnumerator PlaySoundWhenUnpausedCoroutine(string soundGroup, Vector3 position)
	{
		while (TimeScaleHandler.IsPaused())
		{
			yield return null;
		}
		MasterAudio.PlaySound3DAtVector3(soundGroup, position);
	}

	/// <summary>
	/// The parent of the objects that carry sounds; made again when the scene that held it is gone.
	/// </summary>
	public static Transform GetSoundRoot()
	{
		if (mSoundRoot == null)
		{
			mSoundRoot = new GameObject("SoundRoot").transform;
		}
		return mSoundRoot;
	}

	#endregion

	#region Input

	public static bool GetTouchByFingerId(int fingerId, out Touch touch)
	{
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch current = Input.GetTouch(i);
			if (current.fingerId == fingerId)
			{
				touch = current;
				return true;
			}
		}
		touch = default(Touch);
		return false;
	}

	/// <summary>
	/// Whether the ray through the screen position hits the collider, seen through the UI camera
	/// for UI objects and through the main camera otherwise.
	/// </summary>
	public static bool CheckIfScreenpositionIsOnCollider(Collider collider, Vector2 screenPosition)
	{
		Camera camera = collider.gameObject.layer == LayerMask.NameToLayer("UI") ? GlobalGameObjects.UICamera : Camera.main;
		Ray ray = camera.ScreenPointToRay(new Vector3(screenPosition.x, screenPosition.y, 0f));
		RaycastHit hit;
		return collider.Raycast(ray, out hit, Mathf.Infinity);
	}

	/// <summary>
	/// The four corners around the input handler's colliders as seen on screen, in world positions
	/// of the UI camera: upper right, upper left, lower right, lower left.
	/// </summary>
	public static Vector3[] CalculateCursorWorldPositionForInputHandler(InputHandler inputHandler, Camera uiCamera)
	{
		Camera camera = inputHandler.GetReferenceCamera();
		Vector3 min = inputHandler.transform.position + inputHandler.minColliderDimensions;
		Vector3 max = inputHandler.transform.position + inputHandler.maxColliderDimensions;

		// The screen rectangle that holds all eight corners of the bounds.
		float left = float.MaxValue;
		float right = float.MinValue;
		float bottom = float.MaxValue;
		float top = float.MinValue;
		for (int i = 0; i < 8; i++)
		{
			Vector3 corner = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
			Vector3 screenCorner = camera.WorldToScreenPoint(corner);
			left = Mathf.Min(left, screenCorner.x);
			right = Mathf.Max(right, screenCorner.x);
			bottom = Mathf.Min(bottom, screenCorner.y);
			top = Mathf.Max(top, screenCorner.y);
		}

		return new Vector3[]
		{
			uiCamera.ScreenToWorldPoint(new Vector3(right, top, CURSOR_DEPTH)),
			uiCamera.ScreenToWorldPoint(new Vector3(left, top, CURSOR_DEPTH)),
			uiCamera.ScreenToWorldPoint(new Vector3(right, bottom, CURSOR_DEPTH)),
			uiCamera.ScreenToWorldPoint(new Vector3(left, bottom, CURSOR_DEPTH))
		};
	}

	#endregion

	#region Positions

	/// <summary>
	/// Where the main camera's ray through the screen position meets the plane of the given z.
	/// </summary>
	public static Vector3 ProjectScreenToWorldPositionWithFixedZ(Vector3 screenPosition, float z)
	{
		Ray ray = Camera.main.ScreenPointToRay(screenPosition);
		return ray.origin + ray.direction * ((z - ray.origin.z) / ray.direction.z);
	}

	/// <summary>
	/// The point of the pasture under the screen position: the terrain the main camera's ray hits,
	/// or where the ray meets the ground plane y = 0.
	/// </summary>
	public static Vector3 GetWorldPositionForScreenPosition(Vector3 screenPosition)
	{
		Ray ray = Camera.main.ScreenPointToRay(screenPosition);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, Mathf.Infinity, LayerMask.GetMask("Terrain")))
		{
			return hit.point;
		}
		return ray.origin + ray.direction * (-ray.origin.y / ray.direction.y);
	}

	public static bool IsPointOnScreen(Vector3 screenPoint)
	{
		// A negative z lies behind the camera.
		return screenPoint.z >= 0f && screenPoint.x >= 0f && screenPoint.x <= Screen.width && screenPoint.y >= 0f && screenPoint.y <= Screen.height;
	}

	/// <summary>
	/// Whether point lies inside the ellipse on the ground around center, with radii.x along x and
	/// radii.y along z.
	/// </summary>
	public static bool CheckEllipse(Vector3 center, Vector2 radii, Vector3 point)
	{
		float x = (point.x - center.x) / radii.x;
		float z = (point.z - center.z) / radii.y;
		return x * x + z * z <= 1f;
	}

	/// <summary>
	/// The world scale of the transform: its local scale times that of every parent.
	/// </summary>
	public static Vector3 GetGlobalScaleForTransform(Transform transform)
	{
		Vector3 scale = Vector3.one;
		for (Transform current = transform; current != null; current = current.parent)
		{
			Vector3 localScale = current.localScale;
			scale = new Vector3(scale.x * localScale.x, scale.y * localScale.y, scale.z * localScale.z);
		}
		return scale;
	}

	/// <summary>
	/// The box around the bounds of all colliders and the average of their centers, each relative
	/// to origin. All three stay zero when there is no collider.
	/// </summary>
	public static void CalculateCombinedBoundsForColliders(Collider[] colliders, Vector3 origin, ref Vector3 min, ref Vector3 max, ref Vector3 averageCenter)
	{
		min = Vector3.zero;
		max = Vector3.zero;
		averageCenter = Vector3.zero;
		for (int i = 0; i < colliders.Length; i++)
		{
			Bounds bounds = colliders[i].bounds;
			Vector3 colliderMin = bounds.min - origin;
			Vector3 colliderMax = bounds.max - origin;
			if (i == 0)
			{
				min = colliderMin;
				max = colliderMax;
			}
			else
			{
				min = new Vector3(Mathf.Min(min.x, colliderMin.x), Mathf.Min(min.y, colliderMin.y), Mathf.Min(min.z, colliderMin.z));
				max = new Vector3(Mathf.Max(max.x, colliderMax.x), Mathf.Max(max.y, colliderMax.y), Mathf.Max(max.z, colliderMax.z));
			}
			averageCenter += bounds.center - origin;
		}
		if (colliders.Length > 0)
		{
			averageCenter /= colliders.Length;
		}
	}

	#endregion

	public static T Choose<T>(params T[] options)
	{
		return options[UnityEngine.Random.Range(0, options.Length)];
	}

	#region Gizmos

	/// <summary>
	/// Draws a circle on the ground around center.
	/// </summary>
	public static void DrawCircle(float radius, Vector3 center, int segments)
	{
		DrawEllipse(center, radius, radius, segments);
	}

	/// <summary>
	/// Draws an upright cylinder standing on position, with size.x and size.z as its radii and
	/// size.y as its height.
	/// </summary>
	public static void DrawCylinder(Vector3 size, Vector3 position, int segments)
	{
		Vector3 top = position + Vector3.up * size.y;
		DrawEllipse(position, size.x, size.z, segments);
		DrawEllipse(top, size.x, size.z, segments);
		for (int i = 0; i < segments; i++)
		{
			Vector3 rim = GetEllipsePoint(size.x, size.z, i, segments);
			Gizmos.DrawLine(position + rim, top + rim);
		}
	}

	private static void DrawEllipse(Vector3 center, float radiusX, float radiusZ, int segments)
	{
		for (int i = 0; i < segments; i++)
		{
			Gizmos.DrawLine(center + GetEllipsePoint(radiusX, radiusZ, i, segments), center + GetEllipsePoint(radiusX, radiusZ, i + 1, segments));
		}
	}

	private static Vector3 GetEllipsePoint(float radiusX, float radiusZ, int index, int segments)
	{
		float angle = index * 2f * Mathf.PI / segments;
		return new Vector3(Mathf.Cos(angle) * radiusX, 0f, Mathf.Sin(angle) * radiusZ);
	}

	#endregion
}
