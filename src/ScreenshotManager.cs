/*
 * Captures screenshots by rendering a camera into an off-screen texture. Layers marked for
 * exclusion are left out, and a logo can be added either as a scene object or blended into the
 * pixels. The interactive path runs as a coroutine: it pauses time, flashes the UI and captures
 * the image. It then scores the shot for photo challenges by checking which sheep and decorations
 * are visible and opens the screenshot popup. TakeScreenshotSimple writes a PNG to external
 * storage under the next free numbered name. SaveScreenshot and ShareScreenshot hand a finished
 * texture to the platform gallery and the share function. The save-game flag showScreenshotButton
 * gates the interactive capture and drives the screenshot button's visibility.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections.Generic;
using System.Collections;
using DarkTonic.MasterAudio;

public class ScreenshotManager : MonoBehaviour, ISavegameSerializeable {

    public const string GALLERY_NAME = "CloudsAndSheep2";

	public static string PERMISSION_WRITE_EXTERNAL_STORAGE = "android.permission.WRITE_EXTERNAL_STORAGE";
    
	public enum IconAttachement {
		kNone,
		kTexture,
		kGameObject
	}

	public enum Anchor {
		kTopLeft,
		kTopRight,
		kBottomLeft,
		kBottomRight
	}
	/// <summary>
	/// Chooses how the logo gets into captures: not at all, by blending iconSprite into the pixels,
	/// or by showing a copy of iconGameObject during the render.
	/// </summary>
	public IconAttachement iconAttachment = IconAttachement.kNone;
	public string screenshotName = "screenshot";
	public Sprite iconSprite;
	public GameObject iconGameObject;
	public float iconHeight = 1.0f;
	public Anchor anchor = Anchor.kTopLeft;
	/// <summary>
	/// Offsets are pixels for the blended sprite and world units for the scene object.
	/// </summary>
	public float offsetX = 0;
	public float offsetY = 0;

	private GameObject mIconGameObject = null;
    private IEnumerator mScreenshotAction = null;
    private bool mShowScreenshotButton = false;

    /// <summary>
    /// Saved with the game; while false, TakeScreenshot does nothing.
    /// </summary>
    [SaveGameValue]
    public bool showScreenshotButton
    {
        get
        {
            return mShowScreenshotButton;
        }
        set
        {
            mShowScreenshotButton = value;
        }
    }

	void Start()
	{
		if(iconAttachment == IconAttachement.kGameObject && iconGameObject != null)
		{
			// The logo copy is parented to the main camera so it moves with the view. It stays
			// inactive except while a capture renders.
			mIconGameObject =  Instantiate(iconGameObject) as GameObject;
			mIconGameObject.transform.parent = Camera.main.transform;
			mIconGameObject.transform.localRotation =  Quaternion.identity;

			Collider collider =  mIconGameObject.GetComponent<Collider>();
			// Scales the copy so that its collider is iconHeight tall: a collider 2 units tall
			// with an iconHeight of 1 gives a scale of 0.5.
			mIconGameObject.transform.localScale =  Vector3.one * (iconHeight / collider.bounds.size.y);

			mIconGameObject.SetActive(false);
		}
	}

	public void TakeScreenshot(int resWidth, int resHeight, Camera camera)
    {
        // Allows only one capture at a time, none while a popup is open, and none before
        // screenshots are enabled.
        if (mScreenshotAction == null && !GlobalGameObjects.PopupManager.IsPopupOpen() && mShowScreenshotButton)
        {
            mScreenshotAction = TakeScreenshotAction(resWidth, resHeight, camera);
            StartCoroutine(mScreenshotAction);
        }
	}

	private IEnumerator TakeScreenshotAction(int resWidth, int resHeight, Camera camera)
	{
        // Time is stopped for the whole capture and started again before the popup opens, so the
        // stop and start requests always come in pairs.
        TimeScaleHandler.RequestStop();

        TutorialSystem system = TutorialSystem.GetInstance();
        Vector3? position = Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.pixelWidth * 0.5f, Camera.main.pixelHeight * 0.5f, Camera.main.nearClipPlane));
        system.FinishTutorial<TutorialPhotoButton>(0, false, position);

        MasterAudio.PlaySound("CameraClick");
        GlobalGameObjects.UICamera.GetComponent<CameraEffect>().Flash(Color.white, 0.1f, 0.05f, 0.3f, 100, true);
	
        // The wait counts real time, because time was just stopped. Rendering is then held until
        // the end of the frame.
        yield return StartCoroutine(Helper.WaitForRealSeconds(0.13f));
        yield return new WaitForEndOfFrame();

        // Rendering with the given camera removes the layer named ExcludeFromScreenshot from the
        // image.
        Texture2D texture = CreateScreenshot(resWidth, resHeight, camera, LayerMask.GetMask("ExcludeFromScreenshot"));
        AnalyzeScreenshot();

        TimeScaleHandler.RequestStart();

        PopupQueue.CreatePopup<PopupScreenshot>(new PopupQueue.PopupScreenshotParameters() { screenShot = texture, ResourceDisplayVisibility = PopupQueue.Visibility.kHide, XpBarVisibility = PopupQueue.Visibility.kHide, ShopVisibility = PopupQueue.Visibility.kHide });

		// Clearing the handle lets the next capture start.
		mScreenshotAction = null;
	}

	public void TakeScreenshotSimple(int resWidth, int resHeight, string fileName, bool showLogo)
	{
		// The logo setting is changed only for this capture and restored right after it.
		IconAttachement backup =  iconAttachment;
		if (!showLogo)
			iconAttachment = IconAttachement.kNone;
		
		Texture2D screenshot = CreateScreenshot(resWidth, resHeight, Camera.main, LayerMask.GetMask("ExcludeFromScreenshot"));
			
		iconAttachment = backup;
        // Every name starts at -001.png and is counted up until no file with that name exists.
        fileName += "-001.png";
        string path = galrerel.Framework.GetExternalStorageDirectory() + "/TalriTia/CloudsAndSheep2";
        
        if (!path.EndsWith("/"))
        {
            path += '/';
        }
        Directory.CreateDirectory(path);

        path += fileName;
        int counter = 0;
        while (File.Exists(path))
        {
            // The seven characters before the end are the three digits plus ".png". For example,
            // "shot-001.png" becomes "shot-002.png". The search gives up after 991 tries and frees
            // the texture without writing anything.
            string temp = path.Substring(path.Length - 7, 3);
            path = path.Substring(0, path.Length - 7);
            path += string.Format("{0:000}", int.Parse(temp) + 1) + ".png";
            ++counter;
            if (counter > 990)
            {
                Destroy(screenshot);
                return;
            }
        }

		File.WriteAllBytes(path, screenshot.EncodeToPNG());
		Destroy(screenshot);
        // Tells the platform gallery about the new file once it has been written.
        galrerel.Framework.UpdateDeviceGallery(path);	
	}

	private Texture2D CreateScreenshot(int resWidth, int resHeight, Camera camera, int excludeLayerMask)
	{
		Rect rectBak = camera.rect;
		// The render uses the full target. The viewport rect and culling mask are saved first and
		// restored afterward, so a camera shrunk for the ad strip keeps its layout.
		camera.rect = new Rect(0, 0, 1, 1);
        int cullingMaskBak = camera.cullingMask;

        // Inverting the mask and AND-ing it with the camera's mask drops only the excluded layers.
        excludeLayerMask = ~excludeLayerMask;
        camera.cullingMask = camera.cullingMask & excludeLayerMask;

		RenderTexture renderTexture = new RenderTexture(resWidth, resHeight, 24);
		camera.targetTexture = renderTexture;
		// ReadPixels copies from the active render texture, so it must be set before reading.
		RenderTexture.active = renderTexture;

		// The logo object must be active before Render to be drawn. Sprite blending happens after
		// ReadPixels and before Apply, so it goes into the uploaded texture.
		PreRender();

		camera.Render();

		TextureFormat textureFormat = TextureFormat.ARGB32;
		if(camera == Camera.main)
		{
			// we want to capture the real image so let's not capture the alpha channel
			textureFormat = TextureFormat.RGB24;
		}

		// The returned texture belongs to the caller. The render texture is destroyed here once
		// the camera and active target have been released.
		Texture2D texture = new Texture2D(resWidth, resHeight, textureFormat, false);
		texture.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);


		PostRender(texture, resWidth, resHeight);

		texture.Apply();

		camera.rect = rectBak;
        camera.cullingMask = cullingMaskBak;
		RenderTexture.active = null;
		camera.targetTexture = null;
		DestroyImmediate(renderTexture);

		return texture;
	}

	private void PreRender()
	{
		switch(iconAttachment)
		{
		case IconAttachement.kGameObject:
			ActivateIconGameObject();
			break;
		case IconAttachement.kTexture:
			break;
		}
	}

	private void PostRender(Texture2D texture, int resWidth, int resHeight)
	{
		switch(iconAttachment)
		{
		case IconAttachement.kGameObject:
			DeactivateIconGameObject();
			break;
		case IconAttachement.kTexture:
			// The blend changes the texture's pixels in place.
			texture = AddSpriteIconToTexture(texture, resWidth, resHeight);
			break;
		}
	}

	private Texture2D AddSpriteIconToTexture(Texture2D texture, int resWidth, int resHeight)
	{
		if(iconSprite != null)
		{
			// Reads only the sprite's own rectangle, which may sit inside a larger atlas texture.
			int x = Mathf.RoundToInt(iconSprite.textureRect.x);
			int y = Mathf.RoundToInt(iconSprite.textureRect.y);
			int width = Mathf.RoundToInt(iconSprite.textureRect.width);
			int height = Mathf.RoundToInt(iconSprite.textureRect.height);
			
			Color[] icon = iconSprite.texture.GetPixels(x, y, width, height); 
			
			int iconX = 0;
			int iconY = 0;
			
			switch(anchor)
			{
			// Texture coordinates start at the bottom left, so top anchors subtract the icon
			// height from resHeight. For example, kTopRight with a width of 1024, an icon 128 wide
			// and offsetX -10 gives iconX = 1024 - 128 - 10 = 886.
			case Anchor.kTopLeft:
				iconX = Mathf.RoundToInt(offsetX);
				iconY = resHeight - height + Mathf.RoundToInt(offsetY);
				break;
			case Anchor.kTopRight:
				iconX = resWidth - width + Mathf.RoundToInt(offsetX);
				iconY = resHeight - height + Mathf.RoundToInt(offsetY);
				break;
			case Anchor.kBottomLeft:
				iconX = Mathf.RoundToInt(offsetX);
				iconY = Mathf.RoundToInt(offsetY);
				break;
			case Anchor.kBottomRight:
				iconX = resWidth - width + Mathf.RoundToInt(offsetX);
				iconY = Mathf.RoundToInt(offsetY);
				break;
			}
		// Clamping keeps the whole icon inside the texture, whatever the offsets are.
		iconX = Mathf.Clamp(iconX, 0, resWidth - width);
		iconY = Mathf.Clamp(iconY, 0, resHeight - height);
			
			Color[] pixels = texture.GetPixels(iconX, iconY, width, height);
			
			for(int i=0; i<pixels.Length; ++i)
			{
				// Standard alpha blending of the icon over the screenshot per color channel, using
				// the icon's alpha. The screenshot's own alpha is left unchanged.
				pixels[i].r = pixels[i].r * (1 - icon[i].a) + icon[i].r * (icon[i].a);
				pixels[i].g = pixels[i].g * (1 - icon[i].a) + icon[i].g * (icon[i].a);
				pixels[i].b = pixels[i].b * (1 - icon[i].a) + icon[i].b * (icon[i].a);
			}
			
			texture.SetPixels(iconX, iconY, width, height, pixels);
		}
		return texture;
	}

	private void ActivateIconGameObject()
	{
		if(mIconGameObject != null)
		{
			mIconGameObject.SetActive(true);

			Collider collider = mIconGameObject.GetComponent<Collider>();
			float width = collider.bounds.size.x;
			float height = collider.bounds.size.y;
			
			Vector3 position = Vector3.zero;
			switch(anchor)
			{
			case Anchor.kTopLeft:
				// Each anchor starts at a screen corner, just behind the near clip plane. The
				// position is moved inward by half the collider size, so the logo's edge meets the
				// corner before the offset is added.
				position = Camera.main.ScreenToWorldPoint(new Vector3(0, Screen.height, Camera.main.nearClipPlane + 0.5f));
				position.x += width * 0.5f + offsetX;
				position.y += -height * 0.5f + offsetY;
				break;
			case Anchor.kTopRight:
				position = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, Camera.main.nearClipPlane + 0.5f));
				position.x += -width * 0.5f + offsetX;
				position.y += -height * 0.5f + offsetY;
				break;
			case Anchor.kBottomLeft:
				position = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, Camera.main.nearClipPlane + 0.5f));
				position.x += width * 0.5f + offsetX;
				position.y += height * 0.5f + offsetY;
				break;
			case Anchor.kBottomRight:
				position = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0, Camera.main.nearClipPlane + 0.5f));
				position.x += -width * 0.5f + offsetX;
				position.y += height * 0.5f + offsetY;
				break;
			}
			
			mIconGameObject.transform.position = position;
		}
	}

	private void DeactivateIconGameObject()
	{
		if(mIconGameObject != null)
		{
			mIconGameObject.SetActive(false);
		}
	}

	public void SaveScreenshot(Texture2D screenshot, Action<bool, string> callback)
	{		
		// The save starts only after the storage permission request comes back. A refusal reports
		// false with an empty path through the same callback.
		galrerel.Framework.RequestPermission(ScreenshotManager.PERMISSION_WRITE_EXTERNAL_STORAGE, galrerel.Language.Get("T_ANDROIDM_PERMISSION_STORAGE_TEXT") + " " + galrerel.Language.Get("T_ANDROIDM_PERMISSION_SURE"), (permission, allowed) => {
			if(allowed)
				galrerel.Framework.SaveToGallery(screenshot, GALLERY_NAME, GetFilename(), callback);
			else
				callback(false, string.Empty);
		});
	}

	public void ShareScreenshot(Texture2D screenshot)
	{
        string title = GetFilename();
        string text = GetFilename();
		galrerel.Framework.Share(title, text, screenshot);
		// Sharing counts one step toward the photo-share challenge.
		GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengePhotoShare>(1, true);
	}

	private string GetFilename()
	{
		// Adds the current time to the base name, for example "screenshot_14-05-09".
		return screenshotName + "_" + DateTime.Now.ToString("HH-mm-ss");
	}

    private float PercentVisibleOnScreen(float x1, float y1, float x2, float y2)
    {
        // Overlap of a screen-space rectangle with the visible area, where the ad height is taken
        // off the top. A rectangle from x 100 to 300 and y -50 to 50 on a 1000 by 800 screen
        // overlaps 200 * 50 = 10000 of its 20000, so 0.5. A zero-area rectangle gives 0.
        float xOverlap = Mathf.Max(0f, Mathf.Min(x2, Screen.width) - Mathf.Max(x1, 0f));
        float yOverlap = Mathf.Max(0f, Mathf.Min(y2, Screen.height - Config.GetAdHeight(true)) - Mathf.Max(y1, 0f));

        float overlap = xOverlap * yOverlap;
        float size = (x2 - x1) * (y2 - y1);
        float result = 0.0f;

        if (size != 0f)
            result = overlap / size;

        return result;
    }

    private void AnalyzeScreenshot()
    {
        List<FlockSheep> sheepList = GlobalGameObjects.FlockManager.mSheeps;

        int countSheepInView = 0;
        int countSheepLookingIntoCamera = 0;
        int countSpecificPoseNaked = 0;
        int countSpecificPoseRoll = 0;
        int countSpecificPoseFlight = 0;
        int countSpecificPoseFlashed = 0;
        int countSpecificPoseConversation = 0;

        for (int i = 0; i < sheepList.Count; ++i)
        {
            FlockSheep flockSheep = sheepList[i];
            if (flockSheep == null)
                continue;

            ModularInputHandler inputHandler = flockSheep.GetInputHandler();

            if (inputHandler != null)
            {
                InputArea inputArea = inputHandler.GetInputArea();

                if (inputArea != null)
                {
                    Vector3 position = inputArea.GetCenter();
                    Vector3 area = inputArea.GetSize();
                    // Each sheep's input area is treated as its visible box, projected through the
                    // main camera.
                    Vector3 positionLeftDown = position - area / 2;

                    Vector3 leftDownScreen = Camera.main.WorldToScreenPoint(positionLeftDown);
                    Vector3 rightUpScreen = Camera.main.WorldToScreenPoint(positionLeftDown + area);

                    bool scalesRight = inputHandler.transform.localScale.x > 0.0f;
                    bool sheepQueuedRight = leftDownScreen.x < Screen.width / 2;

                    float posX = leftDownScreen.x;
                    float posY = leftDownScreen.y;

                    float percentVisible = PercentVisibleOnScreen(posX, posY, rightUpScreen.x, rightUpScreen.y);

                    // The detailed checks require more than 90% visibility, or more than 25% when
                    // the sign of the x scale does not match which half of the screen the sheep is
                    // on.
                    bool detailedAnalysis = (percentVisible > 0.25f && scalesRight != sheepQueuedRight) || percentVisible > 0.9f;

                    // The thresholds stack: above 25% a sheep counts as in view, above 50% its
                    // poses count, and the detailed test below decides looking and conversation.
                    if (percentVisible > 0.25f)
                        ++countSheepInView;

                    if (percentVisible > 0.5f)
                    {
                        if (!flockSheep.IsBaby() && flockSheep.GetWoolSize() == WoolSizeController.WoolSize.kSizeNone)
                            ++countSpecificPoseNaked;

                        if (flockSheep.GetComponent<StateRoll>() != null)
                            ++countSpecificPoseRoll;

                        if (flockSheep.GetComponent<StateFlashed>() != null)
                            ++countSpecificPoseFlashed;

                        SheepMover sheepMover = flockSheep.GetComponent<SheepMover>();
                        if (sheepMover != null && !sheepMover.isGrounded)
                            ++countSpecificPoseFlight;
                    }

                    if (detailedAnalysis)
                    {
                        PlanInteraction interaction = flockSheep.GetComponent<PlanTalkToSheep>();
                        if (interaction == null)
                            interaction = flockSheep.GetComponent<PlanMakeLove>();

                        // An interaction is checked on the talk plan first and then on the love
                        // plan.
                        bool interacting = interaction != null && interaction.interacting;

                        if (interacting)
                            ++countSpecificPoseConversation;

                        if (flockSheep.IsLookingIntoCamera())
                            ++countSheepLookingIntoCamera;
                    }
                }
            }
        }

        Vector3 challengePosition = Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.pixelWidth * 0.5f, Camera.main.pixelHeight * 0.5f, Camera.main.nearClipPlane));
        ChallengeController challengeController = GlobalGameObjects.ChallengeController;
        // The sheep count is reported as a value and not as a single step. Each pose challenge
        // below gets one step when at least one sheep qualifies.
        challengeController.OnChallengeProgress<ChallengePhotoCountSheep>(countSheepInView, false, ItemEnum.PlaceHolder, new Vector3?(challengePosition));
        if (countSheepInView == 0)
        {
            challengeController.OnChallengeProgress<ChallengePhotoSilence>(1, true, ItemEnum.PlaceHolder, new Vector3?(challengePosition));
        }
        if (countSheepLookingIntoCamera > 0)
        {
            challengeController.OnChallengeProgress<ChallengePhotoCameraLook>(1, true, ItemEnum.PlaceHolder, new Vector3?(challengePosition));
        }
        if (countSpecificPoseNaked > 0)
        {
            challengeController.OnChallengeProgress<ChallengePhotoNaked>(1, true, ItemEnum.PlaceHolder, new Vector3?(challengePosition));
        }
        if (countSpecificPoseRoll > 0)
        {
            challengeController.OnChallengeProgress<ChallengePhotoRoll>(1, true, ItemEnum.PlaceHolder, new Vector3?(challengePosition));
        }
        if (countSpecificPoseFlight > 0)
        {
            challengeController.OnChallengeProgress<ChallengePhotoFly>(1, true, ItemEnum.PlaceHolder, new Vector3?(challengePosition));
        }
        if (countSpecificPoseFlashed > 0)
        {
            challengeController.OnChallengeProgress<ChallengePhotoLightningSheep>(1, true, ItemEnum.PlaceHolder, new Vector3?(challengePosition));
        }
        // Conversation needs two counted sheep, since both partners of an interaction are counted.
        if (countSpecificPoseConversation > 1)
        {
            challengeController.OnChallengeProgress<ChallengePhotoConversation>(1, true, ItemEnum.PlaceHolder, new Vector3?(challengePosition));
        }

        List<KeyValuePair<ObjectPool.ObjectType, GameObject>> decoItemsInView = new List<KeyValuePair<ObjectPool.ObjectType, GameObject>>();
        int countDecoVariations = 0;
        foreach (ShopItem item in ShopItemHolder.GetInstance().GetAllShopItems())
        {
            ObjectPool.ObjectType poolType = item.poolType;
            ShopItem.ShopItemCategory category = item.category;

            // Items are grouped under their parent category, and only buildings and deco objects
            // are kept.
            ShopItem.ShopItemCategory parent = ShopItemCategoryRelations.GetParentCategoryFor(category);

            if (parent != ShopItem.ShopItemCategory.kNone)
                category = parent;

            if (category != ShopItem.ShopItemCategory.kBuilding && category != ShopItem.ShopItemCategory.kDecoObjects)
                continue;

            List<GameObject> decoObjects = ObjectPool.GetInstance().GetObjectsInPasture(poolType);
            for (int i = 0; i < decoObjects.Count; ++i)
            {
                GameObject decoObject = decoObjects[i];
                if (decoObject == null)
                {
                    continue;
                }

                ModularInputHandler inputHandler = decoObject.GetComponent<ModularInputHandler>();
                if(inputHandler != null)
                {
                    InputArea inputArea = inputHandler.GetInputArea();
                    if(inputArea != null)
                    {
                        Vector3 position = inputArea.GetCenter();
                        Vector3 area = inputArea.GetSize();
                        Vector3 positionLeftDown = position - area / 2;

                        Vector3 leftDownScreen = Camera.main.WorldToScreenPoint(positionLeftDown);
                        Vector3 rightUpScreen = Camera.main.WorldToScreenPoint(positionLeftDown + area);

                        float percentVisible = PercentVisibleOnScreen(leftDownScreen.x, leftDownScreen.y, rightUpScreen.x, rightUpScreen.y);

                        // Any object more than 25% visible is recorded. A pool type already in the
                        // list does not count again, and only deco objects add to the variation
                        // count. So three copies of one deco item count as 1, and buildings count
                        // as 0.
                        if(percentVisible > 0.25f)
                        {
                            bool skipVariation = false;
                            for(int j=0; j<decoItemsInView.Count; ++j)
                            {
                                if(decoItemsInView[j].Key == poolType)
                                {
                                    skipVariation = true;
                                    break;
                                }
                            }
                            if(!skipVariation && category == ShopItem.ShopItemCategory.kDecoObjects)
                                ++countDecoVariations;

                            decoItemsInView.Add(new KeyValuePair<ObjectPool.ObjectType, GameObject>(poolType, decoObject));
                        }
                    }
                }
            }
        }
        challengeController.OnChallengeProgress<ChallengePhotoDecoVariations>(countDecoVariations, false, ItemEnum.PlaceHolder, new Vector3?(challengePosition));
    }

    public void EnableScreenshots()
    {
        // Only the first enable slides the button in. Later calls do not lower the display's hide
        // counter again.
        if (!mShowScreenshotButton)
        {
            mShowScreenshotButton = true;
            GlobalGameObjects.ScreenshotDisplay.EnableButton();
        }
    }

    public void OnLoad()
    {
        // After a load with screenshots still locked, the button gets a hide request. The first
        // EnableScreenshots then removes that request.
        if (!mShowScreenshotButton)
        {
            GlobalGameObjects.ScreenshotDisplay.DisableButton();
        }
    }
}
