/*
 * Displays a horizontal progress bar built from a background quad and one or two foreground quads.
 * Each quad is textured from a sprite's region and parented under a shared root object. Create
 * makes the GameObject and calls Init, which builds the child renderers and meshes, draws the
 * background once and then calls SetValue. Each SetValue clamps the value and rebuilds the
 * foreground quads, shortening them and cropping their UVs so the sprite is cut rather than
 * squeezed. The optional second foreground fills over a narrower band of progress, scaled by how
 * much narrower its sprite is.
 */
using System;
using UnityEngine;

public class ProgressBar : MonoBehaviour {

	/// <summary>
	/// Lazily created parent for all bars; Unity's null check means a destroyed root is created
	/// again on the next access.
	/// </summary>
	static GameObject _progressbarRoot;
	
	static public GameObject progressbarRoot {
		get {
			if (_progressbarRoot == null)
				_progressbarRoot = new GameObject("_Progressbars");
			return _progressbarRoot;
		}
	}
	
	protected Vector3 mPosition;
	protected Vector3 mSize;
	protected Sprite mBackgroundSprite;
	protected Mesh mBackgroundMesh;
	protected MeshRenderer mBackgroundMeshRenderer;
	protected MeshFilter mBackgroundMeshFilter;
	
	protected Vector3 mForegroundSizeA;
	protected Sprite mForegroundSpriteA;
	protected Mesh mForegroundMeshA;
	protected MeshRenderer mForegroundMeshRendererA;
	protected MeshFilter mForegroundMeshFilterA;
	
	protected Vector3 mForegroundSizeB;
	protected Sprite mForegroundSpriteB;
	protected Mesh mForegroundMeshB;
	protected MeshRenderer mForegroundMeshRendererB;
	protected MeshFilter mForegroundMeshFilterB;
	
	protected float mMinValue;
	protected float mMaxValue;
	protected bool mRightToLeft;
	
	private Vector3 mOffsetA;
	private Vector3 mOffsetB;

	public float value;
	
	public static ProgressBar Create(
		Vector3 position,
		Vector3 size,
		Sprite backgroundSprite,
		Sprite foregroundSprite,
		float minValue,
		float maxValue,
		float startValue,
		Material mat = null,
		bool rightToLeft = false,
		bool backToFront = false,
		Vector3 offset = new Vector3()
	) {
		// Single-foreground form; it passes null for the second sprite, so no second quad is
		// built.
		return Create(position, size, backgroundSprite, foregroundSprite, null, minValue, maxValue, startValue, 
			mat, rightToLeft, backToFront, offset, Vector3.zero);
	}
	
	public static ProgressBar Create(
		Vector3 position,
		Vector3 size,
		Sprite backgroundSprite,
		Sprite foregroundSpriteA,
		Sprite foregroundSpriteB,
		float minValue,
		float maxValue,
		float startValue,
		Material mat = null,
		bool rightToLeft = false,
		bool backToFront = false,
		Vector3 offsetA = new Vector3(),
		Vector3 offsetB = new Vector3()
	) {
		// A GUID name keeps each bar's object name distinct.
		GameObject go = new GameObject(Guid.NewGuid().ToString());
		go.transform.parent = ProgressBar.progressbarRoot.transform;
		go.transform.position = position;
		ProgressBar bar = go.AddComponent<ProgressBar>();
		
		bar.Init(position, size, backgroundSprite, foregroundSpriteA, foregroundSpriteB,
			minValue, maxValue, startValue, mat, rightToLeft, backToFront, offsetA, offsetB);
		
		return bar;
	}
	
