// Stand-in for the Unity engine's Mesh, MeshFilter and CombineInstance. Nothing is drawn: a mesh
// keeps its vertex data and triangles and computes its bounds, normals and combinations as the
// engine does. The arrays are copied in and out, as the engine's are.
using System;

namespace UnityEngine
{
	public struct CombineInstance
	{
		public Mesh mesh { get; set; }

		public Matrix4x4 transform { get; set; }
	}

	public enum PrimitiveType
	{
		Cube = 3,
		Quad = 5
	}

	public class Mesh : Object
	{
		private Vector3[] mVertices = new Vector3[0];
		private int[] mTriangles = new int[0];
		private Vector2[] mUv = new Vector2[0];
		private Vector2[] mUv2 = new Vector2[0];
		private Vector3[] mNormals = new Vector3[0];
		private Color[] mColors = new Color[0];
		private Bounds mBounds;

		// The MeshFilter whose own copy this mesh is (see MeshFilter.mesh).
		internal MeshFilter mInstanceOwner;

		public Mesh()
		{
		}

		public Vector3[] vertices
		{
			get { return (Vector3[])mVertices.Clone(); }
			set
			{
				mVertices = Copy(value);
				RecalculateBounds();
			}
		}

		public int vertexCount
		{
			get { return mVertices.Length; }
		}

		/// <summary>
		/// Setting the triangles recomputes the bounds, as in the engine.
		/// </summary>
		public int[] triangles
		{
			get { return (int[])mTriangles.Clone(); }
			set
			{
				mTriangles = Copy(value);
				RecalculateBounds();
			}
		}

		public Vector2[] uv
		{
			get { return (Vector2[])mUv.Clone(); }
			set { mUv = Copy(value); }
		}

		public Vector2[] uv2
		{
			get { return (Vector2[])mUv2.Clone(); }
			set { mUv2 = Copy(value); }
		}

		public Vector3[] normals
		{
			get { return (Vector3[])mNormals.Clone(); }
			set { mNormals = Copy(value); }
		}

		public Color[] colors
		{
			get { return (Color[])mColors.Clone(); }
			set { mColors = Copy(value); }
		}

		/// <summary>
		/// In the mesh's own space.
		/// </summary>
		public Bounds bounds
		{
			get { return mBounds; }
			set { mBounds = value; }
		}

		public void Clear()
		{
			mVertices = new Vector3[0];
			mTriangles = new int[0];
			mUv = new Vector2[0];
			mUv2 = new Vector2[0];
			mNormals = new Vector3[0];
			mColors = new Color[0];
			mBounds = new Bounds(Vector3.zero, Vector3.zero);
		}

