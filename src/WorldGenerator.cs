using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The WorldGenerator class is responsible for creating an immediate hardcoded floor.
/// The maximum height of the floor and the noise of it are to be configured in the
/// inspector.
/// To modify how the floor is generated, the "GenerateFloorMesh" method should be
/// changed.
/// The floor is built from chunks whose heights come from perlin noise.
/// The outer bounds of the floors' mesh are determined from the global WorldConstraints.
///
/// The WorldGenerator also provides access to the roots of all objects placed in the world.
/// Those can be accessed via the GetRootFromObject() method. Each specified root that
/// doesn't already exist in the scene will be created upon calling the method.
/// </summary>

[AddComponentMenu("CloudsAndSheep/World/WorldGenerator")]
public class WorldGenerator : MonoBehaviour
{
    private const string GROUND_ROOT_NAME = "Floor";

    public GameObject[] props;              //props are obstacles like trees or rocks
    public GameObject[] dekoGrass;
    public float maxHeight;          //maximum height of the floor
    public int floorSeed = 0;           //value of the floor seed
    public Vector2 floorNoise = Vector2.zero;       //noise of the floor
    public float minSpawnDistance = 1.0f;
    public int propsAmount = 1;             //amount of props spawned at once
    public int consumablesAmount = 1;       //amount of consumables spawned at once

    public int chunksX = 16;             //amount of chunk in x direction
    public int chunksZ = 16;             //amount of chunk in z direction
    public int quadsX = 4;            //amount of quads in x direction PER CHUNK
    public int quadsZ = 4;            //amount of quads in z direction PER CHUNK

    public Material floorMaterial;
    public float colorBorder = 0f;   //defines where the second color begins
    public float colorFade;    //defines over which distance the fade between both colors appears

    string mChunkName = "Chunk_";
    Vector3[,] mVerts = null;
    Dictionary<string, GameObject> mRoot = new Dictionary<string, GameObject>();
    Vector3 mGroundOrigin = Vector3.zero;
    Vector2 mQuadSize = Vector2.zero;

    Transform mFloorRoot = null;

    WorldConstraints mConstraints = null;

    bool mRootInitialized = false;

    /// <summary>
    /// Holds the internal data of the Ground.
    /// Vertices form quads. Each quad has 2 triangles.
    /// Each quad is atomic and has the following form:
    /// o--o
    /// | /|
    /// |/ |
    /// o--o
    /// </summary>
    private struct Point
    {
        public Vector3 position;
        public Vector3 normal;

        public Point(Vector3 _pos, Vector3 _nrm)
        {
            position = _pos;
            normal = _nrm;
        }
    }

    public struct VertexData
    {
        public int quadXStart;
        public int quadXEnd;
        public int quadYStart;
        public int quadYEnd;

        public int vertsPerRow
        {
            get
            {
                return quadXEnd - quadXStart + 1;
            }
        }
        public int vertsPerColumn
        {
            get
            {
                return quadYEnd - quadYStart + 1;
            }
        }
        public int numVertices
        {
            get
            {
                return vertsPerRow * vertsPerColumn;
            }
        }

        public override bool Equals(System.Object obj)
        {
            //Check for null values and compare run-time types.
            if (obj == null)
                return false;

            VertexData data = (VertexData)obj;

            return (data.quadXStart == quadXStart && data.quadXEnd == quadXEnd &&
                    data.quadYStart == quadYStart && data.quadYEnd == quadYEnd);
        }
        public bool Equals(VertexData data)
        {
            return (data.quadXStart == quadXStart && data.quadXEnd == quadXEnd &&
                    data.quadYStart == quadYStart && data.quadYEnd == quadYEnd);
        }
        public override int GetHashCode()
        {
            // This uses the usual 17/23 hash combine. Integer overflow wraps silently under the
            // default unchecked context.
            int hash = 17;
            hash = hash * 23 + quadXStart.GetHashCode();
            hash = hash * 23 + quadXEnd.GetHashCode();
            hash = hash * 23 + quadYStart.GetHashCode();
            hash = hash * 23 + quadYEnd.GetHashCode();

            return hash;
        }
        public static bool operator==(VertexData a, VertexData b)
        {
            return (a.quadXStart == b.quadXStart && a.quadXEnd == b.quadXEnd &&
                    a.quadYStart == b.quadYStart && a.quadYEnd == b.quadYEnd);
        }
        public static bool operator!=(VertexData a, VertexData b)
        {
            return (a.quadXStart != b.quadXStart || a.quadXEnd != b.quadXEnd ||
                     a.quadYStart != b.quadYStart || a.quadYEnd != b.quadYEnd);
        }
    }
    private enum Edge
    {
        kLeft,
        kRight,
        kTop,
        kBottom
    }

    /// <summary>
    /// The order matters. Roots must exist before Init, Init needs the constraints before vertex
    /// data is read, and the chunks are read before CombineGroundMesh strips their filters.
    /// </summary>
    void Awake()
    {
        InitializeRootObjects();
        Init();
        GetVertexData();

        CombineGroundMesh();
    }

    void Init()
    {
        mConstraints = GlobalGameObjects.WorldConstraints;
        mGroundOrigin = GetGroundOrigin();
        mQuadSize = GetQuadSize();

        mFloorRoot = GetRootFromObject(GROUND_ROOT_NAME).transform;
    }

    void InitializeRootObjects()
    {
        // The root table is reset only once. Later calls keep any roots that have already been
        // resolved.
        if (mRootInitialized && mRoot.Count > 0)
            return;

        mRootInitialized = true;
        mRoot.Clear();
        mRoot.Add(GROUND_ROOT_NAME, null);
    }

