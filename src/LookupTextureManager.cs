/*
 * For each configured sprite group, this builds a small point-filtered texture that stores every
 * sprite's rectangle inside its source texture as colour values. It hands that texture and its
 * pixel width to the group's materials as _LookupTex and _PixelSizeX. GetInstance finds the
 * manager in the scene and runs Init once. GetTexture and GetUv then read the stored results by
 * group name and sprite name.
 */
using UnityEngine;
using System.Collections.Generic;

public class LookupTextureManager : MonoBehaviour
{
	/// <summary>
	/// The group's name is the key for GetTexture and GetUv. It must be unique, because Init adds
	/// it with Dictionary.Add, which throws on a duplicate.
	/// </summary>
	[System.Serializable]
	public class LookupObject
	{
		public string name;
		public Sprite[] sprites;
		public Material[] materials;
	}
	
	[SerializeField]
	private LookupObject[] lookupObjects;

    public class LookupData
    {
        public Texture2D texture;
        public Vector2 pixelSize;
        public Dictionary<string, Vector2> uv = new Dictionary<string, Vector2>();
    }

	private Dictionary<string, LookupData> mData;
    private bool mInitialized = false;

    private static LookupTextureManager mInstance = null;
    /// <summary>
    /// A LookupTextureManager must exist in the scene on the first call. Init runs right after that
    /// first successful search.
    /// </summary>
    public static LookupTextureManager GetInstance()
    {
        if (mInstance == null)
        {
            mInstance = GameObject.FindObjectOfType<LookupTextureManager>();
            mInstance.Init();
        }
        return mInstance;
    }

	private void Init()
    {
        if (!mInitialized)
        {
            mData = new Dictionary<string, LookupData>();

            foreach (var lookupObject in lookupObjects)
            {
                LookupData d = new LookupData();
                mData.Add(lookupObject.name, d);

                int spriteAmount = lookupObject.sprites.Length;

                int width = 2;
                int height = 2;
                // The texture grows in powers of two until it has two pixels per sprite, doubling
                // width and height in turn, so width is always even. Example with 5 sprites, which
                // need 10 pixels: 2x2 gives 4, 4x2 gives 8, 4x4 gives 16, so the texture is 4x4.
                while (width * height < (spriteAmount * 2))
                {
                    if (width == height)
                        width *= 2;
                    else
                        height *= 2;
                }

                d.pixelSize = new Vector2(1f / width, 1f / height);
                d.texture = new Texture2D(width, height, TextureFormat.ARGB32, false);
                d.texture.filterMode = FilterMode.Point;

                Color[] colors = new Color[height * width];

                for (int row = 0; row < height; row++)
                {
                    // The loop steps two columns at a time. The left pixel of each pair holds the
                    // sprite's x range and the right pixel its y range. spriteIndex equals
                    // arrayIndex / 2; for example, column 2 of row 1 in a 4-wide texture is pixel
                    // 6, which is sprite 3.
                    for (int column = 0; column < width; column += 2)
                    {
                        // convert x, y in 2d space to 1d index
                        int arrayIndex = column + row * width;
                        int spriteIndex = (column / 2) + row * (width / 2);

                        // filling is not done, stop here
                        if (arrayIndex >= spriteAmount * 2)
                        {
                            // Pairs past the last sprite are filled black. In the 5-sprite
                            // example, pixels 10 to 15 are black.
                            colors[arrayIndex] = Color.black;
                            colors[arrayIndex + 1] = Color.black;
                            continue;
                        }

                        Sprite sprite = lookupObject.sprites[spriteIndex];
                        // The entry is stored with Add, so two sprites with the same name in one
                        // group throw. The stored UV is the centre of the left pixel: column 2,
                        // row 1 in a 4x4 texture gives (0.625, 0.375).
                        d.uv.Add(sprite.name, new Vector2((column + 0.5f) * d.pixelSize.x, (row + 0.5f) * d.pixelSize.y));

                        float textureWidth = sprite.texture.width;
                        float textureHeight = sprite.texture.height;
                        Rect textureRect = sprite.textureRect;

                        Color c = new Color();

                        // The rectangle is widened by 3 texels on each side before it is divided
                        // by the source texture size. SplitFloat then clamps the result into 0..1.
                        float offset = 3;
                        Vector2 xSplitted = SplitFloat((textureRect.xMin - offset) / textureWidth);
                        c.r = xSplitted.x;
                        c.g = xSplitted.y;
                        Vector2 yMaxSplitted = SplitFloat((textureRect.xMax + offset) / textureWidth);
                        c.b = yMaxSplitted.x;
                        c.a = yMaxSplitted.y;
                        colors[arrayIndex] = c;

                        Vector2 ySplitted = SplitFloat((textureRect.yMin - offset) / textureHeight);
                        c.r = ySplitted.x;
                        c.g = ySplitted.y;
                        Vector2 xMaxSplitted = SplitFloat((textureRect.yMax + offset) / textureHeight);
                        c.b = xMaxSplitted.x;
                        c.a = xMaxSplitted.y;
                        colors[arrayIndex + 1] = c;
                    }
                }

                d.texture.SetPixels(colors);
                d.texture.Apply();

                foreach (var material in lookupObject.materials)
                {
                    material.SetTexture("_LookupTex", d.texture);
                    material.SetFloat("_PixelSizeX", d.pixelSize.x);
                }
            }
            // The inspector array is released once everything is built. mInitialized keeps Init
            // from running a second time.
            lookupObjects = null;
            mInitialized = true;
        }
    }

    /// <summary>
    /// This spreads one 0..1 value over two colour channels. x keeps two decimal places, and y
    /// holds the rest scaled by 100. Example: 0.4567 gives x 0.45 and y about 0.67, and x + y / 100
    /// gives back the clamped input.
    /// </summary>
    private Vector2 SplitFloat(float input)
    {
        input = Mathf.Clamp01(input);

        Vector2 vec = Vector2.zero;
        vec.x = Mathf.FloorToInt(input * 100f) / 100f;
        vec.y = (input - vec.x) * 100f;

        return vec;
    }

    /// <summary>
    /// Returns null for an unknown group name.
    /// </summary>
    public Texture2D GetTexture(string objectName)
    {
        if (mData.ContainsKey(objectName))
            return mData[objectName].texture;

        return null;
    }

    /// <summary>
    /// Returns Vector2.zero when either the group or the sprite is unknown. Real entries are pixel
    /// centres and are always above zero, so zero never matches one.
    /// </summary>
    public Vector2 GetUv(string objectName, string spriteName)
    {
        if (mData.ContainsKey(objectName))
        {
            LookupData d = mData[objectName];

            if (d.uv.ContainsKey(spriteName))
                return d.uv[spriteName];
        }
            
        return Vector2.zero;
    }
}
