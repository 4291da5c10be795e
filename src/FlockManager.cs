/*
 * Keeps the list of sheep in the flock, plus a smaller set of action slots that limits how many
 * sheep act at once. Registering, unregistering or a death changes the list and then calls
 * SheepAmountUpdate, which fires OnSheepAmountChanged and refreshes shop items and challenges. It
 * also picks names for new sheep from name keys not used by live sheep or tombstones. It weights
 * the gender of newcomers toward the rarer one and chooses the popup shown when the flock is full.
 * Both lists are created in Start, so the other methods depend on Start having run.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("CloudsAndSheep/Sheep/AI/Flock/FlockManager")]
public class FlockManager : MonoBehaviour
{
    public delegate void SheepAmountChanged();
    /// <summary>
    /// Invoked from SheepAmountUpdate after any change to the sheep list or to maxSheep.
    /// </summary>
    public SheepAmountChanged OnSheepAmountChanged;

    private int _maxSheep = 10;

    /// <summary>
    /// Grows slower than the flock as round(n*6/(5+n)): 0 sheep give 0, 1 gives 1, 5 give 3, 10
    /// give 4, 20 give 5, approaching 6 for large flocks.
    /// </summary>
    public int maxFlockSlots {
        get{
            return Mathf.RoundToInt(mSheeps.Count * (6f/(5f + mSheeps.Count)));
        }
    }
    /// <summary>
    /// Setting it notifies listeners even when the value is unchanged.
    /// </summary>
    public int maxSheep {
		get{
			return _maxSheep;
		}
		set{
			_maxSheep = value;
            SheepAmountUpdate();
		}
	}
	
	public List<FlockSheep> mSheeps;
    protected List<FlockSheep> mSheepActionSlots;

    public bool IsNewSheepAllowed()
    {
        return (mSheeps.Count < maxSheep);
    }

    /// <summary>
    /// Gathers the names on both tombstone kinds and of living sheep, then picks at random among
    /// the gender's 50 keys not in that set. If all 50 are taken, any of the 50 may be repeated.
    /// </summary>
    public string GetUniqueSheepName(FlockSheep.SheepGender gender)
    {
        List<string> tombStoneNames = new List<string>(50);
        List<GameObject> tombStones = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropTombstone);
        List<GameObject> tombStonesAction = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropTombstoneSpecial);
        for (int i = 0; i < tombStones.Count; i++)
        {
            tombStoneNames.Add(tombStones[i].GetComponent<Tombstone>().sheepName);
        }
        for (int i = 0; i < tombStonesAction.Count; i++)
        {
            tombStoneNames.Add(tombStonesAction[i].GetComponent<Tombstone>().sheepName);
        }
        for (int i = 0; i < mSheeps.Count; i++)
        {
            tombStoneNames.Add(mSheeps[i].Name);
        }

        List<string> possibleSheepNames;

        if (gender == FlockSheep.SheepGender.Female)
        {
            // Built once on first use and cached in the field.
            if (this.possibleFemaleSheepNames == null)
            {
                this.possibleFemaleSheepNames = new List<string>(50);
                for (int i = 1; i <= 50; i++)
                {
                    // Replace strips "01" from the template, leaving the prefix, then appends a
                    // two-digit index, giving keys ending in 01 through 50.
                    this.possibleFemaleSheepNames.Add("T_NAME_FEMALE_01".Replace("01", string.Empty) + i.ToString("00"));
                }
            }
            possibleSheepNames = possibleFemaleSheepNames;
        }
        else
        {
            if (this.possibleMaleSheepNames == null)
            {
                this.possibleMaleSheepNames = new List<string>(50);
                for (int i = 1; i <= 50; i++)
                {
                    this.possibleMaleSheepNames.Add("T_NAME_MALE_01".Replace("01", string.Empty) + i.ToString("00"));
                }
            }
            possibleSheepNames = possibleMaleSheepNames;
        }

        List<string> availableSheepNames = new List<string>();
        for (int i = 0; i < possibleSheepNames.Count; i++)
        {
            availableSheepNames.Add(possibleSheepNames[i]);
        }

        for (int i = 0; i < tombStoneNames.Count; i++)
        {
            // Each key appears once in the copy, so one Remove per name suffices; names not in the
            // list are ignored.
            availableSheepNames.Remove(tombStoneNames[i]);
        }

        if (availableSheepNames.Count == 0)
        {
            // Falls back to the cached full list, which is only read from here on.
            availableSheepNames = possibleSheepNames;
        }

        string result = availableSheepNames[Random.Range(0, availableSheepNames.Count)];
        return result;
    }
    /// <summary>
    /// Three cases: a flock already over the max gets the "more" text with both numbers. Otherwise,
    /// if the pasture can grow and its signs are visible, the upgrade popup opens, on the right
    /// side when that side has a price. Otherwise the plain full-flock message is shown.
    /// </summary>
    public void ShowTooManySheepPopup()
    {
        if (mSheeps.Count > maxSheep)
        {
            GoogleAnalyticsHandler.LogView("TOO_MANY_SHEEP");
            PopupQueue.PopupOKTextParameters parameters = new PopupQueue.PopupOKTextParameters();
            parameters.Title = galrerel.Language.Get("T_POPUP_FLOCK_SIZE_MAX_TITLE");
            parameters.Text = galrerel.Language.GetStringWithParams(new string[] { "T_POPUP_FLOCK_SIZE_MAX_TEXT_MORE", "max", maxSheep.ToString(), "number", mSheeps.Count.ToString() });
            parameters.FlockSizeVisibility = PopupQueue.Visibility.kShow;
            PopupQueue.CreatePopup<PopupOKText>(parameters);
            return;
        }
        if (GlobalGameObjects.PastureLimitter.CanIncreasePasture() && GlobalGameObjects.PastureLimitter.signsVisible)
        {
            GlobalGameObjects.PastureLimitter.OpenPastureIncreasePopup(GlobalGameObjects.PastureLimitter.GetPriceForUpgrade(PastureLimitter.PastureSide.kSideRight) != null ? PastureLimitter.PastureSide.kSideRight : PastureLimitter.PastureSide.kSideLeft, null);
            return;
        }
        GoogleAnalyticsHandler.LogView("TOO_MANY_SHEEP");
        PopupQueue.PopupOKTextParameters parameters2 = new PopupQueue.PopupOKTextParameters();
        parameters2.Title = galrerel.Language.Get("T_POPUP_FLOCK_SIZE_MAX_TITLE");
        parameters2.Text = galrerel.Language.GetStringWithParams(new string[] { "T_POPUP_FLOCK_SIZE_MAX_TEXT", "number", maxSheep.ToString() });
        parameters2.FlockSizeVisibility = PopupQueue.Visibility.kShow;
        PopupQueue.CreatePopup<PopupOKText>(parameters2);
        return;
    }

    private List<string> possibleFemaleSheepNames;
    private List<string> possibleMaleSheepNames;

    /// <summary>
    /// The chance of a male equals the share of females. Example: 3 females and 1 male give a male
    /// chance of 0.75; an empty flock gives 0.5. A tie with Random.value goes to male.
    /// </summary>
    public FlockSheep.SheepGender DecideGender()
    {


        int numFemales = mSheeps.Where(x => x.gender == FlockSheep.SheepGender.Female).Count();
        int numMales = mSheeps.Where(x => x.gender == FlockSheep.SheepGender.Male).Count();

        float maleChance = 0.5f;
        if (numMales + numFemales > 0)
        {
            maleChance = (float)numFemales / (float)(numMales + numFemales);
        }

        if (maleChance >= Random.value)
        {
            return FlockSheep.SheepGender.Male;
        }
        else
        {
            return FlockSheep.SheepGender.Female;
        }
    }
	
	void Start () {
		mSheeps = new List<FlockSheep>();
        mSheepActionSlots = new List<FlockSheep>();

        // Resends the sheep count whenever achievements are reloaded.
        GlobalGameObjects.AchievementManager.OnAchievementsReloaded += UpdateSheepCounterAchievment;
	}
    /// <summary>
    /// A sheep already listed is ignored; otherwise listeners are notified and the count
    /// achievement is updated.
    /// </summary>
    public void RegisterSheep(FlockSheep sheep)
    {
        if (mSheeps.Contains(sheep))
        {
            return;
        }
        mSheeps.Add(sheep);
        SheepAmountUpdate();
        UpdateSheepCounterAchievment();
    }

    void UpdateSheepCounterAchievment()
    {

        GlobalGameObjects.AchievementManager.SetProgress("grp.com.hg.cloudsandsheep2.sheepcounter", mSheeps.Count);
        
    }
	
	/// <summary>
	/// Unlike RegisterSheep, this does not update the achievement progress.
	/// </summary>
	public void UnregisterSheep(FlockSheep sheep){
		if (mSheeps.Contains(sheep)){
			mSheeps.Remove(sheep);
            SheepAmountUpdate();
		}
	}
	
	/// <summary>
	/// After removing the sheep, it reports the new count to the tutorial system. The more-sheep
	/// tutorial is shown when the flock is empty and the shop tutorial is neither finished nor
	/// active. It is also shown when fewer than 2 sheep remain while the flower tutorial has
	/// started and neither partner tutorial is finished. A tombstone is then created for the sheep.
	/// </summary>
	public void SheepDied(FlockSheep sheep){
		if (!mSheeps.Contains(sheep)){
			return;
		}
		mSheeps.Remove(sheep);
        SheepAmountUpdate();

        TutorialSystem tutorialSystem = TutorialSystem.GetInstance();
        tutorialSystem.OnSheepDied(mSheeps.Count);
        bool showShopTutorial = tutorialSystem.IsTutorialFinished<TutorialShop>() || tutorialSystem.IsTutorialActive<TutorialShop>();
        bool showFriendTutorial = (tutorialSystem.IsTutorialFinished<TutorialFlower>() || tutorialSystem.IsTutorialActive<TutorialFlower>()) && !((tutorialSystem.IsTutorialFinished<TutorialPartnerFemale>() || tutorialSystem.IsTutorialFinished<TutorialPartnerMale>()));

        if ((!showShopTutorial && mSheeps.Count == 0) || (mSheeps.Count < 2 && showFriendTutorial))
        {
            GlobalGameObjects.ShopHud.ShowTutorial<TutorialMoreSheep>();
        }
        GlobalGameObjects.TombstoneManager.CreateTombstoneForSheep(sheep);
	}
	
    /// <summary>
    /// forceSlot bypasses the limit, but a sheep that already holds a slot still gets false.
    /// </summary>
    public bool RequestSlot(FlockSheep sheep, bool forceSlot)
    {
        if (forceSlot || mSheepActionSlots.Count < this.maxFlockSlots)
        {
            if (!mSheepActionSlots.Contains(sheep))
            {
                mSheepActionSlots.Add(sheep);
                return true;
            }
        }

        return false;
    }
    public void ReleaseSlot(FlockSheep sheep)
    {
        // Removing a sheep without a slot has no effect.
        mSheepActionSlots.Remove(sheep);
    }

    private void SheepAmountUpdate()
    {
        if (OnSheepAmountChanged != null)
        {
            OnSheepAmountChanged();
        }

        ShopItemHolder.GetInstance().RefreshAllItems();
        GlobalGameObjects.ChallengeController.OnFlockSizeChange();
    }
}
