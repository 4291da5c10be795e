/*
 * Renders a cloud sprite as a grid mesh that trails behind the cloud's movement, depending on
 * distance from the input point, then springs back to rest. Init builds two child renderers, a
 * main one and a secondary one below it for thunder clouds, each with its own CachedMesh.
 * UpdateRenderer regenerates the meshes from the current sprite or thunder animation frame and
 * snapshots their rest vertices. LateUpdate calls it when the rounded animation frame changes and
 * then runs ApplyMesh every frame. The pool calls OnCreated to run Init and OnActivated to fetch
 * the sprite provider, which the thunder path needs.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Cloud
{
	[AddComponentMenu("CloudsAndSheep/Clouds/CloudDeformationController")]
	[RequireComponent(typeof(CloudSpriteController))]
	[RequireComponent(typeof(CloudSizeController))]
	public class CloudDeformationController : MonoBehaviour, IPoolable
	{
		[SerializeField]
		public Sprite _sprite;
		public Material material;

		protected GameObject mMainRendererGameObject;
		protected GameObject mSecondaryRendererGameObject;
		protected MeshRenderer mMainMeshRenderer;
		protected MeshFilter mMainMeshFilter;
		protected MeshRenderer mSecondaryMeshRenderer;
		protected MeshFilter mSecondaryMeshFilter;

		protected CloudSizeController mCloudSizeController;
		protected CloudSpriteProvider mCloudSpriteProvider;
		protected CloudInputModule mCloudInputModule;

		public int QuadsX = 6;
		public int QuadsY = 4;

		public float animationSprite = 1f;

		private bool mIsInitialized = false;

		private int lastAnimFrame;
		/// <summary>
		/// Sentinel ~0 (-1) means no thunder type has been parsed yet; UpdateRenderer resets it
		/// whenever the cloud is not a thunder cloud.
		/// </summary>
		private int thunderCloudType = ~0;

		protected CachedMesh mMainMesh;
		protected CachedMesh mSecondaryMesh;
		/// <summary>
		/// Rest positions copied right after each mesh generation; ApplyMesh clamps to and relaxes
		/// toward them by index, so they must match the current mesh's vertex count.
		/// </summary>
		protected Vector3[] vertexOriginsMain;
		protected Vector3[] vertexOriginsSecondary;
		/// <summary>
		/// Set once idle relaxation has brought every vertex within tolerance, so ApplyMesh stops
		/// rewriting the meshes until input resumes.
		/// </summary>
		private bool thingsAllAtOrigin;

		/// <summary>
		/// Zero acts as "not yet recorded": ApplyMesh then takes the current position, so the first
		/// frame sees no movement.
		/// </summary>
		private Vector3 lastPosition = Vector3.zero;

		public Sprite sprite
		{
			get
			{
				return _sprite;
			}
			// Assigning rebuilds the meshes at once; reading the size category inside
			// UpdateRenderer runs Init first if it has not happened.
			set
			{
				_sprite = value;

				UpdateRenderer();
			}
		} 

        /// <summary>
        /// Lazily runs Init so the size controller exists before the category is computed from the
        /// current size.
        /// </summary>
        private SizeCategory mCurrentCloudSize
        {
            get
            {
                if (mCloudSizeController == null)
                {
                    Init();
                }
                return mCloudSizeController.CalculateCloudCategory(mCloudSizeController.GetSize());
            }
        }

		/// <summary>
		/// Guarded to run once; creates the child renderer objects and empty meshes that the rest
		/// of the class writes into.
		/// </summary>
		private void Init()
		{
			if(mIsInitialized)
				return;

			mIsInitialized = true;
			mCloudSizeController = GetComponent<CloudSizeController>();
			mCloudInputModule = GetComponent<CloudInputModule>();
			
			mMainRendererGameObject = new GameObject();
			mMainRendererGameObject.transform.parent = transform;
			mMainRendererGameObject.transform.localPosition = new Vector3(0,0f,0.0025f);
			mMainRendererGameObject.transform.localRotation = Quaternion.identity;

			mSecondaryRendererGameObject = new GameObject();
			mSecondaryRendererGameObject.transform.parent = transform;
			// Small positive z offsets keep the two layers at slightly different depths; the
			// secondary sits 0.6 lower, which ApplyMesh cancels with its virtual offset.
			mSecondaryRendererGameObject.transform.localPosition = new Vector3(0,-0.6f,0.005f);
			mSecondaryRendererGameObject.transform.localRotation = Quaternion.identity;
			mSecondaryRendererGameObject.name = "SecondaryRenderer";

			mMainRendererGameObject.name = "MainRenderer";
			
			mMainMeshFilter = mMainRendererGameObject.AddComponent<MeshFilter>();
			mMainMeshRenderer = mMainRendererGameObject.AddComponent<MeshRenderer>();

			mSecondaryMeshFilter = mSecondaryRendererGameObject.AddComponent<MeshFilter>();
			mSecondaryMeshRenderer = mSecondaryRendererGameObject.AddComponent<MeshRenderer>();

			mMainMesh = new CachedMesh("CloudMesh");
			mSecondaryMesh = new CachedMesh("CloudMesh");
			mMainMeshFilter.sharedMesh = mMainMesh.mesh;
			mSecondaryMeshFilter.sharedMesh = mSecondaryMesh.mesh;

			// The cloud's own renderer, if present, gets the same sorting layer and order as both
			// child renderers.
			if(GetComponent<Renderer>() != null)
			{
				GetComponent<Renderer>().sortingLayerName = CloudMaster.SORTING_LAYER_CLOUD_NAME;
				GetComponent<Renderer>().sortingOrder = CloudMaster.SORTING_LAYER_CLOUD_ORDER;
			}
			
			mMainMeshRenderer.material = material;
			mMainMeshRenderer.sortingLayerName = CloudMaster.SORTING_LAYER_CLOUD_NAME;
			mMainMeshRenderer.sortingOrder = CloudMaster.SORTING_LAYER_CLOUD_ORDER;
			
			mSecondaryMeshRenderer.material = material;
			mSecondaryMeshRenderer.sortingLayerName = CloudMaster.SORTING_LAYER_CLOUD_NAME;
			mSecondaryMeshRenderer.sortingOrder = CloudMaster.SORTING_LAYER_CLOUD_ORDER;
		}	
		
		void LateUpdate ()
		{
			// lastAnimFrame starts at 0 and animationSprite at 1, so the first LateUpdate always
			// builds the meshes.
			if(lastAnimFrame != Mathf.RoundToInt(animationSprite))
			{
				UpdateRenderer();
				lastAnimFrame = Mathf.RoundToInt(animationSprite);
			}

			ApplyMesh(mMainMesh, mSecondaryMesh);
		}

		void UpdateRenderer()
		{
			if(mCurrentCloudSize == SizeCategory.kThunder)
			{
				Sprite selectedSprite = sprite;

				if(thunderCloudType == ~0)
				{
					// First thunder pass: the type is the number formed by all digits in the
					// sprite name, in order, e.g. digits 1 then 2 give 12; a name without digits
					// makes int.Parse throw.
					thunderCloudType = int.Parse(string.Join(string.Empty, (from x in selectedSprite.name.ToCharArray() where "0123456789".Contains(x) select x.ToString()).ToArray()));
				}
				else
				{
					// Later passes swap in the provider's frame for the rounded animationSprite:
					// below 2 picks the _a frame, above 2 the _c frame, exactly 2 the _b frame,
					// filtered by type, with type 0 treated as 1. Unless exactly one sprite
					// matches, the current sprite is kept.
					if(thunderCloudType == 0)
						thunderCloudType = 1;

					var matchingSprite = from x in mCloudSpriteProvider.GetSpritesForCloud(SizeCategory.kThunder, CloudSpriteProvider.FrameType.kNormal) where x.name.Contains(Mathf.RoundToInt(animationSprite) < 2 ? "_a.png" : Mathf.RoundToInt(animationSprite) > 2 ? "_c.png" : "_b.png") && x.name.Contains(thunderCloudType.ToString()) select x;

					if(matchingSprite.Count() == 1)
					{
						selectedSprite = matchingSprite.Single();
					}
				}

				Extensions.GenerateMesh(selectedSprite, QuadsX, QuadsY, ref mMainMesh);

				// Snapshot taken after generation so deformation is measured from this mesh.
				vertexOriginsMain = new Vector3[mMainMesh.vertices.Length];
				Array.Copy(mMainMesh.vertices, vertexOriginsMain, vertexOriginsMain.Length);

				Sprite[] thunderBottomParts = mCloudSpriteProvider.GetSpritesForCloud(SizeCategory.kThunderBottomPart, CloudSpriteProvider.FrameType.kNormal);

				// Without bottom parts the main mesh is already rebuilt, but the secondary mesh
				// and its active state stay as they were.
				if(thunderBottomParts.Length == 0)
				{
					Extensions.Log<CloudDeformationController>(this, true, "Unable to find additional sprites for Thunder clouds");
					return;
				}

				// The first letter test that matches picks the part: a name containing "a" uses
				// index 0, else "b" uses 1, otherwise 2.
				Sprite thunderBottomSprite = thunderBottomParts[selectedSprite.name.Contains("a") ? 0 : selectedSprite.name.Contains("b") ? 1 : 2];
				Extensions.GenerateMesh(thunderBottomSprite, QuadsX, 2, ref mSecondaryMesh);

				vertexOriginsSecondary = new Vector3[mSecondaryMesh.vertices.Length];
				Array.Copy(mSecondaryMesh.vertices, vertexOriginsSecondary, vertexOriginsSecondary.Length);
				mSecondaryRendererGameObject.SetActive(true);
			}
			else
			{
				Sprite normalSprite = sprite;
				Extensions.GenerateMesh(normalSprite, QuadsX, QuadsY, ref mMainMesh);
				vertexOriginsMain = new Vector3[mMainMesh.vertices.Length];
				Array.Copy(mMainMesh.vertices, vertexOriginsMain, vertexOriginsMain.Length);
				mSecondaryRendererGameObject.SetActive(false);
				// Leaving the thunder category clears the parsed type, so returning to it parses a
				// fresh sprite name.
				thunderCloudType = ~0;
			}
		}

		/// <summary>
		/// With input, each vertex is moved back by the cloud's movement since last frame, scaled
		/// by its distance from the input point, clamped near its rest position and pulled
		/// 10×deltaTime of the way home. Without input, vertices only relax until all are settled.
		/// </summary>
		void ApplyMesh(CachedMesh usedMesh, CachedMesh secondaryUsedMesh)
		{
			if(lastPosition == Vector3.zero)
			{
				lastPosition = transform.position;
			}

			if(usedMesh != null)
			{
				bool hasInput = mCloudInputModule.GetInputOffset().sqrMagnitude > 0.0001f;

				if(hasInput)
				{
					// Shifts the cloud's screen point by the input offset, casts a camera ray and
					// intersects it with the plane at the cloud's z, giving a position relative to
					// the cloud.
					Ray inputPosRay = Camera.main.ScreenPointToRay(Camera.main.WorldToScreenPoint(transform.position) - mCloudInputModule.GetInputOffset());
					float targetZ = transform.position.z;
					float dist = (targetZ - inputPosRay.origin.z) / inputPosRay.direction.z;
					Vector3 worldInputPos = inputPosRay.origin + dist * inputPosRay.direction - transform.position;

					// Length of the bounds diagonal; influence is 1 at the input point, 0 one
					// diagonal away and negative beyond.
					float maxDistance = Vector3.Distance(Vector3.zero, usedMesh.mesh.bounds.size);

					Vector3 posDiff = transform.position - lastPosition;

					float distanceToVertex;
					float influence;
					float oldZ;

					Vector3[] meshVertices = usedMesh.vertices;
					for(int i = 0; i < usedMesh.vertices.Length; i++)
					{
						distanceToVertex = Vector3.Distance(meshVertices[i], worldInputPos);
						influence = 1f - distanceToVertex / maxDistance;
						
						oldZ = meshVertices[i].z;

						// Influence 1 keeps the vertex moving with the cloud; influence 0 leaves
						// it behind by the full movement, so far parts trail. Only x and y change,
						// as z is restored below.
						meshVertices[i] = Vector3.Lerp(meshVertices[i] - posDiff, meshVertices[i], influence);

						// Integer division: QuadsX 6 gives 3 and QuadsY 4 gives 2, so a vertex may
						// stray a third of the mesh width and half its height from rest.
						meshVertices[i].x = Mathf.Clamp(meshVertices[i].x, vertexOriginsMain[i].x - mMainMesh.mesh.bounds.size.x / (QuadsX / 2), vertexOriginsMain[i].x + mMainMesh.mesh.bounds.size.x / (QuadsX / 2));
						meshVertices[i].y = Mathf.Clamp(meshVertices[i].y, vertexOriginsMain[i].y - mMainMesh.mesh.bounds.size.y / (QuadsY / 2), vertexOriginsMain[i].y + mMainMesh.mesh.bounds.size.y / (QuadsY / 2));
						meshVertices[i].z = oldZ;

						// At 60 fps this closes about 17 percent of the remaining gap per frame.
						meshVertices[i] = Vector3.Lerp(meshVertices[i], vertexOriginsMain[i], Time.deltaTime * 10f);
					}
					usedMesh.vertices = meshVertices;

					if(secondaryUsedMesh != null)
					{
						Vector3[] meshVertices2 = secondaryUsedMesh.vertices;
						// Cancels the secondary renderer's 0.6 downward offset so the input point
						// is in that mesh's space.
						Vector3 virtualOffset = new Vector3(0f,0.6f,0f);

						for(int i = 0; i < meshVertices2.Length; i++)
						{
							distanceToVertex = Vector3.Distance(meshVertices2[i], worldInputPos + virtualOffset);
							influence = 1f - distanceToVertex / maxDistance;
							oldZ = meshVertices2[i].z;
							
							meshVertices2[i] = Vector3.Lerp(meshVertices2[i] - posDiff, meshVertices2[i], influence);
							
							meshVertices2[i].x = Mathf.Clamp(meshVertices2[i].x, vertexOriginsSecondary[i].x - mSecondaryMesh.mesh.bounds.size.x / (QuadsX / 2), vertexOriginsSecondary[i].x + mSecondaryMesh.mesh.bounds.size.x / (QuadsX / 2));
							// The bottom part may move vertically by the full mesh height, not a
							// fraction.
							meshVertices2[i].y = Mathf.Clamp(meshVertices2[i].y, vertexOriginsSecondary[i].y - mSecondaryMesh.mesh.bounds.size.y, vertexOriginsSecondary[i].y + mSecondaryMesh.mesh.bounds.size.y);
							meshVertices2[i].z = oldZ;
							
							meshVertices2[i] = Vector3.Lerp(meshVertices2[i], vertexOriginsSecondary[i], Time.deltaTime * 10f);
						}

						secondaryUsedMesh.vertices = meshVertices2;
					}

					thingsAllAtOrigin = false;
				}
				else if(!thingsAllAtOrigin)
				{
					thingsAllAtOrigin = true;

					if(usedMesh != null)
					{
						Vector3[] meshVertices = usedMesh.vertices;
						for(int i = 0; i < meshVertices.Length; i++)
						{
							meshVertices[i] = Vector3.Lerp(meshVertices[i], vertexOriginsMain[i], Time.deltaTime * 10f);
							// A squared tolerance of 0.0001 means within 0.01 units; one unsettled
							// vertex keeps relaxation going next frame.
							if((meshVertices[i] - vertexOriginsMain[i]).sqrMagnitude > 0.0001f)
								thingsAllAtOrigin = false;
						}
						usedMesh.vertices = meshVertices;
					}

					if(secondaryUsedMesh != null)
					{
						Vector3[] meshVertices2 = secondaryUsedMesh.vertices;
						for(int i = 0; i < meshVertices2.Length; i++)
						{
							meshVertices2[i] = Vector3.Lerp(meshVertices2[i], vertexOriginsSecondary[i], Time.deltaTime * 10f);
							if(Vector3.Distance(meshVertices2[i], vertexOriginsSecondary[i]) > 0.0001)
								thingsAllAtOrigin = false;
						}
						secondaryUsedMesh.vertices = meshVertices2;
					}
				}

				// Refreshed every frame because the next frame's maxDistance and clamp ranges read
				// these bounds.
				usedMesh.mesh.RecalculateBounds();
				secondaryUsedMesh.mesh.RecalculateBounds();
			}

			lastPosition = transform.position;
		}

		#region IPoolable implementation
		public void OnActivated ()
		{
			// Fetched here rather than in Init; the thunder branch of UpdateRenderer needs it, so
			// a thunder sprite must not be applied before activation.
			if(mCloudSpriteProvider == null)
				mCloudSpriteProvider = GlobalGameObjects.CloudSpriteProvider;
		}
		public void OnDeactivated()
		{
		}
		public void OnCreated()
		{
			Init();
		}
		public int GetPoolPriority ()
		{
			return 10;
		}
		#endregion
	}
}
