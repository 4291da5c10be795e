/*
 * Shows the flock's sheep count as text and as a progress bar of count over maxSheep in the upper
 * right of the screen, sliding it off to the right while hidden. Start builds a root holding the
 * bar, icon, text and shadow, then subscribes to flock amount changes and to the ad toggles that
 * recompute both positions. Enable and Disable adjust a hide counter, and any positive count hides
 * the display. MoveDisplay allows only one sliding coroutine at a time.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class FlockSizeDisplay : MonoBehaviour
{
	private const float HEIGHT = 0.22f;
	private static readonly Vector2 PROGRESSBAR_SIZE = new Vector2(0.525f, 0.088f);

	public Sprite icon;

	public Material textMaterial;
	public Material textShadowMaterial;
	public CCFont textFont;

	public Sprite progressbarForegroundA;
	public Sprite progressbarForegroundB;
	public Sprite progressbarBackground;
	public Material progressbarMaterial;

	private GameObject mRoot;
	private CCText mSheepAmountDisplay;
	private CCText mSheepAmountDisplayShadow;
	private ProgressBar mProgressbar;
	private FlockManager mFlock;
	private SpriteRenderer mIconRenderer;
	private int mHideCounter = 0;
	private Vector3 mPositionVisible = Vector3.zero;
	private Vector3 mPositionHidden = Vector3.zero;
	private IEnumerator mMoveAction;

	private void Start()
	{
		mRoot = new GameObject("FlockDisplayRoot");
		// progress bar
		mProgressbar = ProgressBar.Create(mRoot.transform.position, PROGRESSBAR_SIZE, progressbarBackground, progressbarForegroundA, progressbarForegroundB, 0, 1, 0.5f, progressbarMaterial, false, false, new Vector3(0, 0.007f, 0), new Vector3());
		mProgressbar.transform.parent = mRoot.transform;
		mProgressbar.transform.localPosition = Vector3.zero;
		mProgressbar.SetLayer(LayerMask.NameToLayer("UI"));
		mProgressbar.SetDepth(0.0f, 0.1f, 0.05f);

		// icon
		GameObject iconObject = new GameObject("FlockSizeIcon");
		iconObject.layer = LayerMask.NameToLayer("UI");
		mIconRenderer = iconObject.AddComponent<SpriteRenderer>();
		mIconRenderer.sprite = this.icon;
		iconObject.transform.parent = mRoot.transform;
		// Scales the icon so that its height equals HEIGHT. For example, a sprite 0.5 tall gets a
		// scale of 0.44.
		iconObject.transform.localScale = (Vector3.one) * (HEIGHT / this.icon.bounds.size.y);
		// Places the icon at the bar's left end and slightly in front of it.
		iconObject.transform.localPosition = new Vector3(-PROGRESSBAR_SIZE.x * 0.5f, 0, -0.1f);

		// text
		GameObject textObject = new GameObject("FlockSize_Text");
		mSheepAmountDisplay = Helper.CreateText(textObject, textMaterial, "0");
		mSheepAmountDisplay.Font = textFont;
		mSheepAmountDisplay.Alignment = CCText.AlignmentMode.Center;
		mSheepAmountDisplay.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		mSheepAmountDisplay.transform.localScale = Vector3.one * 0.15f;
		textObject.layer = LayerMask.NameToLayer("UI");

		textObject.transform.parent = mRoot.transform;
		textObject.transform.localPosition = new Vector3(0, 0.01f, -0.2f);

		GameObject textShadow = Helper.CreateTextShadow(textObject, textShadowMaterial, new Vector2(0, -0.02f), 0);
		mSheepAmountDisplayShadow = textShadow.GetComponent<CCText>();
		mSheepAmountDisplayShadow.Font = textFont;

		mRoot.transform.localScale = Vector3.one * ScreenData.densityScale;

		mFlock = GlobalGameObjects.FlockManager;
		mFlock.OnSheepAmountChanged += OnSheepAmountChanged;

		UpdateTargetPosition();
		Config.OnAdsDisabled += UpdateTargetPosition;
		Config.OnAdsEnabled += UpdateTargetPosition;
	}

	private void UpdateTargetPosition()
	{
		// Visible x is the corner minus (half the bar width + 0.05) times density. Hidden x is the
		// corner plus the bar width. At density 1 these are corner - 0.3125 and corner + 0.525.
		Vector3 upperRight = ScreenHelper.GetScreenUpperRightCorner(true);
		upperRight.y -= 0.08f + mIconRenderer.bounds.extents.y;
		upperRight.z -= 0.25f;

		float screenEnd = upperRight.x + PROGRESSBAR_SIZE.x;
		float border = (PROGRESSBAR_SIZE.x * 0.5f + 0.05f) * ScreenData.densityScale;
		float buttonPos = upperRight.x - border;

		mPositionVisible = new Vector3(buttonPos, upperRight.y, upperRight.z);
		mPositionHidden = new Vector3(screenEnd, upperRight.y, upperRight.z);

		// Snaps to the target without animating when the positions change.
		if (mHideCounter == 0)
			mRoot.transform.position = mPositionVisible;
		else
			mRoot.transform.position = mPositionHidden;
	}

	private void OnDestroy()
	{
		if(mFlock != null)
			mFlock.OnSheepAmountChanged -= OnSheepAmountChanged;

		Config.OnAdsDisabled -= UpdateTargetPosition;
		Config.OnAdsEnabled -= UpdateTargetPosition;
	}

	private void OnSheepAmountChanged()
	{
		string text = mFlock.mSheeps.Count.ToString();
		mSheepAmountDisplay.Text = text;
		mSheepAmountDisplayShadow.Text = text;

		// Example: 12 sheep with a maxSheep of 40 fill the bar to 0.3.
		mProgressbar.SetValue(((float)mFlock.mSheeps.Count) / mFlock.maxSheep);
	}

	public float GetHeight()
	{
		return 0.11f;
	}

	public void EnableFlocksizeDisplay()
	{
		// Never drops below zero. Nested disables need matching enables, so two disables followed
		// by one enable keep the display hidden.
		mHideCounter = Mathf.Max(mHideCounter-1, 0);
		MoveDisplay();
	}

	public void DisableFlocksizeDisplay()
	{
		mHideCounter++;
		MoveDisplay();
	}

	private void MoveDisplay()
	{
		// The running coroutine reads the counter each frame, so a change mid-slide simply
		// reverses its direction.
		if (mMoveAction == null)
		{
			mMoveAction = UpdateVisibility();
			StartCoroutine(mMoveAction);
		}
	}

	private IEnumerator UpdateVisibility()
	{
		// Moves 2 units per second using RealTimesystem.RealDeltaTime. The loop always runs at
		// least one step and ends once x is clamped at either endpoint.
		float speed = 2;
		do
		{
			yield return null;
			if (mHideCounter > 0)
			{
				mRoot.transform.position += Vector3.right * RealTimesystem.RealDeltaTime * speed;
				if (mRoot.transform.position.x > mPositionHidden.x)
					mRoot.transform.position = mPositionHidden;
			}
			else
			{
				mRoot.transform.position += Vector3.left * RealTimesystem.RealDeltaTime * speed;
				if (mRoot.transform.position.x < mPositionVisible.x)
					mRoot.transform.position = mPositionVisible;
			}
		}
		while (mRoot.transform.position.x > mPositionVisible.x && mRoot.transform.position.x < mPositionHidden.x);
		mMoveAction = null;
	}
}
