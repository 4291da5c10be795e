// The game's scenes, built in code as the engine would load them from its scene files: the splash
// scene (MoreGames with its logos), the loading scene (SaveGameManager with its LoadingScreen) and
// the pasture level SaveGameManager loads, with the objects GlobalGameObjects looks up. Art is a
// placeholder: Resources gives a blank sprite or material for a path without a file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using DarkTonic.MasterAudio;
using UnityEngine;

public static class Scenes
{
	// Registers the levels and loads the splash scene: the game starts with the next frame.
	public static void Start()
	{
		EngineLoop.RegisterLevel("SplashScene", BuildSplashScene);
		EngineLoop.RegisterLevel("LoadingScene", BuildLoadingScene);
		EngineLoop.RegisterLevel("Pasture", BuildPasture);
		Application.LoadLevel("SplashScene");
	}

	// The device's way of ending the game: it goes to the background, then quits. The local
	// notifications the game leaves with the device are printed, as the device will show them; a
	// game that quit itself (Application.Quit) left them as it quit.
	public static void Quit()
	{
		if (!EngineLoop.hasQuit)
		{
			EngineLoop.SendApplicationPause(true);
		}
		foreach (galrerel.Framework.Notification notification in galrerel.Framework.ScheduledNotifications)
		{
			Console.WriteLine("notification in {0} s: {1}: {2}", notification.SecondsFromNow, notification.Title, notification.Text);
		}
		EngineLoop.SendApplicationQuit();
	}

	// What a player would see: the frame, the game's state, the sheep and the resources.
	public static string Status()
	{
		// The splash: the logo shown and how much of it the overlay still covers (1 all of it).
		GameObject splash = GameObject.Find("Splash");
		if (splash != null)
		{
			string logo = splash.transform.Find("LogoUnity").GetComponent<SpriteRenderer>().color.a > 0f ? "LogoUnity" : "LogoTalriTia";
			return string.Format(CultureInfo.InvariantCulture, "frame {0}: splash; {1}, overlay {2:0.00}", Time.frameCount, logo, splash.transform.Find("Overlay").GetComponent<Renderer>().material.color.a);
		}
		StateHandler state = GlobalGameObjects.StateHandler;
		FlockManager flock = GlobalGameObjects.FlockManager;
		ResourceManager resources = GlobalGameObjects.ResourceManager;
		if (state == null || flock == null || flock.mSheeps == null || resources == null)
		{
			return "frame " + Time.frameCount + ": loading";
		}
		List<string> sheep = new List<string>();
		foreach (FlockSheep one in flock.mSheeps)
		{
			// A colour or hat from the shop shows after the position, then the sheep's plan and state.
			BaseAnimationController look = one.GetComponent<BaseAnimationController>();
			string colour = look.GetWoolColorType() != SheepColor.kWhite ? " " + look.GetWoolColorType() : string.Empty;
			string hat = look.GetHatSprite() != HatSpriteProvider.Hat.kHatNone ? " " + look.GetHatSprite() : string.Empty;
			Plan plan = one.GetComponent<PlanController>().GetCurrentPlan();
			ISheepState doing = one.GetComponent<SheepStateMachine>().GetCurrentState();
			// Then its needs, each with its value.
			string needs = string.Join(" ", Array.ConvertAll(one.GetSheepValues() ?? new SheepValue[0], v => string.Format(CultureInfo.InvariantCulture, "{0} {1:0}", v.need.ToString().Substring(1), v.value)));
			sheep.Add(string.Format(CultureInfo.InvariantCulture, "{0} at ({1:0.0}, {2:0.0}){3}{4} {5} {6} [{7}]", galrerel.Language.Get(one.Name), one.transform.position.x, one.transform.position.z, colour, hat, plan == null ? "-" : plan.GetType().Name, doing == null ? "-" : doing.GetType().Name, needs));
		}
		List<string> amounts = new List<string>();
		foreach (KeyValuePair<Resource, int> amount in resources.ResourceAmounts)
		{
			amounts.Add(amount.Key + " " + amount.Value);
		}
		// The time of day (0 midnight, 0.5 noon), as the sky shows it.
		DayController day = GlobalGameObjects.DayController;
		string time = string.Format(CultureInfo.InvariantCulture, "; {0} {1:0.00}", day.IsNight() ? "night" : "day", day.timeValue);
		return string.Format("frame {0}: {1}; {2} sheep: {3}; {4}{5}", Time.frameCount, state.GetState(), sheep.Count, string.Join(", ", sheep), string.Join(", ", amounts), time);
	}

