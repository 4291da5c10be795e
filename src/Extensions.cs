/*
 * Independent static extension helpers: clamping and rotating vectors, prefixed logging, a
 * reflection attribute check, building a subdivided grid mesh for a sprite into a CachedMesh, a
 * recursive tag search, a coroutine that waits for frames, array filling and grayscale conversion.
 */
using UnityEngine;
using System.Xml.Serialization;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Reflection;

public static class Extensions
{
	#region Vector
	public static Vector3 Clamp(this Vector3 target, float xMin, float xMax, float yMin, float yMax, float zMin, float zMax)
	{
		return new Vector3(
			Mathf.Clamp(target.x, xMin, xMax),
			Mathf.Clamp(target.y, yMin, yMax),
			Mathf.Clamp(target.z, zMin, zMax));
	}

	public static Vector3 Clamp(this Vector3 target, Vector3 min, Vector3 max)
	{
		return Clamp(target, min.x, max.x, min.y, max.y, min.z, max.z);
	}

	public static Vector2 Clamp(this Vector2 target, float xMin, float xMax, float yMin, float yMax)
	{
		return new Vector2(
			Mathf.Clamp(target.x, xMin, xMax),
			Mathf.Clamp(target.y, yMin, yMax));
	}

	public static Vector2 Clamp(this Vector2 target, Vector2 min, Vector2 max)
	{
		return Clamp(target, min.x, max.x, min.y, max.y);
	}

	/// <summary>
	/// Rotates counterclockwise by an angle in degrees. For example, (1,0) rotated by 90 gives
	/// (0,1). v is a struct, so the caller's vector is unchanged.
	/// </summary>
	public static Vector2 Rotate(this Vector2 v, float angle)
	{
		float sin = Mathf.Sin (angle * Mathf.Deg2Rad);
		float cos = Mathf.Cos (angle * Mathf.Deg2Rad);
		float tx = v.x;
		float ty = v.y;
		v.x = (cos * tx) - (sin * ty);
		v.y = (sin * tx) + (cos * ty);
		return v;
	}

	/// <summary>
	/// Each vector is normalized before summing, so long vectors do not outweigh short ones;
	/// dividing by the count does not change the final direction.
	/// </summary>
	public static Vector3 AverageNormal(this Vector3[] vectorArray)
	{
		Vector3 sum = Vector3.zero;
		foreach (Vector3 currentVector in vectorArray)
		{
			sum += currentVector.normalized;
		}

		return (sum/vectorArray.Length).normalized;
	}

	/// <summary>
	/// The Euler angles are in degrees and are applied to the offset from pivot, not to the point
	/// itself.
	/// </summary>
	public static Vector3 RotateVectorAroundPivot (Vector3 point, Vector3 pivot, Vector3 angles) 
	{
		Vector3 dir = point - pivot; // get point direction relative to pivot
		dir = Quaternion.Euler(angles) * dir; // rotate it
		return pivot + dir; // calculate rotated point
 	}
	#endregion

	#region General
	/// <summary>
	/// The message is used as a format string for messageObjects. The output line is prefixed with
	/// "CNS2" and the runtime type name, and ends with Time.time, or "Startup" while Time.time is
	/// 0.
	/// </summary>
	public static void Log<T>(this T target, bool error, string message, params object[] messageObjects)
	{
		string name = target.GetType ().ToString ();
		string time = Time.time == 0 ? "Startup" : Time.time.ToString();
		string code = "CNS2";
		
		if (error)
		{
			Debug.LogError( string.Format (code + " " + name + ": " + message + " [" + time + "]", messageObjects));
		}
		else
		{
			Debug.Log ( string.Format (code + " " + name + ": " + message + " [" + time + "]", messageObjects));
		}
	}

	public static void SetEulerRotation(this GameObject gameObj, float x, float y, float z)
	{
		gameObj.transform.localRotation = Quaternion.Euler(new Vector3(x,y,z));
	}

	/// <summary>
	/// Checks the attributes on the runtime type of obj, including inherited ones, not on the
	/// declared type T.
	/// </summary>
	public static bool HasCustomAttribute<T>(this object obj) where T : Attribute
	{
		return obj.GetType().GetCustomAttributes(true).Any(x => x is T);
	}

