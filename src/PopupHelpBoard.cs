using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Help popup that pages through tutorial topics by recycling three slide objects in a ring. Most
/// state is static, so every call to Create rebuilds it and any earlier board's references are
/// replaced.
/// </summary>
public class PopupHelpBoard : Popup
 {
    private const float DEFAULT_CLIPPING_WIDTH = 0.8f; //relative to the Textfield it's contained in.
    private const float DEFAULT_CLIPPING_HEIGHT = 0.5f; //relative to the Textfield it's contained in.

    private Material mAnimationMaterial = null;
    private Material mTextMaterial = null;
    private Material mPageNumberMaterial = null;
    private static StretchBox mPageBackground = null;
    private bool isMainMenu;

    private static GameObject mFrame = null;
    private static BoxCollider mCollider = null;
    private static InputHandler iHandler = null;
    /// <summary>
    /// Maps the animator state name (key) to the caption text key (value). topicArray holds the
    /// same pairs, indexed by page.
    /// </summary>
    private static Dictionary<String,String> mTopics = null;

    private static KeyValuePair<String, String>[] topicArray;

    private static GameObject[] pageNumbers = null;
    private static SlideObject[] mSlides = null;
    private static LinkedListNode<SlideObject> mLinkedCurrent = null;
    private static LinkedRingList<SlideObject> mLinkedList = null;

    /// <summary>
    /// Zero-based index into topicArray of the topic shown on the middle slide.
    /// </summary>
    private static int current = 0;
    /// <summary>
    /// Seconds left before another page turn is accepted. It is counted down in Update.
    /// </summary>
    private float cooldown;
    private float duration = 0.75f;

    /// <summary>
    /// Page turn requested while a turn was still animating. -1 means none is pending.
    /// </summary>
    private int nextTopic = -1;

    /// <summary>
    /// Creates the Gameobject and adds the "PopupHelpBoard"-component to it. Then all sub-components are added as children.
    /// </summary>
    public  static Popup Create(PopupQueue.PopupHelpBoardParameters parameters) 
    {
        if (parameters.ShouldPause)
        {
            Popup.StopTimeScale();
        }
        
        #region Add all topics to the Dictionary
        mTopics = new Dictionary<String, String>();

        // The gamepad topic exists only if a pad is active when the board opens, so page count and
        // page order depend on that.
        if (GamePadController.GetActiveGamePads().Count > 0)
            mTopics.Add("tut_gamepad",              "T_TUTORIAL_GAMEPAD");

        mTopics.Add("tut_emoticon_overview",        "T_TUTORIAL_OVERVIEW");

        mTopics.Add("tut_feed_sheep",               "T_TUTORIAL_EAT_04");
        mTopics.Add("tut_throw_sheep",              "T_TUTORIAL_THROW_02");
        mTopics.Add("tut_roll_sheep",               "T_TUTORIAL_ROLL_02");
        mTopics.Add("tut_happystar",                "T_TUTORIAL_DISRUPT_02");
        mTopics.Add("new_sheep",                    "T_TUTORIAL_SHOP_02");


        mTopics.Add("tut_longpress_item",           "T_TUTORIAL_ITEM_01");
        mTopics.Add("tut_merge_clouds",             "T_TUTORIAL_CLOUDS_02");

        mTopics.Add("tut_small_waterpuddle",        "T_TUTORIAL_PUDDLE_SMALL_02");
        mTopics.Add("tut_big_waterpuddle",          "T_TUTORIAL_PUDDLE_LARGE_03");

        mTopics.Add("tut_split_clouds",             "T_TUTORIAL_CLOUDS_SPLIT_02");
        mTopics.Add("tut_use_scissor",              "T_TUTORIAL_WOOL_02");



        mTopics.Add("tut_plant_flowers",            "T_TUTORIAL_PLANT_FLOWERS_02");
        mTopics.Add("tut_partner",                  "T_TUTORIAL_FLOWERS_04");
        mTopics.Add("tut_love",                     "T_TUTORIAL_FLOWERS_05");


        mTopics.Add("expand_meadow",                "T_TUTORIAL_PASTURE_02");
        mTopics.Add("move_object",                  "T_TUTORIAL_LONGPRESS_02");
        mTopics.Add("dark_cloud",                   "T_TUTORIAL_THUNDER_02");
        mTopics.Add("thundercloud hits mushroom",   "T_TUTORIAL_LIGHTNING_02");

        mTopics.Add("tut_longpress",                "T_TUTORIAL_LONGPRESS_SHEEP_03");
        mTopics.Add("increase storage",             "T_TUTORIAL_INCREASE_STORAGE_01");

        //addition for recently added toys
        mTopics.Add("tut_trampolin",                "T_TUTORIAL_TRAMPOLINE");
        mTopics.Add("tut_swing",                    "T_TUTORIAL_SWING_01");
        mTopics.Add("tut_seesaw",                   "T_TUTORIAL_SEESAW_01");



        // Page order is the enumeration order of mTopics, copied once so pages can be indexed by
        // number.
        int index = 0;
        topicArray = new KeyValuePair<string,string>[mTopics.Count];
        foreach (KeyValuePair<string, string> t in mTopics)
        {
            topicArray[index] = t;
            index++;
        }
        #endregion

        //we need to know the layer
        int layer = LayerMask.NameToLayer("UI");

        // create the main background
        GameObject root = PopupHelpBoard.CreateBackgroundWithText();
        root.layer = layer;

        // add the help board script to the popup
        PopupHelpBoard popup = root.AddComponent<PopupHelpBoard>();

        // store some stuff to the popup background

        //popup background component
		popup.mPauseGame = parameters.ShouldPause;

		popup.GetButtons(root, parameters.ShouldPause, parameters.CallbackConfirm);
        popup.Init();
		popup.isMainMenu = parameters.isMainMenu;

        popup.backbuttonCallback += parameters.CallbackConfirm;

		// Outside the main menu the board is centered on the screen height above the ad. For
		// example, a screen 1000 high with a 100 ad gives a center y of 450.
		float adOffset = parameters.isMainMenu ? 0 : (Config.GetAdHeight(true));

        /*get the main camera, and reposition the Popup at the Cameras position 
        plus the z-offset*/
        Vector3 screenPos = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, (Screen.height-adOffset) * 0.5f, 0));
        root.transform.position = screenPos;

		float tmpScaleForAdjustment = parameters.isMainMenu ? 1f : (Config.GetAvailableScreenHeight(true));
	    root.transform.localScale = Vector3.one * tmpScaleForAdjustment;

        // Children created by helpers may not be on the UI layer yet, so the whole hierarchy is
        // moved onto it.
        Transform[] childTransforms = root.GetComponentsInChildren<Transform>();
        foreach (Transform t in childTransforms) t.gameObject.layer = layer;

        #region Disable Sliders
        // Only the middle slide stays visible at rest. The neighbours are shown just for the
        // duration of a page turn.
        EnableSliders(false);
        #endregion

        GoogleAnalyticsHandler.LogView("HELP_POPUP");

        return popup;
    }

    /// <summary>
    /// Initializes and stores all materials necessary to the tutorial animation.
    /// </summary>
    public void Init()
    {
        mAnimationMaterial = PopupConfiguration.TutorialAnimationMaterial();
        mTextMaterial = PopupConfiguration.TutorialAnimationTextMaterial();
        mPageNumberMaterial = PopupConfiguration.PageCounterMaterial();
    }

    /// <summary>
    /// Create a new Gameobject with all subordinate Gameobjects necessary for the background, texts and Buttons
    /// </summary>
    protected static GameObject CreateBackgroundWithText() 
    {
        //we need to know the layer
        int layer = LayerMask.NameToLayer("UI");

        // we need the aspect ratio, and therefore the size of the UIcamera
        float size = GlobalGameObjects.UICamera.orthographicSize;

        //create the root object
        GameObject root = new GameObject("Popup_HelpBoard");

        // create the object that contains everything to be displayed
        GameObject Board = new GameObject("Board");
        Board.layer = layer;
        Board.transform.parent = root.transform;
        // Small downward offset that lines the board up with the arrow and confirm buttons placed
        // in GetButtons.
        Board.transform.localPosition = new Vector3(0.0f, -0.025f, 0);

        // create the gameobject frame and add a renderer and a material to it.
        mFrame = new GameObject("Frame");
        mFrame.layer = layer;
        mFrame.transform.localScale = Vector3.one * 0.3f;
        mFrame.transform.parent = Board.transform;
        mFrame.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);

        SpriteRenderer renderer = mFrame.AddComponent<SpriteRenderer>();
        renderer.sprite = PopupConfiguration.TutorialBoard();

        // The collider is made taller (size 6) and moved up so swipes over the caption above the
        // frame also reach the swipe module.
        mCollider = mFrame.AddComponent<BoxCollider>();
        mCollider.center = new Vector3(mCollider.center.x, 0.4f, mCollider.center.z);
        mCollider.size = new Vector3(mCollider.size.x, 6f, mCollider.size.z);

        iHandler = mFrame.AddComponent<ModularInputHandler>();
        iHandler.offerToGamepad = false;

        //add modular Swiping for help board
        mFrame.AddComponent<SwipeAreaModule>();

        GameObject middle = GameObject.CreatePrimitive(PrimitiveType.Cube);
        middle.name = "Board";
        middle.layer = layer;
        middle.transform.localScale = new Vector3(1.5f, 1f, 1f);
        middle.transform.parent = Board.transform;
        middle.transform.localPosition = new Vector3(0.0f, 0f, 2f);
        middle.GetComponent<Renderer>().material = PopupConfiguration.UnlitColorMaterial();
        // Solid board colour behind the slides, pushed back to z 2 so slides and frame draw in
        // front of it.
        middle.GetComponent<Renderer>().material.color = new Color(54.0f / 255.0f, 77.0f / 255.0f, 51.0f / 255.0f, 1f);

        mPageBackground = new StretchBox(0.32f * size, 0.13f, FONT_SIZE_TEXT, PopupConfiguration.PageCounter(), PopupConfiguration.PopupBackgroundMaterial(), true);
        mPageBackground.gameObject.transform.parent = Board.transform;
        mPageBackground.gameObject.transform.localPosition = new Vector3(-0.15f * size, 0.49f, -2);
        mPageBackground.gameObject.name = "Background";


        // Exactly three slides exist whatever the topic count. Each turn moves one of them across
        // to show the next topic.
        mSlides = new SlideObject[3];
        GameObject topic = new GameObject("Topics");
        topic.transform.parent = root.transform;
        topic.transform.localPosition = Vector3.zero;

        for(int slide = 0; slide < 3; slide++)
        {
            GameObject topic_n = new GameObject("Topic "+slide);
            topic_n.transform.parent = topic.transform;
            // Slides start at x = -4, 0 and 4 (previous, current, next). Move only recognises the
            // x values -8, -4, 4 and 8, so new positions must stay on this 4-unit grid.
            topic_n.transform.localPosition = new Vector3(-4+slide*4, 0, 0);

            // create a gameobject to contain the Description
            GameObject Description = new GameObject("Description");
            CCText newCCText = Description.AddComponent<CCText>();

            newCCText.transform.parent = topic_n.transform;
            newCCText.transform.localPosition = new Vector3(0f, 0.7f, -0.25f);
 
            // calculate the new height of the clipping area
            float clippingHeight = 0.20f;

            // create the stretchbox to be used as background
            StretchBox background = new StretchBox(size * 2,
                                            clippingHeight,
                                            0.05f,
                                            PopupConfiguration.BoardDescriptionBackground(),
                                            PopupConfiguration.PopupBackgroundMaterial(),
                                            true);
            background.gameObject.transform.parent = topic_n.transform;
            background.gameObject.transform.localPosition = new Vector3(0f, 0.6f, -0.15f);
            background.gameObject.name = "Background";

            GameObject anim = PopupConfiguration.TutorialAnimationPrefab();

            GameObject newAnim = MonoBehaviour.Instantiate(anim) as GameObject;
            newAnim.name = "Animation";
            newAnim.layer = layer;
            newAnim.transform.localScale = Vector3.one * 0.3f;
            newAnim.transform.parent = topic_n.transform;
            newAnim.transform.localPosition = new Vector3(0.0f, 0.0f, 1.5f);

            Animator Animator = newAnim.GetComponent<Animator>();

            // Initial page text only. UpdatePageNumber writes the 1-based text on the current
            // slide when a page is turned.
            String number = slide + "/" + mTopics.Count;

            GameObject PageNumber = new GameObject("PageNumbers");
            PageNumber.transform.parent = topic_n.transform;

            GameObject Page = new GameObject("Description");
            CCText Page_newCCText = Page.AddComponent<CCText>();

            // setup the text and some other options
            SetUpTextBox(Page_newCCText, number, PopupConfiguration.PageCounterMaterial());
            // load a font from the resources folder
            Page_newCCText.Font = PopupConfiguration.PageCounterFont();
            Page_newCCText.LineHeight = 1f;
            // center text on the X axis
            Page_newCCText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
            // set the clipping area
            FitTextBoxInSpace(Page_newCCText, 0.3f*size, 0.096f, FONT_SIZE_TEXT);
            Page_newCCText.transform.parent = PageNumber.transform;
            Page_newCCText.transform.localPosition = new Vector3(0.0075f,0.075f,-1.05f);

            // perform a custom pixel size
            Page_newCCText.transform.localScale = new Vector3(0.09f,0.09f,0.09f);

            // align the textbox peroperly
            PageNumber.transform.localPosition = new Vector3(0.0f, 0.5075f, -2);

            mSlides[slide] = new SlideObject(topic_n, newCCText, background, Animator, Page_newCCText);

            TweenComponent tc = topic_n.AddComponent<TweenComponent>();
			// Each slide tweens many times, so the component must survive a finished tween.
			tc.destroyOnFinish = false;
        }

        // Ring order is mSlides[0], [1], [2], with [1] (at x 0) as the current node. The node is
        // kept so the ring can be walked from it.
        mLinkedCurrent = new LinkedListNode<SlideObject>(mSlides[1]);
        mLinkedList = new LinkedRingList<SlideObject>();
        mLinkedList.AddLast(mLinkedCurrent);
        mLinkedList.AddFirst(mSlides[0]);
        mLinkedList.AddLast(mSlides[2]);

        // These act on mLinkedCurrent, so they must run after the ring is built.
        SetAnimation(0);
        SetDescription(0);
        current = 0;

        return root;
    }

    /// <summary>
    /// Create a new gameobject for the Buttons. Contains the Quit- and two Walk-Arrow-Buttons
    /// </summary>
	protected void GetButtons(GameObject root, bool shouldPauseGame, Action buttonCallback)
    {

        // Closing comes before the caller's callback, so the callback runs with the board already
        // removed.
        ButtonInputHandler.InputEndDelegate btnConfirmPressed = delegate() 
        {
            ClosePopup();
            if (buttonCallback != null) buttonCallback();
        };

        GameObject confirmButton = BasicButton.CreateButton("ButtonConfirm", PopupConfiguration.ButtonBoardConfirm(), 
                                                            btnConfirmPressed, root.transform.gameObject.transform);
        confirmButton.transform.parent = root.transform;
        confirmButton.transform.localPosition = new Vector3(0.46f, -0.55f, -1.7f);
        confirmButton.transform.localScale = Vector3.one * 0.3f;

        // Confirm is the default input target, e.g. for the back button.
        defaultInputHandler = confirmButton.GetComponent<InputHandler>();

        GameObject left = BasicButton.CreateButton("ButtonLeftArrow", PopupConfiguration.BoardArrowLeft(), 
                                                  ArrowLeft, root.transform.gameObject.transform);
        left.transform.parent = root.transform;
        left.transform.localPosition = new Vector3(-1.09f, -0.025f, -1.7f);
        left.transform.localScale = Vector3.one * 0.3f;

        GameObject right = BasicButton.CreateButton("ButtonRightArrow", PopupConfiguration.BoardArrowRight(), 
                                                    ArrowRight, root.transform.gameObject.transform);
        right.transform.parent = root.transform;
        right.transform.localPosition = new Vector3(1.09f, -0.025f, -1.7f);
        right.transform.localScale = Vector3.one * 0.3f;

        //create a new gameobject in the gfx-hierarchy
		GameObject shadowbutton = new GameObject("ButtonShadow");
		shadowbutton.transform.parent = confirmButton.transform;
		//position the button left to the label
		shadowbutton.transform.localPosition = new Vector3(-1.5f, DEFAULT_BORDER_VALUE_WITH_CLOSE_BUTTON, 0.25f);
		//set button scale, should be 1 per default
		shadowbutton.transform.localScale = Vector3.one;
		//add a sprite renderer, set a material and set z position to 0
		SpriteRenderer renderer = shadowbutton.AddComponent<SpriteRenderer>();
		renderer.sprite = PopupConfiguration.ButtonShadowRight();
    }

    /// <summary>
    /// Create an extra gameobject for the page number with a subordinate text and stretchbox for the background.
    /// </summary>
    protected static GameObject GetPageNumber(GameObject root)
    {
        // set the height of the stretchbox
        float heightBack = 0.15f;

        // we need the aspect ratio, and therefore the size of the UIcamera
        float size = GlobalGameObjects.UICamera.orthographicSize * 0.3f;

        String number = "1/"+mTopics.Count;


        // create a gameobject to contain the explanation text
        GameObject PageNumber = new GameObject("PageNumbers");
        PageNumber.transform.parent = root.transform;

        GameObject Page = new GameObject("Description");
        CCText Page_newCCText = Page.AddComponent<CCText>();

        // setup the text and some other options
        SetUpTextBox(Page_newCCText, number, GlobalGameObjects.PopupProvider.materialTutorialBoard);
        Page_newCCText.LineHeight = 1f;
        // center text on the X axis
        Page_newCCText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
        // set the clipping area
        FitTextBoxInSpace(Page_newCCText, size*1.7f,
                                       heightBack * DEFAULT_CLIPPING_WIDTH, //we use width since we scale orthographic with width
                                       FONT_SIZE_TEXT);
        Page_newCCText.transform.parent = PageNumber.transform;
        Page_newCCText.transform.localPosition = new Vector3(0.0f,0.075f,-0.25f);

        //create the stretchbox, containing the text (i.e. background)
        StretchBox newStrectcbox = new StretchBox(size * 2,
                                        heightBack,
                                        0.05f,
                                        PopupConfiguration.BoardDescriptionBackground(),
                                        PopupConfiguration.PopupBackgroundMaterial(),
                                        true);
        newStrectcbox.gameObject.transform.parent = PageNumber.transform;
        newStrectcbox.gameObject.transform.localPosition = new Vector3(-1*size, -0.05f, -0.15f);
        newStrectcbox.gameObject.name = "Background";

        // move the pagenumber to the middle properly
        PageNumber.transform.localPosition = new Vector3(0, -0.85f, 0);

        return PageNumber;
    }

    private static void UpdatePageNumber(int number)
    {
        // Displays the index as 1-based. With 20 topics, index 0 shows "1/20" and index 19 shows
        // "20/20".
        mLinkedCurrent.Value.page.Text = (number+1)+"/"+mTopics.Count;
    }

    /// <summary>
    /// Lays out the caption of the current slide for topic number and makes the background taller
    /// when the text wraps.
    /// </summary>
    private static void SetDescription(int number)
    {
        // calculate the new height of the clipping area
        float clippingHeight = 0.2f;

        // we need the aspect ratio, and therefore the size of the UIcamera
        float size = GlobalGameObjects.UICamera.orthographicSize;

        // SetPosition
        StretchBox background = mLinkedCurrent.Value.background;
        // The background is placed from its left edge (x = -size) and sized 2*size wide, so it
        // spans the camera's full height-derived width.
        background.gameObject.transform.localPosition = new Vector3(-size, size*0.68f, 0);

        // set new clipping area
        background.SetSize(size * 2, clippingHeight);

        // get the Textobject
        CCText newCCText = mLinkedCurrent.Value.text;
        // set alignment
        newCCText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
        newCCText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;

        // perform a custom pixel size
        newCCText.transform.localScale = Vector3.one * 0.11f;
        newCCText.transform.localPosition = new Vector3(0.0f, size*0.78f, -0.25f); 

        // set custom width
        newCCText.Width = 20f;


        // setup the text and some other options
        SetUpTextBox(newCCText, topicArray[number].Value, GlobalGameObjects.PopupProvider.materialTutorialBoard);

        newCCText.LineHeight = 1f;

        // set the clipping area
        FitTextBoxInSpace(newCCText, background.width * 0.85f, background.height * DEFAULT_CLIPPING_WIDTH, FONT_SIZE_TEXT);

        // A wrapped caption needs a background 1.5 times taller (0.2 to 0.3). The box moves down
        // slightly and the text is refitted to the new box.
        if (newCCText.LineCount > 1)
        {
            clippingHeight = clippingHeight*1.5f;
            background.SetSize(background.width, clippingHeight);
            background.gameObject.transform.localPosition = new Vector3(-size, size*0.635f, 0);
            FitTextBoxInSpace(newCCText, background.width * 0.85f, background.height * DEFAULT_CLIPPING_WIDTH, FONT_SIZE_TEXT);

            newCCText.transform.localPosition = new Vector3(0.0f, size*0.79f, -0.25f); 
        }
    }

    /// <summary>
    /// Plays the topic's animator state on the current slide. With a gamepad active, the tutorial
    /// system may substitute a gamepad-specific state name.
    /// </summary>
    private static void SetAnimation (int number)
    {
        String animationState = topicArray[number].Key;
        if (GamePadController.GetActiveGamePads().Count > 0)
        {
            // Runs on every page turn, so the topic list and the animation are both checked
            // against the pads active at that moment.
            animationState = TutorialSystem.GetInstance().GetAnimationNameForGamepad(animationState);
        }
        // load new animation
        mLinkedCurrent.Value.animator.Play(animationState);
    }

    /// <summary>
    /// Shows or hides the two slides next to the current one. Their ring neighbours are found from
    /// mLinkedCurrent, so call this before mLinkedCurrent changes if the old neighbours are meant.
    /// </summary>
    private static void EnableSliders(bool enable)
    {
        mLinkedList.NextOrFirst(mLinkedCurrent).Value.gameobject.SetActive(enable);
        mLinkedList.PreviousOrLast(mLinkedCurrent).Value.gameobject.SetActive(enable);
    }

    /// <summary>
    /// Tweens all three slides one step of 4 units. With left true they move left (4→0, 8→4,
    /// anything else →-4); otherwise right (-4→0, -8→-4, anything else →4). The positions are
    /// compared exactly, so slides must be resting on the grid.
    /// </summary>
    private void Move(float time, bool left)
    {
        if (left)
        {
            for (int i = 0; i < 3; i++)
            {
                TweenComponent tc = mSlides[i].gameobject.GetComponent<TweenComponent>();
                // move slides 5,6 inside the board
				if( mSlides[i].gameobject.transform.localPosition.x == 4 ) 
                {
					StartCoroutine(tc.Run(new TweenValueMove(tc.gameObject.transform, 
                            					            new Vector3(4f, 0, 0),
                            					            new Vector3(0, 0, 0),
                            					            time, Tween.TweenType.kTweenSineInOut)));
				}
                // move slides 5,6 outside the board
				else if( mSlides[i].gameobject.transform.localPosition.x == 8 ) 
                {
					StartCoroutine(tc.Run(new TweenValueMove(tc.gameObject.transform, 
                            					            new Vector3(8f, 0, 0),
                            					            new Vector3(4f, 0, 0),
                            					            time, Tween.TweenType.kTweenSineInOut)));
				}
				else
                {
					// The slide leaving the centre starts from its current x, which may be off
					// grid after a partial swipe from UpdatePosition.
					StartCoroutine(tc.Run(new TweenValueMove(tc.gameObject.transform, 
                            					            new Vector3(mSlides[i].gameobject.transform.localPosition.x, 0, 0),
                            					            new Vector3(-4f, 0, 0),
                            					            time, Tween.TweenType.kTweenSineInOut)));
				}
            }
        }
        else
        {
			for (int i = 0; i < 3; i++)
            {
                TweenComponent tc = mSlides[i].gameobject.GetComponent<TweenComponent>();
                // move slides 1,2 inside the board
				if (mSlides[i].gameobject.transform.localPosition.x == -4)
                {
					StartCoroutine(tc.Run(new TweenValueMove(tc.gameObject.transform, 
                            					            new Vector3(-4f, 0, 0),
                            					            new Vector3(0, 0, 0),
                            					            time, Tween.TweenType.kTweenSineInOut)));
                }
                // move slides 1,2 outside the board
				else if ( mSlides[i].gameobject.transform.localPosition.x == -8 )
                {
					StartCoroutine(tc.Run(new TweenValueMove(tc.gameObject.transform, 
                                                            new Vector3(-8f, 0, 0),
                            					            new Vector3(-4f, 0, 0),
                            					            time, Tween.TweenType.kTweenSineInOut)));
				}
				else 
				{
					StartCoroutine(tc.Run(new TweenValueMove(tc.gameObject.transform, 
                                                            new Vector3(mSlides[i].gameobject.transform.localPosition.x, 0, 0),
                            					            new Vector3(4f, 0, 0),
                            					            time, Tween.TweenType.kTweenSineInOut)));
				}
            }
        }
    }

    /// <summary>
    /// The caption and the page number read mLinkedCurrent, so the caller must switch the current
    /// node first. current is updated last, because callers compute the index from the old value.
    /// </summary>
    private void UpdatePopup(int number)
    {
        SetDescription(number);
        UpdatePageNumber(number);
        current = number;
    }

    /// <summary>
    /// Previous Page
    /// </summary>
    public void ArrowLeft()
    {
        if (cooldown <= 0)
        {
            EnableSliders(true);
            // In a three-node ring, two steps forward land on the previous node. newHead (the old
            // next slide) is teleported to -8, so it slides in to -4 as the new left neighbour.
            LinkedListNode<SlideObject> newHead = mLinkedList.NextOrFirst(mLinkedCurrent);
            mLinkedCurrent = mLinkedList.NextOrFirst( newHead );
            
            newHead.Value.gameobject.transform.localPosition = new Vector3(-8f, 0, 0);

            // Wraps from the first page to the last. With 20 topics, current 0 goes to 19.
            int nextTopic = (current <= 0) ? mTopics.Count-1 : current-1;
            SetAnimation(nextTopic);

            Move(duration, false);

            int itemTextIndex = (current <= 0) ? topicArray.Length-1 : current-1;
            UpdatePopup(itemTextIndex);

            // The lock lasts slightly longer than the tween (0.76 s for 0.75 s), so a new turn
            // never starts on slides that are still moving.
            cooldown = duration + 0.01f;
        }
        else
        {
            // A press during the lock is only remembered. Update acts on it only for the wrap from
            // the first page to the last.
            nextTopic = (current <= 0) ? topicArray.Length-1 : current-1;
        }

    }

    /// <summary>
    /// Next Page
    /// </summary>
    public void ArrowRight()
    {
        if (cooldown <= 0)
        {
            EnableSliders(true);
            // Mirror of ArrowLeft. Two steps back land on the next node, and the old previous
            // slide is teleported to 8 to become the right neighbour.
            LinkedListNode<SlideObject> newHead = mLinkedList.PreviousOrLast(mLinkedCurrent);
            mLinkedCurrent = mLinkedList.PreviousOrLast( newHead );

            newHead.Value.gameobject.transform.localPosition = new Vector3(8f, 0, 0);

            // Wraps from the last page to the first. With 20 topics, current 19 goes to 0.
            int nextTopic = (current >= mTopics.Count-1) ? 0 : current+1;
            SetAnimation(nextTopic);

            Move(duration, true);

            int itemTextIndex = (current >= topicArray.Length-1) ? 0 : current+1;
            UpdatePopup(itemTextIndex);

            cooldown = duration + 0.01f;
        }
        else
        {
            // Remembered like in ArrowLeft. Update acts on it only for the wrap from the last page
            // to the first.
            nextTopic = (current >= topicArray.Length-1) ? 0 : current+1;
        }
    }

    /// <summary>
    /// Makes the current slide follow a swipe horizontally. y and z are kept.
    /// </summary>
    public void UpdatePosition(Vector3 movement)
    {
        mLinkedCurrent.Value.gameobject.transform.localPosition = new Vector3(movement.x, 
                                                                              mLinkedCurrent.Value.gameobject.transform.localPosition.y,
                                                                              mLinkedCurrent.Value.gameobject.transform.localPosition.z
                                                                              );
    }

    /// <summary>
    /// Tweens the current slide back to the centre over 0.5 s, e.g. after a swipe too short to turn
    /// the page.
    /// </summary>
    public void ResetPosition()
    {
        float time = 0.5f;
        TweenComponent tc = mLinkedCurrent.Value.gameobject.GetComponent<TweenComponent>();
        StartCoroutine(tc.Run(new TweenValueMove(tc.gameObject.transform, 
                                                            new Vector3(mLinkedCurrent.Value.gameobject.transform.localPosition.x, 0, 0),
                                                            Vector3.zero,
                                                            time, Tween.TweenType.kTweenSineInOut)));
    }

    /// <summary>
    /// //update the Materials
    /// </summary>
    void Update()
    {
        if (cooldown > 0)
        {
            // Counts down with RealTimesystem.RealDeltaTime rather than scaled game time.
            cooldown -= RealTimesystem.RealDeltaTime;
        }
        else
        {
            if (nextTopic >= 0)
            {
                // check quick jumps
                if (current == topicArray.Length - 1 && nextTopic == 0)
                {
                    ArrowRight();
                }
                else if (current == 0 && nextTopic == topicArray.Length - 1)
                {
                    ArrowLeft();
                }

                nextTopic = -1;
            }
        }

        if(mFrame.transform.parent.gameObject != null)
        {
            // Passes the board's world-to-local matrix to the slide materials every frame, so they
            // follow the board as it is moved and scaled, e.g. during the fade.
            Matrix4x4 worldToLocalMatrix = mFrame.transform.parent.worldToLocalMatrix;
            mAnimationMaterial.SetMatrix("_Matrix", worldToLocalMatrix);
            mTextMaterial.SetMatrix("_Matrix", worldToLocalMatrix);
            mPageNumberMaterial.SetMatrix("_Matrix", worldToLocalMatrix);
        }

        PopupConfiguration.PageCounterMaterial().SetMatrix("_Matrix", mPageBackground.gameObject.transform.worldToLocalMatrix);
    }
    /// <summary>
    /// Update the fade in by manipulating the scale of the Popup via FadeInOut
    /// </summary>
    /// <param name="percentage">Percentage.</param>
    protected override void UpdateFadeIn (float percentage)
    {
        // Fade in scales the root from 0 to full size as percentage goes from 0 to 1.
        this.mRoot.transform.localScale = Vector3.one * percentage;
    }

    /// <summary>
    /// Update the fade out by manipulating the scale of the Popup via FadeInOut
    /// </summary>
    /// <param name="percentage">Percentage.</param>
    protected override void UpdateFadeOut (float percentage)
    {
        this.mRoot.transform.localScale = Vector3.one * (1-percentage);
    }

    /// <summary>
    /// Closes the popup. In addition it plays the animation, resumes the game and informs popup queue to shop the next popup if there is one
    /// </summary>
    public override void ClosePopup()
    {
        // Hide the neighbour slides before the popup is removed.
        EnableSliders(false);

        GlobalGameObjects.MainMenuController.OpenSettingsMenu(isMainMenu, true);

        Popup.RemovePopup(this.gameObject);

        if( mCancelCallback != null )
            mCancelCallback();
    }
}