	// What can be touched: each input handler on the screen, at the middle of its collider (or of
	// its children's, as the game's highlighting takes it); a slider at its thumb, with its value,
	// and a toggle with its state. Then the texts shown.
	public static string Look()
	{
		List<string> lines = new List<string>();
		// The splash and the loading screen have no input handlers: a tap anywhere skips the splash.
		if (GlobalGameObjects.InputMaster == null)
		{
			return "loading";
		}
		foreach (InputHandler handler in GlobalGameObjects.InputMaster.CurrentlyActiveInputHandlers)
		{
			Camera camera = handler.gameObject.layer == LayerMask.NameToLayer("UI") ? GlobalGameObjects.UICamera : Camera.main;
			Slider slider = handler.GetComponent<Slider>();
			Collider collider = handler.GetComponent<Collider>();
			Vector3 center = collider != null ? collider.bounds.center : handler.transform.position + handler.averageColliderCenter;
			Vector3 point = camera.WorldToScreenPoint(slider != null ? slider.GetThumbColliderBounds().center : center);
			// A pad's cursor is where it points, and shows while its pad is in use.
			CursorInputHandler cursor = handler as CursorInputHandler;
			if (cursor != null)
			{
				point = new Vector3(cursor.GetScreenPosition().x, cursor.GetScreenPosition().y, camera.nearClipPlane + 1f);
			}
			if ((cursor == null || cursor.GetGamePad().IsActive()) && handler.isActiveAndEnabled && point.z > camera.nearClipPlane && point.x >= 0f && point.x <= Screen.width && point.y >= 0f && point.y <= Screen.height)
			{
				string line = string.Format(CultureInfo.InvariantCulture, "{0} at {1:0} {2:0}", handler.name, point.x, point.y);
				if (slider != null)
				{
					line += string.Format(CultureInfo.InvariantCulture, " value {0:0.00}", slider.GetValue());
				}
				if (handler.GetComponent<Toggle>() != null)
				{
					line += handler.GetComponent<Toggle>().GetValue() ? " on" : " off";
				}
				// A cloud shows its size, and its rain while it rains.
				if (handler.GetComponent<Cloud.CloudData>() != null)
				{
					line += " size " + handler.GetComponent<Cloud.CloudData>().size + (handler.GetComponent<Cloud.RainController>().IsRaining() ? " raining" : string.Empty);
				}
				lines.Add(line);
			}
		}
		// A water bucket in the pasture has no handler: a thirsty sheep dropped beside it drinks.
		foreach (Consumable bucket in UnityEngine.Object.FindObjectsOfType<Consumable>())
		{
			Vector3 point = Camera.main.WorldToScreenPoint(bucket.transform.position);
			if (bucket.poolType == ObjectPool.ObjectType.kDefaultWaterBucket && point.x >= 0f && point.x <= Screen.width)
			{
				lines.Add(string.Format(CultureInfo.InvariantCulture, "{0} at {1:0} {2:0}", bucket.name, point.x, point.y));
			}
		}
		// The shop's chest (its handler's colliders span the whole shop), and the open shop's tabs
		// and items, which its two handlers tell apart by position.
		ShopHud shop = GlobalGameObjects.ShopHud;
		if (shop != null && !shop.IsShopMovedOutOfScreen())
		{
			LookAt(lines, "chest", shop.GetChest().GetComponentInChildren<BoxCollider>().bounds.center);
		}
		if (shop != null && shop.IsShopOnScreen())
		{
			foreach (CategoryTab tab in shop.GetComponentsInChildren<CategoryTab>())
			{
				LookAt(lines, tab.isBackButton ? "back" : tab.category.ToString(), tab.transform.position);
			}
			foreach (SubCategoryShopItem tile in shop.GetComponentsInChildren<SubCategoryShopItem>())
			{
				LookAt(lines, tile.category + (tile.IsLocked() ? " (locked)" : string.Empty), tile.transform.position);
			}
			foreach (ShopHudItem item in shop.GetComponentsInChildren<ShopHudItem>())
			{
				ShopItem shopItem = item.GetShopItem();
				LookAt(lines, shopItem.itemIdentifier + (shopItem.IsLocked() ? " (locked)" : string.Empty), item.transform.position);
			}
		}
		// The texts on the screen, each once (a text's shadow repeats it).
		List<string> texts = new List<string>();
		foreach (CCText text in UnityEngine.Object.FindObjectsOfType<CCText>())
		{
			string shown = "\"" + text.Text.Replace("\n", " ") + "\"";
			Camera camera = text.gameObject.layer == LayerMask.NameToLayer("UI") ? GlobalGameObjects.UICamera : Camera.main;
			Vector3 point = camera.WorldToScreenPoint(text.GetComponent<Renderer>().bounds.center);
			bool onScreen = point.x >= 0f && point.x <= Screen.width && point.y >= 0f && point.y <= Screen.height;
			if (text.isActiveAndEnabled && text.GetComponent<Renderer>().enabled && onScreen && text.Text.Length > 0 && !texts.Contains(shown))
			{
				texts.Add(shown);
			}
		}
		lines.Add("texts: " + string.Join(" ", texts));
		return string.Join("\n", lines);
	}

	static void LookAt(List<string> lines, string name, Vector3 position)
	{
		Vector3 point = GlobalGameObjects.UICamera.WorldToScreenPoint(position);
		if (point.y >= 0f && point.y <= Screen.height)
		{
			lines.Add(string.Format(CultureInfo.InvariantCulture, "{0} at {1:0} {2:0}", name, point.x, point.y));
		}
	}

	// The splash: MoreGames fades its overlay off the first logo and back, then off the second
	// logo, which waits unseen until then.
	static void BuildSplashScene()
	{
		Add<Camera>(new GameObject("SplashCamera")).orthographic = true;
		GameObject splash = new GameObject("Splash");
		MoreGames moreGames = Add<MoreGames>(splash);
		SetField(moreGames, "mOverlay", Quad("Overlay", splash).GetComponent<Renderer>());
		SetField(moreGames, "mLogoTalriTia", Sprite("LogoTalriTia", splash).GetComponent<SpriteRenderer>());
		SpriteRenderer unityLogo = Sprite("LogoUnity", splash).GetComponent<SpriteRenderer>();
		unityLogo.color = new Color(1f, 1f, 1f, 0f);
		SetField(moreGames, "mLogoUnity", unityLogo);
	}

	static void BuildLoadingScene()
	{
		Camera camera = Add<Camera>(new GameObject("LoadingCamera"));
		camera.orthographic = true;
		camera.transform.position = new Vector3(0f, 0f, -10f);

		GameObject root = new GameObject("LoadingRoot");
		GameObject clouds = Child("Clouds", root, typeof(Animator));
		GameObject overlay = Quad("Overlay", root);
		GameObject graphics = Child("LoadingGraphics", root, typeof(Animator));

		GameObject manager = new GameObject("SaveGameManager");
		LoadingScreen screen = Add<LoadingScreen>(manager);
		screen.loadingCamera = camera;
		screen.root = root;
		screen.clouds = clouds;
		screen.overlay = overlay;
		screen.loadingGraphics = new GameObject[] { graphics };
		Add<SaveGameManager>(manager).mLoadingScreen = screen;

		Add<LibraryDelegate>(new GameObject("LibraryDelegate"));
	}

