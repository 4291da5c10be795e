// Stand-in for the Unity engine's Camera (with CameraClearFlags and TransparencySortMode). Nothing
// is drawn; the projection between world, viewport and screen is computed as the engine does it,
// orthographic and perspective, from the camera's transform, viewport rect and the screen (or the
// target texture) size. Render only clears the target texture to the background colour.
using System;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	public enum TransparencySortMode
	{
		Default = 0,
		Perspective = 1,
		Orthographic = 2
	}

	public class Camera : Behaviour
	{
		private Rect mRect = new Rect(0f, 0f, 1f, 1f);

		public bool orthographic = false;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth = 0f;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0.02f);
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public int cullingMask = -1;
		public RenderTexture targetTexture = null;
		public TransparencySortMode transparencySortMode = TransparencySortMode.Default;

		/// <summary>
		/// The first enabled camera tagged "MainCamera".
		/// </summary>
		public static Camera main
		{
			get
			{
				Object[] cameras = FindObjectsOfType(typeof(Camera));
				for (int i = 0; i < cameras.Length; i++)
				{
					Camera camera = (Camera)cameras[i];
					if (camera.isActiveAndEnabled && camera.CompareTag("MainCamera"))
					{
						return camera;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// The viewport rect, in fractions of the screen.
		/// </summary>
		public Rect rect
		{
			get { return mRect; }
			set { mRect = value; }
		}

		/// <summary>
		/// The viewport in pixels of the screen or of the target texture, the rect clamped to it.
		/// </summary>
		public Rect pixelRect
		{
			get
			{
				float targetWidth = (targetTexture != null) ? targetTexture.width : Screen.width;
				float targetHeight = (targetTexture != null) ? targetTexture.height : Screen.height;
				float xMin = Mathf.Clamp01(mRect.xMin);
				float yMin = Mathf.Clamp01(mRect.yMin);
				float xMax = Mathf.Clamp01(mRect.xMax);
				float yMax = Mathf.Clamp01(mRect.yMax);
				return new Rect(xMin * targetWidth, yMin * targetHeight, Mathf.Max(0f, xMax - xMin) * targetWidth, Mathf.Max(0f, yMax - yMin) * targetHeight);
			}
		}

		public int pixelWidth
		{
			get { return (int)pixelRect.width; }
		}

		public int pixelHeight
		{
			get { return (int)pixelRect.height; }
		}

		/// <summary>
		/// Width over height of the viewport.
		/// </summary>
		public float aspect
		{
			get
			{
				Rect pixels = pixelRect;
				return (pixels.height > 0f) ? pixels.width / pixels.height : 1f;
			}
		}

		/// <summary>
		/// Nothing is drawn: the target texture is cleared to the background colour, as a frame
		/// with no visible objects.
		/// </summary>
		public void Render()
		{
			if (targetTexture != null && (clearFlags == CameraClearFlags.SolidColor || clearFlags == CameraClearFlags.Skybox))
			{
				targetTexture.Fill(backgroundColor);
			}
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 view = WorldToView(position);
			float halfHeight;
			if (orthographic)
			{
				halfHeight = orthographicSize;
			}
			else
			{
				halfHeight = view.z * HalfFieldOfViewTan();
			}
			float halfWidth = halfHeight * aspect;
			return new Vector3(view.x / halfWidth * 0.5f + 0.5f, view.y / halfHeight * 0.5f + 0.5f, view.z);
		}

		/// <summary>
		/// The z of the viewport point is the distance in front of the camera.
		/// </summary>
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float halfHeight;
			if (orthographic)
			{
				halfHeight = orthographicSize;
			}
			else
			{
				halfHeight = position.z * HalfFieldOfViewTan();
			}
			float halfWidth = halfHeight * aspect;
			Vector3 view = new Vector3((position.x - 0.5f) * 2f * halfWidth, (position.y - 0.5f) * 2f * halfHeight, position.z);
			return transform.position + transform.rotation * view;
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect pixels = pixelRect;
			return new Vector3((position.x - pixels.x) / pixels.width, (position.y - pixels.y) / pixels.height, position.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect pixels = pixelRect;
			return new Vector3(pixels.x + position.x * pixels.width, pixels.y + position.y * pixels.height, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		/// <summary>
		/// The ray starts on the near plane: along the view direction for an orthographic camera,
		/// away from the camera's position for a perspective one.
		/// </summary>
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 direction = orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
			return new Ray(origin, direction);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}

		/// <summary>
		/// Whether any part of the world-space box lies in the camera's view volume.
		/// </summary>
		internal bool SeesBounds(Bounds bounds)
		{
			Vector3 min = bounds.min;
			Vector3 max = bounds.max;
			Vector3[] corners = new Vector3[8];
			for (int i = 0; i < 8; i++)
			{
				corners[i] = WorldToView(new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z));
			}
			float tanHeight = orthographic ? 0f : HalfFieldOfViewTan();
			float tanWidth = tanHeight * aspect;
			float halfHeight = orthographic ? orthographicSize : 0f;
			float halfWidth = halfHeight * aspect;
			// Each side of the view volume as: inside when a*x + b*y + c*z + d <= 0.
			float[,] planes = new float[,] {
				{ 1f, 0f, -tanWidth, -halfWidth },
				{ -1f, 0f, -tanWidth, -halfWidth },
				{ 0f, 1f, -tanHeight, -halfHeight },
				{ 0f, -1f, -tanHeight, -halfHeight },
				{ 0f, 0f, -1f, nearClipPlane },
				{ 0f, 0f, 1f, -farClipPlane }
			};
			for (int p = 0; p < 6; p++)
			{
				bool allOutside = true;
				for (int i = 0; i < 8 && allOutside; i++)
				{
					Vector3 c = corners[i];
					allOutside = planes[p, 0] * c.x + planes[p, 1] * c.y + planes[p, 2] * c.z + planes[p, 3] > 0f;
				}
				if (allOutside)
				{
					return false;
				}
			}
			return true;
		}

		private Vector3 WorldToView(Vector3 position)
		{
			return Quaternion.Inverse(transform.rotation) * (position - transform.position);
		}

		private float HalfFieldOfViewTan()
		{
			return (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
		}
	}
}