/// <summary>
/// Class responsible for the increase pasture Popup, providing labels for icon and label, adding background.
/// </summary>
public class PopupIncreasePasture : PopupYesNoPrice 
{
    /// <summary>
    /// Creates the Gameobject and adds the "PopupIncreasePasture"-component to it. Then all 
    /// sub-components are added as children.
    /// </summary>
    public static Popup Create(PopupQueue.PopupIncreasePastureParameters param)
    {
        if (param.ShouldPause)
        {
            Popup.StopTimeScale();
        }

        // Content is stacked downward from y = 0, and height collects each block plus a margin.
        // The total is known only at the end, so everything is then shifted up by height/2 to
        // centre on the root.
        Vector2 size = Popup.DEFAULT_SIZE;
        int layer = LayerMask.NameToLayer("UI");
        float margin = 0.06f;
        float height = margin;
        float backgroundDepth = 0.4f;
        //Create root for whole Popup
        GameObject root = new GameObject("PopupRoot");
        PopupIncreasePasture newScript = root.AddComponent<PopupIncreasePasture>();
		newScript.mPauseGame = param.ShouldPause;

        //create headline
        float usedHeight = 0;
        GameObject headline = Popup.CreateHeadline(size, param.Title, out usedHeight);
        headline.transform.parent = root.transform;
        // Each block is placed by its centre: its top edge sits at -height and its centre half its
        // own height lower.
        headline.transform.localPosition = new Vector3(0.0f, -height - usedHeight * 0.5f, -1f);
        height += usedHeight + margin;        

        //create content - price for more room
        Vector2 contentSize = new Vector2(size.x * 0.6f, 0.3f);
        GameObject content = newScript.CreateContent(contentSize, param.FlockSizeIncrease);

        content.transform.parent = root.transform;
        usedHeight = contentSize.y;
        content.transform.localPosition = new Vector3(0.0f, -height - usedHeight * 0.5f, -1f);
        height += usedHeight + margin;

        //create price tag
        float tagWidth = 0;
        GameObject priceTag = newScript.CreatePriceTag(param.Prices, out tagWidth);
        priceTag.transform.parent = root.transform;

        //get a button group for buy/cancel
        GameObject buttonGroup = newScript.GetButtons(size, 0.25f, param.CallbackCancel, param.CallbackConfirm, param.ShouldPause, backgroundDepth);
        buttonGroup.transform.parent = root.transform;
        //the maximum space either the price tag or the buttons are taking, we set this as height for this part
        usedHeight = Mathf.Max(0.25f, tagWidth);
        buttonGroup.transform.localPosition = new Vector3(0.0f, -height - usedHeight * 0.5f, -1.1f);
        height += usedHeight + margin;

        //reposition price tag for vertical alignment with the buttons
        ButtonInputHandler[] handlers = buttonGroup.GetComponentsInChildren<ButtonInputHandler>();
        // The price tag is centred between the first two button handlers. The button group must
        // therefore contain at least two ButtonInputHandlers.
        Vector3 pos = (handlers[0].transform.position + handlers[1].transform.position) * 0.5f;
        priceTag.transform.position = pos;
        // Extra margin below the buttons, added to the bottom padding before the background is
        // sized.
        height += margin;

        //now create the background
        GameObject background = newScript.CreateBackground(new Vector2(size.x, height), backgroundDepth);
        background.transform.parent = root.transform;
        // The background is anchored at its left edge and at the bottom of the stacked content.
        background.transform.localPosition = new Vector3(-(size.x) * 0.5f, -height, 0);

        //the part has no fixed size, so lookup the height for positioning
        size.y = height;
        root.transform.localScale = Vector3.one * ScreenData.densityScale;

        // Density scale and available screen height are multiplied. For example, 2 × 0.9 gives
        // 1.8.
        root.transform.localScale *= Config.GetAvailableScreenHeight(true);

        Popup.PlaceInMidOfScreen(root, true);

        //reposition everything to fit the background
        headline.transform.localPosition += new Vector3(0.0f, height * 0.5f, 0);
        content.transform.localPosition += new Vector3(0, height * 0.5f, 0);
        buttonGroup.transform.localPosition += new Vector3(0, height * 0.5f, 0);
        priceTag.transform.localPosition += new Vector3(0, height * 0.5f, 0);
        background.transform.localPosition += new Vector3(0, height * 0.5f, 0);        
                                 
        Transform[] childTransforms = root.GetComponentsInChildren<Transform>();
        foreach (Transform t in childTransforms) t.gameObject.layer = layer;
        GoogleAnalyticsHandler.LogView ("INCREASE_PASTURE_POPUP");

        return newScript;
    }

