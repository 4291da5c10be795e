/*
 * Builds an elliptical cylinder mesh from code and installs it on this object. CreateMesh reads
 * the public fields and calls the static CreateCylinder. That method produces vertices, planar
 * UVs, white colors, radial normals and triangles. The result goes into a MeshFilter, and a
 * MeshRenderer is added if none exists. The mesh has two rings of detail points, the bottom at y =
 * 0 and the top at y = height, and each ring has a center vertex that fans its cap.
 */
using System;
using UnityEngine;

public class Cylinder : MonoBehaviour
{

	public int detail = 8;
	public float radiusX = 1;
	public float radiusY = 0.5f;
	public float height = 1;

	public Cylinder()
	{
	}

	public void CreateMesh()
	{
		Mesh cyl = CreateCylinder(this.detail, this.radiusX, this.radiusY, this.height);

		MeshFilter mf = this.GetComponent<MeshFilter>();
		if (mf == null) {
			mf = this.gameObject.AddComponent<MeshFilter>();
		}
		// The mesh the filter held is destroyed before it is replaced, so repeated CreateMesh
		// calls do not pile up meshes.
		if (mf.sharedMesh != null) {
			UnityEngine.Object.DestroyImmediate(mf.sharedMesh);
		}
		mf.sharedMesh = cyl;
		
		MeshRenderer mr = this.GetComponent<MeshRenderer>();
		// The Diffuse material is assigned only when the renderer is newly added; an existing
		// renderer keeps its material.
		if (this.GetComponent<MeshRenderer>() == null) {
			mr = this.gameObject.AddComponent<MeshRenderer>();
			mr.sharedMaterial = new Material(Shader.Find("Diffuse"));
		}
	}

	/// <summary>
	/// Index 0 is the bottom center, 1..d the bottom ring, points (d + 1) the top center and d +
	/// 2..2d + 1 the top ring; with d = 8 that gives 18 vertices, 45 degree steps and 96 triangle
	/// indices.
	/// </summary>
	public static Mesh CreateCylinder(int d, float rx, float ry, float h)
	{
		int points = d + 1;
		int num_verts = points * 2;

		float dr = 360.0f / d;

		// VERTICES
		Vector3[] vertices = new Vector3[num_verts];

		vertices[0] = new Vector3(0, 0, 0); // Center bottom

		for (int i = 1; i < num_verts; i++) {
			if (i < points) { // Bottom
				float rad = dr * i * Mathf.Deg2Rad;
				vertices[i] = new Vector3(Mathf.Cos(rad) * rx, 0, Mathf.Sin(rad) * ry);
			} else if (i >= points) { // Top
				// Copying the vertex one ring earlier makes the top center a raised copy of
				// vertices[0] and puts each top ring point directly above its bottom partner.
				vertices[i] = vertices[i - points];
				vertices[i].y = h;
			}
		}

		// Color
		Color col = Color.white;

		// UV Coordinates
		float width = 2 * rx;
		float height = 2 * ry;
		Vector2[] uv = new Vector2[num_verts];
		Color[] cs = new Color[num_verts];
		// Just calculate a planar y/x rectangle
		for (int i = 0; i < num_verts; i++) {
			// Maps the ellipse's bounding box onto 0..1, so a ring point at x = rx, z = 0 gets uv
			// (1, 0.5).
			float u = (vertices[i].x + rx) / width;
			float v = (vertices[i].z + ry) / height;
			uv[i] = new Vector2(u, v);
			cs[i] = col;
		}

		// NORMALS
		Vector3[] normals = new Vector3[num_verts];
		for (int i = 0; i < num_verts; i++) {
			if (i == 0) { // Bottom center
				normals[i] = Vector3.down;
			} else if (i == points) { // Top center
				normals[i] = Vector3.up;
			} else if (i < points) { // Bottom points
				// Subtracting the cap center leaves a horizontal radial vector, so ring normals
				// point outward from the axis rather than down or up.
				normals[i] = (vertices[i] - vertices[0]).normalized;
			} else { // Top points
				normals[i] = (vertices[i] - vertices[points]).normalized;
			}
		}

		// TRIANGLES
		int[] triangles = new int[d * 4 * 3]; // 4 triangles per segment, 3 vert values each triangle
		int iT = 0; // Triangle index
		int iV = 1; // Vert index
		// Builds d bottom fan triangles, then d top fan triangles, then d side quads. iV runs
		// 1..d, then d + 2..2d + 1, then wraps back to 1. Each quad step advances iT by six
		// because it writes two triangles.
		while (iT < triangles.Length) {
			if (iT < d * 3) { // Bottom
				if (iV < d)
					CreateTriangle(ref triangles, iT, 0, iV, iV + 1);
				else // Connect to start of circle
					CreateTriangle(ref triangles, iT, 0, iV, 1);
			} else if (iT < d * 3 * 2) { // Top
				iV = (iV == points) ? iV + 1 : iV; // Skip over the top center
				if (iV < d * 2 + 1)
					CreateTriangle(ref triangles, iT, points, iV + 1, iV);
				else
					CreateTriangle(ref triangles, iT, points, points + 1, iV);
			} else { // Square
				// Wrap back to the first bottom point
				iV = (iV == num_verts) ? 1 : iV;

				if (iV < d) { // Not at circle end
					CreateTriangle(ref triangles, iT, iV + 1, iV, iV + points);
					CreateTriangle(ref triangles, iT + 3, iV + 1, iV + points, iV + 1 + points);
				} else { // At circle end, reconnect to first points
					CreateTriangle(ref triangles, iT, 1, iV, iV + points);
					CreateTriangle(ref triangles, iT + 3, 1, iV + points, 1 + points);
				}
				iT += 3;
			}
			iT += 3;
			iV++;
		}

		Mesh mesh = new Mesh();
		mesh.name = "Cylinder";
		mesh.vertices = vertices;
		mesh.colors = cs;
		mesh.uv = uv;
		mesh.normals = normals;
		mesh.triangles = triangles;
		mesh.RecalculateBounds();
		return mesh;
	}

	private static void CreateTriangle(ref int[] triangles, int i, int a, int b, int c)
	{
		triangles[i] = a;
		triangles[i + 1] = b;
		triangles[i + 2] = c;
	}
}
