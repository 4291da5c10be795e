using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This is a weird shadow mesh generator,we have one mesh that consists of two sub meshes and theres no normal version of this that doesnt have two quads as sub meshes.
/// We can just assume quite safely that whenever we want it to be normal we can just set the sizes of the normal transparent sub mesh to 0
/// </summary>
[AddComponentMenu("CloudsAndSheep/World/PuddleMeshGenerator")]
public class PuddleMeshGenerator : MeshGenerator, IResetable, ISavegameSerializeable
{
    /// <summary>
    /// Pairs the normal and transparent sprite at the same index. Both inspector arrays must have
    /// at least as many entries as normalPuddleSprites.
    /// </summary>
    struct PuddleSpriteSet
	{
		public Sprite normal;
		public Sprite transparent;
	}

	/// <summary>
	/// Static, so it is filled once from the first instance's arrays and shared by all puddles
	/// after that. spriteIndex is drawn from its length.
	/// </summary>
	static PuddleSpriteSet[] mPuddleSpriteSets = null;

	public Sprite[] normalPuddleSprites;
	public Sprite[] transparentPuddleSprites;

	public  Sprite[] grassSprites;

	Vector2 mNormalLookup;
	Vector2 mTransparentLookup;

	CachedMesh mMeshTransparent;

	[SaveGameValue]
	public int spriteIndex
	{
		get { return _spriteIndex; }
		set { _spriteIndex = value; }
	}
	int _spriteIndex;

	[SaveGameValue]
	public Vector2 saveSize
	{
		get { return shadowSize; }
		set
		{
			// Averages the saved size's x and y ratios against the current shadowSize. The result
			// is a scale of mDefaultSize, e.g. saved (1,1) over (2,2) gives 0.5. Below 0.5 the
			// puddle counts as small and grows seedlings on Init.
			float size = (value.x / shadowSize.x + value.y / shadowSize.y) / 2f;
			mSpawnSeedlingsAtStart = size < 0.5f;
			SetSize(size);
		}
	}

	public int minSeedlings;
	public int maxSeedlings;

	public float sizeChangeDuration = 1.0f;

	bool mRemovingSeedlings = false;

	GameObject mSeedlingCarrier;

	public Material seedlingMaterial;

	bool mSpawnSeedlingsAtStart = true;

	BoxCollider mWorldCollider;
	BoxCollider mInputCollider;

	bool mIsBeingRemoved = false;
	bool mIsLoadedFromSavegame = false;
	 
	bool mIsGrowing = false;
	Vector2 toGrow = Vector2.zero;

	//IResetable Methods
	public void OnLoad()
	{
		mIsLoadedFromSavegame = true;

		// spriteIndex has been restored by now, so the UVs are looked up again for the saved
		// sprite and not the random one picked in Init.
		mNormalLookup		= LookupTextureManager.GetInstance().GetUv("puddles", normalPuddleSprites[spriteIndex].name);
		mTransparentLookup	= LookupTextureManager.GetInstance()    .GetUv("puddles", transparentPuddleSprites[spriteIndex].name);
	}

