/*
 * Shows a frames-per-second counter anchored in the bottom-right corner of the UI camera. It stays
 * hidden until ToggleDisplay turns it on, which also starts a coroutine that counts the frames
 * rendered during the last real-time second.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[AddComponentMenu("CloudsAndSheep/Other/DebugOutput")]
public class DebugOutput : MonoBehaviour
{
	public CCFont textFont;
	public Material textMaterial;
	private CCText mFpsText;
	List<float> frames;

	private void Start()
	{
		frames = new List<float> ();
		GameObject obj = new GameObject ("FPS_Display");
		obj.layer = LayerMask.NameToLayer ("UI");
		obj.transform.parent = transform;
		obj.transform.position = GlobalGameObjects.UICamera.ViewportToWorldPoint (new Vector3 (0.995f, 0.0f, GlobalGameObjects.UICamera.nearClipPlane + 1));
		mFpsText = Helper.CreateText (obj, textMaterial, "0 FPS");
		mFpsText.mesh.RecalculateBounds ();
		// Scales the text so its height is 0.08 world units, whatever the font size.
		mFpsText.transform.localScale = Vector3.one * (0.08f / mFpsText.mesh.bounds.size.y);
		mFpsText.HorizontalAnchor = CCText.HorizontalAnchorMode.Right;
		mFpsText.VerticalAnchor = CCText.VerticalAnchorMode.Bottom;
		mFpsText.Alignment = CCText.AlignmentMode.Right;
		// The width comes from the initial "0 FPS" text plus a margin, so longer counts still fit
		// when right-aligned.
		mFpsText.Width = mFpsText.mesh.bounds.size.x + 0.25f;
		mFpsText.gameObject.SetActive (false);
	}
	
	private IEnumerator UpdateGUI()
	{
		// The coroutine ends by itself once ToggleDisplay hides the text.
		while (mFpsText.gameObject.activeSelf)
		{
			int oldFrameCount = frames.Count;
			frames.Add (Time.realtimeSinceStartup);
			// Keeps only timestamps from the last second, so the list length equals the frames
			// drawn in that second.
			frames = frames.Where (x => x > Time.realtimeSinceStartup - 1.0f).ToList ();
			int currentFrameCount = frames.Count;
			
			// The text is rebuilt only when the count changes.
			if (oldFrameCount != currentFrameCount)
			{
				mFpsText.Text = string.Format ("{0} FPS", currentFrameCount);
			}
			yield return null;
		}		
	}
	
	public void ToggleDisplay()
	{
		if (mFpsText.gameObject.activeSelf)
		{
			mFpsText.gameObject.SetActive (false);
			// Cleared so the next display starts counting from zero rather than from stale
			// timestamps.
			frames.Clear ();
		}
		else
		{
			mFpsText.gameObject.SetActive (true);
			StartCoroutine (UpdateGUI ());
		}
	}
}
