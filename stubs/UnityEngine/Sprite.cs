// Stand-in for the Unity engine's Sprite: a rectangle of a texture with a pivot and a scale in
// pixels per unit, from which its bounds are computed as the engine does.
namespace UnityEngine
{
	public class Sprite : Object
	{
		private Texture2D mTexture;
		private Rect mRect;
		private Vector2 mPivot;
		private float mPixelsPerUnit;

		// For the asset loader.
		private Sprite()
		{
			mPixelsPerUnit = 100f;
		}

		private Sprite(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			mTexture = texture;
			mRect = rect;
			mPivot = pivot;
			mPixelsPerUnit = pixelsPerUnit;
		}

		/// <summary>
		/// pivot is given in fractions of the rect, (0.5, 0.5) being its centre.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			return new Sprite(texture, rect, new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit);
		}

		/// <summary>
		/// The blank sprite that stands for art that has no file: the whole placeholder texture,
		/// one unit square, pivot in the centre.
		/// </summary>
		public static Sprite Placeholder(string name)
		{
			Texture2D texture = Texture2D.Placeholder();
			Sprite sprite = Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f);
			sprite.name = name;
			return sprite;
		}

		public Texture2D texture
		{
			get { return mTexture; }
		}

		public Rect rect
		{
			get { return mRect; }
		}

		/// <summary>
		/// Where the sprite lies in its texture (the whole rect: sprites are not packed tighter).
		/// </summary>
		public Rect textureRect
		{
			get { return mRect; }
		}

		/// <summary>
		/// In pixels from the rect's bottom left corner.
		/// </summary>
		public Vector2 pivot
		{
			get { return mPivot; }
		}

		/// <summary>
		/// In the sprite's own space: the rect in units, placed so the pivot is at the origin, 0.2
		/// units deep as in the engine.
		/// </summary>
		public Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(mRect.width / mPixelsPerUnit, mRect.height / mPixelsPerUnit, 0.2f);
				Vector3 center = new Vector3((mRect.width * 0.5f - mPivot.x) / mPixelsPerUnit, (mRect.height * 0.5f - mPivot.y) / mPixelsPerUnit, 0f);
				return new Bounds(center, size);
			}
		}
	}
}
