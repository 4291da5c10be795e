/*
 * Builds a shadow mesh that follows the terrain. It asks the WorldGenerator for the vertex layout
 * inside a rectangle placed around a position, rebuilds the triangle indices in a CachedMesh only
 * when that layout changes, and then sets UVs and vertex colours on the current vertices. Init
 * runs once through InitializeObject, so GenerateAlignedMesh can be called before Start.
 * FadeShadow scales shadowSize from the size recorded in Awake. Flips, fades and SetDirty set
 * mDirty so a redraw is flagged.
 */
using UnityEngine;
using System.Collections;
using System.Runtime.InteropServices;


[AddComponentMenu("")]
public class MeshGenerator : MonoBehaviour
{
	protected const float MAX_SHADOW_OPACITY_DAY = 1.0f;
	protected const float MAX_SHADOW_OPACITY_NIGHT = 0.75f;

	// =======================================================
	// Structures, enums, classes
	// =======================================================
	[StructLayout(LayoutKind.Sequential)]
	public struct UvData
	{
		public float minX;
		public float maxX;
		public float minY;
		public float maxY;

		public UvData( float _minX = 0.0f, float _maxX = 1.0f, float _minY = 0.0f, float _maxY = 1.0f )
		{
			minX = _minX;
			maxX = _maxX;
			minY = _minY;
			maxY = _maxY;
		}
		
		/// <summary>
		/// Returns UV Coords as compact string -- useful while debugging
		/// </summary>
		public override string ToString()
		{
			return string.Format( "X => ({0:0.00}|{1:0.00}) / Y => ({2:0.00}|{3:0.00})", minX, maxX, minY, maxY );
		}
	}

	public struct FadingInfo
	{
		public bool fadeIn;
		public bool destroyAfterFadeout;
		public float duration;
	}

	public enum MeshType
	{
		RECTANGLE,
		TRAPEZOID
	}

	// =======================================================
	// Exposed Variables
	// =======================================================
	public Material shadowMaterial;

	public MeshType meshType;

	public Vector2 shadowSize = Vector2.one;
	public Vector2 shadowAnchor = new Vector2( 0.5f, 0.5f );
	public float heightOffset = 0.05f;

	// =======================================================
	// Protected
	// =======================================================
	protected WorldGenerator mWorldGen;
	protected GameObject mShadow;

	protected bool mFlipped = false;

	protected CachedMesh mCachedMesh = null;
	private WorldGenerator.VertexData mPreviousVertexData;

	protected bool mIsInitialized = false;

	protected float mLastDist = float.PositiveInfinity;

	protected Vector2 mDefaultSize = Vector2.zero;

	protected bool mDirty = true;

	protected Vector3 mAnchorOffset = Vector3.zero;

	/// <summary>
	/// Records the inspector size before any fade changes shadowSize, so fades scale from this
	/// value.
	/// </summary>
	private void Awake() {
		mDefaultSize = shadowSize;
	}

	void Start()
	{
		InitializeObject();
	}

	/// <summary>
	/// Guards Init so it runs once, whether Start or a mesh request comes first.
	/// </summary>
	protected void InitializeObject()
	{
		if( mIsInitialized == false )
		{
			mIsInitialized = true;
			Init();
		}
	}

	protected virtual void Init()
	{
		mWorldGen = GlobalGameObjects.WorldGenerator;
		mPreviousVertexData = new WorldGenerator.VertexData();

		if( mCachedMesh == null ) {
			// The instance ID is added to the name so that objects sharing a name get different
			// mesh names.
			mCachedMesh = new CachedMesh( name + "_(" + gameObject.GetInstanceID() + ")" );
		}
	}

