/*
 * Keeps the game's running statistics as a fixed list of tokens, each pairing an identifier with a
 * localization key and a string value. Awake builds the list with its defaults; numeric updates
 * parse the stored string, combine it with the new number and keep the larger result, while name
 * updates overwrite directly. The save system reads the live list through savedStatistics and
 * restores it by copying values into the existing tokens, so Awake has to run before a load.
 */
using UnityEngine;
using System.Collections.Generic;

public class StatisticsManager : MonoBehaviour, ISavegameSerializeable {

  public enum StatisticsTokenIdentifier
  {
    GameDays,
    Experience,
    SolvedQuests,
    SolvedBonusQuests,
    OldestSheep,
    OldestSheepAge,
    OldestLivingSheep,
    OldestLivingSheepAge,
    SheepDeaths,
    DeathLightning,
    DeathHunger,
    DeathThirst,
    DeathFrozen,
    DeathPoison,
    LongestChainLightning,
    CollectedStars,
    CollectedWool,
    CollectedPetals,
    CollectedWood,
    CollectedGems
  }

  /// <summary>
  /// Values are strings so a token can hold either a number or a sheep name; the numeric setter
  /// needs the stored value to parse as a float.
  /// </summary>
  public class StatisticsToken
  {

    public StatisticsToken(StatisticsTokenIdentifier _identifier, string _text, string _value = "")
    {
      identifier = _identifier;
      text = _text;
      value = _value;
    }

    public StatisticsTokenIdentifier identifier
    {
      get;
      private set;
    }

    public string text
    {
      get;
      private set;
    }
    
    public string value
    {
      get;
      private set;
    }

    public void SetValue(float newValue)
    {
      // Never lowers a value: a stored 5 with newValue 3 stays 5.
      value = Mathf.Max(float.Parse(value), newValue).ToString();
    }

    public void SetValue(string newValue)
    {
      // Overwrites unconditionally, with no parsing or comparison.
      value = newValue;
    }
  }

  private List<StatisticsToken> mStatistics;

  [SaveGameValue]
  public List<StatisticsToken> savedStatistics
  {
    get{return mStatistics;}
    set
    {
      // Only identifiers created in Awake are restored; unknown entries are skipped, and tokens
      // absent from the saved list keep their defaults.
      for(int i = 0; i < value.Count; i++)
      {
        StatisticsToken token = GetStatisticsTokenByIdentifier(value[i].identifier);
        if(token != null)
          token.SetValue(value[i].value);
      }
    }
  }

  private void Awake()
  {
    mStatistics = new List<StatisticsToken>();
    mStatistics.Add(new StatisticsToken(StatisticsTokenIdentifier.GameDays, "T_STATISTICS_DAYS_PLAYED", "0"));
    mStatistics.Add(new StatisticsToken(StatisticsTokenIdentifier.Experience, "T_STATISTICS_EXPERIENCE", "0"));
    mStatistics.Add(new StatisticsToken(StatisticsTokenIdentifier.SolvedQuests, "T_STATISTICS_SOLVED_QUESTS", "0"));
    mStatistics.Add(new StatisticsToken(StatisticsTokenIdentifier.SolvedBonusQuests, "T_STATISTICS_SOLVED_BONUS_QUESTS", "0"));

    mStatistics.Add(new StatisticsToken(StatisticsTokenIdentifier.CollectedStars, "T_STATISTICS_COLLECTED_HAPPY_STARS", "0"));
    mStatistics.Add(new StatisticsToken(StatisticsTokenIdentifier.CollectedWool, "T_STATISTICS_COLLECTED_BALLS_OF_WOOL", "0"));
    mStatistics.Add(new StatisticsToken(StatisticsTokenIdentifier.CollectedPetals, "T_STATISTICS_COLLECTED_FLOWER_PETALS", "0"));
    mStatistics.Add(new StatisticsToken(StatisticsTokenIdentifier.CollectedWood, "T_STATISTICS_COLLECTED_WOOD", "0"));
    mStatistics.Add(new StatisticsToken(StatisticsTokenIdentifier.CollectedGems, "T_STATISTICS_COLLECTED_GEMS", "0"));

    mStatistics.Add(new StatisticsToken(StatisticsTokenIdentifier.LongestChainLightning, "T_STATISTICS_LONGEST_CHAIN_LIGHTNING", "0"));
    // Name tokens start empty, and their ages sit in separate tokens that have no display text.
    mStatistics.Add(new StatisticsToken(StatisticsTokenIdentifier.OldestSheep, "T_STATISTICS_OLDEST_SHEEP", string.Empty));
    mStatistics.Add(new StatisticsToken(StatisticsTokenIdentifier.OldestSheepAge, string.Empty, "0"));
    mStatistics.Add(new StatisticsToken(StatisticsTokenIdentifier.OldestLivingSheep, "T_STATISTICS_OLDEST_LIVING_SHEEP", string.Empty));
    mStatistics.Add(new StatisticsToken(StatisticsTokenIdentifier.OldestLivingSheepAge, string.Empty, "0"));
    mStatistics.Add(new StatisticsToken(StatisticsTokenIdentifier.SheepDeaths, "T_STATISTICS_SHEEP_DEATHS", "0"));

    mStatistics.Add(new StatisticsToken(StatisticsTokenIdentifier.DeathLightning, "T_STATISTICS_DEATH_BY_LIGHTNING", "0"));
    mStatistics.Add(new StatisticsToken(StatisticsTokenIdentifier.DeathHunger, "T_STATISTICS_STARVED_TO_DEATH", "0"));
    mStatistics.Add(new StatisticsToken(StatisticsTokenIdentifier.DeathThirst, "T_STATISTICS_DIED_OF_THIRST", "0"));
    mStatistics.Add(new StatisticsToken(StatisticsTokenIdentifier.DeathFrozen, "T_STATISTICS_FROZEN_TO_DEATH", "0"));
    mStatistics.Add(new StatisticsToken(StatisticsTokenIdentifier.DeathPoison, "T_STATISTICS_DEATH_BY_POISON", "0"));
  }

