using UnityEngine;
using System;

/// <summary>
/// A mesh with its vertex, uv, uv2, colour and triangle arrays kept between rebuilds, so a
/// generator can refill them in place instead of allocating new ones every time. The arrays only
/// grow: after a smaller update they are longer than needed, and the generator fills the unused
/// triangle indices with 0 (degenerate triangles that draw nothing).
/// </summary>
public class CachedMesh
{
	private Mesh mMesh;
	private Vector3[] mVertices = new Vector3[0];
	private Vector2[] mUv = new Vector2[0];
	private Vector2[] mUv2 = new Vector2[0];
	private Color[] mColors = new Color[0];
	private int[] mTriangles = new int[0];

	public CachedMesh(string name)
	{
		mMesh = new Mesh();
		mMesh.name = name;
	}

	public Mesh mesh
	{
		get { return mMesh; }
	}

	/// <summary>
	/// Setting an array keeps it as the cached one and writes it to the mesh.
	/// </summary>
	public Vector3[] vertices
	{
		get { return mVertices; }
		set
		{
			mVertices = value;
			mMesh.vertices = value;
		}
	}

	public Vector2[] uv
	{
		get { return mUv; }
		set
		{
			mUv = value;
			mMesh.uv = value;
		}
	}

	public Vector2[] uv2
	{
		get { return mUv2; }
		set
		{
			mUv2 = value;
			mMesh.uv2 = value;
		}
	}

	public Color[] colors
	{
		get { return mColors; }
		set
		{
			mColors = value;
			mMesh.colors = value;
		}
	}

	public int[] triangles
	{
		get { return mTriangles; }
		set
		{
			mTriangles = value;
			mMesh.triangles = value;
		}
	}

	/// <summary>
	/// Makes the vertex, uv, uv2 and colour arrays hold at least amount entries, keeping their
	/// contents. The mesh sees the new arrays once they are set back.
	/// </summary>
	public void UpdateVertexAmount(int amount)
	{
		if (mVertices.Length < amount)
		{
			Array.Resize(ref mVertices, amount);
		}
		if (mUv.Length < amount)
		{
			Array.Resize(ref mUv, amount);
		}
		if (mUv2.Length < amount)
		{
			Array.Resize(ref mUv2, amount);
		}
		if (mColors.Length < amount)
		{
			Array.Resize(ref mColors, amount);
		}
	}

	/// <summary>
	/// Makes the triangle array hold at least amount indices, keeping its contents.
	/// </summary>
	public void UpdateTriangleAmount(int amount)
	{
		if (mTriangles.Length < amount)
		{
			Array.Resize(ref mTriangles, amount);
		}
	}
}
