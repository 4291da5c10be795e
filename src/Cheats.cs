/*
 * Polls input every frame and runs debug actions on global game systems. Each action fires on its
 * configured key, or, while cheats are enabled, when a KeyCode name typed on a touch-screen
 * keyboard matches that key. The keyboard opens when three or more fingers touch the screen. The
 * keypad keys, Tab and the shop-reset key are read only from the physical keyboard. EnableCheats
 * stores the enabled flag and raises cheatActivationStateChanged. The toggle action writes the new
 * state to Config and to the shared Cheats instance.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class Cheats : MonoBehaviour {

    public UnityEngine.KeyCode keyToSpawnHeart;
	public UnityEngine.KeyCode keyToStartTutorial;
	public UnityEngine.KeyCode keyToGrowFruits;
    public UnityEngine.KeyCode keyToPauseGame;
    public UnityEngine.KeyCode keyToSpawnEachConsumable;
    public UnityEngine.KeyCode keyToSpawnThunderCloud; 
	public UnityEngine.KeyCode keyToSpawnHappyStarsFromSheep;
	public UnityEngine.KeyCode keyToStartChallenge;
    public UnityEngine.KeyCode keyToToggleCheats;
    public UnityEngine.KeyCode keyToSpawnSheep;
    public UnityEngine.KeyCode keyToRemoveAllConsumables;
    public UnityEngine.KeyCode keyToSpawnAPuddle;
    public UnityEngine.KeyCode keyToToggleTvLayout;
    public UnityEngine.KeyCode keyToKillSheep;
    public UnityEngine.KeyCode keyToAddLevel;
    public UnityEngine.KeyCode keyToMakeNeedsAppear;
    public UnityEngine.KeyCode keyToUnlockAllItems;
    public UnityEngine.KeyCode keyToIncreasePasture;
    public UnityEngine.KeyCode keyToResetShop;

    public UnityEngine.KeyCode keyForUltimateCheat;

    // The keyboard to enter the keystring
    private UnityEngine.TouchScreenKeyboard mKeyboard = null;
    
    /// <summary>
    /// Gates only the touch-keyboard path in Update; physical key presses are handled whether or
    /// not this is set.
    /// </summary>
    private bool mCheatsEnabled = false;

    public delegate void CheatActivationStateChanged();

    /// <summary>
    /// Invoked on every EnableCheats call, even when the value does not change.
    /// </summary>
    public CheatActivationStateChanged cheatActivationStateChanged;
	
    // Update is called once per frame
    void Update () {

        // Holds the typed command for this frame. Every bound key must differ from this default
        // and from UpdateCheats' F15 default, or that action would run on every frame.
        KeyCode keyCode = KeyCode.PageDown; //Just a key code we don't need.

        if (mCheatsEnabled)
        {
            // Returns the KeyCode whose name was typed this frame, or F15 if none matched.
            keyCode = UpdateCheats();
        }

        // Unlocks every shop item that is still locked, skips the tutorial and sets experience to
        // 100000.
        if (Input.GetKeyDown(keyForUltimateCheat) || keyCode == keyForUltimateCheat)
        {
            ShopItem[] shopItems = ShopItemHolder.GetInstance().GetAllShopItems();
            for (int i = 0; i < shopItems.Length; i++)
            {
                if (shopItems[i].IsLocked())
                {
                    shopItems[i].Unlock(false);
                }
            }
            TutorialSystem.GetInstance().SkipTutorial();
            GlobalGameObjects.PlayerStats.Experience = 100000;

        }

        if (Input.GetKeyDown(keyToSpawnHeart) || keyCode == keyToSpawnHeart)
        {

            // Takes a heart from the object pool at the world origin, outside the pasture.
            var heart = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kSheepHeart,

                                                    intoPasture:         false,
                                                    position:            Vector3.zero );
            // Only when the heart tutorial is still available: the tutorial is shown for this
            // heart, and autoRemove is cleared on its LoveHeartController.
            if (TutorialSystem.GetInstance().GetTutorialState<TutorialHeart>() == Tutorial.TutorialState.kStateAvailable)
            {
                TutorialSystem.GetInstance().ShowTutorial<TutorialHeart>(heart);
    		    var loveHeart = heart.GetComponent<LoveHeartController>();
    		    if (loveHeart != null)
    		    {
    		        loveHeart.autoRemove = false;
    		    }
            }
        }

		if(Input.GetKeyDown(keyToStartTutorial) || keyCode == keyToStartTutorial) {
            TutorialSystem.GetInstance().EnqueueTutorial<TutorialFeedSheep>(3);
		}

		if(Input.GetKeyDown(keyToGrowFruits) || keyCode == keyToGrowFruits) {
			var fruitTrees = UnityEngine.Object.FindObjectsOfType<FruitTree>();
            foreach(FruitTree fruitTree in fruitTrees) {
                // Sets a zero regrow timer on every FruitTree in the scene.
                fruitTree.regrowFruit = true;
                fruitTree.timeToGrowFruit = 0f;
            }
		}

        if(Input.GetKeyDown(keyToSpawnThunderCloud) || keyCode == keyToSpawnThunderCloud) {            
            // Creates the cloud at the origin with the largest size CloudSizeController allows.
            GlobalGameObjects.CloudMaster.CreateCloud(Vector3.zero, Cloud.CloudSizeController.MAX_SIZE);
		}

        if(Input.GetKeyDown(keyToSpawnEachConsumable) || keyCode == keyToSpawnEachConsumable) {
            var spawnManager = GlobalGameObjects.ConsumablesSpawnManager;
            // Spawns one item of each of the five consumable kinds at a random position.
            spawnManager.SpawnAtRandomPosition(ref spawnManager.grass, 1);
            spawnManager.SpawnAtRandomPosition(ref spawnManager.mushrooms, 1);
            spawnManager.SpawnAtRandomPosition(ref spawnManager.herbs, 1);
            spawnManager.SpawnAtRandomPosition(ref spawnManager.flowers,1);
            spawnManager.SpawnAtRandomPosition(ref spawnManager.clovers, 1);
        }

        if(Input.GetKeyDown(keyToAddLevel) || keyCode == keyToAddLevel) {
            // The bubbles are worth one more than the experience still needed, so the level
            // threshold is crossed. For example, with 40 left the bubbles carry 41.
            ExpBubbles.Spawn(GlobalGameObjects.PlayerStats.GetExperienceLeftForLevelUp() + 1, Vector3.up);
        }

		if(Input.GetKeyDown(keyToStartChallenge) || keyCode == keyToStartChallenge)
			GlobalGameObjects.ChallengeController.SkipWaitTime();

        // Unlocks items like the ultimate cheat does, without skipping the tutorial or changing
        // experience.
        if(Input.GetKeyDown(keyToUnlockAllItems) || keyCode == keyToUnlockAllItems) {
            var shopItems = ShopItemHolder.GetInstance().GetAllShopItems();
            for (int i = 0; i < shopItems.Length; i++)
            {
                if (shopItems[i].IsLocked())
                {
                    shopItems[i].Unlock(false);
                }
            }
        }


        //speed up game time
        if(Input.GetKeyDown(KeyCode.KeypadPlus))
        {
            //more time
            Time.timeScale = (Time.timeScale +0.1f) > 5 ? 5 : Time.timeScale +0.1f;
        }
        //slow down game time
        else if(Input.GetKeyDown(KeyCode.KeypadMinus))
        {
            //less time
            Time.timeScale = (Time.timeScale - 0.1f) < 0.1f ? 0.1f : Time.timeScale - 0.1f;
        }
        else if(Input.GetKeyDown(KeyCode.Keypad0))
        {
            //pause
            Time.timeScale = 0;
        }
        else if(Input.GetKeyDown(KeyCode.Keypad1))
        {
            //normal speed
            Time.timeScale = 1.0f;
        }
        else if(Input.GetKeyDown(KeyCode.Keypad2))
        {
            //2x
            Time.timeScale = 2.0f;
        }
        else if(Input.GetKeyDown(KeyCode.Keypad3))
        {
            //3x
            Time.timeScale = 3.0f;
        }
        else if(Input.GetKeyDown(KeyCode.KeypadDivide))
        {
            //15x
            Time.timeScale = 15.0f;
        }

        // Starts a new plan in StateHappyStarGain for each sheep the flock manager tracks.
        if(Input.GetKeyDown(keyToSpawnHappyStarsFromSheep) || keyCode == keyToSpawnHappyStarsFromSheep)
        {
            var sheep = GlobalGameObjects.FlockManager.mSheeps;
            foreach(var sheepItem in sheep)
            {
                sheepItem.GetComponent<PlanController>().StartNewPlanWithState(typeof(StateHappyStarGain));
            }
        }

        if(Input.GetKeyDown(keyToSpawnSheep) || keyCode == keyToSpawnSheep) {
            GlobalGameObjects.SheepSpawner.SpawnSheep(Vector3.zero);
        }

        // Reads the stored state from Config rather than mCheatsEnabled, flips it, and saves it.
        // EnableCheats on the global instance then notifies listeners.
        if(Input.GetKeyDown(keyToToggleCheats) || keyCode == keyToToggleCheats)
        {
            bool enabelCheats = !Config.CheatsEnabled();
            Config.EnableCheats(enabelCheats);
            GlobalGameObjects.Cheats.EnableCheats(enabelCheats);
        }

        // Debug.Break pauses the editor player.
        if(Input.GetKeyDown(keyToPauseGame) || keyCode == keyToPauseGame)
            Debug.Break();

        if(Input.GetKeyDown(keyToToggleTvLayout) || keyCode == keyToToggleTvLayout) {
            Config.UseTvLayout(!Config.IsTvLayout());
        }

        if(Input.GetKeyDown(keyToIncreasePasture) || keyCode == keyToIncreasePasture) {
            GlobalGameObjects.PastureLimitter.IncreasePasture(PastureLimitter.PastureSide.kSideRight);
        }

        if(Input.GetKeyDown(keyToKillSheep) || keyCode == keyToKillSheep) {
            //remove > 100 percent of health
            var sheep = GameObject.FindObjectsOfType<FlockSheep>();
            foreach(var sheepItem in sheep) {
                // Takes 100000 off each sheep's health, far beyond any full bar.
                sheepItem.health.value -= 100000;
            }
        }

        if(Input.GetKeyDown(keyToRemoveAllConsumables) || keyCode == keyToRemoveAllConsumables) {
            var consumables = GameObject.FindObjectsOfType<Consumable>();
            foreach(var consumable in consumables) {
                consumable.Remove();
            }
        }

        // Intersects the camera ray under the mouse with the ground plane y = 0. For example,
        // origin y = 10 and direction y = -0.5 give distance 20, and the result lands at y = 0.
        if(Input.GetKeyDown(keyToSpawnAPuddle) || keyCode == keyToSpawnAPuddle) {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            float distance = -ray.origin.y/ray.direction.y;
            Vector3 result = ray.origin +(distance * ray.direction);
            GlobalGameObjects.WorldGenerator.SpawnPuddle(result);
        }
        // Moves each pooled cloud in the pasture to x = -1000, then hands it to CloudMaster for
        // removal. The loop walks from the last entry to the first.
        if(Input.GetKeyDown(KeyCode.Tab)) {
            List<GameObject> cloudObjects = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kCloudCloud);
            for(int i = cloudObjects.Count-1; i >= 0; i--) {
                cloudObjects[i].transform.position = new Vector3(-1000.0f, cloudObjects[i].transform.position.y, cloudObjects[i].transform.position.z);
                GlobalGameObjects.CloudMaster.RemoveCloud(cloudObjects[i]);
            }
        }

        // Typed names do not trigger this action; only the physical key does.
        if (Input.GetKeyDown(keyToResetShop))
        {
            GlobalGameObjects.ShopHud.ResetItemSelection();
        }

        // Sets all seven needs to 100 on each sheep, then drops one need, chosen at random, to
        // -100.
        if (Input.GetKeyDown(keyToMakeNeedsAppear) || keyCode == keyToMakeNeedsAppear)
        {
            var sheep = GameObject.FindObjectsOfType<FlockSheep>();
            foreach (var sheepItem in sheep)
            {
                sheepItem.food.value = 100f;
                sheepItem.water.value = 100f;
                sheepItem.playValue.value = 100f;
                sheepItem.poison.value = 100f;
                sheepItem.heat.value = 100f;
                sheepItem.energy.value = 100f;
                sheepItem.love.value = 100f;
                // Random.Range with int bounds excludes the upper bound, so r is 0 to 6. Case 0
                // falls to the default branch.
                int r = UnityEngine.Random.Range(0, 7);
                switch (r)
                {
                    case 6:         //Hungry
                        sheepItem.food.value = -100f;
                        break;
                    case 5:         //Thirsty
                        sheepItem.water.value = -100f;
                        break;
                    case 4:         //Playful
                        sheepItem.playValue.value = -100f;
                        break;
                    case 3:         //Poisoned
                        sheepItem.poison.value = -100f;
                        break;
                    case 2:         //Cold
                        sheepItem.heat.value = -100f;
                        break;
                    case 1:         //Tired
                        sheepItem.energy.value = -100f;
                        break;
                    default:       //Lonely
                        sheepItem.love.value = -100f;
                        break;
                }
            }
        }
    }
	

    /// <summary>
    /// While three or more fingers touch the screen and any of them began this frame, the touch
    /// keyboard is opened if it is not already visible. The typed text is compared without case
    /// against every KeyCode name. On a match, the key is returned and the text is cleared, so the
    /// command fires once. Text that matches no name is kept, and the user can keep typing.
    /// </summary>
    private KeyCode UpdateCheats() 
	{
        KeyCode keyCode = KeyCode.F15; //Just a key code we don't need.
        if (Input.touchCount >= 3)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                if (Input.GetTouch(i).phase == TouchPhase.Began)
                {
                    if (UnityEngine.TouchScreenKeyboard.visible == false)
                    {
                        mKeyboard = TouchScreenKeyboard.Open(string.Empty);
                    }
                }
            }
        }

        if (mKeyboard != null && mKeyboard.active == true && string.IsNullOrEmpty(mKeyboard.text) == false)
        {
            string[] allKeys = System.Enum.GetNames(typeof(KeyCode));

            // The text check ends the scan once a match has cleared the text.
            for (int i = 0; i < allKeys.Length && !string.IsNullOrEmpty(mKeyboard.text); ++i)
            {
                if (allKeys[i].ToLower().Equals(mKeyboard.text.ToLower()))
                {
                    keyCode = (KeyCode)System.Enum.Parse(typeof(KeyCode), allKeys[i]);
                    mKeyboard.text = string.Empty;
                }
            }
        }
        return keyCode;
    }

    /// <summary>
    /// Sets the flag, then notifies any subscriber.
    /// </summary>
    public void EnableCheats(bool enable)
    {
        mCheatsEnabled = enable;

        if (cheatActivationStateChanged != null)
        {
            cheatActivationStateChanged();
        }
    }

    public bool CheatsEnabled()
    {
        return mCheatsEnabled;
    }
}