	static void BuildPasture()
	{
		// The prefabs the scene's objects name: templates under an inactive holder, so that they
		// take no part in the scene; a clone of one is active.
		GameObject prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);

		// The cloud layer, where clouds and balloons fly, rises to the back no higher than the
		// camera's view reaches there.
		WorldConstraints constraints = Add<WorldConstraints>(new GameObject("WorldConstraints"));
		constraints.cloudBackHeight = 2.5f;
		// The floor (WorldGenerator.GenerateFloorMesh) slopes down below 0 from the middle of the
		// ground's depth on; the middle lies at the pasture's back edge, so the pasture's ground
		// stays at 0 and up, where a falling sheep lands (StateFalling holds it at 0 and up).
		constraints.groundMax.y = 25f;
		new GameObject("Props");
		new GameObject("sheep");
		new GameObject("ShadowRoot").tag = "ShadowRoot";
		GameObject sun = new GameObject("SunAndMoon");
		Sprite("Sun", sun);
		Sprite("Moon", sun);

		GameObject mainCamera = new GameObject("Main Camera");
		mainCamera.tag = "MainCamera";
		mainCamera.transform.rotation = Quaternion.Euler(16f, 0f, 0f);
		Add<Camera>(mainCamera);
		Add<ModularInputHandler>(mainCamera);
		Add<ScreenSizeController>(mainCamera);
		CameraController cameraController = Add<CameraController>(mainCamera);
		cameraController.minZ = -12.5f;
		cameraController.maxZ = -7.5f;
		cameraController.defaultMoveAccelerationX = 1f;
		cameraController.defaultMoveAccelerationY = 1f;
		cameraController.defaultMoveAccelerationZ = 1f;
		// While a shop item is selected, the camera's handler takes every touch (ShopHud); this
		// module hands the touch to the shop, which uses the item where the finger lifts, and drops
		// the selection.
		Add<SelectedShopItemHandler>(mainCamera);
		Add<SaveGameObjectOther>(mainCamera);
		// F1 saves a picture of the main camera.
		Add<Screenshot>(mainCamera);

		// The UI camera looks at the HUD beside the pasture, level with its ground: a placed
		// object's accept and cancel buttons are its children, and it counts their colliders into
		// its height (PlaceablePropInputHandler), so a HUD higher up lifts them off the screen.
		// The popups size their borders from the world height of the screen's top edge (a 15.75th
		// of it), which is 1 here: a 32nd of the screen's height.
		GameObject uiCamera = new GameObject("UI Camera");
		uiCamera.tag = "UI_Camera";
		uiCamera.layer = LayerMask.NameToLayer("UI");
		uiCamera.transform.position = new Vector3(1000f, 0f, 0f);
		Camera ui = Add<Camera>(uiCamera);
		ui.orthographic = true;
		ui.orthographicSize = 1f;
		// The HUD lies on both sides of the camera's plane (the menu's play button, the resource
		// displays).
		ui.nearClipPlane = -10f;
		ui.depth = 1f;
		ui.clearFlags = CameraClearFlags.Depth;
		// The TV layout (Config.UseTvLayout) widens the view by a tenth: a margin around the HUD.
		Add<ScreenSizeController>(uiCamera).tvLayoutBorder = 0.1f;
		Add<CameraEffect>(uiCamera);
		Child("GamePadHintCarrier", uiCamera);

		GameObject managers = new GameObject("GlobalManager");
		Add<GlobalManager>(managers);
		Add<InputMaster>(Manager("InputMaster", managers)).defaultGameObject = mainCamera;
		Add<ObjectHighlightHandler>(Manager("ObjectHighlightHandler", managers));
		Add<StateHandler>(Manager("StateHandler", managers));
		Add<PauseHandler>(Manager("PauseHandler", managers));
		Add<Config>(Manager("Config", managers));
		Add<PlayerStats>(Manager("PlayerStats", managers)).MaxLevel = 50;
		Add<FlockManager>(Manager("FlockManager", managers));
		Add<SheepSpawner>(Manager("SheepSpawner", managers));
		GameObject tutorials = Manager("TutorialSystem", managers);
		Add<TutorialSystem>(tutorials);

		GameObject world = Manager("WorldGenerator", managers);
		WorldGenerator worldGenerator = Add<WorldGenerator>(world);
		worldGenerator.maxHeight = 0.5f;
		worldGenerator.floorNoise = new Vector2(0.15f, 0.15f);
		PastureLimitter limitter = Add<PastureLimitter>(world);
		limitter.prefabs = new GameObject[] { Resources.Load<GameObject>("Prefabs/Props/Fences/prefFenceComplete") };
		// The sign at a pasture's edge that offers to widen it, on the layer where taps look.
		GameObject sign = Template("IncreaseSign", prefabs, typeof(SpriteRenderer));
		sign.layer = LayerMask.NameToLayer("RaycastOnly");
		sign.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Scene/IncreaseSign");
		sign.AddComponent<BoxCollider>();
		limitter.increasePrefab = Template(sign, typeof(ModularInputHandler), typeof(ActivateOnTap), typeof(BounceOnTap), typeof(PastureIncreaseHandler));
		limitter.maxFlockSizeOnStart = 5;
		// Each entry is an upgrade to buy: a side starts before its first one (-1). The right side
		// has the steps 0 to 6 that PastureSizeRightRequirement unlocks items at.
		limitter.limitsLeft = new PastureLimitter.PastureLimit[] { Limit(4f, 2, 50), Limit(4f, 3, 150) };
		limitter.limitsRight = new PastureLimitter.PastureLimit[] { Limit(4f, 2, 50), Limit(4f, 3, 150), Limit(4f, 3, 300), Limit(4f, 3, 500), Limit(4f, 3, 800), Limit(4f, 3, 1200), Limit(4f, 3, 1600) };
		// The floor the generator made in the editor and the scene keeps.
		worldGenerator.GenerateFloor();

