/*
 * Translates the text once, using its current text as the key. It then shrinks the object when the
 * rendered mesh is wider than the text's Width.
 */
using UnityEngine;

public class LocalizeText : MonoBehaviour 
{
	private bool mLocalized = false;
	private CCText mCCText = null;

	public CCText ccText { get { return mCCText; } }

	public void Localize()
	{
		if (mLocalized)
		{
			return;
		}
		mLocalized = true;

		mCCText = GetComponent<CCText>();
		mCCText.Text = galrerel.Language.Get(mCCText.Text);

		mCCText.mesh.RecalculateBounds();

		float maxWidth = mCCText.mesh.bounds.size.x;
		float textWidth = mCCText.Width;
		// A mesh width of 200 against a Width of 150 scales the object by 0.75.
		if (maxWidth > textWidth)
		{
			transform.localScale *= textWidth / maxWidth;
		}
	}

	private void Start()
	{
		Localize();
	}
}
