// Stand-in for the Unity engine's Material and Shader. Nothing is drawn: a material keeps its
// shader, name, render queue and every property set on it, and reads them back; a shader is a
// name, and its global properties are kept.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		private static Dictionary<string, Shader> mShaders = new Dictionary<string, Shader>();
		private static Dictionary<string, float> mGlobalFloats = new Dictionary<string, float>();

		private Shader(string name)
		{
			this.name = name;
		}

		/// <summary>
		/// The shader of that name; the same object for the same name.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader shader;
			if (!mShaders.TryGetValue(name, out shader))
			{
				shader = new Shader(name);
				mShaders[name] = shader;
			}
			return shader;
		}

		public static void SetGlobalFloat(string propertyName, float value)
		{
			mGlobalFloats[propertyName] = value;
		}
	}

	public class Material : Object
	{
		private Dictionary<string, Color> mColors = new Dictionary<string, Color>();
		private Dictionary<string, float> mFloats = new Dictionary<string, float>();
		private Dictionary<string, Texture> mTextures = new Dictionary<string, Texture>();
		private Dictionary<string, Matrix4x4> mMatrices = new Dictionary<string, Matrix4x4>();

		public Shader shader;
		public int renderQueue = 2000;

		private static Material mDefault = null;

		// The renderer whose own copy this material is (see Renderer.material).
		internal Renderer mInstanceOwner;

		// For the asset loader.
		private Material()
		{
			mColors["_Color"] = Color.white;
		}

		/// <summary>
		/// The main colour starts white, as the engine's shaders declare it.
		/// </summary>
		public Material(Shader shader)
		{
			this.shader = shader;
			mColors["_Color"] = Color.white;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			renderQueue = source.renderQueue;
			mColors = new Dictionary<string, Color>(source.mColors);
			mFloats = new Dictionary<string, float>(source.mFloats);
			mTextures = new Dictionary<string, Texture>(source.mTextures);
			mMatrices = new Dictionary<string, Matrix4x4>(source.mMatrices);
		}

		/// <summary>
		/// The engine's default material, which the primitives are made with; one for all.
		/// </summary>
		internal static Material DefaultMaterial()
		{
			if (mDefault == null)
			{
				mDefault = new Material(Shader.Find("Standard"));
				mDefault.name = "Default-Material";
			}
			return mDefault;
		}

		/// <summary>
		/// The blank material that stands for one that has no file: a sprite material named so.
		/// </summary>
		public static Material Placeholder(string name)
		{
			Material material = new Material(Shader.Find("Sprites/Default"));
			material.name = name;
			return material;
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public void SetColor(string propertyName, Color value)
		{
			mColors[propertyName] = value;
		}

		/// <summary>
		/// A property never set reads as the zero value.
		/// </summary>
		public Color GetColor(string propertyName)
		{
			Color value;
			return mColors.TryGetValue(propertyName, out value) ? value : new Color(0f, 0f, 0f, 0f);
		}

		public void SetFloat(string propertyName, float value)
		{
			mFloats[propertyName] = value;
		}

		public float GetFloat(string propertyName)
		{
			float value;
			return mFloats.TryGetValue(propertyName, out value) ? value : 0f;
		}

		/// <summary>
		/// Integers are kept as floats, as the engine does.
		/// </summary>
		public void SetInt(string propertyName, int value)
		{
			SetFloat(propertyName, value);
		}

		public void SetTexture(string propertyName, Texture value)
		{
			mTextures[propertyName] = value;
		}

		public Texture GetTexture(string propertyName)
		{
			Texture value;
			return mTextures.TryGetValue(propertyName, out value) ? value : null;
		}

		public void SetMatrix(string propertyName, Matrix4x4 value)
		{
			mMatrices[propertyName] = value;
		}
	}
}
