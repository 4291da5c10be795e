/*
 * On Awake, gives this object's mesh one white vertex color per vertex, working on the per-object
 * copy that MeshFilter.mesh returns.
 */
using UnityEngine;

public class AddVertexColorToMesh : MonoBehaviour
{
	void Awake()
	{
		MeshFilter filter = GetComponent< MeshFilter > ();
		if(filter != null && filter.sharedMesh != null)
		{
			Mesh mesh = filter.mesh;

			Color color = Color.white;

			Color[] colors = new Color[ mesh.vertexCount ];
			for(int i = 0;i < colors.Length;i++)
				colors[ i ] = color;

			mesh.colors = colors;

			filter.mesh = mesh;
		}
	}
}
