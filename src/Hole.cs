/*
 * Creates a new GameObject carrying a flat ring mesh in the XY plane, built from three concentric
 * circles of vertices. The inner circle has zero alpha, while the fade and outer circles carry the
 * given color's alpha. Hole.Create fills the arrays of a CachedMesh, writes them back, then
 * attaches a filter and a renderer with the supplied material. Between adjacent circles, each
 * point contributes a quad of two triangles.
 */
using UnityEngine;

public class Hole : MonoBehaviour
{
	private CachedMesh mMesh;

	public static Hole Create(int points, float innerRadius, float fadeRadius, float outerRadius, Color color, Material material)
	{
		int numVertices = points * 3; // 3 layers
		int numTris = points * 3 * 4; // 4 triangles per point, 3 indices each


		GameObject go = new GameObject("Hole");
		Hole spot = go.AddComponent<Hole>();

		spot.mMesh = new CachedMesh("HoleMesh_" + go.GetInstanceID());

		spot.mMesh.UpdateVertexAmount(numVertices);
		spot.mMesh.UpdateTriangleAmount(numTris);

		Vector3[] v = spot.mMesh.vertices;
		Vector2[] u = spot.mMesh.uv;
		Color[] c = spot.mMesh.colors;
		int[] t = spot.mMesh.triangles;

		// Angle step per point; positions use sin for x and cos for y, so point 0 sits straight up
		// at (0, r).
		float r = 2 * Mathf.PI / points;

		// Adjust fade radius to % of outer radius
		float fadeRPercent = (fadeRadius - innerRadius) / (outerRadius - innerRadius);
		Color adjustedColor = new Color(color.r, color.g, color.b, 0); // Set Alpha
		Color defaultColor = new Color(color.r, color.g, color.b, color.a);

		// Vertices - layered circles
		for (int i = 0; i < points; i++)
		{
			float cos = Mathf.Cos(i * r);
			float sin = Mathf.Sin(i * r);
		
			int iInner = i;
			int iMid = i + points;
			int iTop = i + points * 2;
		
			// Dividing by points - 1 puts u = 0 on the first point and u = 1 on the last; the
			// closing quad then joins u = 1 back to u = 0.
			float uvX = (float)i / (float)(points - 1);
		
			// Inner radius, transparent color
			v[iInner] = new Vector3(sin * innerRadius, cos * innerRadius, 0);
			u[iInner] = new Vector2(uvX, 0);
			c[iInner] = adjustedColor;

			// Fade radius, default alpha
			v[iMid] = new Vector3(sin * fadeRadius, cos * fadeRadius, 0);
			u[iMid] = new Vector2(uvX, fadeRPercent);
			c[iMid] = defaultColor;

			// Outer radius, default alpha
			v[iTop] = new Vector3(sin * outerRadius, cos * outerRadius, 0);
			u[iTop] = new Vector2(uvX, 1);
			c[iTop] = defaultColor;



			// Triangles
			int nextInner = (iInner == (points - 1)) ? 0 : (iInner + 1);
			int nextMid = (iMid == points * 2 - 1) ? points : (iMid + 1);
			int nextTop = (iTop == points * 3 - 1) ? points * 2 : (iTop + 1);

			// Each point owns twelve indices, two quads of two triangles each.
			int i4 = iInner * 12;

			// Quad (2 tris) between inner and fade radius
			CreateTriangle(t, i4, iInner, iMid, nextMid);
			CreateTriangle(t, i4 + 3, nextMid, nextInner, iInner);

			// Quad (2 tris) between fade and outer radius
			CreateTriangle(t, i4 + 6, iMid, iTop, nextTop);
			CreateTriangle(t, i4 + 9, nextTop, nextMid, iMid);
		}
		spot.mMesh.vertices = v;
		spot.mMesh.uv = u;
		spot.mMesh.colors = c;
		spot.mMesh.triangles = t;

		spot.mMesh.mesh.RecalculateBounds();
		spot.mMesh.mesh.RecalculateNormals();

		// Set up components
		MeshFilter mf = go.AddComponent<MeshFilter>();
		mf.mesh = spot.mMesh.mesh;
		MeshRenderer mr = go.AddComponent<MeshRenderer>();
		mr.sharedMaterial = material;

		return spot;
	}
	
	private static void CreateTriangle(int[] triangles, int arrayIndex, int t1, int t2, int t3)
	{
		triangles[arrayIndex] = t1;
		triangles[arrayIndex + 1] = t2;
		triangles[arrayIndex + 2] = t3;
	}
}