		ConsumablesSpawnManager consumables = Add<ConsumablesSpawnManager>(Manager("ConsumablesSpawnManager", managers));
		consumables.spawnAtStart = 3;
		consumables.grass.objectType = ObjectPool.ObjectType.kConsumableGrass;
		consumables.flowers.objectType = ObjectPool.ObjectType.kConsumableFlower;
		consumables.mushrooms.objectType = ObjectPool.ObjectType.kConsumableMushroom;
		consumables.herbs.objectType = ObjectPool.ObjectType.kConsumableHerb;
		consumables.clovers.objectType = ObjectPool.ObjectType.kConsumableClover;
		consumables.grass.maxObjects = 10;
		consumables.flowers.maxObjects = 4;
		consumables.mushrooms.maxObjects = 3;
		consumables.herbs.maxObjects = 3;
		consumables.clovers.maxObjects = 3;

		Add<PlaceableObjectManager>(Manager("PlaceableObjectManager", managers));
		TombstoneManager tombstones = Add<TombstoneManager>(Manager("TombstoneManager", managers));
		tombstones.deathIcons = Sprites("deathIcon", 6);
		tombstones.sheepIcons = Sprites("sheepIcon", 4);

		EnvironmentsManager environments = Add<EnvironmentsManager>(Manager("EnvironmentsManager", managers));
		environments.environments = new EnvironmentData[] { Environment(Environments.kFarm, "Farm", 0), Environment(Environments.kPirate, "Pirate", 100), Environment(Environments.kWildWest, "WildWest", 100) };
		environments.environments[2].environmentSpecificObjects.Add("TumbleweedController");
		Add<ColorizeManager>(Manager("ColorizeManager", managers));

		DayController day = Add<DayController>(Manager("DayController", managers));
		day.sunPosition = new AnimationCurve();
		day.sunPosition.keys = new Keyframe[] { new Keyframe { time = 0f }, new Keyframe { time = 0.5f, value = 1f }, new Keyframe { time = 1f } };
		day.skyGradientTop = Gradient(new Color(0.3f, 0.6f, 1f), new Color(0.02f, 0.03f, 0.15f));
		day.skyGradientBottom = Gradient(new Color(0.75f, 0.9f, 1f), new Color(0.1f, 0.1f, 0.3f));
		day.skyHeight = 40f;
		day.skyHeightOffset = 10f;
		day.skyFadePercentage = 0.2f;

		WeatherController weather = Add<WeatherController>(Manager("WeatherController", managers));
		weather.weatherSettings = new WeatherSettings[] { Weather(1f, 1f, 1f), Weather(1.5f, 3f, 0.2f), Weather(0.5f, 0.5f, 0.2f), Weather(1f, 1f, 0.2f), Weather(1f, 2f, 0.2f) };
		GameObject clouds = Manager("CloudMaster", managers);
		Add<Cloud.CloudMaster>(clouds);
		Cloud.CloudSpriteProvider cloudSprites = Add<Cloud.CloudSpriteProvider>(clouds);
		List<Cloud.CloudType> cloudTypes = new List<Cloud.CloudType>();
		foreach (Cloud.SizeCategory size in Enum.GetValues(typeof(Cloud.SizeCategory)))
		{
			cloudTypes.Add(new Cloud.CloudType { Category = size, Variations = Sprites("cloud" + size, 3) });
		}
		// A thunder cloud's sprites are the frames (_a, _b, _c) of each variant (01, 02), named as
		// CloudSpriteController picks a variant's first frame and CloudDeformationController flashes
		// through its frames.
		List<Sprite> thunder = new List<Sprite>();
		foreach (string variant in new string[] { "01", "02" })
		{
			foreach (string frame in new string[] { "a", "b", "c" })
			{
				thunder.Add(Resources.Load<Sprite>("Scene/cloud_thunder_" + variant + "_" + frame + ".png"));
			}
		}
		cloudTypes.Find(type => type.Category == Cloud.SizeCategory.kThunder).Variations = thunder.ToArray();
		cloudSprites.cloudTypes = cloudTypes.ToArray();
		Add<LightningController>(Manager("LightningController", managers));