    /// <summary>
    /// Create the new increased pasture size amount label next to the corresponding icon
    /// </summary>
    /// <returns>The root GameObject</returns>
    /// <param name="size">A Vector2 defining the size of the future background Gameobject</param>
    /// <param name="amount">The amount for a pasture increase</param>
    protected GameObject CreateContent(Vector2 size, int amount)
    {
        //this holds the entire content
        GameObject root = new GameObject("GraphicsRoot");

        //we want a text matching the height of the content
        float textSize = (size.y * FONT_SIZE_TEXT);

        //we add a prefab with an icon symbolizing a new flock for tutorials.
        GameObject icon = new GameObject("Icon");
        SpriteRenderer renderer = icon.AddComponent<SpriteRenderer>();
        //load it from the resouces folder
        renderer.sprite = PopupConfiguration.IconFlocksize();
        //we want an scale of the icon which will be uniform in x/y and matches our height
        float scale = size.y / renderer.bounds.size.y ;
        icon.transform.localScale = Vector3.one * scale;
        //move and parent to the main GameObject
        icon.transform.parent = root.transform;
        // The icon's left edge sits at the row's left edge, offset down by textSize.
        icon.transform.localPosition = new Vector3(((-(size.x) * 0.5f)+renderer.bounds.extents.x), -textSize, -0.1f);
       
        //we create a new Gameobject to contain the text
        GameObject textGameObject = new GameObject("Text");
        //this will Setup the text renderer
        CCText text = textGameObject.AddComponent<CCText>();
        text.transform.parent = root.transform;
        //fill it with our text of the specific tag
        text.Text = String.Format("+{0}",amount);

        //set up layout
        text.HorizontalAnchor = CCText.HorizontalAnchorMode.Right;
        text.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
        text.Alignment = CCText.AlignmentMode.Right;

        text.GetComponent<Renderer>().sharedMaterial = GlobalGameObjects.PopupProvider.materialUpgradePasture;
        text.Font = GlobalGameObjects.PopupProvider.fontUpgradePasture;

        text.Color = Color.white;

        //scale up to about 0.8 height        
        text.transform.localScale = Vector3.one * size.y * 0.8f;
        //move right to the end of the content area
        text.transform.localPosition = new Vector3((size.x ) * 0.5f, 0, -1);

        //Recalculate bounds to get proper size
        text.mesh.RecalculateBounds();

        //calculate the ProgressBar size
        Vector2 barsize = new Vector2(size.x - renderer.bounds.extents.x - text.GetComponent<Renderer>().bounds.size.x, size.y * 0.5f);
        StretchBox bar = new StretchBox(barsize.x, barsize.y, 0.15f, PopupConfiguration.ProgressbarStretchbox(), PopupConfiguration.PopupBackgroundMaterial(), false);

        //parent and set position
        bar.gameObject.transform.parent = root.transform;        
        bar.gameObject.transform.localPosition = new Vector3(icon.transform.localPosition.x, -barsize.y * 0.5f - textSize, 0);
        bar.gameObject.transform.localScale = Vector3.one;        

        return root;
    }

}
