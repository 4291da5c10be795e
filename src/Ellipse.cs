/*
 * Builds a flat elliptical disc mesh in the XZ plane, fanned from a center vertex, with UVs mapped
 * into a sprite's region of its texture. CreateMesh allocates a named CachedMesh, fills it through
 * the static Create and assigns its mesh to the filter, adding a filter and renderer when they are
 * missing. Awake runs CreateMesh when no mesh exists yet. UpdateMesh later lifts only the center
 * vertex to a new height, which turns the disc into a shallow cone.
 */
using UnityEngine;


public class Ellipse : MonoBehaviour
{
	public Sprite sprite;
	public int detail = 8;
	public float radiusX = 1;
	public float radiusY = 0.5f;
	public Vector2 offsetX = Vector2.zero;
	public Vector2 offsetY = Vector2.zero;

	/// <summary>
	/// Holds the generated mesh; it stays null until CreateMesh runs, and while it is null
	/// UpdateMesh does nothing.
	/// </summary>
	private CachedMesh mMesh;
	private float mLastCenter;

	private void Awake() {
		if (mMesh == null) {
			CreateMesh();
		}
	}

	public void CreateMesh() {
		// Each call allocates a new CachedMesh named from the object name and instance id rather
		// than refilling the previous one.
		mMesh = new CachedMesh(name + "_" + gameObject.GetInstanceID());
		Ellipse.CreateEllipse(detail, radiusX, radiusY, sprite, offsetX, offsetY, ref mMesh);

		MeshFilter mf = GetComponent<MeshFilter>();
		if (mf == null) {
			mf = gameObject.AddComponent<MeshFilter>();
		}
		mf.sharedMesh = mMesh.mesh;
		
		MeshRenderer mr = GetComponent<MeshRenderer>();
		if (GetComponent<MeshRenderer>() == null) {
			mr = gameObject.AddComponent<MeshRenderer>();
			mr.sharedMaterial = new Material(Shader.Find("Diffuse"));
		}

		if (sprite != null) {
			// The texture is set on the renderer's shared material, so other renderers using that
			// material see it too.
			mr.sharedMaterial.mainTexture = sprite.texture;
		}
	}

	public void UpdateMesh(float center) {
		// Changes of 0.001 or less are ignored; because mLastCenter starts at 0, a first call with
		// a center near 0 leaves the mesh untouched.
		if (mMesh != null && Mathf.Abs(mLastCenter - center) > 0.001f) {
			mLastCenter = center;

			Vector3[] v = mMesh.vertices;
			v[0].y = center;
			mMesh.vertices = v;
			mMesh.mesh.RecalculateBounds();
		}
	}

	public static void CreateEllipse(int detail, float radiusX, float radiusY, ref CachedMesh mesh) {
		Ellipse.Create(detail, radiusX, radiusY, null, Vector2.zero, Vector2.zero, ref mesh);
	}

	public static void CreateEllipse(
		int detail,
		float radiusX,
		float radiusY,
		Sprite sprite,
		Vector2 offsetX,
		Vector2 offsetY,
		ref CachedMesh mesh
	) {
		Ellipse.Create(detail, radiusX, radiusY, sprite, offsetX, offsetY, ref mesh);
	}

	//MESH CREATION
	private static void Create(int d, float rx, float ry, Sprite sprite, Vector2 offsetX, Vector2 offsetY, ref CachedMesh m) {
		// VERTICES
		int points = d + 1;
		// Vertex 0 is the center and 1..d form the ring, so d = 8 gives 9 vertices at 45 degree
		// steps.
		float dr = 360.0f / d;
		m.UpdateVertexAmount(points);

		Vector3[] v = m.vertices;
		v[0] = new Vector3(0, 0, 0); // Center
		
		for (int i = 1; i < points; i++) { // All the points around
			float rad = dr * i * Mathf.Deg2Rad;
			v[i] = new Vector3(Mathf.Cos(rad) * rx, 0, Mathf.Sin(rad) * ry);
		}

		// UVs equal to a region into the spritesheet
		Vector2 spriteUvsX = new Vector2(0, 1);
		Vector2 spriteUvsY = new Vector2(0, 1);
		if (sprite != null) {

			float textureWidth = sprite.texture.width;
			float textureHeight = sprite.texture.height;

			Rect textureRect = sprite.textureRect;

			// offsetX and offsetY trim the UV range from each side in normalized texture units;
			// for a 256 wide texture with a rect at x = 64, width 64 and zero offsets, u spans
			// 0.25 to 0.5.
			spriteUvsX.x = textureRect.x / textureWidth + offsetX.x;
			spriteUvsX.y = (textureRect.x + textureRect.width) / textureWidth - offsetX.y;
			spriteUvsY.x = textureRect.y / textureHeight + offsetY.x;
			spriteUvsY.y = (textureRect.y + textureRect.height) / textureHeight - offsetY.y;
		}

		float width = 2 * rx;
		float height = 2 * ry;

		Vector2[] uvs = m.uv;
		for (int i = 0; i < points; i++) {
			// The vertex's position across the ellipse's bounding box picks a point inside that
			// range, so in the example above the center gets u = 0.375.
			float u = spriteUvsX.x + (spriteUvsX.y - spriteUvsX.x) * ((v[i].x + rx) / width);
			float w = spriteUvsY.x + (spriteUvsY.y - spriteUvsY.x) * ((v[i].z + ry) / height);
			uvs[i] = new Vector2(u, w);
		}

		Color[] colors = m.colors;
		for (int i = 0; i < points; i++) {
			colors[i] = Color.white;
		}

		// TRIANGLES
		int numTriangles = d * 3;
		m.UpdateTriangleAmount(numTriangles);
		int[] tris = m.triangles;
		int iT = 0; // Triangle index
		int iV = 1; // VERTIX index --- skip the first vertex - it is the center
		// numTriangles counts indices, three per triangle; each triangle is (center, next,
		// current), and the last one closes the ring back to vertex 1.
		while (iT < numTriangles) {
			if (iV < d) {
				tris[iT + 0] = 0;
				tris[iT + 1] = iV + 1;
				tris[iT + 2] = iV;
			} else {
				tris[iT + 0] = 0;
				tris[iT + 1] = 1;
				tris[iT + 2] = iV;
			}
			iT += 3;
			iV++;
		}

		m.vertices = v;
		m.uv = uvs;
		m.colors = colors;
		m.triangles = tris;

		m.mesh.RecalculateBounds();
		m.mesh.RecalculateNormals();
	}
}