		WoolSpriteProvider wool = Add<WoolSpriteProvider>(Manager("WoolSpriteProvider", managers));
		List<WoolSpriteProvider.WoolSprite> woolSprites = new List<WoolSpriteProvider.WoolSprite>();
		foreach (WoolSizeController.WoolSize size in Enum.GetValues(typeof(WoolSizeController.WoolSize)))
		{
			woolSprites.Add(new WoolSpriteProvider.WoolSprite(size, Resources.Load<Sprite>("Scene/wool" + size)));
		}
		wool.woolSprites = woolSprites.ToArray();
		wool.woolSpritesRoll = woolSprites.ToArray();
		wool.woolSpritesSleeping = woolSprites.ToArray();
		List<HatSpriteProvider.HatSpriteData> hats = new List<HatSpriteProvider.HatSpriteData>();
		foreach (HatSpriteProvider.Hat hat in Enum.GetValues(typeof(HatSpriteProvider.Hat)))
		{
			HatSpriteProvider.HatSpriteData data = (HatSpriteProvider.HatSpriteData)Default(typeof(HatSpriteProvider.HatSpriteData), string.Empty);
			data.hat = hat;
			hats.Add(data);
		}
		Add<HatSpriteProvider>(Manager("HatSpriteProvider", managers)).hatData = hats.ToArray();
		// What a sheep's thought bubble offers for each need.
		SheepNeedManager needs = Add<SheepNeedManager>(Manager("SheepNeedManager", managers));
		needs.fallbackSprites.AddRange(Sprites("needFallback", 3));
		needs.thirstSolutions = Solutions(FlockSheep.Needs.kDrink, SheepNeedSolution.Solution.kWaterBucket, SheepNeedSolution.Solution.kPuddle);
		needs.hungerSolutions = Solutions(FlockSheep.Needs.kEat, SheepNeedSolution.Solution.kGrass, SheepNeedSolution.Solution.kClover, SheepNeedSolution.Solution.kApple, SheepNeedSolution.Solution.kBanana, SheepNeedSolution.Solution.kBlackberry, SheepNeedSolution.Solution.kMilk);
		needs.playSolutions = Solutions(FlockSheep.Needs.kPlay, SheepNeedSolution.Solution.kThrow, SheepNeedSolution.Solution.kRoll, SheepNeedSolution.Solution.kSeesaw, SheepNeedSolution.Solution.kSwing, SheepNeedSolution.Solution.kTrampoline);
		needs.healthSolutions = Solutions(FlockSheep.Needs.kHealth, SheepNeedSolution.Solution.kInjection, SheepNeedSolution.Solution.kHealingHerb);
		needs.heatSolutions = Solutions(FlockSheep.Needs.kHeat, SheepNeedSolution.Solution.kFire, SheepNeedSolution.Solution.kHotWaterBottle);
		needs.energySolutions = Solutions(FlockSheep.Needs.kEnergy, SheepNeedSolution.Solution.kCoffee);
		needs.loveSolutionsForFemale = Solutions(FlockSheep.Needs.kLove, SheepNeedSolution.Solution.kCuddle, SheepNeedSolution.Solution.kFlower);
		needs.loveSolutionsForMale = Solutions(FlockSheep.Needs.kLove, SheepNeedSolution.Solution.kCuddle, SheepNeedSolution.Solution.kFlower);
		needs.poisonSolutions = Solutions(FlockSheep.Needs.kPoison, SheepNeedSolution.Solution.kHealingHerb, SheepNeedSolution.Solution.kInjection);
		needs.woolSolutions = Solutions(FlockSheep.Needs.kWool, SheepNeedSolution.Solution.kScissors);

		GameObject resources = Manager("ResourceManager", managers);
		ResourceManager resourceManager = Add<ResourceManager>(resources);
		resourceManager.resourceIcons = Sprites("resourceIcon", 5);
		resourceManager.resourceIconsShop = Sprites("resourceIconShop", 5);
		ResourceDisplay resourceDisplay = Add<ResourceDisplay>(resources);
		GameObject resourceIcon = Template("ResourceIcon", prefabs, typeof(Animator));
		resourceIcon.layer = LayerMask.NameToLayer("UI");
		Sprite("Icon", resourceIcon);
		string[] shopTitles = { "T_SHOP_HAPPYSTARS_TITLE", "T_SHOP_WOOL_TITLE", "T_SHOP_WOOD_TITLE", "T_SHOP_PETALS_TITLE", "T_SHOP_GEMS_TITLE" };
		string[] storageTitles = { "T_STORAGE_STARS_TITLE", "T_STORAGE_WOOL_TITLE", "T_STORAGE_WOOD_TITLE", "T_STORAGE_PETAL_TITLE", "T_STORAGE_GEMS_TITLE" };
		List<ResourceDisplay.ResourceGraphics> graphics = new List<ResourceDisplay.ResourceGraphics>();
		foreach (Resource resource in Enum.GetValues(typeof(Resource)))
		{
			ResourceDisplay.ResourceGraphics entry = (ResourceDisplay.ResourceGraphics)Default(typeof(ResourceDisplay.ResourceGraphics), "ResourceGraphics/" + resource);
			entry.type = resource;
			entry.popupTitle = shopTitles[(int)resource];
			entry.storageTitle = storageTitles[(int)resource];
			entry.resourceDisplayPrefab = resourceIcon;
			entry.textColor = Color.white;
			graphics.Add(entry);
		}
		resourceDisplay.resourceGraphics = graphics.ToArray();

		ChallengeController challenges = Add<ChallengeController>(Manager("ChallengeController", managers));
		challenges.tutorialBalloonPrefab = Resources.Load<GameObject>("Prefabs/Balloons/Tutorial_Balloon");
		challenges.challengeBalloonPrefab = Resources.Load<GameObject>("Prefabs/Balloons/Challenge_Balloon_01");
		challenges.gemChallengeBalloon = Resources.Load<GameObject>("Prefabs/Balloons/Gem_Challenge_Balloon");
		SetField(challenges, "MIN_TIME_BETWEEN_CHALLENGES", 60f);
		SetField(challenges, "DEFAULT_TIME_BETWEEN_CHALLENGES", 120f);
		SetField(challenges, "MAX_TIME_BETWEEN_CHALLENGES", 300f);
		List<ChallengeController.ChallengeIcon> icons = new List<ChallengeController.ChallengeIcon>();
		foreach (Type type in typeof(Challenge).Assembly.GetTypes())
		{
			if (type.IsSubclassOf(typeof(Challenge)) && !type.IsAbstract)
			{
				icons.Add(new ChallengeController.ChallengeIcon { TypeName = type.Name, Icon = Resources.Load<Sprite>("Scene/" + type.Name), OverlayIcon = Resources.Load<Sprite>("Scene/overlay" + type.Name), OverlayColor = Color.white });
			}
		}
		challenges.ChallengeIcons = icons.ToArray();
		Add<CheckmarkController>(Manager("CheckmarkController", managers));