	public void Reset()
	{
		shadowSize = Vector3.zero;

		mIsGrowing = false;

		mIsBeingRemoved = false;
		mRemovingSeedlings = false;

		mIsLoadedFromSavegame = false;

		isBigPuddle = false;
		mDirty = true;

		// A pooled puddle gets a new set of seedlings when it is reused. mSeedlingCarrier is
		// recreated only if the old one was destroyed.
		SpawnSeedlings();

		SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>();
		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].enabled = true;
		}

		// This stops a Grow, Bounce or ShrinkAway left over from the previous use before the
		// object is reused.
		StopAllCoroutines();

		StartCoroutine(SyncSeedlingPosition());
	}

	private IEnumerator SyncSeedlingPosition()
	{
		// Waits one frame so the carrier's new world position is in place before the ground height
		// is sampled.
		yield return null;

		mSeedlingCarrier.transform.localPosition = Vector3.zero;

		List<Vector3> otherOffsets = new List<Vector3>();

		foreach (Transform t in mSeedlingCarrier.GetComponentsInChildren<Transform>().Where(x => x != mSeedlingCarrier.transform))
		{
			Vector3 offset = CalculateSeedlingPosition();

			// Caps the retries at 50 so a crowded area cannot loop forever. After that the last
			// offset is used even if it is too close.
			int emergencyExit = 50;
			while (PositionToCloseToOtherSeedling(offset, otherOffsets))
			{
				offset = CalculateSeedlingPosition();

				emergencyExit--;
				if (emergencyExit <= 0)
				{
					break;
				}
			}

			// The seedling is sunk 0.1 below the ground so its base does not float above it.
			offset.y = mWorldGen.GetGroundHeight(transform.position + offset) - 0.1f;
			otherOffsets.Add(offset);
			t.localPosition = offset;
		}
	}

	private bool _isBigPuddle;

	public bool isBigPuddle
	{
		get { return _isBigPuddle; }
		private set { _isBigPuddle = value; }
	}
	
	void SpawnSeedlings()
	{
		if (mSeedlingCarrier == null)
		{
			mSeedlingCarrier = new GameObject("seedlings");
			mSeedlingCarrier.transform.parent = gameObject.transform;
			mSeedlingCarrier.transform.localPosition = Vector3.zero;
		}

		// Random.Range with ints excludes the upper bound, so the +1 makes maxSeedlings reachable.
		int seedlings = UnityEngine.Random.Range(minSeedlings, maxSeedlings + 1);

		List<Vector3> otherOffsets = new List<Vector3>();

		for (int i = 0; i < seedlings; i++)
		{
			GameObject newSeedling = new GameObject("seedling");
			newSeedling.transform.parent = mSeedlingCarrier.transform;
			

			SpriteRenderer ren = newSeedling.AddComponent<SpriteRenderer>();
			// Kept hidden until Grow or a savegame load turns it on, so the grass shows up
			// together with the puddle.
			ren.enabled = false;
			ren.material = seedlingMaterial;
			ren.sprite = grassSprites[UnityEngine.Random.Range(0, grassSprites.Length)];
			ren.color = new Color(0.41960785f, 0.5686275f, 0.101960786f, 1f);

			//In localSpace relative to us!
			Vector3 offset = CalculateSeedlingPosition();

			int emergencyExit = 50;
			while (PositionToCloseToOtherSeedling(offset, otherOffsets))
			{
				offset = CalculateSeedlingPosition();

				emergencyExit--;
				if (emergencyExit <= 0)
				{
					// Once 50 retries fail, spawning stops and fewer seedlings than were rolled
					// are created.
					return;
				}
			}

			//convert to worldSpace
			Vector3 spawnPosition = transform.position + offset;
			float epsilon = 0.05f + 0.05f;
			spawnPosition.y = mWorldGen.GetGroundHeight(spawnPosition) - epsilon;
			newSeedling.transform.position = spawnPosition;

			otherOffsets.Add(offset);
		}
	}

	Vector3 CalculateSeedlingPosition()
	{
		float rangeX = 0.2f; 
		float rangeY = 0.2f; 

		return new Vector3(UnityEngine.Random.Range(-rangeX, rangeX), 0, UnityEngine.Random.Range(-rangeY, rangeY));
	}

	bool PositionToCloseToOtherSeedling(Vector3 newPos, List<Vector3> otherPositions)
	{
		float rangeX = 0.1f; 
		float rangeY = 0.1f; 
		bool posIsTooClose = false;

		for (int i = 0; i < otherPositions.Count; i ++)
		{
			// The check compares x and y, while the offsets lie in x and z, so y is always 0 here.
			// In effect only x separation counts, within 0.1.
			posIsTooClose |= 
				Mathf.Abs(otherPositions[i].x - newPos.x) < rangeX && 
				Mathf.Abs(otherPositions[i].y - newPos.y) < rangeY;
		}

		return posIsTooClose;
	}

	IEnumerator Grow(float duration)
	{
		// The target is saved and the size starts from zero. SetSize writes into toGrow while this
		// runs, so new sizes arriving mid-growth are not lost.
		toGrow = shadowSize;
		shadowSize = Vector2.zero;
		float timer = 0;

		mIsGrowing = true;
		SpriteRenderer[] seedlingRenderer = GetComponentsInChildren<SpriteRenderer>();
		for (int i = 0; i < seedlingRenderer.Length; i++)
		{
			if (seedlingRenderer[i] != null)
			{
				seedlingRenderer[i].enabled = true;
			}
		}

		Transform[] seedlings = null;
		if (mSeedlingCarrier != null) {
			seedlings = mSeedlingCarrier.GetComponentsInChildren<Transform>().Where(x => x != mSeedlingCarrier).ToArray();
		}
		while (timer < duration)
		{
			timer += Time.deltaTime;
			float percentage = timer / duration;

			// This scales linearly from zero to the target. Because timer can overshoot duration,
			// the last frame can exceed toGrow slightly.
			shadowSize = toGrow * percentage;
			mDirty = true;

			//Update the scale of the plants, since they are part of the puddle.
			if (mSeedlingCarrier != null)
			{
				float xScaleOffset = (MAX_SHADOW_OPACITY_NIGHT);
				float initialScaleX = 0.15f;
				// Width stays at 0.15 until percentage passes xScaleOffset, then lerps to 1. The
				// height grows linearly the whole time.
				float valueX = (percentage < xScaleOffset ? initialScaleX : Mathf.Lerp(initialScaleX, 1.0f, (percentage - xScaleOffset) / (1 - xScaleOffset)));

				Vector3 scale = new Vector3(valueX, percentage, 1);

				if (seedlings != null) {
					for (int i = 0; i < seedlings.Length; i++)
					{
						if (seedlings[i] != null)
						{
							seedlings[i].localScale = scale;
						}
					}
				}
			}

			yield return null;
		}

		if (seedlings != null)
		{
			for (int i = 0; i < seedlings.Length; i++)
			{
				if (seedlings[i] != null)
				{
					seedlings[i].localScale = Vector3.one;
				}
			}
		}
		mIsGrowing = false;
		yield return null;
	}

	public void SetSize(float size)
	{
		// A puddle that is shrinking away ignores any size changes.
		if (mIsBeingRemoved) return;

		if (mIsGrowing)
		{
			toGrow = mDefaultSize * size;
		}
		else
		{
			Vector2 oldSize = shadowSize;
			shadowSize = mDefaultSize * size;

			// Only the first change away from zero size plays the grow animation. A loaded puddle
			// appears at full size right away.
			if (oldSize == Vector2.zero && shadowSize.sqrMagnitude > 0 && !mIsLoadedFromSavegame)
			{
				StartCoroutine(Grow(sizeChangeDuration));
			}

			if (shadowSize != oldSize || mIsLoadedFromSavegame)
			{
				mDirty = true;
			}

			// The size passes 0.5 only once per use. isBigPuddle stops the tutorial, challenge and
			// seedling removal from firing again until Reset.
			if (!isBigPuddle && size > 0.5f)
			{
				GetComponent<PuddleController>().ForbidSpawn();

				RemoveSeedlings();

				StartCoroutine(Bounce(false));

				isBigPuddle = true;
				TutorialSystem.GetInstance().FinishTutorial<TutorialPuddlesLarge>(0, false, transform.position + Checkmark.OFFSET_PLANT);
				//ask for one challenge
				GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengePuddles>(1, true, ItemEnum.PlaceHolder, transform.position + new Vector3(0, 1.0f, 0));
			}
		}
	}

	bool mTransparentMeshIsAnimated = false;
	bool mNormalMeshIsAnimated = false;

	public void Bounce()
	{
		// While the transparent part is already bouncing, new bounce requests are dropped.
		if (mTransparentMeshIsAnimated) return;

		StartCoroutine(Bounce(true, false));
	}

	IEnumerator Bounce(bool returnToSize, bool onlyBounceTransparent = true)
	{
		mNormalMeshIsAnimated = !onlyBounceTransparent;
		mTransparentMeshIsAnimated = true;

		float timer = 0f;
		float duration = 0.25f;
		float percentage = 0f;

		float mid = 0.5f;

		Vector2 startSize = mTransparentMeshSize;
		// When returnToSize is false, both parts end at mDefaultSize instead of their own start
		// size.
		Vector2 midSize = returnToSize ? (startSize * 1.3f) : (mDefaultSize * 1.3f);
		Vector2 endSize = returnToSize ? (startSize) : (mDefaultSize);

		Vector2 startSizeNormal = mNormalMeshSize;
		Vector2 midSizeNormal = returnToSize ? (startSizeNormal * 1.3f) : (mDefaultSize * 1.3f);
		Vector2 endSizeNormal = returnToSize ? (startSizeNormal) : (mDefaultSize);

		while (timer < duration)
		{
			timer += Time.deltaTime;
			percentage	= timer / duration;

			if (percentage < mid)
			{
				mTransparentMeshSize = Vector2.Lerp(startSize, midSize, percentage * 2f);

				if (!onlyBounceTransparent){
					mNormalMeshSize = Vector2.Lerp(startSizeNormal, midSizeNormal, percentage * 2f);
				}
			}
			else
			{
				mTransparentMeshSize = Vector2.Lerp(midSize, endSize, (percentage - mid) * 2f);
				
				if (!onlyBounceTransparent){
					mNormalMeshSize = Vector2.Lerp(midSizeNormal, endSizeNormal, (percentage - mid) * 2f);
				}
			}
			mDirty = true;

			// Each step waits for end of frame, so the size is applied before LateUpdate rebuilds
			// the mesh on the next frame.
			yield return new WaitForEndOfFrame();
		}

		mTransparentMeshIsAnimated = false;
		mNormalMeshIsAnimated = false;

		yield return null;
	}

	public void RemoveSeedlings()
	{
		if (mSeedlingCarrier != null && !mRemovingSeedlings)
		{
			StartCoroutine(ShrinkSeedlings(sizeChangeDuration / 2.0f));
		}
	}

	IEnumerator ShrinkSeedlings(float duration)
	{
		mRemovingSeedlings = true;

		float timer = 0;
		Transform[] seedlings = mSeedlingCarrier.GetComponentsInChildren<Transform>().Where(x => x != mSeedlingCarrier).ToArray();

		while (timer < duration)
		{
			timer += Time.deltaTime;
			float percentage	= timer / duration;
			percentage		= 1 - percentage;

			float xScaleOffset		= (MAX_SHADOW_OPACITY_NIGHT);
			float initialScaleX		= 0.15f;
			Vector3 scale			= new Vector3(percentage < xScaleOffset ? initialScaleX : Mathf.Lerp(initialScaleX, 1.0f, (percentage - xScaleOffset) / (1 - xScaleOffset)), percentage, 1);

			for (int i = 0; i < seedlings.Length; i++)
			{
				if (seedlings[i] != null)
				{
					seedlings[i].localScale = scale;
				}
			}

			yield return null;
		}

		// This destroys the whole carrier. SpawnSeedlings makes a new one on the next Reset.
		GameObject.DestroyImmediate(mSeedlingCarrier);
		yield return null;
	}

	Vector2 mTransparentMeshSize = Vector2.zero;
	Vector2 mNormalMeshSize = Vector2.zero;

	void CalculateSubSizesForMeshSize(Vector2 meshSize)
	{
		float SIZE_FACTOR_TRANSPARENT = 2;
		float OFFSET_FACTOR = 0.15f;
		float MESH_MAX_SIZE = 5f;

		float sizeTransparentX = meshSize.x / mDefaultSize.x;
		float sizeTransparentZ = meshSize.y / mDefaultSize.y;

		//if we calculate the --normal-- mesh, we want the middle part to be 0 but start growing at the beginning
		if (!mNormalMeshIsAnimated)
		{
			// The normal part follows a sine of the size ratio minus a fixed offset, so it stays
			// at zero for small puddles. For example, with a default x of 1 and a ratio of 0.5,
			// sin(45°) is 0.707, minus 0.15 gives 0.557.
			mNormalMeshSize.x = Mathf.Clamp01(Mathf.Sin(sizeTransparentX * Mathf.PI / 2) - (mDefaultSize.x * OFFSET_FACTOR));
			mNormalMeshSize.y = Mathf.Clamp01(Mathf.Sin(sizeTransparentZ * Mathf.PI / 2) - (mDefaultSize.y * OFFSET_FACTOR));

			mNormalMeshSize.x *= mDefaultSize.x;
			mNormalMeshSize.y *= mDefaultSize.y;

			// The 0.001 minimum keeps later UV divisions by this size from dividing by zero.
			mNormalMeshSize.x = Mathf.Clamp(mNormalMeshSize.x, 0.001f, MESH_MAX_SIZE);
			mNormalMeshSize.y = Mathf.Clamp(mNormalMeshSize.y, 0.001f, MESH_MAX_SIZE);
		}

		//if we calculate the --transparent-mesh-- we just want a normal sinus curve to use
		if (!mTransparentMeshIsAnimated)
		{
			// Doubling the ratio lets the transparent part reach full size at half the default. A
			// ratio of 0.25 gives sin(0.5·90°) = 0.707.
			mTransparentMeshSize.x = Mathf.Sin(Mathf.Clamp01((sizeTransparentX * SIZE_FACTOR_TRANSPARENT)) * Mathf.PI / 2);
			mTransparentMeshSize.y = Mathf.Sin(Mathf.Clamp01((sizeTransparentZ * SIZE_FACTOR_TRANSPARENT)) * Mathf.PI / 2);
			mTransparentMeshSize.x = Mathf.Sin(Mathf.Clamp01((sizeTransparentX * SIZE_FACTOR_TRANSPARENT)) * Mathf.PI / 2);


			//this is done so the small puddle is much smaller than the normal-displaying puddle .. (Sinus) 
			mTransparentMeshSize.x *= sizeTransparentX > 0.5f || isBigPuddle ? 1 : 0.65f;
			mTransparentMeshSize.y *= sizeTransparentZ > 0.5f || isBigPuddle ? 1 : 0.65f;

			mTransparentMeshSize.x *= mDefaultSize.x;
			mTransparentMeshSize.y *= mDefaultSize.y;

			//Clamp so it doesnt go to far
			mTransparentMeshSize.x = Mathf.Clamp(mTransparentMeshSize.x, 0.001f, MESH_MAX_SIZE);
			mTransparentMeshSize.y = Mathf.Clamp(mTransparentMeshSize.y, 0.001f, MESH_MAX_SIZE);
		}
	}

	Color mPuddleColor = Color.white;

	protected override void Init()
	{
		base.Init();

		if (mPuddleSpriteSets == null)
		{
			int amountSpriteSets = normalPuddleSprites.Length;
			mPuddleSpriteSets = new PuddleSpriteSet[amountSpriteSets];

			for (int spriteSetIndex = 0; spriteSetIndex < amountSpriteSets; spriteSetIndex++)
			{
				mPuddleSpriteSets[spriteSetIndex].normal	= normalPuddleSprites[spriteSetIndex];
				mPuddleSpriteSets[spriteSetIndex].transparent	= transparentPuddleSprites[spriteSetIndex];
			}
		}	

		// A random sprite set is picked on every Init. OnLoad overwrites it with the saved index.
		spriteIndex = UnityEngine.Random.Range(0, mPuddleSpriteSets.Length);

		//create mesh for the base puddle
		mCachedMesh.UpdateVertexAmount(1);

		mMeshTransparent = new CachedMesh("TransparentPuddleMesh");
		mMeshTransparent.UpdateVertexAmount(1);

		//Create a normalGameObject that is hovering on top of the this gameobject,renders our Normal mesh
		GameObject normal = new GameObject("normal");

		normal.AddComponent<MeshFilter>().mesh = mMeshTransparent.mesh;
		normal.AddComponent<MeshRenderer>().sharedMaterial = shadowMaterial;

		//Setting up the Hierarchy and local positions
		normal.transform.parent = gameObject.transform;
		normal.transform.localPosition = new Vector3(0, 0.001f, 0);

		//cache the shadow mesh
		mShadow = gameObject;

		//Add the renderer for the transparent Part
		mShadow.AddComponent<MeshRenderer>().sharedMaterial = shadowMaterial;

		//set the mesh filter to the meshFilter used for the cache at the beginning
		mShadow.AddComponent<MeshFilter>().mesh = mCachedMesh.mesh;
		 
		// The mesh root is placed at world height 0.01. The vertex heights come from the terrain
		// through GetVerticesInRect.
		mShadow.transform.position = new Vector3(transform.position.x, 0.01f, transform.position.z);

		mWorldCollider = GetComponent<BoxCollider>();
		mWorldCollider.isTrigger = true;

		GameObject collider = new GameObject("InputObject");
		collider.layer = LayerMask.NameToLayer("RaycastOnly");
		collider.transform.parent       = transform;
		collider.transform.localPosition = Vector3.zero;
		collider.transform.localScale    = Vector3.one;

		mInputCollider = collider.AddComponent<BoxCollider>();
		mInputCollider.isTrigger = true;

		InputCollider handler = collider.AddComponent<InputCollider>();
		handler.handler = GetComponent<InputHandler>();

		//Make sure our transparent mesh shows in front of our transparent mesh
		GetComponent<Renderer>().sharedMaterial.renderQueue = 2010;
		normal         .GetComponent<Renderer>().sharedMaterial.renderQueue = 2011;

		mNormalLookup		= LookupTextureManager.GetInstance().GetUv("puddles", normalPuddleSprites[spriteIndex].name);
		mTransparentLookup	= LookupTextureManager.GetInstance().GetUv("puddles", transparentPuddleSprites[spriteIndex].name);

		//spawn grass for puddle
		if (!mIsLoadedFromSavegame || mSpawnSeedlingsAtStart)
		{
			SpawnSeedlings();

			if (mIsLoadedFromSavegame)
			{
				SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>();
				for (int i = 0; i < renderers.Length; i++)
				{
					renderers[i].enabled = true;
				}
			}
		}

		//this maakes sure we have a fresh mesh containing valid triangles & vertices from the beginning
		shadowSize = Vector2.zero;
		// Zero size makes GenerateAlignedMesh return at once. The mesh is only really built after
		// a later SetSize.
		GenerateAlignedMesh(transform.position, shadowSize);
	}

	// Vertexcolors are used as offsets for the background textures!
	protected override void UpdateUVs(Vector3 position, Vector2 meshSize, Vector3[] verts, Color? vertexColor)
	{
		//calulcate our two meshsizes
		CalculateSubSizesForMeshSize(meshSize);

		// set the uv

		//here goes the code for writing the transparent part of the shadow (mMesh)
		//make new arrays of positions and normals

		//Get the references from the current cached mesh
		Color[] myColors	= mCachedMesh.colors;
		Vector2[] myUVs		= mCachedMesh.uv;
		Vector2[] myUVs2		= mCachedMesh.uv2;

		//Calculate our Local sizes
		Sprite sprite	= transparentPuddleSprites[spriteIndex];
		float myOffsetX	= (mTransparentMeshSize.x * shadowAnchor.x); 
		float myOffsetY	= (mTransparentMeshSize.y * shadowAnchor.y); 

		//these values are very important and easy to calculate
		Rect rect = sprite.textureRect;
		Texture2D tex = sprite.texture;
		float texWidth	= tex.width;
		float texHeight	= tex.height;
		float width		= rect.width;
		float height	= rect.height;
		float rectX		= rect.xMin;
		float rectY		= rect.yMin;
		
		//Manually go trough the mesh instead of using uvRect for Tiling 2D Shadows
		for (int i = 0; i < verts.Length; i++)
		{
			//Assign the colors
			myColors[i] = mPuddleColor;

			//Assign the two lookup textures
			myUVs2[i] = mTransparentLookup;

			//Calculate the uv coordintes for our transparent mesh for our texture
			float uvX		= ((verts[i].x + myOffsetX)	/ mTransparentMeshSize.x) * width	+ rectX;
			float uvY		= ((verts[i].z + myOffsetY)	/ mTransparentMeshSize.y) * height	+ rectY;

			//reverse the mapping of texture2D.SetPixels
			uvX	/= texWidth;
			uvY	/= texHeight;

			//set the uv
			myUVs[i].x = uvX;
			myUVs[i].y = uvY;
		}
		
		mCachedMesh.colors	= myColors;
		mCachedMesh.uv		= myUVs;
		mCachedMesh.uv2		= myUVs2;

		//Now we generate the Normal mesh!
		//We are generating this while we are generating the transparent mesh, because we want to save some performance.
		//If we get uv's and verts for both meshes, we wont have to loop twice over the verts array....and because the transparent's mesh verts are changing anyway
		//I will just use the regular shadow's mesh for calculating the offset

		//we dont save verts in the cache! so we will set them in this method here
		sprite = normalPuddleSprites[spriteIndex];
		// Both meshes share one vertex grid built for the larger of the two parts. The normal UVs
		// are worked out over the same vertices using the normal size.
		verts = mMeshTransparent.vertices;


		//Calculate our Local sizes
		myOffsetX	= (mNormalMeshSize.x * shadowAnchor.x);
		myOffsetY	= (mNormalMeshSize.y * shadowAnchor.y);

		//Get the cache since we didnt save the colors in the cache!
		myColors	= mMeshTransparent.colors;
		myUVs		= mMeshTransparent.uv;
		myUVs2		= mMeshTransparent.uv2;

		//these values are very important and easy to calculate
		rect	 	= sprite.textureRect;
		tex		= sprite.texture;
		texWidth	= tex.width;
		texHeight	= tex.height;
		width		= rect.width;
		height	= rect.height;
		rectX	 	= rect.xMin;
		rectY	 	= rect.yMin;

		//Manually go trough the mesh instead of using uvRect for Tiling 2D Shadows
		for (int i = 0; i < verts.Length; i++)
		{
			//Assign the colors
			myColors[i] = mPuddleColor;

			//Assign the two lookup textures
			myUVs2[i] = mNormalLookup;

			//Calculate the uv coordintes for our normal mesh for our texture
			float uvX = ((verts[i].x + myOffsetX) / mNormalMeshSize.x) * width	+ rectX;
			float uvY = ((verts[i].z + myOffsetY) / mNormalMeshSize.y) * height	+ rectY;

			//reverse the mapping of texture2D.SetPixels
			uvX	/= texWidth;
			uvY	/= texHeight;

			//set the uv, still manually added to the existing uvs because we save offsets for the textures in the uvs!
			myUVs[i].x = uvX;
			myUVs[i].y = uvY;
		}

		//set the values to the cache
		mMeshTransparent.colors	= myColors;
		mMeshTransparent.uv	= myUVs;
		mMeshTransparent.uv2	= myUVs2;

		UpdateColliderPosition();
	}

	void UpdateColliderPosition()
	{
		Vector3 size = new Vector3(mTransparentMeshSize.x, 0.05f, mTransparentMeshSize.y);
		mWorldCollider.size = size;
		mInputCollider.size = size;

		float realHeight = mWorldGen.GetGroundHeight(transform.position);

		// Moves the collider center from the anchor point to the box middle and drops it to ground
		// height. An anchor of 0.5 gives no horizontal shift.
		Vector3 offset = new Vector3( - size.x * (shadowAnchor.x - 0.5f),  realHeight - transform.position.y, - size.y * (shadowAnchor.y - 0.5f)); 

		mWorldCollider.center = offset;
		mInputCollider.center = offset;
	}

	protected override bool GenerateAlignedMesh(Vector3 position, Vector2 meshSize, bool generateUvs = true, Color? vertexColor = null)
	{
		//if size is 0, stop the generation process
		if (meshSize.sqrMagnitude <= 0.0f) return false;

		if (!vertexColor.HasValue)
		{
			vertexColor = Color.white;
		}

		CalculateSubSizesForMeshSize(meshSize);

		//calculate how many tiles we would need for the shadow

		Rect rect = new Rect(
			position.x - Mathf.Max(mTransparentMeshSize.x, mNormalMeshSize.x) * shadowAnchor.x,
			position.z - Mathf.Max(mTransparentMeshSize.y, mNormalMeshSize.y) * shadowAnchor.y,
			Mathf.Max(mTransparentMeshSize.x, mNormalMeshSize.x),
			Mathf.Max(mTransparentMeshSize.y, mNormalMeshSize.y));

		WorldGenerator.VertexData vertexData = mWorldGen.GetVertexDataInRect(rect, shadowAnchor);
		// A rect with no terrain vertices inside it cannot form quads, so nothing is updated.
		if (vertexData.vertsPerColumn <= 0 || vertexData.vertsPerRow <= 0)
		{
			return false;
		}

		mCachedMesh.UpdateVertexAmount(vertexData.numVertices);
		mMeshTransparent.UpdateVertexAmount(vertexData.numVertices);

		Vector3[] verts = mWorldGen.GetVerticesInRect(rect, shadowAnchor, vertexData, mCachedMesh.vertices);
		if (verts == null || vertexData.vertsPerColumn <= 0 || vertexData.vertsPerRow <= 0)
		{
			return false;
		}

		///*------------------------
		// * | __0___1____     
		// * | |  /|  /|
		// * | | / | / |   first quad connects vertex 0, 1, vertsPerRow+1, vertsPerRow
		// * | |/ _|/ _|    second quad connects vertex 1, vertsPerRow+1, vertsPerRow+2, 1
		// * | _vpr|_vpr+1_
		// * | | /2 | /3 |
		// * | |/..1|/..2|
		// * | __2___3___
		// *  vertsPerRow = 3;

		//----- Generate Triangles -----
		int vertsPerRow = vertexData.vertsPerRow - 1;
		// rowLength is the count of rows, numVertices divided by vertsPerRow, yet it is used as
		// the index stride below. This only matches the vertex layout when the grid is square.
		int rowLength	 = vertexData.numVertices / vertexData.vertsPerRow;
		int colLength	 = rowLength - 1;

		int amountTriangles = (vertsPerRow * colLength) * 6;
		mCachedMesh.UpdateTriangleAmount(amountTriangles);
		mMeshTransparent.UpdateTriangleAmount(amountTriangles);

		int[] cTriangles = mCachedMesh.triangles;

		int incVert = 0;
		int stopCounter = 0;

		for (int i = 0; i < amountTriangles; i += 6)
		{
			cTriangles[i + 0] = incVert;
			cTriangles[i + 1] = incVert + 1;
			cTriangles[i + 2] = incVert + 1 + rowLength;
			cTriangles[i + 3] = incVert;
			cTriangles[i + 4] = incVert + rowLength + 1;
			cTriangles[i + 5] = incVert + rowLength;

			incVert ++;

			stopCounter ++;
			//Once we reached our vertsPerRow - 2 (start = 0) count we have to skip an incVert because it is the end of the mesh
			if (stopCounter == colLength)
			{
				incVert++;
				stopCounter = 0;
			}
		}

		// Indices past the used range are zeroed, leaving degenerate triangles that draw nothing
		// when the cached array is larger than needed.
		for (int i = amountTriangles; i < cTriangles.Length; i++)
		{
			cTriangles[i] = 0;
		}

		mCachedMesh.vertices = verts;
		mCachedMesh.triangles = cTriangles;

		mMeshTransparent.vertices = verts;
		mMeshTransparent.triangles = cTriangles;

		mCachedMesh.mesh.RecalculateBounds();
		mMeshTransparent.mesh.RecalculateBounds();

		if (generateUvs) UpdateUVs(transform.position, meshSize, verts, vertexColor);

		return true;
	}

	public void SetPuddleColor(Color color)
	{
		mPuddleColor = color;
		mDirty = true;
	}

	public void LateUpdate()
	{
		if (mDirty)
		{
			GenerateAlignedMesh(transform.position, shadowSize);
			// This is cleared even when generation failed, so a failed rebuild is not retried
			// until something sets mDirty again.
			mDirty = false;
		}
	}

	void OnDrawGizmos()
	{
		Vector3 pos		= transform.position - new Vector3(shadowSize.x * (shadowAnchor.x - 0.5f), -0.2f, shadowSize.y * (shadowAnchor.y - 0.5f)); 
		Vector3 size	= new Vector3(shadowSize.x, 0.4f, shadowSize.y);

		Gizmos.color = new Color(0.1f, 0.25f, 0.7f, 0.1f);
		Gizmos.DrawCube(pos, size);
		Gizmos.color = new Color(0.1f, 0.25f, 0.6f, 0.5f);
		Gizmos.DrawWireCube(pos, size);
	}

	public void Shrink()
	{
		mIsBeingRemoved = true;
		// This halts Grow and Bounce so they cannot write sizes while the puddle shrinks away.
		StopAllCoroutines();
		GetComponent<Consumable>().enabled = false;
		StartCoroutine(ShrinkAway(sizeChangeDuration));
	}

	IEnumerator ShrinkAway(float duration)
	{
		float timer = 0;
		Vector2 originalSize = shadowSize;
		
		if (!isBigPuddle)
		{
			RemoveSeedlings();
		}

		while (timer < duration)
		{
			timer += Time.deltaTime;
			float percentage = timer / duration;

			shadowSize = (1 - percentage) * originalSize;
			mDirty = true;

			yield return new WaitForEndOfFrame();
		}

		// The object is returned to the pool, not destroyed. Reset has to restore every flag
		// cleared here, such as mIsBeingRemoved.
		ObjectPool.GetInstance().PoolObject(this.gameObject, ObjectPool.ObjectType.kPuddlePuddle, 0, true);
		yield return null;
	}
}
