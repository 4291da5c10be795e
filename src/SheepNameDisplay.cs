/*
 * Shows a localized name label above the sheep when it is tapped, moved by input, or highlighted
 * or selected by gamepad, unless a tutorial or exclamation mark is shown. SetVisible sets the
 * visible flag and starts ShowName. ShowName picks a unique name on first display, fades the label
 * in, keeps it until it has been shown at least 3 seconds and not refreshed for 1 second, then
 * fades it out. The two coroutine fields keep at most one display and one fade running, and
 * OnDeactivated clears both for pooling. The label is a separate object positioned each frame at
 * an offset from the body, mirrored with the sheep's facing.
 */
using UnityEngine;
using System.Collections;

public class SheepNameDisplay : MonoBehaviour, IPoolable {

	public Material male;
	public Material female;

	protected string _name = string.Empty;
	/// <summary>
	/// The GameObject name keeps the text before "---" and appends the localized name, so repeated
	/// sets replace the suffix: "Sheep---A" becomes "Sheep---B".
	/// </summary>
	public string Name {
		get
		{
			return _name;
		}
		set
		{
			_name = value;
			string splitString = "---";
			this.name = this.name.Split(new string[]{ splitString }, System.StringSplitOptions.None)[0] + splitString + galrerel.Language.Get( _name );
			if(nameTextBox != null)
			{
				nameTextBox.Text = galrerel.Language.Get(Name);
			}
		}
	}

	GameObject mHead;

	protected GameObject nameGameObject;
	FlockSheep mFlockSheep;
	protected CCText nameTextBox;

	protected SheepEventController mSheepEventController;
	protected float visibleSince = 0;
	protected const float SHEEP_NAMEDISPLAY_AUTOHIDETIME = 1.0f;
	protected const float MINIMUM_VISIBLE_TIME = 3f;
	private bool _isVisible = false;
	/// <summary>
	/// Every set refreshes visibleSince. Going from hidden to shown stores the time in lastFalse,
	/// which starts at MaxValue so the minimum-time check fails until the first show.
	/// </summary>
	protected bool
		visible
	{
		set
		{
			visibleSince = Time.realtimeSinceStartup;
			if(!_isVisible && value)
			{
				lastFalse = Time.realtimeSinceStartup;
			}
			_isVisible = value;
		} 
	} 

	private float nameOpacity = 0;
	private float fadeSpeed = 3f;
	float lastFalse = float.MaxValue;
	static protected readonly Vector3 SHEEP_NAMEDISPLAY_POSITIONOFFSET_ADULT = new Vector3(-0.15f, 1.35f, 0 );
	static protected readonly Vector3 SHEEP_NAMEDISPLAY_POSITIONOFFSET_BABY = new Vector3( 0, 0.8f, 0 );

	private IEnumerator mDisplayAction = null;
	private IEnumerator mFadeAction = null;

	void Start () {
		mSheepEventController = GetComponent<SheepEventController>();
		mFlockSheep = GetComponent<FlockSheep>();
		mFlockSheep.OnGenderChanged += OnGenderChanged;

		mHead = GetComponentInChildren<SheepPartBody>().gameObject;

		nameGameObject = new GameObject("SheepName");
		nameGameObject.layer = LayerMask.NameToLayer("ExcludeFromScreenshot");

		SetDisplayPosition();

		Material mat = mFlockSheep.gender == FlockSheep.SheepGender.Male ? male : female;

		nameTextBox = Helper.CreateText( nameGameObject, mat, galrerel.Language.Get(Name) );
		nameGameObject.transform.localScale = Vector3.one * .33f;
		nameGameObject.transform.localRotation = Quaternion.Euler( new Vector3( 12, 0, 0 ) );
		
		nameGameObject.SetActive( false );

		mSheepEventController.OnSheepTapped += SetVisible;
		mSheepEventController.OnSheepInputUpdate += SetVisible;
		mSheepEventController.OnGamePadHighlighted += SetVisible;
		mSheepEventController.OnGamePadSelected += SetVisible;
	}

	void OnDestroy () {
		if (mFlockSheep != null) {
			mFlockSheep.OnGenderChanged -= OnGenderChanged;
		}

		StopAllCoroutines ();
		GameObject.Destroy (nameGameObject);
	}

	private void OnGenderChanged()
	{
		if (nameTextBox != null) {
			if (mFlockSheep.gender == FlockSheep.SheepGender.Male) {
				nameGameObject.GetComponent<Renderer> ().material = male;
			} else {
				nameGameObject.GetComponent<Renderer> ().material = female;
			}
		}
	}

