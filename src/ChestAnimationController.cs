/*
 * Drives a chest's Animator in step with the shop: opening or closing the shop plays the opening
 * or closing clip, and an unlocked shop item plays the new-item clip while the shop is hidden.
 * Every clip belongs to one coarse state, and PlayAnimation, through which every clip in this
 * class is played, moves mAnimationState to the state of the clip it plays and enforces per-clip
 * cooldowns. Two endless coroutines wait 20 to 40 seconds, resync the state from the Animator's
 * current layer-0 state, then play a blink or a random idle clip for that state. While the state
 * is open, a delayed coroutine plays the start-playing clip after five seconds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using Random = UnityEngine.Random;
/// <summary>
/// The clip-name constants are passed to Animator.Play and matched with IsName, so each must equal
/// a state name on layer 0 of the Animator on this object.
/// </summary>
public class ChestAnimationController : MonoBehaviour {

    //*** constants ***//
    public const String CHEST_CLOSING = "chest_closing";
    public const String CHEST_OPENING = "chest_opening";
    public const String CHEST_CLOSED_BLINKING = "chest_closed_blinking";
    public const String CHEST_CLOSED_DEFAULT = "chest_closed_default";
    public const String CHEST_CLOSED_IDLE_01 = "chest_closed_idle_01";
    public const String CHEST_GET_NEW_ITEM = "chest_get_new_item";
    public const String CHEST_NEW_ITEM_BLINKING = "chest_new_item_blinking";
    public const String CHEST_NEW_ITEM_DEFAULT = "chest_new_item_default";
    public const String CHEST_NEW_ITEM_IDLE_01 = "chest_new_item_idle_01";
    public const String CHEST_OPEN_BLINKING = "chest_open_blinking";
    public const String CHEST_OPEN_DEFAULT = "chest_open_default";
    public const String CHEST_OPEN_SCROLLING = "chest_open_scrolling";
    public const String CHEST_OPEN_START_PLAYING = "chest_open_start_playing";
    public const String CHEST_PLAYING_BLINKING = "chest_playing_blinking";
    public const String CHEST_PLAYING_DEFAULT = "chest_playing_default";
    public const String CHEST_PLAYING_IDLE_01 = "chest_playing_idle_01";
    public const String CHEST_PLAYING_IDLE_02 = "chest_playing_idle_02";

    //*** fields ***//
    private Animator mChestAnimator;
    /// <summary>
    /// Starts as kClosed and changes only when UpdateAnimationState reads the Animator or
    /// PlayAnimation sets it, so between those calls it may not match the clip actually running.
    /// </summary>
    private ChestAnimationStates mAnimationState = ChestAnimationStates.kClosed;
    private ShopHud mShopHud;
    /// <summary>
    /// Minimum seconds between two plays of a clip, keyed by clip name; clips without an entry have
    /// no cooldown.
    /// </summary>
    private Dictionary<String, float> mAnimationCooldowns;
    /// <summary>
    /// Time.time of the last successful PlayAnimation call per clip name, read by the cooldown
    /// check.
    /// </summary>
    private Dictionary<String, float> mAnimationLastPlayed;
    /// <summary>
    /// Blink clip per state; states without an entry (opening, closing) never blink.
    /// </summary>
    private Dictionary<ChestAnimationStates, String> mBlinkAnimationForState;
    /// <summary>
    /// Idle clips per state; Idle picks one at random, and states without an entry (opening,
    /// closing, open) never idle.
    /// </summary>
    private Dictionary<ChestAnimationStates, List<String>> mIdleAnimationForState;
    /// <summary>
    /// Every clip constant appears in exactly one list, so a clip name identifies its state.
    /// </summary>
    private Dictionary<ChestAnimationStates, List<String>> mAnimationsForAnimationStates;

    //*** lifecycle methods ***//
    void OnDestroy () {
        // Detaches from the shop HUD event so it no longer calls into this destroyed component.
        mShopHud.shopOpenStateChangedCallback -= this.OnShopOpenStateChanged;
    }


    void Start () {
	    mChestAnimator = GetComponent<Animator>();
        mShopHud = GlobalGameObjects.ShopHud;

        mShopHud.shopOpenStateChangedCallback += this.OnShopOpenStateChanged;

        // The lookup tables must exist before UpdateAnimationState, PlayAnimation or the
        // coroutines read them, so they are built first; UpdateAnimationState then seeds the state
        // from whatever clip the Animator starts in.
        InitCooldowns();
        InitBlinking();
        InitIdle();
        InitChestAnimationStates();
        UpdateAnimationState();

        // play 'get new item' animation when unlocking event happen
        foreach(ShopItem shopItem in GlobalGameObjects.ShopItemHolder.GetAllShopItems()) {
            shopItem.OnItemUnlocked += OnItemsUnlocked;
        }

        // Blink and Idle run independently with their own random waits, so both may fire close
        // together.
        StartCoroutine(Blink());
        StartCoroutine(Idle());
	}

    //*** callbacks ***//
    void OnItemsUnlocked () {
        // Only plays while the shop is hidden, so an unlock while the shop is shown does not
        // interrupt the chest's current clip.
        if(!GlobalGameObjects.ShopHud.shopVisible) {
            PlayAnimation(CHEST_GET_NEW_ITEM);
        }
    }

    //*** methods ***//
    void UpdateAnimationState () {
        // Checks layer 0's current state against every clip of every state; the last match wins,
        // and if no clip matches, mAnimationState keeps its previous value.
        foreach(KeyValuePair<ChestAnimationStates, List<String>> keyValuePair in mAnimationsForAnimationStates) {
            foreach(String s in keyValuePair.Value) {
                if(mChestAnimator.GetCurrentAnimatorStateInfo(0).IsName(s)) {
                    mAnimationState = keyValuePair.Key;
                }
            }
        }
    }

    void InitChestAnimationStates () {
        mAnimationsForAnimationStates = new Dictionary<ChestAnimationStates, List<String>>();

        List<String> list = new List<String>();
        list.Add(CHEST_CLOSING);
        mAnimationsForAnimationStates.Add(ChestAnimationStates.kClosing, list);

        list = new List<String>();
        list.Add(CHEST_OPENING);
        mAnimationsForAnimationStates.Add(ChestAnimationStates.kOpening, list);

        list = new List<String>();
        list.Add(CHEST_CLOSED_BLINKING);
        list.Add(CHEST_CLOSED_DEFAULT);
        list.Add(CHEST_CLOSED_IDLE_01);
        mAnimationsForAnimationStates.Add(ChestAnimationStates.kClosed, list);

        list = new List<String>();
        list.Add(CHEST_GET_NEW_ITEM);
        list.Add(CHEST_NEW_ITEM_BLINKING);
        list.Add(CHEST_NEW_ITEM_DEFAULT);
        list.Add(CHEST_NEW_ITEM_IDLE_01);
        mAnimationsForAnimationStates.Add(ChestAnimationStates.kNewItem, list);

        list = new List<String>();
        list.Add(CHEST_OPEN_BLINKING);
        list.Add(CHEST_OPEN_DEFAULT);
        list.Add(CHEST_OPEN_SCROLLING);
        list.Add(CHEST_OPEN_START_PLAYING);
        mAnimationsForAnimationStates.Add(ChestAnimationStates.kOpen, list);

        list = new List<String>();
        list.Add(CHEST_PLAYING_BLINKING);
        list.Add(CHEST_PLAYING_DEFAULT);
        list.Add(CHEST_PLAYING_IDLE_01);
        list.Add(CHEST_PLAYING_IDLE_02);
        mAnimationsForAnimationStates.Add(ChestAnimationStates.kPlaying, list);
    }

    void InitBlinking () {
        mBlinkAnimationForState = new Dictionary<ChestAnimationStates, string>();

        mBlinkAnimationForState.Add(ChestAnimationStates.kNewItem, CHEST_NEW_ITEM_BLINKING);
        mBlinkAnimationForState.Add(ChestAnimationStates.kOpen, CHEST_OPEN_BLINKING);
        mBlinkAnimationForState.Add(ChestAnimationStates.kClosed, CHEST_CLOSED_BLINKING);
        mBlinkAnimationForState.Add(ChestAnimationStates.kPlaying, CHEST_PLAYING_BLINKING);
    }

    void InitIdle () {
        // two entries in list = two playing idle animations the chest can play
        // that's why the randomization is only between 0 and 1
        mIdleAnimationForState = new Dictionary<ChestAnimationStates, List<string>>();

        List<string> list = new List<string>();
        list.Add(CHEST_NEW_ITEM_IDLE_01);
        mIdleAnimationForState.Add(ChestAnimationStates.kNewItem, list);

        list = new List<string>();
        list.Add(CHEST_CLOSED_IDLE_01);
        mIdleAnimationForState.Add(ChestAnimationStates.kClosed, list);

        list = new List<string>();
        list.Add(CHEST_PLAYING_IDLE_01);
        list.Add(CHEST_PLAYING_IDLE_02);
        mIdleAnimationForState.Add(ChestAnimationStates.kPlaying, list);
    }

    void InitCooldowns () {
        mAnimationLastPlayed = new Dictionary<string, float>();
        mAnimationCooldowns = new Dictionary<string, float>();

        // Only the scrolling clip has a cooldown: after it plays, further requests within 10
        // seconds are dropped.
        mAnimationCooldowns.Add(CHEST_OPEN_SCROLLING, 10.0f);
    }

    // just a wrapper to check animation cooldowns if any
    public void PlayAnimation (String s) {
        // The cooldown applies only once a clip has been played and has a cooldown entry. Example:
        // scrolling played at Time.time 100; a request at 105 gives 5 < 10 and returns without
        // playing or updating the timestamp, while a request at 111 plays.
        if(mAnimationLastPlayed.ContainsKey(s) && mAnimationCooldowns.ContainsKey(s)) {
            if(Now() - mAnimationLastPlayed[s] < mAnimationCooldowns[s]) {
                return;
            }
        }

        mChestAnimator.Play(s);

        // If the clip belongs to the current state the state is left alone; otherwise the state
        // becomes the one owning the clip, e.g. CHEST_CLOSING played in kOpen switches to
        // kClosing. A name found in no list leaves the state unchanged.
        if(!mAnimationsForAnimationStates[mAnimationState].Contains(s)) {
            // this animation is not in the current animation state
            // so find the animation state that belongs to this animation
            foreach(KeyValuePair<ChestAnimationStates, List<String>> keyValuePair in mAnimationsForAnimationStates) {
                foreach(String animationName in keyValuePair.Value) {
                    if(animationName == s) {
                        mAnimationState = keyValuePair.Key;
                    }
                }
            }
        }

        // Recorded only after playing, so a blocked request never extends the cooldown.
        if(mAnimationLastPlayed.ContainsKey(s)) {
            mAnimationLastPlayed[s] = Now();
        } else {
            mAnimationLastPlayed.Add(s, Now());
        }

        // Starting and stopping by name lets the stop halt every pending start-playing timer once
        // the chest leaves the open state; each call made while open starts another timer.
        if(mAnimationState == ChestAnimationStates.kOpen) {
            StartCoroutine("PlayPlayingAnimation");
        } else {
            StopCoroutine("PlayPlayingAnimation");
        }
    }

    // starts after 5 seconds automatically after the chest is opened 
    // or reset after any animation 
    // wait 5 seconds ...
    IEnumerator PlayPlayingAnimation () {
        // Plays only if the chest is still in kOpen after the five seconds; any PlayAnimation call
        // that moves the state elsewhere stops this wait first.
        yield return new WaitForSeconds(5.0f);

        if(mAnimationState == ChestAnimationStates.kOpen) {
            PlayAnimation(CHEST_OPEN_START_PLAYING);
        }

        StopCoroutine("PlayPlayingAnimation");
    }

    void OnShopOpenStateChanged () {
        // Opening is the default; the closing clip is chosen when the shop has become hidden, so
        // the clip follows shopVisible at callback time.
        String s = CHEST_OPENING;

        if(!mShopHud.shopVisible) {
            s = CHEST_CLOSING;
        }

        PlayAnimation(s);
    }

    // randomly issue one blink animation for the current animation state
    IEnumerator Blink () {
        while(true) {
            // Random.Range with float bounds includes both ends, so blinks come every 20 to 40
            // seconds; the state is resynced from the Animator just before choosing the clip.
            yield return new WaitForSeconds(Random.Range(20.0f, 40.0f));
            UpdateAnimationState();

            if(mBlinkAnimationForState.ContainsKey(mAnimationState)) {
                PlayAnimation(mBlinkAnimationForState[mAnimationState]);
            }
        }
    }

    // randomly issue one idle animation for the current animation state
    IEnumerator Idle () {
        while(true) {
            yield return new WaitForSeconds(Random.Range(20.0f, 40.0f));
            UpdateAnimationState();

            if(mIdleAnimationForState.ContainsKey(mAnimationState)) {
                // Random.Range with int bounds excludes the maximum, so the index always stays
                // within the list whatever its length.
                PlayAnimation(mIdleAnimationForState[mAnimationState][Random.Range(0, mIdleAnimationForState[mAnimationState].Count)]);
            }
        }
    }

    //*** utils ***//
    float Now () {
        // Time.time is scaled game time in seconds, so cooldowns stretch or pause with
        // Time.timeScale.
        return Time.time;
    }

    //*** inner types ***//
    enum ChestAnimationStates {
        /// <summary>
        /// kOpening and kClosing hold a single transition clip each; the other states group
        /// default, blink and idle clips.
        /// </summary>
        kOpening,
        kClosing,
        kClosed,
        kNewItem,
        kOpen,
        kPlaying
    }
}