	private void Init(
		Vector3 position,
		Vector3 size,
		Sprite backgroundSprite,
		Sprite foregroundSpriteA,
		Sprite foregroundSpriteB,
		float minValue,
		float maxValue,
		float startValue,
		Material mat,
		bool rightToLeft,
		bool backToFront,
		Vector3 offsetA,
		Vector3 offsetB
		) {
		
		mPosition = position;
		mSize = size;
		mBackgroundSprite = backgroundSprite;
		mForegroundSpriteA = foregroundSpriteA;
		mForegroundSpriteB = foregroundSpriteB;
		mMinValue = minValue;
		mMaxValue = maxValue;
		mRightToLeft = rightToLeft;
		mOffsetA = offsetA;
		mOffsetB = offsetB;
		
		transform.position = position;
		
		// backToFront flips the signs of the child z offsets, which swaps whether the background
		// or the foreground lies further along local z.
		float depthDir = backToFront == true ? -1f : 1f;
		
		mBackgroundMesh = new Mesh();
		mBackgroundMesh.name = "ProgressBarBackground";
		GameObject bgMeshRend = new GameObject("Background");
		bgMeshRend.transform.parent = transform;
		bgMeshRend.transform.localPosition = new Vector3(0f, 0f, 0.05f * depthDir);
		mBackgroundMeshFilter = bgMeshRend.AddComponent<MeshFilter>();
		mBackgroundMeshFilter.sharedMesh = mBackgroundMesh;
		mBackgroundMeshRenderer = bgMeshRend.AddComponent<MeshRenderer>();
		mBackgroundMeshRenderer.sharedMaterial = mat;
		
		mForegroundMeshA = new Mesh();
		mForegroundMeshA.name = "ProgressBarForegroundA";
		// Foreground size is the bar size scaled by the ratio of the sprites' bounds; a bar 2 wide
		// with a 1.8 wide foreground over a 2.0 wide background gives 1.8. Both sprites are
		// dereferenced here.
		mForegroundSizeA.x = mSize.x * (foregroundSpriteA.bounds.size.x / backgroundSprite.bounds.size.x);
		mForegroundSizeA.y = mSize.y * (foregroundSpriteA.bounds.size.y / backgroundSprite.bounds.size.y);
		GameObject fgMeshRendA = new GameObject("Foreground");
		fgMeshRendA.transform.parent = transform;
		fgMeshRendA.transform.localPosition = new Vector3(0f, 0f, -0.05f * depthDir) + mOffsetA;
		mForegroundMeshFilterA = fgMeshRendA.AddComponent<MeshFilter>();
		mForegroundMeshFilterA.sharedMesh = mForegroundMeshA;
		mForegroundMeshRendererA = fgMeshRendA.AddComponent<MeshRenderer>();
		mForegroundMeshRendererA.sharedMaterial = mat;
		
		if (mForegroundSpriteB != null) {
			mForegroundMeshB = new Mesh();
			mForegroundMeshB.name = "ProgressBarForegroundB";
			mForegroundSizeB.x = mSize.x * (foregroundSpriteB.bounds.size.x / backgroundSprite.bounds.size.x);
			mForegroundSizeB.y = mSize.y * (foregroundSpriteB.bounds.size.y / backgroundSprite.bounds.size.y);
			GameObject fgMeshRendB = new GameObject("Foreground_02");
			fgMeshRendB.transform.parent = transform;
			// offsetB is added on top of offsetA, so it places the second foreground relative to
			// the first.
			fgMeshRendB.transform.localPosition = new Vector3(0f, 0f, -0.075f * depthDir) + mOffsetA + mOffsetB;
			mForegroundMeshFilterB = fgMeshRendB.AddComponent<MeshFilter>();
			mForegroundMeshFilterB.sharedMesh = mForegroundMeshB;
			mForegroundMeshRendererB = fgMeshRendB.AddComponent<MeshRenderer>();
			mForegroundMeshRendererB.sharedMaterial = mat;
		}
		
		// The background is built here once, because SetValue only rebuilds the foreground meshes.
		RecalculateBackgroundMesh();
		SetValue(startValue);
	}
	
	public void SetScale(Vector3 scale) {
		this.transform.localScale = scale;
	}
	
	public void SetValue(float newValue) {
		// Clamping first keeps the progress fraction within 0..1 when max is above min.
		value = Mathf.Clamp(newValue, mMinValue, mMaxValue);
		RecalculateForegroundMesh();
	}

	/// <summary>
	/// Applies the layer to the bar and to each child renderer object, skipping the second
	/// foreground when it was not created.
	/// </summary>
	public void SetLayer(int layer) {
		gameObject.layer = layer;
		mBackgroundMeshRenderer.gameObject.layer = layer;
		mForegroundMeshRendererA.gameObject.layer = layer;
		if (mForegroundMeshRendererB != null) {
			mForegroundMeshRendererB.gameObject.layer = layer;
		}
	}
	