	/// <summary>
	/// Direction is read from _isVisible each frame, so a fade can reverse midway. It starts from
	/// the current opacity and ends once opacity leaves 0 to 1; at speed 3 a full fade takes about
	/// a third of a second.
	/// </summary>
	private IEnumerator FadeVisibility()
	{
		nameGameObject.SetActive(true);
		float opacity = nameOpacity;
		while( opacity >= 0f && opacity <= 1f)
		{
			if(_isVisible)
			{
				opacity += fadeSpeed * Time.deltaTime;
			}
			else
			{
				opacity -= fadeSpeed * Time.deltaTime;
			}
			SetNameOpacity(opacity);
			SetDisplayPosition();
			yield return new WaitForEndOfFrame();
		}
		yield return null;
		mFadeAction = null;
	}

	private void SetNameOpacity(float opacity)
	{
		this.nameOpacity = Mathf.Clamp01(opacity);
		Color c = this.nameTextBox.Color;
		c.a = nameOpacity;
		this.nameTextBox.Color = c;
	}

	/// <summary>
	/// If the label was hidden while a fade was running, both coroutines are stopped so a fresh
	/// ShowName starts the fade-in.
	/// </summary>
	private void SetVisible()
	{
		SheepChallengeHandler sch = GetComponent<SheepChallengeHandler>();
		if(sch.hasTutorial || sch.hasExclamationMark)
		{
			return;
		}
		bool oldIsVisible = _isVisible;
		this.visible = true;
		if (!oldIsVisible && mFadeAction != null) {
			StopCoroutine(mDisplayAction);
			mDisplayAction = null;
			StopCoroutine(mFadeAction);
			mFadeAction = null;
		}

		if( mDisplayAction == null  )
		{
			if( nameGameObject != null )
			{
				nameGameObject.SetActive(true);
			}
			mDisplayAction = ShowName();
			StartCoroutine(mDisplayAction);
		}

	}

	private IEnumerator ShowName()
	{
		
		if(Name == string.Empty && mFlockSheep.isGenderSet)
		{
			Name = GlobalGameObjects.FlockManager.GetUniqueSheepName(mFlockSheep.gender);
			nameTextBox.Text = galrerel.Language.Get(Name);
		}
		if(mFadeAction == null)
		{
			mFadeAction = FadeVisibility();
			yield return StartCoroutine(mFadeAction);
		}
		bool shouldHide = false;
		bool isOverMinTime = false;
		this.visible = true; //will rest time to state visable. Will not update auto hide time if not visible.
		//only show name for the min. time and then hide it if not visibly anymore
		while( _isVisible && ( !shouldHide || !isOverMinTime))
		{

			// Example: a single tap at time 0 leaves shouldHide true after 1 second, but the loop
			// runs until isOverMinTime becomes true after 3 seconds.
			shouldHide = (Time.realtimeSinceStartup - visibleSince ) > SHEEP_NAMEDISPLAY_AUTOHIDETIME;
			isOverMinTime = (Time.realtimeSinceStartup - MINIMUM_VISIBLE_TIME) > lastFalse;
			SetDisplayPosition();
			yield return null;
		}
		
		// False makes the new fade run downward; if a fade is still running it is not restarted.
		this.visible = false;
		if(mFadeAction == null)
		{
			mFadeAction = FadeVisibility();
			yield return StartCoroutine(mFadeAction);
		}
		nameGameObject.SetActive(false);
		mDisplayAction = null;
	}

	/// <summary>
	/// Hides the label whenever the component is enabled again.
	/// </summary>
	void OnEnable() 
	{ 
		_isVisible = false;
		if( nameGameObject != null )
		{
			nameGameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// The adult offset x of -0.15 is mirrored when the sheep's scale is negative.
	/// </summary>
	private void SetDisplayPosition() 
	{
		if( nameGameObject != null && mHead != null )
		{
			Vector3 pos = mFlockSheep.IsBaby() ? SHEEP_NAMEDISPLAY_POSITIONOFFSET_BABY : SHEEP_NAMEDISPLAY_POSITIONOFFSET_ADULT;
			if( this.transform.localScale.x < 0 )
			{
				pos.x *= -1;
			}
			nameGameObject.transform.position = mHead.transform.position + pos;
		}
	}

	public void OnActivated ()

	{
	}

	/// <summary>
	/// Resets opacity, visibility and both coroutines so a reused sheep starts with a hidden label.
	/// </summary>
	public void OnDeactivated ()
	{
		SetNameOpacity(0);
		nameGameObject.SetActive(false);
		_isVisible = false;
		if(mDisplayAction != null)
		{
			StopCoroutine(mDisplayAction);
			mDisplayAction = null;
		}
		if(mFadeAction != null)
		{
			StopCoroutine(mFadeAction);
			mFadeAction = null;
		}
	}
	
	public void OnCreated ()
	{
	}

	public int GetPoolPriority ()
	{
		return 1;
	}
}