  /// <summary>
  /// Linear search over the list; returns null for an identifier that Awake did not add.
  /// </summary>
  private StatisticsToken GetStatisticsTokenByIdentifier(StatisticsTokenIdentifier identifier)
  {
    for(int i = 0; i < mStatistics.Count; i ++)
      if(mStatistics[i].identifier.Equals(identifier))
        return mStatistics[i];
    return null;
  }

  public void UpdateStatisticsToken(StatisticsTokenIdentifier identifier, float increase, bool relative = true)
  {
    StatisticsToken token = GetStatisticsTokenByIdentifier(identifier);
    // Relative mode adds to the current value: 3 plus 2 stores 5. Because SetValue keeps the
    // maximum, a negative increase leaves the value unchanged.
    if(relative)
    {
      token.SetValue(float.Parse(token.value) + increase);
    }
    else if(float.Parse(token.value) < increase)
    {
      // Absolute mode only ever raises the value, giving a high-water mark.
      token.SetValue(increase);
    }
  }

  public void UpdateStatisticsToken(StatisticsTokenIdentifier identifier, string name)
  {
    StatisticsToken token = GetStatisticsTokenByIdentifier(identifier);
    token.SetValue(name);
  }

  public string GetStatisticsTokenValue(StatisticsTokenIdentifier identifier)
  {
    StatisticsToken token = GetStatisticsTokenByIdentifier(identifier);
    return token.value;
  }

  public void UpdateCollectedResources(Resource resourceType, int amount)
  {
    // Resources other than these five types are not counted.
    switch(resourceType)
    {
      case Resource.Gem:
        // Routed through the global StatisticsManager instance rather than this one.
        GlobalGameObjects.StatisticsManager.UpdateStatisticsToken(StatisticsTokenIdentifier.CollectedGems, (float)amount);
        break;
      case Resource.HappyStars:
        GlobalGameObjects.StatisticsManager.UpdateStatisticsToken(StatisticsTokenIdentifier.CollectedStars, (float)amount);
        break;
      case Resource.Petal:
        GlobalGameObjects.StatisticsManager.UpdateStatisticsToken(StatisticsTokenIdentifier.CollectedPetals, (float)amount);
        break;
      case Resource.Wood:
        GlobalGameObjects.StatisticsManager.UpdateStatisticsToken(StatisticsTokenIdentifier.CollectedWood, (float)amount);
        break;
      case Resource.Wool:
        GlobalGameObjects.StatisticsManager.UpdateStatisticsToken(StatisticsTokenIdentifier.CollectedWool, (float)amount);
        break;
    }
  }

  public void UpdateExperience(int level, int experience)
  {
    // Turns a level and in-level experience into a cumulative total by adding (i + 4) * i + 15 for
    // each level below the current one: level 3 with 10 points gives 10 + 20 + 27 = 57.
    int exp = experience;
    
    for(int i = 1; i < level; i ++)
      exp += ((i + 4) * i + 15);
    
    // Stored in absolute mode, so the statistic keeps the highest total seen.
    UpdateStatisticsToken(StatisticsTokenIdentifier.Experience, (float)exp, false);
  }

  public void UpdateSheepAge(string name, float lifeTime)
  {
    // A negative lifeTime is compared by magnitude: -12 counts as age 12 and replaces
    // OldestSheepAge and the name only if larger than the stored age.
    if(lifeTime < 0)
    {
      StatisticsToken token = GetStatisticsTokenByIdentifier(StatisticsTokenIdentifier.OldestSheepAge);
      if(float.Parse(token.value) < -lifeTime)
      {
        token.SetValue(-lifeTime);
        UpdateStatisticsToken(StatisticsTokenIdentifier.OldestSheep, name);
      }
    }
    else
    {
      StatisticsToken token = GetStatisticsTokenByIdentifier(StatisticsTokenIdentifier.OldestLivingSheepAge);
      // Uses the string overload, so the living sheep's age and name are overwritten even when
      // smaller than the stored age.
      token.SetValue(lifeTime.ToString());
      UpdateStatisticsToken(StatisticsTokenIdentifier.OldestLivingSheep, name);
    }
  }

  /// <summary>
  /// Empty; restoration happens in the savedStatistics setter.
  /// </summary>
  public void OnLoad()
  {
  }
}