	/// <summary>
	/// Replaces the z depths set by Init while keeping the offsets; the backToFront sign from Init
	/// is not applied here.
	/// </summary>
	public void SetDepth(float background, float foregroundA, float foregroundB) {
		mBackgroundMeshRenderer.transform.localPosition = new Vector3(0f, 0f, background);
		mForegroundMeshRendererA.transform.localPosition = new Vector3(0f, 0f, foregroundA) + mOffsetA;
		if( mForegroundMeshRendererB != null ) {
			mForegroundMeshRendererB.transform.localPosition = new Vector3(0f, 0f, foregroundB) + mOffsetA + mOffsetB;
		}
	}
	
	private void RecalculateBackgroundMesh() {
		mBackgroundMesh.Clear();
		
		Vector3[] vertices = new Vector3[4];
		Vector2[] uvs = new Vector2[4];
		Color[] colors = new Color[4];
		// Vertices are ordered bottom-left, bottom-right, top-left, top-right, and these indices
		// make two triangles from that order; every quad in this class uses the same layout.
		int[] triangles = new int[] { 0, 2, 3, 0, 3, 1 };
		
		vertices[0] = new Vector3( -(mSize.x / 2), -(mSize.y / 2) );
		vertices[1] = new Vector3((mSize.x / 2), -(mSize.y / 2) );
		vertices[2] = new Vector3( -(mSize.x / 2), mSize.y / 2 );
		vertices[3] = new Vector3((mSize.x / 2), mSize.y / 2);
		
		// UVs are the sprite's texture rect divided by the texture size, so only that sprite's
		// region of a shared atlas is sampled.
		uvs[0] = new Vector2(
			mBackgroundSprite.textureRect.xMin / mBackgroundSprite.texture.width,
			mBackgroundSprite.textureRect.yMin / mBackgroundSprite.texture.height
		);
		uvs[1] = new Vector2(
			mBackgroundSprite.textureRect.xMax / mBackgroundSprite.texture.width,
			mBackgroundSprite.textureRect.yMin / mBackgroundSprite.texture.height
		);
		uvs[2] = new Vector2(
			mBackgroundSprite.textureRect.xMin / mBackgroundSprite.texture.width,
			mBackgroundSprite.textureRect.yMax / mBackgroundSprite.texture.height
		);
		uvs[3] = new Vector2(
			mBackgroundSprite.textureRect.xMax / mBackgroundSprite.texture.width,
			mBackgroundSprite.textureRect.yMax / mBackgroundSprite.texture.height
		);
		
		colors[0] = Color.white;
		colors[1] = Color.white;
		colors[2] = Color.white;
		colors[3] = Color.white;
		
		mBackgroundMesh.vertices = vertices;
		mBackgroundMesh.uv = uvs;
		mBackgroundMesh.triangles = triangles;
		mBackgroundMesh.colors = colors;
	}
	
	private void RecalculateForegroundMesh() {
		mForegroundMeshA.Clear();
		// Maps the value to a 0..1 fraction; with min 0, max 200 and value 50, progress is 0.25.
		float progress = (value - mMinValue) / (mMaxValue - mMinValue);
		Vector3[] vertices = GetForegroundVertices(mForegroundSizeA, progress);
		Vector2[] uvs = GetForegroundUvs(mForegroundSpriteA, progress);
		Color[] colors = new Color[4] { Color.white, Color.white, Color.white, Color.white };
		int[] triangles = new int[] { 0, 2, 3, 0, 3, 1 };
		
		mForegroundMeshA.vertices = vertices;
		mForegroundMeshA.uv = uvs;
		mForegroundMeshA.triangles = triangles;
		mForegroundMeshA.colors = colors;
		
		if (mForegroundMeshB != null && mForegroundSpriteB != null) {
			// The second foreground's fill is remapped by how much narrower its sprite is. With
			// widths 0.8 and 1.0, transitionPercent is 0.2 and the formula becomes clamp01((p -
			// 0.1) / 0.8 - 0.1). It therefore stays empty until p = 0.18 and is full from p =
			// 0.98.
			float transitionPercent = 1f - (mForegroundSpriteB.bounds.size.x / mForegroundSpriteA.bounds.size.x);
			
			progress = Mathf.Clamp01 (((progress - transitionPercent * 0.5f) / (1f - transitionPercent)) - transitionPercent * 0.5f);
			
			vertices = GetForegroundVertices(mForegroundSizeB, progress);
			uvs = GetForegroundUvs(mForegroundSpriteB, progress);
			colors = new Color[4] { Color.white, Color.white, Color.white, Color.white };
			triangles = new int[] { 0, 2, 3, 0, 3, 1 };
			
			mForegroundMeshB.vertices = vertices;
			mForegroundMeshB.uv = uvs;
			mForegroundMeshB.triangles = triangles;
			mForegroundMeshB.colors = colors;
		}
	}
	
