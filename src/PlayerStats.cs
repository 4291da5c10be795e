/*
 * Holds the player's level, experience and play time, turns surplus experience into level ups, and
 * reports changes to the experience display, the statistics manager and the leaderboard. Every
 * write to Experience runs CheckLevelUp. That check is held off while experience bubbles are still
 * out of the pool. Otherwise it loops over as many levels as the experience pays for and queues
 * one level-up message through a coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerStats : MonoBehaviour, ISavegameSerializeable
{
    public int MaxLevel;
    
    private int _level;
    private int _experience;

    private IEnumerator mLevelUpAction;
    
    #region properties
    [SaveGameValue] public int Level
    {
        get
        {
            // Clamps lazily, so a loaded or unset value of 0 reads as 1.
            if (_level > MaxLevel || _level < 1)
            {
                _level = Mathf.Clamp(_level, 1, MaxLevel);
            }
            return _level;
        }
        set
        {
            _level = Mathf.Clamp(value, 1, MaxLevel);
        }
    }

    [SaveGameValue] public int Experience
    {
        get { return _experience; }
        set
        {
            // Stored before CheckLevelUp runs, because the level check reads it back through the
            // property.
            _experience = value;
            bool leveledUp = CheckLevelUp();
            GlobalGameObjects.ExperienceDisplay.OnExperienceChanged(leveledUp);
            GlobalGameObjects.StatisticsManager.UpdateExperience(_level, _experience);
        }
    }

    [SaveGameValue] public float TimePlayed { get; set; }

    #endregion
    
    private bool CheckLevelUp()
    {
        if (ObjectPool.GetInstance().GetObjectCount(ObjectPool.ObjectType.kDefaultExpBubble) > 0)
        {
            return false; //wait until all exp bubbles are collected
        }
            
        bool leveledUp = false;

        List<IIconSupplier> unlockedNow = new List<IIconSupplier>();

        // Several levels can pass in one call: at level 1 with 50 experience, 50 covers 20 for
        // level 2, then 30 covers 27 for level 3, leaving 3.
        while (Level < MaxLevel && Experience >= GetExperienceRequiredForLevelUp())
        {
            int reqExp = GetExperienceRequiredForLevelUp();

            Level++;
            leveledUp = true;

            // remove the required Exp for leveling up but keep the left experience
            Experience -= reqExp; 
            
            // The subtraction above goes through the Experience setter. CheckLevelUp, the display
            // and the statistics manager therefore run again for the new level before these unlock
            // checks.
            unlockedNow.AddRange(GlobalGameObjects.ShopItemHolder.CheckUnlocks());
            unlockedNow.AddRange(GlobalGameObjects.EnvironmentsManager.CheckUnlocks());
        }

        // Only one message coroutine runs at a time; while one is pending, unlocks found here are
        // not passed to it.
        if (leveledUp && mLevelUpAction == null)
        {
            mLevelUpAction = TriggerLevelUp(unlockedNow);
            StartCoroutine(mLevelUpAction);
        }

		if(leveledUp) {
            GlobalGameObjects.LeaderboardManager.UpdateLeaderboard ();
		}

        return leveledUp;
    }

    private IEnumerator TriggerLevelUp(List<IIconSupplier> unlockedItems)
    {
        do
        {
            //wait with level message until all daily bonus and achievement etc messages are done
            yield return new WaitForEndOfFrame();
        } while (GlobalGameObjects.InputMaster.HasActiveInputs());

        List<GameObject> icons = null;
        // icons stays null when nothing was unlocked.
        if (unlockedItems.Count > 0)
        {
            icons = new List<GameObject>();
            for (int i = 0; i < unlockedItems.Count; ++i)
            {
                icons.Add(unlockedItems[i].SupplyIcon());
            }
        }

        MessageSystem.ShowMessage<LevelUpMessage>(icons);
        mLevelUpAction = null;
    }
    
    private int GetExperienceRequiredForLevelUp()
    {
        int level = Level;
        // Level 1 needs 20, level 2 needs 27 and level 10 needs 155.
        return (level + 4) * level + 15;
    }

    public int GetExperienceLeftForLevelUp()
    {
        return GetExperienceRequiredForLevelUp() - Experience;
    }

    public float GetLevelProgress()
    {
        // Resolves any pending level ups first, so the ratio uses the current level.
        CheckLevelUp();
        int neededExperience = GetExperienceRequiredForLevelUp();
        int currenctExperience = Experience;
        return Mathf.Clamp01((float)currenctExperience / (float)neededExperience);
    }

    void Update()
    {
        TimePlayed += RealTimesystem.RealDeltaTime;
    }
    
    #region Savegame

    public void OnLoad()
    {
        GlobalGameObjects.ExperienceDisplay.SetProgressBarValue(GetLevelProgress());
        GlobalGameObjects.ExperienceDisplay.UpdateLevelText();
    }

    #endregion
}