	/// <param name="position">Final position of shadow</param>
	/// <param name="meshSize">Final size of shadow</param>
	/// <param name="generateUvs">Should Uvs be generated</param>
	/// <returns>Wheter the mesh was changed</returns>
	protected virtual bool GenerateAlignedMesh( Vector3 position, Vector2 meshSize, bool generateUvs = true, Color? vertexColor = null )
	{
		InitializeObject();

		if (vertexColor == null) {
			vertexColor = Color.white;
		}

		bool meshBuilt = false;

		//bottom left corner of shadow
		Rect shadowRect = new Rect( position.x - meshSize.x * shadowAnchor.x, position.z - meshSize.y * shadowAnchor.y, meshSize.x, meshSize.y );

		//get new set of verts
		Vector3[] verticesArray = mCachedMesh.vertices;
		WorldGenerator.VertexData vertexData = mWorldGen.GetVertexDataInRect( shadowRect, shadowAnchor );

		// Rebuilds only when the layout changed and is non-empty. Otherwise the cached vertices
		// are reused for the UV pass.
		if (vertexData != mPreviousVertexData && vertexData.vertsPerColumn > 0 && vertexData.vertsPerRow > 0 ) {
			
			mPreviousVertexData = vertexData;
			
			mCachedMesh.UpdateVertexAmount( vertexData.numVertices );
			verticesArray = mWorldGen.GetVerticesInRect( shadowRect, shadowAnchor, vertexData, mCachedMesh.vertices );
			
			if( verticesArray != null ) {
				//built mesh
				meshBuilt = true;
				
				//setup mesh triangles		
				int verticesPerRow = vertexData.vertsPerRow - 1;
				// Example: 9 vertices with vertsPerRow 3 give verticesPerRow 2, verticesPerColumn
				// 3 and trisAmount 2*2*6 = 24, which is four quads.
				int verticesPerColumn = vertexData.numVertices / vertexData.vertsPerRow;
				int verticesPerColumnMinus1 = verticesPerColumn - 1;
				
				if(verticesPerRow <= 0 || verticesPerColumn <= 0 || verticesPerColumnMinus1 <= 0) {
					// Returns before the UV update. mPreviousVertexData already holds this layout
					// by this point.
					return false;
				}
						
				int trisAmount = Mathf.Max( verticesPerRow * verticesPerColumnMinus1 * 6, 0 );
				
				mCachedMesh.UpdateTriangleAmount( trisAmount );
				int[] trianglesArray = mCachedMesh.triangles;
				
				int start = 0;
				int columnIterator = 0;
				for( int i = 0; i < trisAmount; i += 6 )
				{
					// Each quad makes two triangles from start, start+1, start+1+verticesPerColumn
					// and start+verticesPerColumn. For start 0 with verticesPerColumn 3 this gives
					// (0,1,4) and (0,4,3).
					trianglesArray[i] = start;
					trianglesArray[i + 1] = start + 1;
					trianglesArray[i + 2] = start + 1 + verticesPerColumn;
					trianglesArray[i + 3] = start;
					trianglesArray[i + 4] = start + verticesPerColumn + 1;
					trianglesArray[i + 5] = start + verticesPerColumn;
					++start;
					
					++columnIterator;
					// Skips the last vertex of each run so that no quad wraps into the next one.
					// In the 3x3 example start goes 0, 1, then 3, 4.
					if( columnIterator == verticesPerColumnMinus1 ) {
						++start;
						columnIterator = 0;
					}
				}
				
				//default all remaining entries
				for( int i = trisAmount; i < trianglesArray.Length; i++ ) {
					// Index entries past trisAmount are set to 0, so those leftover triples form
					// degenerate triangles.
					trianglesArray[i] = 0;
				}
				
				mCachedMesh.vertices = verticesArray;
				mCachedMesh.triangles = trianglesArray;
				
				mCachedMesh.mesh.RecalculateBounds();
			}
			else {
				Debug.Log( "dis be broken?" );
			}
		}

		//update the uvs
		if( generateUvs ) {
			// Runs even when nothing was rebuilt, so UVs follow position and size changes.
			UpdateUVs( position, meshSize, verticesArray, vertexColor );
		}

		return meshBuilt;
	}