	/// <summary>
	/// Left to right, the right edge moves from -w/2 to +w/2 as progress grows; right to left, the
	/// left edge moves instead. With width 2 and progress 0.25 the moving edge sits at x = -0.5 or
	/// x = 0.5.
	/// </summary>
	private Vector3[] GetForegroundVertices(Vector3 size, float progress) {
		Vector3[] vertices = new Vector3[4];
		if (mRightToLeft) {
			vertices[0] = new Vector3( -(size.x / 2) + size.x * (1f - progress), -(size.y / 2) );
			vertices[2] = new Vector3( -(size.x / 2) + size.x * (1f - progress), size.y / 2 );
			vertices[1] = new Vector3((size.x / 2), -(size.y / 2) );
			vertices[3] = new Vector3((size.x / 2), size.y / 2);
		}
		else {
			vertices[0] = new Vector3( -(size.x / 2), -(size.y / 2) );
			vertices[2] = new Vector3( -(size.x / 2), size.y / 2 );
			vertices[1] = new Vector3( -(size.x / 2) + size.x * progress, -(size.y / 2) );
			vertices[3] = new Vector3( -(size.x / 2) + size.x * progress, size.y / 2 );
		}
		
		return vertices;
	}
	
	/// <summary>
	/// The cropped UV edge sits the same fraction across the sprite's texture rect as the vertex
	/// edge; with xMin 32, width 128 and progress 0.25 it lands at pixel 64 left to right, or 128
	/// right to left, before dividing by texture width.
	/// </summary>
	private Vector2[] GetForegroundUvs(Sprite sprite, float progress) {
		Vector2[] uvs = new Vector2[4];
		
		if (mRightToLeft) {
			float u = sprite.textureRect.xMin + sprite.textureRect.width * (1f - progress);
			
			uvs[0] = new Vector2(
				u / sprite.texture.width,
				sprite.textureRect.yMin / sprite.texture.height
			);
			uvs[2] = new Vector2(
				u / sprite.texture.width,
				sprite.textureRect.yMax / sprite.texture.height
			);
			uvs[1] = new Vector2(
				sprite.textureRect.xMax / sprite.texture.width,
				sprite.textureRect.yMin / sprite.texture.height
			);
			uvs[3] = new Vector2(
				sprite.textureRect.xMax / sprite.texture.width,
				sprite.textureRect.yMax / sprite.texture.height
			);
		}
		else {
			float u = sprite.textureRect.xMin + sprite.textureRect.width * progress;
			
			uvs[0] = new Vector2(
				sprite.textureRect.xMin / sprite.texture.width,
				sprite.textureRect.yMin / sprite.texture.height
			);
			uvs[2] = new Vector2(
				sprite.textureRect.xMin / sprite.texture.width,
				sprite.textureRect.yMax / sprite.texture.height
			);
			uvs[1] = new Vector2(
				u / sprite.texture.width,
				sprite.textureRect.yMin / sprite.texture.height
			);
			uvs[3] = new Vector2(
				u / sprite.texture.width,
				sprite.textureRect.yMax / sprite.texture.height
			);
		}
		
		return uvs;
	}
	
	/// <summary>
	/// Returns the size given at creation; SetScale changes the transform scale but not this value.
	/// </summary>
	public Vector3 GetSize() {
		return mSize;
	}

	void OnDestroy() {
		Destroy(gameObject);
	}
}