		// The shop's chest: its big body holds the bands the shop's items hang on. Its scale sets
		// the shop's width (ShopChestController): a chest a fifth of a unit wide gives items the
		// size of the category tabs.
		GameObject chest = Template("Chest", prefabs, typeof(Animator));
		chest.layer = LayerMask.NameToLayer("UI");
		GameObject chestBody = Sprite("chest_big_body", chest);
		chestBody.AddComponent<BoxCollider>();
		Sprite("band_front_sprite", Child("band_front", chestBody));
		Sprite("band_back_sprite", Child("band_back", chestBody, typeof(ShopPartBandBack)));
		Sprite("newitem_sprite", chest);
		chest.transform.localScale = Vector3.one * 0.2f;
		// Its clips pull the band out as the chest opens and in as it closes: the shop is as wide.
		chest.GetComponent<Animator>().runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("Animators/Chest");
		ShopHud shop = Add<ShopHud>(Manager("ShopHud", managers));
		shop.chestPrefab = chest;
		// Half a chest in from the corner: the whole chest is on the screen.
		shop.shopPosition = new Vector3(0.5f, 0.5f, 0f);

		Add<PopupProvider>(Manager("PopupProvider", managers));
		PopupConfiguration popups = Add<PopupConfiguration>(Manager("PopupConfiguration", managers));
		SetField(popups, "highlightFrames", Sprites("highlightFrame", 4));
		SetField(popups, "stretchBoxBorderSize", 0.1f);
		SetField(popups, "headlineHeightPercentage", 0.2f);
		SetField(popups, "headlineWidthPercentage", 0.8f);
		SetField(popups, "popupBackgroundOverlayColor", new Color(0f, 0f, 0f, 0.5f));
		// The boards' tutorial animation: an animator playing the topic's state, drawn by a sprite in
		// the tutorial animation material, which the tutorial board clips to its frame.
		GameObject tutorialAnimation = Template("TutorialAnimation", prefabs, typeof(Animator));
		Sprite("AnimationFrame", tutorialAnimation).GetComponent<SpriteRenderer>().sharedMaterial = PopupConfiguration.TutorialAnimationMaterial();
		SetField(popups, "tutorialAnimationPrefab", tutorialAnimation);
		Add<PopupManager>(Manager("PopupManager", managers));
		MessageSystem messages = Add<MessageSystem>(Manager("MessageSystem", managers));
		messages.displayDuration = 3f;
		messages.fadeDuration = 0.5f;
		// The tutorials' display sits beside the TutorialSystem, which takes it from its own object.
		Add<TutorialDisplay>(tutorials);
		GamePadHints hints = Add<GamePadHints>(Manager("GamePadHints", managers));
		foreach (GamePadHints.deviceTypesGamePad device in Enum.GetValues(typeof(GamePadHints.deviceTypesGamePad)))
		{
			GamePadHints.DeviceTypesToInputSprites sprites = (GamePadHints.DeviceTypesToInputSprites)Default(typeof(GamePadHints.DeviceTypesToInputSprites), string.Empty);
			sprites.deviceType = device;
			foreach (GamePadHints.inputTypesGamePad input in Enum.GetValues(typeof(GamePadHints.inputTypesGamePad)))
			{
				sprites.inputSprites.Add(new GamePadHints.InputToSprite { inputType = input, sprite = Resources.Load<Sprite>("Scene/" + device + input) });
			}
			hints.spriteDatabase.Add(sprites);
		}

		// The level bubble at the end of the experience bar.
		GameObject bubble = Template("ExpBubble", prefabs, typeof(Animator), typeof(ExperienceDisplayAnimation));
		bubble.layer = LayerMask.NameToLayer("UI");
		Sprite("ExpBubbleFront", bubble);
		Helper.CreateText(Child("LevelText", bubble), Resources.Load<Material>("Scene/LevelText"), "1");
		// A fifth of a unit high, as the chest: the popups that sit below it (the scenario
		// selection) move down by its height.
		bubble.transform.localScale = Vector3.one * 0.2f;
		Add<ExperienceDisplay>(Manager("ExperienceDisplay", managers)).bubblePrefab = bubble;
		Add<FlockSizeDisplay>(Manager("FlockSizeDisplay", managers));
		// The pause button adds its sprite itself; its collider has the sprite's size.
		GameObject pauseButton = Manager("PauseButtonController", managers);
		pauseButton.layer = LayerMask.NameToLayer("UI");
		pauseButton.AddComponent<BoxCollider>();
		Add<ModularInputHandler>(pauseButton);
		Add<PauseButtonController>(pauseButton);
		Add<ScreenshotDisplay>(Manager("ScreenshotDisplay", managers));
		Add<ScreenshotManager>(Manager("ScreenshotManager", managers));