	/// <summary>
	/// Generates the mesh. QuadsX and Y are subdivisions. A Result of 0 is no subdivision or 1*1 Quad.
	/// A value of n creates n*n Quads.
	/// This way each quad can be altered separately using a vertex buffer.
	/// </summary>
	/// <param name="newSprite">New sprite.</param>
	/// <param name="QuadsX">Quads x.</param>
	/// <param name="QuadsY">Quads y.</param>
	public static void GenerateMesh(this Sprite newSprite, int QuadsX, int QuadsY, ref CachedMesh mesh)
	{
		// The grid has one more vertex than quads on each axis. For example, 2 by 2 quads gives 9
		// vertices and 24 triangle indices.
		int numVertices = (QuadsX + 1) * (QuadsY + 1);

		mesh.UpdateVertexAmount(numVertices);

		Vector3[] vertices = mesh.vertices;
		Vector2[] uvs = mesh.uv;
		Color[] colors = mesh.colors;

		float spriteWidth = newSprite.textureRect.width;
		float spriteXmin = newSprite.textureRect.xMin;
		float textureWidth = newSprite.texture.width;

		float spriteHeight = newSprite.textureRect.height;
		float spriteYmin = newSprite.textureRect.yMin;
		float textureHeight = newSprite.texture.height;

		float height = newSprite.bounds.size.y;
		float width = newSprite.bounds.size.x;

		for (int y = 0; y < QuadsY + 1; y++)
		{
			for (int x = 0; x < QuadsX + 1; x++)
			{
				int index = y * (QuadsX + 1) + x;

				// Runs from 0 to 1 across the grid. The vertex is centered on the origin and spans
				// the sprite bounds, and the UV maps into the sprite's textureRect inside its
				// texture.
				float xVal = (float)x / (float)QuadsX;
				float yVal = (float)y / (float)QuadsY;

				Vector3 vertex = new Vector3 (width * xVal - width / 2.0f, height * yVal - height / 2.0f);
				Vector2 uv = new Vector2 ((spriteXmin + spriteWidth * xVal) / textureWidth, (spriteYmin + spriteHeight * yVal) / textureHeight);

				vertices[index] = vertex;
				uvs[index] = uv;
				colors[index] = Color.white;
			}
		}

		int numTriangles = QuadsX * QuadsY * 6;

		mesh.UpdateTriangleAmount(numTriangles);

		int[] triangles = mesh.triangles;
		int triangleIndex = 0;
		int quadSkip = 0;
		// triangleIndex is the bottom-left vertex of the current quad; the two triangles are
		// (top-right, bottom-right, bottom-left) and (top-left, top-right, bottom-left). After
		// QuadsX quads, the extra increment skips the row's last vertex. With QuadsX 2, the
		// bottom-left corners are 0, 1, 3, 4.
		for (int triIndexer = 0; triIndexer < numTriangles; triIndexer += 6)
		{
			triangles[triIndexer] = triangleIndex + 2 + QuadsX;
			triangles[triIndexer + 1] = triangleIndex + 1;
			triangles[triIndexer + 2] = triangleIndex;
			triangles[triIndexer + 3] = triangleIndex + QuadsX + 1;
			triangles[triIndexer + 4] = triangleIndex + QuadsX + 2;
			triangles[triIndexer + 5] = triangleIndex;

			triangleIndex++;
			quadSkip++;
			if (quadSkip == QuadsX)
			{
				triangleIndex++;
				quadSkip = 0;
			}
		}

		mesh.vertices = vertices;
		mesh.uv = uvs;
		mesh.colors = colors;
		mesh.triangles = triangles;
	}

	/// <summary>
	/// Gets the child with the given tag.
	/// </summary>
	/// <returns>The child with tag.</returns>
	/// <param name="transform">Transform.</param>
	/// <param name="tag">Tag.</param>
	public static Transform GetChildWithTag(this Transform transform, string tag)
	{
		Transform result = null;
		if (transform.CompareTag (tag))
		{
			return transform;
		}
		for (int i = 0; i < transform.childCount && result == null; i++)
		{
			result = transform.GetChild (i).GetChildWithTag (tag);
		}
		return result;
	}
	#endregion

	#region Coroutine
	public static Coroutine WaitForFrames(this MonoBehaviour behaviour, int amount)
	{
		return behaviour.StartCoroutine (waitForFrames (amount));
	}

	/// <summary>
	/// Waits for the end of frame amount times, then yields one more frame; amount 0 or less yields
	/// only that last frame.
	/// </summary>
	private static IEnumerator waitForFrames(int amount)
	{
		int count = 0;
		while (count < amount)
		{
			yield return new WaitForEndOfFrame ();
			count++;
		}
		yield return null;
	}
	#endregion

	public static void Populate<T>(this T[] arr, T value)
	{
		for (int i = 0; i < arr.Length; i++)
		{
			arr[i] = value;
		}
	}

	public static Color Grayscale(this Color color)
	{
		// Weighted luminance with 0.3, 0.59 and 0.11 for red, green and blue; alpha is kept. For
		// example, pure red becomes 0.3 gray.
		float result = Vector3.Dot (new Vector3 (color.r, color.g, color.b), new Vector3 (0.3f, 0.59f, 0.11f));
		return new Color (result, result, result, color.a);
	}
}