		/// <summary>
		/// The smallest box holding every vertex.
		/// </summary>
		public void RecalculateBounds()
		{
			if (mVertices.Length == 0)
			{
				mBounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Bounds bounds = new Bounds(mVertices[0], Vector3.zero);
			for (int i = 1; i < mVertices.Length; i++)
			{
				bounds.Encapsulate(mVertices[i]);
			}
			mBounds = bounds;
		}

		/// <summary>
		/// Each vertex's normal is the sum of the normals of the triangles it belongs to, weighted by
		/// their area, made unit length; the front of a triangle is the side its vertices run
		/// clockwise on.
		/// </summary>
		public void RecalculateNormals()
		{
			Vector3[] normals = new Vector3[mVertices.Length];
			for (int i = 0; i + 2 < mTriangles.Length; i += 3)
			{
				int a = mTriangles[i];
				int b = mTriangles[i + 1];
				int c = mTriangles[i + 2];
				Vector3 face = Vector3.Cross(mVertices[b] - mVertices[a], mVertices[c] - mVertices[a]);
				normals[a] += face;
				normals[b] += face;
				normals[c] += face;
			}
			for (int i = 0; i < normals.Length; i++)
			{
				normals[i] = normals[i].normalized;
			}
			mNormals = normals;
		}

		/// <summary>
		/// This mesh becomes all the given meshes in one, each moved by its matrix when useMatrices
		/// is set. A channel that some of them lack is filled with its default there. There is one
		/// list of triangles, so the sub-meshes are always merged.
		/// </summary>
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
		{
			int vertexTotal = 0;
			int triangleTotal = 0;
			bool hasUv = false;
			bool hasUv2 = false;
			bool hasNormals = false;
			bool hasColors = false;
			for (int i = 0; i < combine.Length; i++)
			{
				Mesh mesh = combine[i].mesh;
				if (mesh == null)
				{
					continue;
				}
				vertexTotal += mesh.mVertices.Length;
				triangleTotal += mesh.mTriangles.Length;
				hasUv |= mesh.mUv.Length > 0;
				hasUv2 |= mesh.mUv2.Length > 0;
				hasNormals |= mesh.mNormals.Length > 0;
				hasColors |= mesh.mColors.Length > 0;
			}

			Vector3[] vertices = new Vector3[vertexTotal];
			int[] triangles = new int[triangleTotal];
			Vector2[] uv = new Vector2[hasUv ? vertexTotal : 0];
			Vector2[] uv2 = new Vector2[hasUv2 ? vertexTotal : 0];
			Vector3[] normals = new Vector3[hasNormals ? vertexTotal : 0];
			Color[] colors = new Color[hasColors ? vertexTotal : 0];
			int vertexStart = 0;
			int triangleStart = 0;
			for (int i = 0; i < combine.Length; i++)
			{
				Mesh mesh = combine[i].mesh;
				if (mesh == null)
				{
					continue;
				}
				Matrix4x4 matrix = combine[i].transform;
				int count = mesh.mVertices.Length;
				for (int v = 0; v < count; v++)
				{
					vertices[vertexStart + v] = useMatrices ? matrix.MultiplyPoint3x4(mesh.mVertices[v]) : mesh.mVertices[v];
					if (hasUv)
					{
						uv[vertexStart + v] = (mesh.mUv.Length == count) ? mesh.mUv[v] : Vector2.zero;
					}
					if (hasUv2)
					{
						uv2[vertexStart + v] = (mesh.mUv2.Length == count) ? mesh.mUv2[v] : Vector2.zero;
					}
					if (hasNormals && mesh.mNormals.Length == count)
					{
						normals[vertexStart + v] = useMatrices ? MultiplyVector(matrix, mesh.mNormals[v]).normalized : mesh.mNormals[v];
					}
					if (hasColors)
					{
						colors[vertexStart + v] = (mesh.mColors.Length == count) ? mesh.mColors[v] : Color.white;
					}
				}
				for (int t = 0; t < mesh.mTriangles.Length; t++)
				{
					triangles[triangleStart + t] = mesh.mTriangles[t] + vertexStart;
				}
				vertexStart += count;
				triangleStart += mesh.mTriangles.Length;
			}

			mVertices = vertices;
			mTriangles = triangles;
			mUv = uv;
			mUv2 = uv2;
			mNormals = normals;
			mColors = colors;
			RecalculateBounds();
		}

		/// <summary>
		/// The engine's primitive meshes, one unit across around the origin: the quad in the x-y
		/// plane facing -z, the cube with four corners of its own on each face.
		/// </summary>
		internal static Mesh Primitive(PrimitiveType type)
		{
			Mesh mesh = new Mesh();
			mesh.name = type.ToString();
			if (type == PrimitiveType.Quad)
			{
				mesh.mVertices = new Vector3[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f), new Vector3(0.5f, 0.5f, 0f) };
				mesh.mUv = new Vector2[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };
				mesh.mTriangles = new int[] { 0, 3, 1, 3, 0, 2 };
			}
			else
			{
				Vector3[] faceNormals = { Vector3.forward, Vector3.back, Vector3.up, Vector3.down, Vector3.right, Vector3.left };
				mesh.mVertices = new Vector3[24];
				mesh.mUv = new Vector2[24];
				mesh.mTriangles = new int[36];
				for (int face = 0; face < 6; face++)
				{
					Vector3 normal = faceNormals[face];
					Vector3 u = (face < 4) ? Vector3.right : Vector3.up;
					// v is chosen so that u x v is the normal: the triangles below then face out.
					Vector3 v = Vector3.Cross(normal, u);
					int first = face * 4;
					mesh.mVertices[first] = (normal - u - v) * 0.5f;
					mesh.mVertices[first + 1] = (normal + u - v) * 0.5f;
					mesh.mVertices[first + 2] = (normal + u + v) * 0.5f;
					mesh.mVertices[first + 3] = (normal - u + v) * 0.5f;
					mesh.mUv[first] = new Vector2(0f, 0f);
					mesh.mUv[first + 1] = new Vector2(1f, 0f);
					mesh.mUv[first + 2] = new Vector2(1f, 1f);
					mesh.mUv[first + 3] = new Vector2(0f, 1f);
					int[] corners = { 0, 1, 2, 0, 2, 3 };
					for (int i = 0; i < 6; i++)
					{
						mesh.mTriangles[face * 6 + i] = first + corners[i];
					}
				}
			}
			mesh.RecalculateNormals();
			mesh.RecalculateBounds();
			return mesh;
		}

		/// <summary>
		/// A copy of all of this mesh's data.
		/// </summary>
		internal Mesh Copy()
		{
			Mesh copy = new Mesh();
			copy.mVertices = mVertices;
			copy.mTriangles = mTriangles;
			copy.mUv = mUv;
			copy.mUv2 = mUv2;
			copy.mNormals = mNormals;
			copy.mColors = mColors;
			copy.mBounds = mBounds;
			return copy;
		}

		/// <summary>
		/// The vertex array as it is, for the physics' ray tests.
		/// </summary>
		internal Vector3[] SharedVertices
		{
			get { return mVertices; }
		}

		internal int[] SharedTriangles
		{
			get { return mTriangles; }
		}

		private static Vector3 MultiplyVector(Matrix4x4 m, Vector3 v)
		{
			return new Vector3(m.m00 * v.x + m.m01 * v.y + m.m02 * v.z, m.m10 * v.x + m.m11 * v.y + m.m12 * v.z, m.m20 * v.x + m.m21 * v.y + m.m22 * v.z);
		}

		private static T[] Copy<T>(T[] array)
		{
			return (array == null) ? new T[0] : (T[])array.Clone();
		}
	}

	public class MeshFilter : Component
	{
		private Mesh mMesh;

		/// <summary>
		/// The mesh as an asset, shared with whatever else uses it.
		/// </summary>
		public Mesh sharedMesh
		{
			get { return mMesh; }
			set { mMesh = value; }
		}

		/// <summary>
		/// This filter's own mesh: on the first read a shared mesh is copied (a new empty one made if
		/// there is none), so changing it changes no other object, as in the engine.
		/// </summary>
		public Mesh mesh
		{
			get
			{
				if (mMesh == null || (object)mMesh.mInstanceOwner != this)
				{
					Mesh instance = (mMesh == null) ? new Mesh() : mMesh.Copy();
					instance.name = (mMesh == null) ? string.Empty : mMesh.name + " Instance";
					instance.mInstanceOwner = this;
					mMesh = instance;
				}
				return mMesh;
			}
			set
			{
				mMesh = value;
				if (value != null)
				{
					value.mInstanceOwner = this;
				}
			}
		}
	}
}