		// The main menu: logo, menu sheep, ground and social buttons in front of the UI camera, and
		// the sheep, grass and clouds on the pasture's menu side.
		GameObject menu = Manager("MainMenuController", managers);
		menu.layer = LayerMask.NameToLayer("UI");
		MainMenuController mainMenu = Add<MainMenuController>(menu);
		mainMenu.Logo = Child("Logo", Child("LogoRoot", menu), typeof(Animator));
		Sprite("sun_1_sprite", Child("sun_1_transform", mainMenu.Logo));
		mainMenu.Ground = Child("Ground", Child("GroundMover", Child("GroundRoot", menu)));
		mainMenu.Sheep = Child("MenuSheep", mainMenu.Ground, typeof(Animator));
		SetField(mainMenu, "GroundSprites", new SpriteRenderer[] { Sprite("GroundSprite", mainMenu.Ground).GetComponent<SpriteRenderer>() });
		SetField(mainMenu, "GroundQuads", new GameObject[] { Quad("GroundQuad", mainMenu.Ground) });
		mainMenu.DecoObjects = new GameObject[] { Sprite("deco_farm", mainMenu.Ground), Sprite("deco_western", mainMenu.Ground), Sprite("deco_pirate", mainMenu.Ground) };
		SetField(mainMenu, "ButtonBackground", Sprite("ButtonBackground", Child("Social", Child("SocialRoot", menu))));
		SetField(mainMenu, "Overlay", Quad("Overlay", menu));
		mainMenu.bounds = new ObjectBounds { minX = -45f, maxX = -37f, minZ = -22f, maxZ = -16f };
		GameObject menuSheep = Template("MainMenuSheep", prefabs, typeof(Animator), typeof(ShadowMeshGenerator), typeof(MainMenuSheep));
		Sprite("woolmain", menuSheep).AddComponent<SheepWoolPart>().woolPart = WoolSizeController.WoolPart.kPartWoolMain;
		Sprite("eyes_male", menuSheep).AddComponent<SheepPartEyesMale>();
		Sprite("eyes_female", menuSheep).AddComponent<SheepPartEyesFemale>();
		mainMenu.menuSheepPrefab = menuSheep;
		GameObject menuGrass = Template("MainMenuGrass", prefabs, typeof(MainMenuGrass));
		menuGrass.GetComponent<MainMenuGrass>().sprites = Sprites("menuGrass", 3);
		Sprite("Grass", menuGrass);
		mainMenu.menuGrassPrefab = menuGrass;
		GameObject menuCloud = Template("MainMenuCloud", prefabs, typeof(CloudShadowMeshGenerator), typeof(MainMenuCloud));
		Sprite("Cloud", menuCloud);
		mainMenu.menuCloudPrefab = menuCloud;

		AmbientMusicController music = Add<AmbientMusicController>(Manager("AmbientMusicController", managers));
		music.menuMusicGroup = "MusicMenu";
		// The menu music and the ambiences are looping clips: they play until they are stopped.
		MasterAudio.AddVariation(music.menuMusicGroup, music.menuMusicGroup, 0f, true);
		// The music groups play through the music bus, whose volume is the settings' music volume.
		MasterAudio.RouteGroupToBus(music.menuMusicGroup, "Music");
		List<AmbientMusicController.SoundgroupsForEnvironment> sounds = new List<AmbientMusicController.SoundgroupsForEnvironment>();
		foreach (EnvironmentData data in environments.environments)
		{
			string name = data.resourceName;
			sounds.Add(new AmbientMusicController.SoundgroupsForEnvironment { environment = data.environmentType, musicDay = "Music" + name + "Day", musicNight = "Music" + name + "Night", ambientDay = "Ambience" + name + "Day", ambientNight = "Ambience" + name + "Night", ambientHighlightDay = "Highlight" + name + "Day", ambientHighlightNight = "Highlight" + name + "Night" });
			MasterAudio.AddVariation("Ambience" + name + "Day", "Ambience" + name + "Day", 0f, true);
			MasterAudio.AddVariation("Ambience" + name + "Night", "Ambience" + name + "Night", 0f, true);
			MasterAudio.RouteGroupToBus("Music" + name + "Day", "Music");
			MasterAudio.RouteGroupToBus("Music" + name + "Night", "Music");
		}
		music.soundgroupsForEnvironment = sounds.ToArray();
		music.minMusicDelay = 10f;
		music.maxMusicDelay = 30f;
		music.minHighlightDelay = 20f;
		music.maxHighlightDelay = 60f;

