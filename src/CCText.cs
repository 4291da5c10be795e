using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Text drawn as a mesh with one quad per visible character (above ' '), laid out from a CCFont.
/// Lines break at '\n' and, with WordWrap, where the next character would pass Width: after a
/// space or after one of the character map's line-break characters. Each line is aligned inside
/// Width, then the whole text is moved so its bounds sit on the anchors at the local origin.
/// Every change of a property lays the text out again at once, so the mesh and the renderer's
/// bounds can be read right after.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class CCText : MonoBehaviour
{
	public enum AlignmentMode
	{
		Left,
		Center,
		Right,
		/// <summary>
		/// Spaces are widened so each line fills Width, except the last line of a paragraph,
		/// which stays left aligned.
		/// </summary>
		Justify
	}

	public enum HorizontalAnchorMode
	{
		Left,
		Center,
		Right
	}

	public enum VerticalAnchorMode
	{
		Top,
		Middle,
		Bottom
	}

	public enum BoundingMode
	{
		/// <summary>
		/// The bounds hold the quads of the visible characters.
		/// </summary>
		Tight,
		/// <summary>
		/// The bounds hold the whole box: Width wide and LineCount lines high.
		/// </summary>
		Margin
	}

	// A line is the range [start, end) of the text; paragraphEnd marks one ended by '\n' or the
	// end of the text.
	private struct Line
	{
		public int start;
		public int end;
		public bool paragraphEnd;
	}

	[SerializeField]
	private string mText = string.Empty;
	[SerializeField]
	private CCFont mFont = null;
	[SerializeField]
	private Color mColor = Color.white;
	[SerializeField]
	private AlignmentMode mAlignment = AlignmentMode.Left;
	[SerializeField]
	private HorizontalAnchorMode mHorizontalAnchor = HorizontalAnchorMode.Left;
	[SerializeField]
	private VerticalAnchorMode mVerticalAnchor = VerticalAnchorMode.Top;
	[SerializeField]
	private BoundingMode mBounding = BoundingMode.Tight;
	[SerializeField]
	private bool mWordWrap = true;
	[SerializeField]
	private float mWidth = 10f;
	[SerializeField]
	private float mLineHeight = 1f;

	/// <summary>
	/// Runs after every layout.
	/// </summary>
	public CCTextModifier modifier = null;

	private Mesh mMesh = null;
	private Vector3[] mVertices = new Vector3[0];
	private Vector2[] mUv = new Vector2[0];
	private Color[] mColors = new Color[0];
	private int[] mTriangles = new int[0];
	private List<Line> mLines = new List<Line>();
	private Vector2 mMinBounds = Vector2.zero;
	private Vector2 mMaxBounds = Vector2.zero;

	public string Text
	{
		get { return mText; }
		set
		{
			mText = value ?? string.Empty;
			UpdateText();
		}
	}

	public CCFont Font
	{
		get { return mFont; }
		set
		{
			mFont = value;
			UpdateText();
		}
	}

	public Color Color
	{
		get { return mColor; }
		set
		{
			mColor = value;
			UpdateText();
		}
	}

	public AlignmentMode Alignment
	{
		get { return mAlignment; }
		set
		{
			mAlignment = value;
			UpdateText();
		}
	}

	public HorizontalAnchorMode HorizontalAnchor
	{
		get { return mHorizontalAnchor; }
		set
		{
			mHorizontalAnchor = value;
			UpdateText();
		}
	}

	public VerticalAnchorMode VerticalAnchor
	{
		get { return mVerticalAnchor; }
		set
		{
			mVerticalAnchor = value;
			UpdateText();
		}
	}

	public BoundingMode Bounding
	{
		get { return mBounding; }
		set
		{
			mBounding = value;
			UpdateText();
		}
	}

	public bool WordWrap
	{
		get { return mWordWrap; }
		set
		{
			mWordWrap = value;
			UpdateText();
		}
	}

	/// <summary>
	/// The width lines wrap at and are aligned in, in local units. A word longer than it stays
	/// whole and reaches past it.
	/// </summary>
	public float Width
	{
		get { return mWidth; }
		set
		{
			mWidth = value;
			UpdateText();
		}
	}

	/// <summary>
	/// Line distance as a multiple of the font's line height.
	/// </summary>
	public float LineHeight
	{
		get { return mLineHeight; }
		set
		{
			mLineHeight = value;
			UpdateText();
		}
	}

	public int LineCount
	{
		get { return mLines.Count; }
	}

	public int Length
	{
		get { return mText.Length; }
	}

	public char this[int index]
	{
		get { return mText[index]; }
	}

	/// <summary>
	/// Corners of the bounds (see Bounding) in local space, after anchoring.
	/// </summary>
	public Vector2 minBounds
	{
		get { return mMinBounds; }
	}

	public Vector2 maxBounds
	{
		get { return mMaxBounds; }
	}

	public Mesh mesh
	{
		get
		{
			if (mMesh == null)
			{
				CreateMesh();
			}
			return mMesh;
		}
	}

	/// <summary>
	/// Four per visible character, in the order of the text: bottom left, bottom right, top right,
	/// top left.
	/// </summary>
	public Vector3[] vertices
	{
		get { return mVertices; }
	}

	public Color[] colors
	{
		get { return mColors; }
	}

	private void Awake()
	{
		// A copy made by Instantiate arrives with its original's mesh, so every text makes its own.
		CreateMesh();
		UpdateText();
	}

	private void CreateMesh()
	{
		mMesh = new Mesh();
		mMesh.name = "CCText_" + GetInstanceID();
		GetComponent<MeshFilter>().sharedMesh = mMesh;
	}

	/// <summary>
	/// Lays the text out into the mesh and runs the modifier.
	/// </summary>
	public void UpdateText()
	{
		mLines.Clear();
		if (mFont != null)
		{
			BreakLines();
		}

		int quadCount = 0;
		for (int i = 0; i < mText.Length && mFont != null; i++)
		{
			if (mText[i] > ' ')
			{
				quadCount++;
			}
		}
		if (mVertices.Length != quadCount * 4)
		{
			mVertices = new Vector3[quadCount * 4];
			mUv = new Vector2[quadCount * 4];
			mColors = new Color[quadCount * 4];
			mTriangles = new int[quadCount * 6];
		}

		Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
		Vector2 max = new Vector2(float.MinValue, float.MinValue);
		int quad = 0;
		for (int l = 0; l < mLines.Count; l++)
		{
			quad = PlaceLine(mLines[l], l, quad, ref min, ref max);
		}
		if (quadCount == 0)
		{
			min = Vector2.zero;
			max = Vector2.zero;
		}

		if (mBounding == BoundingMode.Margin && mFont != null)
		{
			min = new Vector2(Mathf.Min(min.x, 0f), Mathf.Min(min.y, -mLines.Count * GetLineDistance()));
			max = new Vector2(Mathf.Max(max.x, mWidth), Mathf.Max(max.y, 0f));
		}

		Vector3 offset = Vector3.zero;
		if (mHorizontalAnchor == HorizontalAnchorMode.Left)
		{
			offset.x = -min.x;
		}
		else if (mHorizontalAnchor == HorizontalAnchorMode.Center)
		{
			offset.x = -(min.x + max.x) * 0.5f;
		}
		else
		{
			offset.x = -max.x;
		}
		if (mVerticalAnchor == VerticalAnchorMode.Top)
		{
			offset.y = -max.y;
		}
		else if (mVerticalAnchor == VerticalAnchorMode.Middle)
		{
			offset.y = -(min.y + max.y) * 0.5f;
		}
		else
		{
			offset.y = -min.y;
		}
		for (int i = 0; i < mVertices.Length; i++)
		{
			mVertices[i] += offset;
		}
		mMinBounds = min + (Vector2)offset;
		mMaxBounds = max + (Vector2)offset;

		Mesh textMesh = mesh;
		textMesh.triangles = new int[0];
		textMesh.vertices = mVertices;
		textMesh.uv = mUv;
		textMesh.colors = mColors;
		textMesh.triangles = mTriangles;
		textMesh.RecalculateBounds();

		if (modifier != null)
		{
			modifier.Modify(this);
		}
	}

	private float GetLineDistance()
	{
		return mLineHeight * mFont.lineHeight;
	}

	/// <summary>
	/// Splits the text into lines. A line may end before a space (the spaces after it start no
	/// line) or after a line-break character; wrapping happens at the last such place before the
	/// first visible character that would pass Width.
	/// </summary>
	private void BreakLines()
	{
		if (mText.Length == 0)
		{
			return;
		}
		List<int> breakCharacters = BitmapManager.GetLineBreakCharacter();

		int lineStart = 0;
		float x = 0f;
		// Where the current line would end and the next one start if it wrapped, and the pen
		// position at that start; breakStart is -1 while the line has no place to wrap.
		int breakEnd = -1;
		int breakStart = -1;
		float breakX = 0f;

		for (int i = 0; i < mText.Length; i++)
		{
			char c = mText[i];
			if (c == '\n')
			{
				mLines.Add(new Line { start = lineStart, end = i, paragraphEnd = true });
				lineStart = i + 1;
				x = 0f;
				breakStart = -1;
				continue;
			}

			float advance = mFont[c].advance;
			if (c > ' ' && mWordWrap && breakStart != -1 && breakEnd > lineStart && x + advance > mWidth)
			{
				mLines.Add(new Line { start = lineStart, end = breakEnd, paragraphEnd = false });
				lineStart = breakStart;
				x -= breakX;
				breakStart = -1;
			}

			if (c == ' ')
			{
				// A run of spaces ends the line before its first space.
				if (breakStart != i)
				{
					breakEnd = i;
				}
				breakStart = i + 1;
				breakX = x + advance;
			}
			else if (breakCharacters != null && breakCharacters.Contains(c))
			{
				breakEnd = i + 1;
				breakStart = i + 1;
				breakX = x + advance;
			}
			x += advance;
		}
		mLines.Add(new Line { start = lineStart, end = mText.Length, paragraphEnd = true });
	}

	/// <summary>
	/// Writes the quads of one line, with its top at -index line distances, and widens min and
	/// max to hold them. Returns the index of the next free quad.
	/// </summary>
	private int PlaceLine(Line line, int index, int quad, ref Vector2 min, ref Vector2 max)
	{
		// The width ends at the last visible character, so trailing spaces do not count.
		float width = 0f;
		float x = 0f;
		int spaces = 0;
		int spacesBeforeLast = 0;
		for (int i = line.start; i < line.end; i++)
		{
			char c = mText[i];
			x += mFont[c].advance;
			if (c == ' ')
			{
				spaces++;
			}
			else if (c > ' ')
			{
				width = x;
				spacesBeforeLast = spaces;
			}
		}

		float pen = 0f;
		float spaceExtra = 0f;
		if (mAlignment == AlignmentMode.Center)
		{
			pen = (mWidth - width) * 0.5f;
		}
		else if (mAlignment == AlignmentMode.Right)
		{
			pen = mWidth - width;
		}
		else if (mAlignment == AlignmentMode.Justify && !line.paragraphEnd && spacesBeforeLast > 0 && width < mWidth)
		{
			spaceExtra = (mWidth - width) / spacesBeforeLast;
		}

		float top = -index * GetLineDistance();
		for (int i = line.start; i < line.end; i++)
		{
			char c = mText[i];
			CCFont.Glyph glyph = mFont[c];
			if (c > ' ')
			{
				float left = pen + glyph.xOffset;
				float right = left + glyph.width;
				float upper = top - glyph.yOffset;
				float lower = upper - glyph.height;

				int v = quad * 4;
				mVertices[v] = new Vector3(left, lower, 0f);
				mVertices[v + 1] = new Vector3(right, lower, 0f);
				mVertices[v + 2] = new Vector3(right, upper, 0f);
				mVertices[v + 3] = new Vector3(left, upper, 0f);
				Rect uv = glyph.uv;
				mUv[v] = new Vector2(uv.xMin, uv.yMin);
				mUv[v + 1] = new Vector2(uv.xMax, uv.yMin);
				mUv[v + 2] = new Vector2(uv.xMax, uv.yMax);
				mUv[v + 3] = new Vector2(uv.xMin, uv.yMax);
				for (int k = 0; k < 4; k++)
				{
					mColors[v + k] = mColor;
				}
				// Two triangles, clockwise as seen from the camera.
				int t = quad * 6;
				mTriangles[t] = v;
				mTriangles[t + 1] = v + 3;
				mTriangles[t + 2] = v + 2;
				mTriangles[t + 3] = v;
				mTriangles[t + 4] = v + 2;
				mTriangles[t + 5] = v + 1;

				min = new Vector2(Mathf.Min(min.x, left), Mathf.Min(min.y, lower));
				max = new Vector2(Mathf.Max(max.x, right), Mathf.Max(max.y, upper));
				quad++;
			}
			pen += glyph.advance;
			if (c == ' ')
			{
				pen += spaceExtra;
			}
		}
		return quad;
	}
}
