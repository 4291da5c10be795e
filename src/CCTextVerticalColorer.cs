using UnityEngine;

/// <summary>
/// Colours each visible character's quad with a vertical gradient from bottomColor to topColor
/// across the text's full height.
/// </summary>
public sealed class CCTextVerticalColorer : CCTextModifier
{
	public override void Modify (CCText text)
	{
		float y = text.minBounds.y;
		float inverseHeight = 1f / (text.maxBounds.y - y);
		Vector3[] vertices = text.vertices;
		Color[] colors = text.colors;
		int i = 0;
		int vertexIndex = 0;
		int length = text.Length;
		while (i < length)
		{
			char c = text[i];
			// Only characters above space own a quad of four vertices, so vertexIndex advances by
			// four just for those and stays aligned with the mesh.
			if (c > ' ')
			{
				// Vertices 0 and 1 share vertex 0's colour and vertices 2 and 3 share vertex 2's.
				// With bounds 0 to 10, a vertex at y 5 gives t 0.5, halfway between the colours.
				Color color = Color.Lerp (this.bottomColor, this.topColor, (vertices [vertexIndex].y - y) * inverseHeight);
				Color color2 = Color.Lerp (this.bottomColor, this.topColor, (vertices [vertexIndex + 2].y - y) * inverseHeight);
				colors[vertexIndex] = color;
				colors[vertexIndex + 1] = color;
				colors[vertexIndex + 2] = color2;
				colors[vertexIndex + 3] = color2;
				vertexIndex += 4;
			}
			i++;
		}
		text.mesh.vertices = vertices;
		text.mesh.colors = colors;
	}

	public Color topColor = Color.white;

	public Color bottomColor = Color.red;
}