		Add<NotificationController>(Manager("NotificationController", managers));
		Add<DailyRewardManager>(Manager("DailyRewardManager", managers));
		Add<InterstitialManager>(Manager("InterstitialManager", managers));
		Add<InAppPurchaseManager>(Manager("InAppPurchaseManager", managers));
		Add<AchievementManager>(Manager("AchievementManager", managers));
		Add<LeaderboardManager>(Manager("LeaderboardManager", managers));
		Add<StatisticsManager>(Manager("StatisticsManager", managers));
		Add<VirtualCurrencySystem>(Manager("VirtualCurrencySystem", managers));
		Add<DialogSystem>(Manager("DialogSystem", managers));
		Add<PrefabPreloader>(Manager("PrefabPreloader", managers)).prefabPaths = new string[] { "Prefabs/GamepadCursor", "Prefabs/HighlightCursor", "Prefabs/prefab_thoughtBubble", "Prefabs/prefab_thoughtBubbleSheepNeed", "Prefabs/prefabLongPress" };
		// The lookup textures of the puddle and shadow sprites the prefabs show.
		LookupTextureManager.LookupObject puddles = new LookupTextureManager.LookupObject { name = "puddles", sprites = new Sprite[] { Resources.Load<Sprite>("Sprites/Puddles/puddle_normal"), Resources.Load<Sprite>("Sprites/Puddles/puddle_transparent") }, materials = new Material[] { Resources.Load<Material>("Materials/Puddle") } };
		LookupTextureManager.LookupObject shadows = new LookupTextureManager.LookupObject { name = "shadows", sprites = new Sprite[0], materials = new Material[0] };
		SetField(Add<LookupTextureManager>(Manager("LookupTextureManager", managers)), "lookupObjects", new LookupTextureManager.LookupObject[] { puddles, shadows });
		// The cheats' keys (README), apart from the keys the game reads itself (Escape, F1, 1 to 6,
		// Tab, the keypad) and from the two it takes for none (PageDown, F15).
		Cheats cheats = Add<Cheats>(Manager("Cheats", managers));
		cheats.keyToSpawnHeart = KeyCode.H;
		cheats.keyToStartTutorial = KeyCode.T;
		cheats.keyToGrowFruits = KeyCode.F;
		cheats.keyToPauseGame = KeyCode.P;
		cheats.keyToSpawnEachConsumable = KeyCode.C;
		cheats.keyToSpawnThunderCloud = KeyCode.L;
		cheats.keyToSpawnHappyStarsFromSheep = KeyCode.S;
		cheats.keyToStartChallenge = KeyCode.Q;
		cheats.keyToToggleCheats = KeyCode.F12;
		cheats.keyToSpawnSheep = KeyCode.N;
		cheats.keyToRemoveAllConsumables = KeyCode.R;
		cheats.keyToSpawnAPuddle = KeyCode.D;
		cheats.keyToToggleTvLayout = KeyCode.V;
		cheats.keyToKillSheep = KeyCode.K;
		cheats.keyToAddLevel = KeyCode.E;
		cheats.keyToMakeNeedsAppear = KeyCode.M;
		cheats.keyToUnlockAllItems = KeyCode.U;
		cheats.keyToIncreasePasture = KeyCode.I;
		cheats.keyToResetShop = KeyCode.Backspace;
		cheats.keyForUltimateCheat = KeyCode.F11;
	}

	// A field the scene sets that the script keeps private ([SerializeField]).
	static void SetField(object target, string name, object value)
	{
		target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}

	static List<SheepNeedSolution> Solutions(FlockSheep.Needs need, params SheepNeedSolution.Solution[] solutions)
	{
		List<SheepNeedSolution> list = new List<SheepNeedSolution>();
		foreach (SheepNeedSolution.Solution solution in solutions)
		{
			list.Add(new SheepNeedSolution { solution = solution, name = solution.ToString(), sprite = Resources.Load<Sprite>("Scene/" + solution), need = need });
		}
		return list;
	}

	static PastureLimitter.PastureLimit Limit(float increase, int flock, int stars)
	{
		return new PastureLimitter.PastureLimit { pastureIncrease = increase, flockIncrease = flock, price = new ShopItem.CurrencyPrices[] { new ShopItem.CurrencyPrices(Resource.HappyStars, stars) } };
	}

	static EnvironmentData Environment(Environments type, string name, int price)
	{
		EnvironmentData data = (EnvironmentData)Default(typeof(EnvironmentData), "EnvironmentData/" + name);
		data.environmentType = type;
		SetField(data, "mEnumIdentifier", type.ToString());
		data.materialName = name;
		data.resourceName = name;
		data.priceToBuy = price;
		return data;
	}

	static WeatherSettings Weather(float clouds, float wind, float probability)
	{
		return new WeatherSettings { cloudFactor = clouds, maxWindSpeed = wind, canSpawnConsumables = true, mushroomSpawnRate = 1f, flowerSpawnRate = 1f, minDuration = 60f, maxDuration = 180f, probability = probability };
	}

	static Gradient Gradient(Color day, Color night)
	{
		Gradient gradient = new Gradient();
		gradient.colorKeys = new GradientColorKey[] { new GradientColorKey(day, 0f), new GradientColorKey(night, 1f) };
		return gradient;
	}

	static Sprite[] Sprites(string name, int count)
	{
		Sprite[] sprites = new Sprite[count];
		for (int i = 0; i < count; i++)
		{
			sprites[i] = Resources.Load<Sprite>("Scene/" + name + i);
		}
		return sprites;
	}

	// A child object showing a placeholder sprite.
	static GameObject Sprite(string name, GameObject parent)
	{
		GameObject go = Child(name, parent);
		go.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Scene/" + name);
		return go;
	}

	// A child object showing the quad mesh in a placeholder material.
	static GameObject Quad(string name, GameObject parent)
	{
		GameObject go = Child(name, parent);
		go.AddComponent<MeshFilter>().sharedMesh = Resources.Load<Mesh>("Meshes/quad");
		go.AddComponent<MeshRenderer>().sharedMaterial = Resources.Load<Material>("Scene/" + name);
		return go;
	}

	static GameObject Template(string name, GameObject prefabs, params Type[] components)
	{
		return Template(Child(name, prefabs), components);
	}

	static GameObject Template(GameObject go, params Type[] components)
	{
		foreach (Type type in components)
		{
			Fill(go.AddComponent(type), type);
		}
		return go;
	}

	// A manager object: a child of the GlobalManager, under the name the save game finds it by.
	static GameObject Manager(string name, GameObject managers)
	{
		GameObject go = Child(name, managers);
		Add<SaveGameObjectManager>(go);
		return go;
	}

	// A child object on its parent's layer: the HUD's objects are all on the UI layer.
	static GameObject Child(string name, GameObject parent, params Type[] components)
	{
		GameObject go = new GameObject(name, components);
		go.transform.parent = parent.transform;
		go.layer = parent.layer;
		return go;
	}

	// Adds the script with its serialized fields as the engine loads them from a scene: a list,
	// array, string or serializable class is never null, and every sprite, material or font the
	// scene does not set is a placeholder.
	static T Add<T>(GameObject go) where T : Component
	{
		T component = go.AddComponent<T>();
		Fill(component, typeof(T));
		return component;
	}

	static void Fill(object target, Type type)
	{
		for (; type != null && type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsNotSerialized && field.GetValue(target) == null)
				{
					field.SetValue(target, Default(field.FieldType, type.Name + "/" + field.Name));
				}
			}
		}
	}

	static object Default(Type type, string path)
	{
		if (type == typeof(Sprite) || type == typeof(Material) || type == typeof(Texture2D) || type == typeof(Texture))
		{
			return Resources.Load(path, type);
		}
		if (type == typeof(CCFont))
		{
			return Resources.Load<CCFont>("Localization/CCFonts/latin_small");
		}
		if (type == typeof(string))
		{
			return string.Empty;
		}
		if (type.IsArray)
		{
			return Array.CreateInstance(type.GetElementType(), 0);
		}
		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
		{
			return Activator.CreateInstance(type);
		}
		if (type.IsClass && type.IsSerializable && type.Assembly == typeof(GlobalGameObjects).Assembly && !typeof(Delegate).IsAssignableFrom(type))
		{
			object instance = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);
			Fill(instance, type);
			return instance;
		}
		return null;
	}
}