    bool IsInBounds(Vector3 worldPos)
    {
        Vector2 worldMin = GlobalGameObjects.WorldConstraints.worldMin;
        Vector2 worldMax = GlobalGameObjects.WorldConstraints.worldMax;
        if (worldPos.x < worldMin.x || worldPos.x > worldMax.x ||
            worldPos.z < worldMin.y || worldPos.z > worldMax.y)
        {
            // Position is out of bounds
            return false;
        }

        return true;
    }

    public GameObject SpawnGrass(Vector3 worldPos, bool forcePlacement = false)
    {
        // No spawning if out of bounds
        if (!forcePlacement && !IsInBounds(worldPos))
            return null;

        // Get Grass from ObjectPool
        GameObject go = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kConsumableGrass, 0, true, true, worldPos);
        go.name = "prefConsumable";

        // Set consume value according to growth stage
        SpriteConsumable consumable = go.GetComponent<SpriteConsumable>();

        // Random.Range on ints excludes the upper bound, so the factor is 0.5, 0.75 or 1.0 of
        // maxConsumeValue.
        consumable.consumeValue = consumable.maxConsumeValue * (0.25f + Random.Range(1, 4) * 0.25f);

        go.AddComponent<Grow>();

        return go;
    }

    public GameObject SpawnMushroom(Vector3 worldPos, bool forcePlacement = false)
    {
        Tutorial.TutorialState mushroomTutorialState = TutorialSystem.GetInstance().GetTutorialState<TutorialMushroom>();
        // No spawning if out of bounds
        // No spawning if mushroom tutorial isn't active yet
        if (!forcePlacement)
        {
            // Mushrooms are blocked only while their tutorial is in kStateAvailable. Every other
            // state allows spawning.
            if (!IsInBounds(worldPos) || (mushroomTutorialState == Tutorial.TutorialState.kStateAvailable))
                return null;
        }

        // Get Mushroom from ObjectPool
        GameObject go = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kConsumableMushroom, 0, true, true, worldPos);
        go.name = "prefConsumable";

        // Set consume value according to growth stage
        SpriteConsumable consumable = go.GetComponent<SpriteConsumable>();

        consumable.consumeValue = consumable.maxConsumeValue * (0.25f + Random.Range(1, 4) * 0.25f);

        go.AddComponent<Grow>();

        return go;
    }
    
    public GameObject SpawnHerb(Vector3 worldPos, bool forcePlacement = false)
    {
        if (!forcePlacement)
        {
            // Herbs need the mushroom tutorial finished, or the poison tutorial active.
            if (!IsInBounds(worldPos) || (!TutorialSystem.GetInstance().IsTutorialFinished<TutorialMushroom>() &&
                                         !TutorialSystem.GetInstance().IsTutorialActive<TutorialPoison>()))
            {
                return null;
            }
        }

        GameObject go = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kConsumableHerb, 0, true, true, worldPos);
        go.name = "prefConsumable";

        SpriteConsumable consumable = go.GetComponent<SpriteConsumable>();
        consumable.consumeValue = consumable.maxConsumeValue;

        go.AddComponent<Grow>();

        return go;
    }

    public GameObject SpawnClover(Vector3 worldPos, bool forcePlacement = false)
    {
        if (!forcePlacement)
        {
            // Clover appears only after the mushroom tutorial is finished.
            if (!IsInBounds(worldPos) || !TutorialSystem.GetInstance().IsTutorialFinished<TutorialMushroom>())
                return null;
        }

        // Get Clover from ObjectPool
        GameObject go = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kConsumableClover, 0, true, true, worldPos);
        go.name = "prefConsumable";

        SpriteConsumable consumable = go.GetComponent<SpriteConsumable>();

        consumable.consumeValue = consumable.maxConsumeValue * (0.25f + Random.Range(1, 4) * 0.25f);

        go.AddComponent<Grow>();

        return go;
    }

    public GameObject SpawnFlower(Vector3 worldPos, bool forcePlacement = false)
    {
        if (!forcePlacement)
        {
            // Flowers appear only after the plant-flowers tutorial is finished.
            if (!IsInBounds(worldPos) || !TutorialSystem.GetInstance().IsTutorialFinished<TutorialPlantFlowers>())
                return null;
        }

        GameObject go = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kConsumableFlower, 0, true, true, worldPos);
        go.name = "prefConsumable";

        SpriteConsumable consumable = go.GetComponent<SpriteConsumable>();
        // Random.Range(1, 2) always returns 1, so a flower always gets the full maxConsumeValue.
        consumable.consumeValue = consumable.maxConsumeValue * (0.50f + Random.Range(1, 2) * 0.5f);
        go.AddComponent<Grow>();

        return go;
    }

    public GameObject SpawnConsumableWithFactors(Vector3 worldPos, string consumableType, float consumeValue = 0, float foodFactor = 0, float waterFactor = 0, float loveFactor = 0, float poisonFactor = 0)
    {
        ObjectPool.ObjectType objectType = ObjectPool.ObjectType.kNone;
        int variation = -1;

        Consumable.GetObjectTypeAndVariationFromConsumableType(consumableType, ref objectType, ref variation);

        if (objectType != ObjectPool.ObjectType.kNone)
        {
            // A variation of -1 means none was found and falls back to 0. The saved values are
            // copied over without any range check.
            GameObject go = ObjectPool.GetInstance().GetObject(objectType, variation > -1 ? variation : 0, false, true, worldPos);
            SaveableConsumable scs = go.GetComponent<SaveableConsumable>();
            scs.consumableTypeName = consumableType;
            scs.consumeValue = consumeValue;
            scs.foodFactor = foodFactor;
            scs.waterFactor = waterFactor;
            scs.loveFactor = loveFactor;
            scs.poisonFactor = poisonFactor;

            go.name = consumableType;
            return go;
        }

        this.Log(true, "something went wrong loading a consumable");
        return null;
    }

    public GameObject SpawnPuddle(Vector3 worldPos)
    {
        // No spawning if out of bounds
        if (!IsInBounds(worldPos))
            return null;

        // The puddle sits at a fixed height of 0.01, not at the ground height.
        GameObject go = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kPuddlePuddle, 0, true, true, new Vector3(worldPos.x, 0.01f, worldPos.z));

        return go;
    }

    public void SpawnDekoGrass()
    {
        // Get the actual data
        if (mVerts == null || mVerts.Length == 0)
        {
            Init();
            GetVertexData();
        }

        Transform floorGO = GetRootFromObject(GROUND_ROOT_NAME).transform;
        string decoGrassTransformStr = "Deko_Grass";

        // The loop walks backwards because DestroyImmediate removes the child at once and shifts
        // the indices.
        for (int i = floorGO.childCount - 1; i >= 0; --i)
        {
            if (floorGO.GetChild(i).name == decoGrassTransformStr)
            {
                DestroyImmediate(floorGO.GetChild(i).gameObject);
            }
        }

        GameObject decoGrass = new GameObject();
        decoGrass.name = decoGrassTransformStr;
        decoGrass.transform.position = Vector3.zero;
        decoGrass.transform.parent = floorGO;

        for (int i = 0; i < 100; ++i)
        {
            GameObject deko = Instantiate(dekoGrass[Random.Range(0, dekoGrass.Length)], Vector3.zero, Quaternion.identity) as GameObject;
            // x is drawn from the ground limits and z from the world limits. Neither range is
            // checked against the other.
            Vector3 spawnPosition = new Vector3(Random.Range(mConstraints.groundMin.x, mConstraints.groundMax.x), 0, Random.Range(mConstraints.worldMin.y, mConstraints.worldMax.y));
            spawnPosition.y = GetGroundHeight(spawnPosition);
            deko.transform.position = spawnPosition;
            deko.transform.parent = decoGrass.transform;

            // Each deko prefab must contain a SpriteRenderer child. Its trigger collider and
            // DekoGrass component go on that child.
            GameObject innerDeko = deko.GetComponentInChildren<SpriteRenderer>().gameObject;
            innerDeko.layer = LayerMask.NameToLayer("DekoGrass");

            BoxCollider col = innerDeko.AddComponent<BoxCollider>();
            col.isTrigger = true;
            innerDeko.AddComponent<DekoGrass>();
        }
    }

    public void GenerateWorld()
    {
        // Remove old floor and create new floor
        CreateNewFloor();

        // Remove old pasture limits and create new one
        LimitPasture();

        // Create deco grass
        SpawnDekoGrass();
    }

    public void GenerateNewLimit()
    {
        // Get vertex data
        if (mVerts == null || mVerts.Length == 0)
        {
            Init();
            GetVertexData();
        }
        RemovePastureLimits();
        LimitPasture();
    }

    public void GenerateFloor()
    {
        CreateNewFloor();
    }

    void CreateNewFloor()
    {
        Transform floorGO = GetRootFromObject(GROUND_ROOT_NAME).transform;
        for (int i = floorGO.childCount - 1; i >= 0; --i)
        {
            DestroyImmediate(floorGO.GetChild(i).gameObject);
        }

        GenerateFloorMesh();
        mVerts = null;

        // Get the actual data
        if (mVerts == null || mVerts.Length == 0)
        {
            Init();
            GetVertexData();
        }
    }

    public GameObject GetRootFromObject(string objRootName)
    {
        InitializeRootObjects();

        // GameObject.Find returns only active objects. An inactive root is therefore not found,
        // and a second one is created.
        GameObject root = GameObject.Find(objRootName);
        if (root == null)
        {
            mRoot[objRootName] = new GameObject();
            mRoot[objRootName].name = objRootName;
            mRoot[objRootName].transform.position = Vector3.zero;
        }
        else
        {
            mRoot[objRootName] = root;
        }

        return mRoot[objRootName];
    }

    void RemovePastureLimits()
    {
        PastureLimitter pastureLimiter = gameObject.GetComponent<PastureLimitter>();
        pastureLimiter.RemovePastureLimits();
    }

    void LimitPasture()
    {
        PastureLimitter pastureLimiter = gameObject.GetComponent<PastureLimitter>();
        // Old limits are removed first, so repeated calls do not stack fences.
        pastureLimiter.RemovePastureLimits();
        pastureLimiter.LimitPasture(mConstraints);
    }

    public void GenerateFloorMesh()
    {
        if (mConstraints == null)
            mConstraints = GlobalGameObjects.WorldConstraints;

        if (mConstraints == null)
        {
            Debug.LogError("Creating a new ground needs the WorldsConstraints.\nGround can not be created.");
            return;
        }

        // Calculate chunk information
        Vector3 worldSize = new Vector3(mConstraints.groundMax.x - mConstraints.groundMin.x, maxHeight, mConstraints.groundMax.y - mConstraints.groundMin.y);
        float sizePerChunkX = worldSize.x / chunksX;
        float sizePerChunkZ = worldSize.z / chunksZ;
        Vector3 worldOrigin = new Vector3(mConstraints.groundMin.x, maxHeight * 0.5f, mConstraints.groundMin.y);  // with this iteration, use world parameters

        Vector3[,][,] chunkPoints = new Vector3[chunksX, chunksZ][,];
        Vector3 chunkOrigin = Vector3.zero;

        // with this iteration, use world parameters
        // create final list of vertices
        for (int z = 0; z < chunksZ; z++)
        {
            for (int x = 0; x < chunksX; x++)
            {
                chunkOrigin = new Vector3(worldOrigin.x + sizePerChunkX * x, worldOrigin.y, worldOrigin.z + sizePerChunkZ * z);
                // create the vertices of chunkPoints[x,z]
                chunkPoints[x, z] = new Vector3[quadsX + 1, quadsZ + 1];

                for (int quadZ = 0; quadZ < quadsZ + 1; quadZ++)
                {
                    for (int quadX = 0; quadX < quadsX + 1; quadX++)
                    {
                        float lerpInChunkX = quadX / (float)quadsX;
                        float lerpInChunkZ = quadZ / (float)quadsZ;
                        float xInWorld = chunkOrigin.x + lerpInChunkX * sizePerChunkX;
                        float zInWorld = chunkOrigin.z + lerpInChunkZ * sizePerChunkZ;

                        // The position is normalised to 0..1 across the ground, shifted by the
                        // seed, then scaled by floorNoise. Each seed step therefore moves the
                        // sample window by one full ground width before scaling. A zero noise
                        // component makes the height constant along that axis.
                        float perlinInputX = (float)((xInWorld - worldOrigin.x) / worldSize.x + floorSeed) * floorNoise.x;
                        float perlinInputZ = (float)((zInWorld - worldOrigin.z) / worldSize.z + floorSeed) * floorNoise.y;
                        float yInWorld = Mathf.PerlinNoise(perlinInputX, perlinInputZ) * worldSize.y;

                        float perlinCutValue = 0.5f;
                        float perlinCutSlope = 1.75f;

                        // This is the fraction of all vertex rows passed along z: 0 at the first
                        // row and 1 at the last. With 16 chunks of 4 quads, chunk z = 8 with quadZ
                        // = 0 gives 32 / 64 = 0.5, which is where the fade begins.
                        float currentVertHeight = (float)((z * (float)quadsZ + quadZ)) / ((float)chunksZ * quadsZ);
                        if (currentVertHeight > perlinCutValue)
                        {
                            // Past the midpoint of the z range the noise height fades out while a
                            // downward slope fades in. With t = (currentVertHeight - 0.5) / 0.5,
                            // the height becomes t * -1.75 plus the clamped noise height scaled by
                            // (1 - t). For example, at currentVertHeight 0.75, t is 0.5, so the
                            // result is -0.875 plus half the noise height. At the far edge the
                            // result reaches -1.75.
                            yInWorld = ((currentVertHeight - perlinCutValue) / (1 - perlinCutValue)) * -perlinCutSlope + Mathf.Clamp(yInWorld * (1.0f - ((currentVertHeight - perlinCutValue) / (1 - perlinCutValue))), mConstraints.groundMin.y, mConstraints.groundMax.y);
                        }

                        // Only the very last row of vertices is moved 15 units further along z and
                        // lowered. The final quad row is therefore longer than every other quad
                        // row.
                        if (z == chunksZ - 1 && quadZ == quadsZ)
                        {
                            zInWorld += 15.0f;
                            yInWorld -= 3.16666666666f;
                        }

                        // The outer half of the columns in the first and last chunk along x are
                        // flattened to height 0. With quadsX = 4, these are columns 0 and 1 of the
                        // first chunk and columns 2 to 4 of the last chunk.
                        if ((x == 0 && quadX < (float)quadsX * 0.5f) || (x == chunksX - 1 && quadX >= (float)quadsX * 0.5f))
                        {
                            yInWorld = 0;
                        }

                        Vector3 vertex = new Vector3(xInWorld, yInWorld, zInWorld);

                        chunkPoints[x, z][quadX, quadZ] = vertex;
                    }
                }
            }
        }


        // now that all vertices are there, let's extract the vertices relevant to each chunk
        // the number of vertices for each chunk is as follows
        int numVerts = (quadsX + 1) * (quadsZ + 1);

        // start processing
        for (int chunkZ = 0; chunkZ < chunksZ; chunkZ++)
        {
            for (int chunkX = 0; chunkX < chunksX; chunkX++)
            {
                // create mesh
                Mesh m = new Mesh();
                m.name = "FloorMesh";

                // also create UV coordinates
                Vector2[] UVs = new Vector2[numVerts];

                // also create normal and colors
                Vector3[] normals = new Vector3[numVerts];
                Color[] adjustedColor = new Color[numVerts];

                // create vertices and uv coordinates
                // let's do this chunk by chunk
                for (int currentQuadZ = 0; currentQuadZ < quadsZ + 1; currentQuadZ++)
                {
                    for (int currentQuadX = 0; currentQuadX < quadsX + 1; currentQuadX++)
                    {
                        int index = currentQuadX + currentQuadZ * (quadsX + 1);

                        float lerpInChunkX = currentQuadX / (float)quadsX;
                        float lerpInChunkZ = currentQuadZ / (float)quadsZ;

                        Vector2 uv = new Vector2(1.0f - lerpInChunkX, 1.0f - lerpInChunkZ);
                        UVs[index].x = (uv.x - 0.5f) * 1f + 0.5f;
                        UVs[index].y = (uv.y - 0.5f) * 1f + 0.5f;


                        // calculate normals via nearest neighbours but only inside the chunk
                        Vector3 rightVertex = chunkPoints[chunkX, chunkZ][currentQuadX, currentQuadZ];
                        if (currentQuadX < quadsX)
                        {
                            rightVertex = chunkPoints[chunkX, chunkZ][currentQuadX + 1, currentQuadZ];
                        }
                        else if (chunkX < chunksX - 1)
                        {
                            // Index 0 of the next chunk is the same vertex as this one, so index 1
                            // is the real right neighbour across the seam. Normals stay continuous
                            // between chunks this way.
                            rightVertex = chunkPoints[chunkX + 1, chunkZ][1, currentQuadZ];
                        }

                        Vector3 leftVertex = chunkPoints[chunkX, chunkZ][currentQuadX, currentQuadZ];
                        if (currentQuadX > 0)
                        {
                            leftVertex = chunkPoints[chunkX, chunkZ][currentQuadX - 1, currentQuadZ];
                        }
                        else if (chunkX > 0)
                        {
                            // Index quadsX of the previous chunk duplicates this vertex, so quadsX
                            // - 1 is the real left neighbour.
                            leftVertex = chunkPoints[chunkX - 1, chunkZ][quadsX - 1, currentQuadZ];
                        }

                        Vector3 upVertex = chunkPoints[chunkX, chunkZ][currentQuadX, currentQuadZ];
                        if (currentQuadZ < quadsZ)
                        {
                            upVertex = chunkPoints[chunkX, chunkZ][currentQuadX, currentQuadZ + 1];
                        }
                        else if (chunkZ < chunksZ - 1)
                        {
                            // Index 0 of the chunk above duplicates this row, so row 1 is the
                            // neighbour.
                            upVertex = chunkPoints[chunkX, chunkZ + 1][currentQuadX, 1];
                        }

                        Vector3 downVertex = chunkPoints[chunkX, chunkZ][currentQuadX, currentQuadZ];
                        if (currentQuadZ > 0)
                        {
                            downVertex = chunkPoints[chunkX, chunkZ][currentQuadX, currentQuadZ - 1];
                        }
                        else if (chunkZ > 0)
                        {
                            // Row quadsZ of the chunk below duplicates this row, so quadsZ - 1 is
                            // the neighbour.
                            downVertex = chunkPoints[chunkX, chunkZ - 1][currentQuadX, quadsZ - 1];
                        }

                        Vector3 dx = rightVertex - leftVertex;
                        Vector3 dz = upVertex - downVertex;

                        // The cross product of a +x direction and a +z direction points down, so
                        // it is negated to make the normal face up. On the outer border the vertex
                        // serves as its own neighbour, so the difference spans only one side.
                        Vector3 normal = - Vector3.Cross(dx, dz).normalized;
                        normals[index] = normal;

                        // color adjustment
                        // give a value between 0 and .4 that should be applied to alpha from white to imporve emphasis
                        float normalizedColorAdjustment = Mathf.PerlinNoise(chunkPoints[chunkX, chunkZ][currentQuadX, currentQuadZ].x * 0.3f, chunkPoints[chunkX, chunkZ][currentQuadX, currentQuadZ].z * 0.3f) * 0.4f;
                        adjustedColor[index] = new Color(1, 1, 1, normalizedColorAdjustment);
                    }
                }

                // create triangles
                int numIndices = quadsX * quadsZ * 6;
                int[] triangles = new int[numIndices];
                //this is a trick to not have to do (x,y) to index conversion:
                int vert = 0;
                int col = 0;
                // Each quad takes 6 indices, forming two triangles along the a-to-d diagonal.
                // After quadsX quads, vert skips the last vertex of the row. With quadsX = 4, a
                // row holds 5 vertices, so vert jumps from 4 to 5 to start the next row.
                for (int idx = 0; idx < numIndices; idx += 6)
                {
                    triangles[idx]     = vert;
                    triangles[idx + 1] = vert + quadsX + 1;
                    triangles[idx + 2] = vert + quadsX + 2;
                    triangles[idx + 3] = vert;
                    triangles[idx + 4] = vert + quadsX + 2;
                    triangles[idx + 5] = vert + 1;

                    vert++;
                    col++;
                    if (col == quadsX)
                    {
                        vert++;
                        col = 0;
                    }
                }


                // fix vertices positions for chunk
                Vector3 offset = Vector3.zero;
                // Vertices are stored relative to the chunk's centre. Translate(-offset) below
                // moves the object back by the same amount, so world positions are unchanged and
                // the pivot sits at the chunk centre.
                offset.x = - chunkPoints[chunkX, chunkZ][0, 0].x - sizePerChunkX * 0.5f;
                offset.z = - chunkPoints[chunkX, chunkZ][0, 0].z - sizePerChunkZ * 0.5f;

                Vector3[] chunkVertices = new Vector3[numVerts];
                for (int quadZ = 0; quadZ < quadsZ + 1; quadZ++)
                {
                    for (int quadX = 0; quadX < quadsX + 1; quadX++)
                    {
                        chunkVertices[quadX + quadZ * (quadsX + 1)] = chunkPoints[chunkX, chunkZ][quadX, quadZ] + offset;
                    }
                }

                // assign vertices
                m.vertices = chunkVertices;
                // assign triangles
                m.triangles = triangles;
                // assign UVs
                m.uv = UVs;
                m.colors = adjustedColor;
                m.normals = normals;

                // recacluate bounds
                m.RecalculateBounds();


                // create gameobject
                GameObject chunkObject = new GameObject();
                // The index matches z * chunksX + x, which GetVertexData uses with GetChild. This
                // only works while the chunks are the first children of the floor root, in
                // creation order.
                chunkObject.name = mChunkName + (chunkX + chunkZ * chunksX).ToString();
                chunkObject.tag = "Terrain";
                chunkObject.layer = LayerMask.NameToLayer("Terrain");

                // attach meshrenderer
                chunkObject.AddComponent<MeshRenderer>();

                // attach meshfilter
                MeshFilter filter = chunkObject.AddComponent<MeshFilter>();
                filter.mesh = m;

                // attach mesh collider
                MeshCollider collider = chunkObject.AddComponent<MeshCollider>();
                collider.sharedMesh = m;

                Transform floorGO = GetRootFromObject(GROUND_ROOT_NAME).transform;

                chunkObject.GetComponent<Renderer>().material = floorMaterial;

                // relink to be the child of the floor GO
                chunkObject.transform.parent = floorGO;
                chunkObject.transform.Translate(-offset);
            }
        }
    }

    public float GetGroundHeight(float xValue, float zValue)
    {
        return GetGroundHeight(new Vector2(xValue, zValue));
    }

    public float GetGroundHeight(Vector3 pos)
    {
        return GetGroundHeight(new Vector2(pos.x, pos.z));
    }
    
    public float GetGroundHeight(Vector2 pos)
    {
        if (mVerts == null || mVerts.Length == 0)
        {
            Init();
            GetVertexData();
        }

        // The position is clamped into the grid, and indices past the last quad return 0. A
        // position on the far edge x therefore yields 0.
        Vector2 positionInChunk = new Vector2(pos.x - mGroundOrigin.x, pos.y - mGroundOrigin.z);

        // find quad, store the 4 vertices of that quad

        int quadX = Mathf.FloorToInt(Mathf.Clamp(positionInChunk.x / mQuadSize.x, 0, quadsX * chunksX));
        int quadZ = Mathf.FloorToInt(Mathf.Clamp(positionInChunk.y / mQuadSize.y, 0, quadsZ * chunksZ));

        if (quadX < 0 || quadX + 1 >= mVerts.GetLength(0) || quadZ < 0 || quadZ + 1 >= mVerts.GetLength(1))
            return 0;

        Vector3 a = mVerts[quadX, quadZ];
        Vector3 b = mVerts[quadX + 1, quadZ];
        Vector3 c = mVerts[quadX, quadZ + 1];
        Vector3 d = mVerts[quadX + 1, quadZ + 1];

        // determine which triangle of quad it is
        // determine the normalized vector lerping from A to B
        // determine the normalized vector lerping from A to C
        // calculate the point at x,z
        // return the value in this point

        float ratio = mQuadSize.y / mQuadSize.x;
        // The quad splits along the a-to-d diagonal. Scaling by the quad's aspect ratio keeps that
        // test correct for quads that are not square.
        if ((pos.x - a.x) * ratio >= pos.y - a.z) {
            //lower right
            c = a + (d - b);
        }
        else {
            //upper left
            b = d + (a - c);
        }

        float normalizedDistA_B = (pos.x - a.x) / (b.x - a.x);
        float normalizedDistA_C = (pos.y - a.z) / (d.z - a.z);
        Vector3 normalizedA_B = a + (b - a) * normalizedDistA_B; //pos.x
        Vector3 normalizedC_End = c + (d - c) * normalizedDistA_B;
        // The height is interpolated along x first, then along z between the two edges.
        float height = (normalizedA_B + (normalizedC_End - normalizedA_B) * normalizedDistA_C).y; //pos.z

        return height;
    }

    public Vector3 GetNormal(Vector3 pos)
    {
        return GetNormal(new Vector2(pos.x, pos.z));
    }

    /// <summary>
    /// Nothing here is clamped. Positions outside the grid, or on its far edge, index past mVerts
    /// and throw. It also relies on mVerts having already been built.
    /// </summary>
    public Vector3 GetNormal(Vector2 pos)
    {
        Vector2 positionInChunk = new Vector2(pos.x - mGroundOrigin.x, pos.y - mGroundOrigin.z);

        // find quad, store the 4 vertices of that quad

        int quadX = Mathf.FloorToInt(positionInChunk.x / mQuadSize.x);
        int quadZ = Mathf.FloorToInt(positionInChunk.y / mQuadSize.y);

        Vector3 a = mVerts[quadX, quadZ];
        Vector3 b = mVerts[quadX + 1, quadZ + 1];
        Vector3 c = Vector3.zero;

        float ratio = mQuadSize.y / mQuadSize.x;
        if ((pos.x - a.x) * ratio >= pos.y - a.z)
        {
            c = mVerts[quadX + 1, quadZ];
            // Both branches return a normal whose y component matches the up-facing convention of
            // the generated mesh.
            return Vector3.Cross(c - a, c - b).normalized;
        }
        else
        {
            c = mVerts[quadX, quadZ + 1];
            return Vector3.Cross(a - c, b - c).normalized * -1.0f;
        }
        
    }

    void GetVertexData()
    {
        InitializeRootObjects();

        // There is one more vertex than quads in each direction. For example, 16 chunks of 4 quads
        // gives 65 vertices along that axis.
        mVerts = new Vector3[chunksX * quadsX + 1, chunksZ * quadsZ + 1];

        for (int z = 0; z < chunksZ; z++)
        {
            for (int x = 0; x < chunksX; x++)
            {
                int chunkIndex = z * chunksX + x;
                // This requires the floor chunks to already exist as children of the root.
                // Otherwise GetChild throws.
                Transform currentChunk = GetRootFromObject(GROUND_ROOT_NAME).transform.GetChild(chunkIndex);

                Vector3[] chunkVerts = currentChunk.GetComponent<MeshFilter>().sharedMesh.vertices;

                for (int Z = 0; Z <= quadsZ; Z++)
                {
                    for (int X = 0; X <= quadsX; X++)
                    {
                        // Only the position is added when turning mesh vertices into world space,
                        // so chunk rotation and scale must stay at identity. Shared seam vertices
                        // are simply written twice with the same value.
                        mVerts[x * quadsX + X, z * quadsZ + Z] = chunkVerts[Z * (quadsX + 1) + X] + currentChunk.transform.position;
                    }
                }
            }
        }
    }

    public Vector3 GetGroundOrigin()
    {
        if (mConstraints == null)
        {
            mConstraints = GlobalGameObjects.WorldConstraints;

            if (mConstraints == null)
                return Vector3.zero;
        }

        return new Vector3(mConstraints.groundMin.x, maxHeight * 0.5f, mConstraints.groundMin.y);
    }

    public Vector2 GetChunkSize()
    {
        if (mConstraints == null)
        {
            mConstraints = GlobalGameObjects.WorldConstraints;
            if (mConstraints == null)
                return Vector2.one;
        }

        Vector2 size = Vector2.zero;        //Store the floor length only in x and the width in z for easier calculation

        // Divide the size of the floor by the complexity to get the size of one quad
        size.x = (mConstraints.groundMax.x - mConstraints.groundMin.x) / chunksX;
        size.y = (mConstraints.groundMax.y - mConstraints.groundMin.y) / chunksZ;

        return size;
    }

    public Vector2 GetQuadSize()
    {
        Vector2 size = Vector2.zero;        //Store the floor length only in x and the width in z for easier calculation

        // Divide the size of the floor by the complexity to get the size of one quad
        Vector2 chunkSize = GetChunkSize();
        size.x = chunkSize.x / (quadsX);
        size.y = chunkSize.y / (quadsZ);

        return size;
    }

    void OnDrawGizmosSelected()
    {
        if (mConstraints == null)
            mConstraints = GlobalGameObjects.WorldConstraints;

        if (mConstraints == null)
            return;

        // Calculate height of the world box
        Vector3 worldPosition = new Vector3((mConstraints.worldMax.x + mConstraints.worldMin.x) * 0.5f, mConstraints.worldHeight * 0.5f, (mConstraints.worldMax.y + mConstraints.worldMin.y) * 0.5f);
        Vector3 worldSize = new Vector3(mConstraints.worldMax.x - mConstraints.worldMin.x, mConstraints.worldHeight, mConstraints.worldMax.y - mConstraints.worldMin.y);

        // Draw world boundaries as 3d rectangle
        Gizmos.color = new Color(1f, 1f, 1f, 0.25f);
        Gizmos.DrawCube(worldPosition, worldSize);
        Gizmos.color = Color.white;
        Gizmos.DrawWireCube(worldPosition, worldSize);

        // Calculate height of the ground box
        Vector3 groundPosition = new Vector3((mConstraints.groundMax.x + mConstraints.groundMin.x) * 0.5f, maxHeight * 0.5f, (mConstraints.groundMax.y + mConstraints.groundMin.y) * 0.5f);
        Vector3 groundSize = new Vector3(mConstraints.groundMax.x - mConstraints.groundMin.x, maxHeight, mConstraints.groundMax.y - mConstraints.groundMin.y);



        // Draw ground boundaries as 3d rectangle
        Gizmos.color = new Color(1f, 1f, 1f, 0.25f);
        Gizmos.DrawCube(groundPosition, groundSize);
        Gizmos.color = Color.white;
        Gizmos.DrawWireCube(groundPosition, groundSize);

        // The wire box outlines the colour fade band, from colorBorder along z for a depth of
        // colorFade.
        Gizmos.DrawWireCube(new Vector3((mConstraints.groundMax.x + mConstraints.groundMin.x) * 0.5f, maxHeight * 0.5f, colorBorder + colorFade * 0.5f)
                                      , new Vector3(groundSize.x, maxHeight, colorFade));

    }

    /// <summary>
    /// vertexArray must hold at least data.numVertices entries. It is filled with x as the outer
    /// loop and z as the inner loop, relative to offset, and any remaining slots are set to zero.
    /// </summary>
    public Vector3[] GetVerticesInRect(Rect bounds, Vector2 anchor, VertexData data, Vector3[] vertexArray)
    {
        // anchor exists for the future
        // the idea was to have some flexibility about what should be in the center of the returned boundaries
        Vector3 offset = new Vector3(bounds.x + bounds.width * anchor.x, 0, bounds.y + bounds.height * anchor.y);

        int vertexCounter = 0;
        // let's extract some vertices:
        // - we need a list of all vertices falling into [visibleBoundaries]
        // - they will be relative to [visibleBoundaries.position]
        // - if we go beyond mVerts, stick the vertices to their closest point in mVerts
        //      we can do this by checking if x,z values exceed values of mVerts, instead of looking up mVerts[x,z] we could use
        //      steps_x = mVerts.GetLength(0), steps_z = mVerts.GetLength(1) to determine the closest vertex by rounding down relative x,z in terms of mVerts

        int stepsZ = mVerts.GetLength(1);
        for (int quadX = data.quadXStart; quadX <= data.quadXEnd; quadX++)
        {
            for (int quadZ = data.quadYStart; quadZ <= data.quadYEnd; quadZ++)
            {
                vertexArray[vertexCounter] = mVerts[quadX, quadZ];
                vertexArray[vertexCounter].x -= offset.x;
                vertexArray[vertexCounter].z -= offset.z;

                // On the last row of vertices, the vertex is moved to the rectangle's far z edge.
                // Its height is interpolated between this row and the one before it.
                if (quadZ == stepsZ - 1)        //lower edge
                {
                    Vector3 leftVert = mVerts[quadX, quadZ - 1];
                    Vector3 rightVert = mVerts[quadX, quadZ];
                    // We are using x and y here because X and Z are the planar axis only for
                    // storing the values of the vertex and simplifies the formulas when using
                    // only three axis.
                    vertexArray[vertexCounter].z = bounds.yMax - offset.z;
                    vertexArray[vertexCounter].y = leftVert.y + (rightVert.y - leftVert.y) 
                        * ((bounds.yMax - leftVert.z) / (rightVert.z - leftVert.z));
                }
                else if (quadZ == data.quadYStart && quadZ == stepsZ - 2)       //upper edge
                {
                    Vector3 leftVert = mVerts[quadX, quadZ];
                    Vector3 rightVert = mVerts[quadX, quadZ + 1];
                    vertexArray[vertexCounter].z = bounds.y - offset.z;

                    vertexArray[vertexCounter].y = leftVert.y + (rightVert.y - leftVert.y) 
                        * ((bounds.y - leftVert.z) / (rightVert.z - leftVert.z));
                    // y interpolation stuff
                }

                vertexCounter++;
            }
        }

        // pad the rest with zeros, vectors get zero values by default:
        Vector3 zero = Vector3.zero;
        for (; vertexCounter < vertexArray.Length; vertexCounter++)
        {
            vertexArray[vertexCounter] = zero;
        }

        return vertexArray;
    }

    public VertexData GetVertexDataInRect(Rect bounds, Vector2 anchor)
    {
        Vector2 minCorner = new Vector2(bounds.xMin - mGroundOrigin.x, bounds.yMin - mGroundOrigin.z);
        Vector2 maxCorner = new Vector2(bounds.xMax - mGroundOrigin.x, bounds.yMax - mGroundOrigin.z);

        // The start index is rounded down and the end index rounded up, so the range covers the
        // whole rectangle. For example, with quads 2 wide, x from 3 to 7 gives quads 1 to 4.
        VertexData result;
        result.quadXStart = Mathf.FloorToInt(minCorner.x / mQuadSize.x);
        result.quadYStart = Mathf.FloorToInt(minCorner.y / mQuadSize.y);
        result.quadXEnd = Mathf.CeilToInt(maxCorner.x / mQuadSize.x);
        result.quadYEnd = Mathf.CeilToInt(maxCorner.y / mQuadSize.y);

        if (result.quadXStart < 0)
            result.quadXStart = 0;
        if (result.quadYStart < 0)
            result.quadYStart = 0;

        // prevents out of range index
        if (result.quadYStart > quadsZ * chunksZ - 1)
            result.quadYStart = quadsZ * chunksZ - 1;

        if (result.quadXEnd > quadsX * chunksX)
            result.quadXEnd = quadsX * chunksX;
        if (result.quadYEnd > quadsZ * chunksZ)
            result.quadYEnd = quadsZ * chunksZ;

        return result;
    }

    /// <summary>
    /// Chunk meshes are merged into one mesh on the floor root for rendering. Each chunk keeps its
    /// MeshCollider for ground collisions. The world matrices are applied, so the root is expected
    /// to sit at the origin.
    /// </summary>
    void CombineGroundMesh()
    {
        GameObject floor = GameObject.Find(GROUND_ROOT_NAME);
        if (floor != null)
        {
            //get all meshfilters from all children objects
            MeshFilter[] meshFilters = floor.GetComponentsInChildren<MeshFilter>();
            CombineInstance[] combine = new CombineInstance[meshFilters.Length];

            for (int i = meshFilters.Length - 1; i >= 0; --i)
            {
                combine[i].mesh = meshFilters[i].mesh;
                combine[i].transform = meshFilters[i].transform.localToWorldMatrix;

                // destroy the mesh renderers
                Destroy(meshFilters[i].GetComponent<MeshRenderer>());
                // Destroy is deferred to the end of the frame, so the meshes already stored in
                // combine stay valid.
                Destroy(meshFilters[i]);
            }

            floor.AddComponent<MeshRenderer>().sharedMaterial = floorMaterial;
            floor.AddComponent<MeshFilter>().mesh = new Mesh();

            floor.GetComponent<MeshFilter>().mesh.CombineMeshes(combine, true, true);
            floor.SetActive(true);
        }
    }

    public void SetGroundMaterial(Material newMaterial)
    {
        floorMaterial = newMaterial;
        GameObject currentGround = GetRootFromObject(GROUND_ROOT_NAME);
        // This needs CombineGroundMesh to have added a MeshRenderer to the root. Otherwise
        // GetComponent returns null.
        currentGround.GetComponent<MeshRenderer>().sharedMaterial = floorMaterial;
    }
}