	protected virtual void UpdateUVs( Vector3 position, Vector2 meshSize, Vector3[] verts, Color? vertexColor )
	{
		var uvs = mCachedMesh.uv;
		var col = mCachedMesh.colors;

		// Example: shadowSize (2,2), anchor 0.5, zero mAnchorOffset and position.x 1 give anchor.x
		// 0.5 and origOffX 0. A vertex at x 1 then gets u = 1/meshSize.x.
		Vector2 anchor = new Vector2( (position.x - mAnchorOffset.x) / shadowSize.x, (position.z - mAnchorOffset.z) / shadowSize.y );
		float origOffX = shadowSize.x * (shadowAnchor.x - anchor.x);
		float origOffY = shadowSize.y * (shadowAnchor.y - anchor.y);

		// Requires a colour. GenerateAlignedMesh fills in white when the caller passes none.
		Color initialColor = vertexColor.Value;

		for (int i = 0; i < verts.Length; ++i)
		{
			col[i] = initialColor;

			float uvX = (verts[i].x + origOffX) / meshSize.x;
			float uvY = (verts[i].z + origOffY) / meshSize.y;

			uvs[i] = new Vector2( uvX, uvY );
		}

		mCachedMesh.uv = uvs;
		mCachedMesh.colors = col;
	}

	public void OnDestroy()
	{
		Destroy( mShadow );
	}

	/// <param name="flip"></param>
	public void SetFlipped( bool flip )
	{
		// Flags a redraw only when the flip state actually changes.
		mDirty |= !(mFlipped == flip);

		mFlipped = flip;
	}

	public bool IsFlipped()
	{
		return mFlipped;
	}

	public virtual void SetEnabled( bool val ) {
		mShadow.SetActive( val );
	}

	protected virtual IEnumerator FadeShadow( FadingInfo info )
	{
		bool fadeIn = info.fadeIn;

		float timePassed = 0.0f;

		// The shadow is enabled before a fade-in so it is visible while growing.
		if( fadeIn ) {
			mShadow.SetActive( true );
		}

		while( timePassed <= info.duration ) {
			yield return new WaitForEndOfFrame();

			timePassed += Time.deltaTime;

			// Example: duration 0.5 and timePassed 0.25 give 0.5. A fade-in then sets shadowSize
			// to half of mDefaultSize, and a fade-out does the same.
			float percentage = Mathf.Clamp01( timePassed / info.duration );

			shadowSize = new Vector2( info.fadeIn ? mDefaultSize.x * percentage : mDefaultSize.x * (1.0f - percentage),
										info.fadeIn ? mDefaultSize.y * percentage : mDefaultSize.y * (1.0f - percentage) );

			mDirty = true;

			// At full progress, a fade-out either destroys the whole GameObject and stops, or
			// hides the shadow. The loop still runs until timePassed passes duration.
			if( percentage == 1.0f ) {
				mShadow.transform.localScale = Vector3.one;
				
				if( !fadeIn ) {
					if( info.destroyAfterFadeout ) {
						GameObject.Destroy( gameObject );
						yield break;
					}
					else {
						mShadow.SetActive( false );
					}
				}
			}
		}
		yield return null;
	}

	public void SetDirty() {
		mDirty = true;
	}

	public Vector2 GetDefaultSize() {
		return mDefaultSize;
	}

	private void OnDrawGizmosSelected() {
		
		Vector3 draw_pos = Vector3.zero;
		// Centres the box on the anchored rectangle: with anchor 0 and size 2 the centre moves one
		// unit past the transform.
		draw_pos.x = transform.position.x - shadowSize.x * (shadowAnchor.x - 0.5f);
		draw_pos.y = transform.position.y;
		draw_pos.z = transform.position.z - shadowSize.y * (shadowAnchor.y - 0.5f);

		Vector3 draw_size = new Vector3( shadowSize.x, 0.5f, shadowSize.y );
		
		Gizmos.color = new Color( 0.0f, 0.0f, 0.0f, 0.25f );
		Gizmos.DrawCube( draw_pos, draw_size );
		
		Gizmos.color = Color.black;
		Gizmos.DrawWireCube( draw_pos, draw_size );
	}

}
