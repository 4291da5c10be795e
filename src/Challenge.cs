using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class Challenge : MonoBehaviour
{
	// challenge type
	public enum ChallengeType {Challenge, GemQuest};
	
	// tutorial element
	public System.Type tutorialType;
	public TutorialElementChallenge tutorialElement;
	
	public static int PRIORITY_DEFAULT = 0;

	protected static ChallengeController mChallengeController;


	public static string VALUE_SEPERATING_SEQUENCE = "; ";
	
	public static int PRIORITY_SHEEP_NEEDS_CRITICAL = 5;
	public static int PRIORITY_SHEEP_NEEDS = 3;
	public static int PRIORITY_RESOURCE_HIGH = 2;
	public static int PRIORITY_RESOURCE_LOW = 1;
	public static int PRIORITY_LOW = -1;
	
	protected ItemEnum mItem = ItemEnum.PlaceHolder;
	
	public int rewardAmount{get;protected set;}
	
    public int targetAmount{get;protected set;}
	public int currentAmount;
	
	public float difficulty{get;protected set;}
	public int experience{get;protected set;}
	
	public Vector3 balloonPosition{get;protected set;}
	public int activeSeconds
	{
		get
		{
			// Seconds stored from earlier sessions plus the time since activeSince. The setter
			// changes only the stored part.
			return this._activeSeconds + System.Convert.ToInt32((System.DateTime.Now - this.activeSince).TotalSeconds);
		}
		set 
        { 
            this._activeSeconds = value; 
        }
	}
	private int _activeSeconds = 0;
	public DateTime activeSince = DateTime.MinValue;
	
	public virtual void OnFlockSizeChange(){}

	protected abstract int GetRewardAmount(float difficulty);
   
    public virtual bool OnProgress(int fulfilled, bool increment = true, ItemEnum item = ItemEnum.PlaceHolder)
    {
		// With the PlaceHolder item, progress of any item counts. Otherwise only the matching item
		// counts.
		if (mItem == ItemEnum.PlaceHolder || mItem == item)
		{
			if ( increment)
			{
           		this.currentAmount += fulfilled;
			}
			else
			{
				this.currentAmount = fulfilled;
			}
			return true;
		}
		return false;
    }

	protected virtual int GetAmountOfRepititions(float difficulty)
	{
		return (int)difficulty; 
	}
	
	/// <summary>
	/// Starts the challenge.
	/// </summary>
	public void StartChallenge()
	{
		if ( mChallengeController == null ) 
		{
			mChallengeController = GlobalGameObjects.ChallengeController;
		}
		// Difficulty is read first, because reward, target, experience and initial amount are all
		// derived from it.
		this.difficulty = Challenge.mChallengeController.GetDifficulty();
		this.rewardAmount = this.GetRewardAmount(this.difficulty);
		this.targetAmount = this.GetAmountOfRepititions(this.difficulty);
		this.experience = GetExperienceAmount(this.difficulty);
		// This runs after targetAmount is set, so an override can base the starting amount on the
		// target.
		this.currentAmount = GetInitialAmount();
		this.activeSince = DateTime.Now;
		
		// Initialize runs last, so every derived value is already available to it.
		this.Initialize();
	}
	
	/// <summary>
	/// Initializes this instance. Will be called only once after StartChallenge.
	/// </summary>
	protected virtual void Initialize()
	{	
	}
	
    /// <summary>
    /// Resets this instance.
    /// </summary>
    public virtual void Reset()
	{
		this.activeSeconds = 0;
		this.currentAmount = 0;
	}
	
	/// <summary>
	/// Gets the type of this instance.
	/// </summary>
	/// <returns>
	/// The type of this instance.
	/// </returns>
	public virtual System.Type GetTypeOfChallenge()
	{
		return this.GetType();
	}
	
	/// <summary>
	/// Determines whether this instance is available for selection.
	/// </summary>
	/// <returns>
	/// True if this instance is available, otherwise false.
	/// </returns>
	public virtual bool IsAvailable()
    {
        return true;
    }
	
	protected int GetPriorityToCreateResource(Resource resource, int tolerance = 3)
	{
		int amount = GlobalGameObjects.ResourceManager.ResourceAmounts[resource];
		int max = GlobalGameObjects.ResourceManager.ResourceMax[resource];
		
		// Example with tolerance 3 and max 50: amount 3 or less gives low-resource priority, 47 or
		// more gives PRIORITY_LOW, anything else gives the default.
		if (amount <= tolerance )
		{
			return PRIORITY_RESOURCE_LOW;
		}
		
		if (amount >= (max - tolerance) )
		{
			return PRIORITY_LOW;
		}
		
		return PRIORITY_DEFAULT;
	}

	protected int GetPriorityToSpendResource(Resource resource, int tolerance = 3)
	{
		int amount = GlobalGameObjects.ResourceManager.ResourceAmounts[resource];
		int max = GlobalGameObjects.ResourceManager.ResourceMax[resource];
		
		if (amount <= tolerance )
		{
			return PRIORITY_LOW;
		}
		
		if (amount >= (max - tolerance) )
		{
			return PRIORITY_RESOURCE_HIGH;
		}
		
		return PRIORITY_DEFAULT;
	}
	
	/// <summary>
	/// Average of the per-resource priorities, weighted by price. E.g. a price of 10 at priority 2
	/// and 30 at priority 0 gives 20/40 = 0.5, which rounds to 0.
	/// </summary>
	protected int GetPriorityToSpendResourceForItem(ItemEnum itemType)
	{
		float priority = 0;
		
		ShopItem item = ShopItemHolder.GetInstance().GetItem(itemType);
		if ( item != null )
		{
			int amounts = 0;
			List<ShopItem.CurrencyPrices> prices = item.itemPrice;
			for (int i = 0; i<prices.Count; i++)
			{
				amounts += prices[i].amount;
				priority += (GetPriorityToSpendResource(prices[i].resource) * prices[i].amount);
			}
			
			if ( amounts > 0)
			{
				priority /= amounts;
			}
		}
		
		return Mathf.RoundToInt(priority);
	}
	
	/// <summary>
	/// Gets the priority this instance. The higher, the top.
	/// </summary>
	/// <returns>
	/// The priority.
	/// </returns>
    public virtual int GetPriority()
    {
        return Challenge.PRIORITY_DEFAULT;
    }
	
	/// <summary>
    /// Gets the initial currentAmount to be known in the progress bar.
	/// Will be called after GetAmountOfReptitions.
    /// </summary>
    /// <returns>The initial currentAmount.</returns>
    protected virtual int GetInitialAmount()
    {
        return 0;
    }
	
	/// <summary>
	/// Use this method if you need to do stuff after the challenge was added to the list.
	/// </summary>
	public virtual void OnChallengeStarted()
	{
	}
	
	/// <summary>
	/// Gets the challenge icon of this instance.
	/// </summary>
	/// <returns>
	/// The challenge icon.
	/// </returns>
    public virtual ChallengeController.ChallengeIcon GetChallengeIcon()
    {
		if ( mChallengeController == null ) 
		{
			mChallengeController = GlobalGameObjects.ChallengeController;
		}
		
        foreach (ChallengeController.ChallengeIcon ci in mChallengeController.ChallengeIcons)
        {
            // Icons are matched by the short class name, so the TypeName of each icon must equal
            // the subclass name exactly.
            if (ci.TypeName.Equals(GetType().Name))
                return ci;
        }
        return null;    
    }
	
	/// <summary>
	/// Gets a description for the challenge.
	/// </summary>
	/// <returns>
	/// The challenge description.
	/// </returns>
    public virtual string GetChallengeDescription()
    {
        return String.Empty;
    }
	
	/// <summary>
	/// Saves this instance as save-string.
	/// </summary>
	/// <returns>
	/// The save-string.
	/// </returns>
	public virtual string SaveToString(Vector3 balloonPosition)
    {
		string tutorial = "null";
		if ( this.tutorialType != null )
		{
			tutorial = this.tutorialType.ToString();
		}
        string s = String.Empty;

        // The field order here must match the indices read in LoadFromSaveString.
        s += this.GetTypeOfChallenge().Name + Challenge.VALUE_SEPERATING_SEQUENCE;
        s += this.currentAmount + Challenge.VALUE_SEPERATING_SEQUENCE;
		s += this.difficulty + Challenge.VALUE_SEPERATING_SEQUENCE;
        s += this.targetAmount + Challenge.VALUE_SEPERATING_SEQUENCE;
        s += this.rewardAmount + Challenge.VALUE_SEPERATING_SEQUENCE;
        s += this.experience + Challenge.VALUE_SEPERATING_SEQUENCE;
		s += tutorial + Challenge.VALUE_SEPERATING_SEQUENCE;
		s += SaveGameValueSerializer.ToSaveGameValue(balloonPosition) + Challenge.VALUE_SEPERATING_SEQUENCE;
		s += this.mItem.ToString() + Challenge.VALUE_SEPERATING_SEQUENCE;
		s += this.activeSeconds;

        return s;
    }
	
	/// <summary>
	/// Creates the challenge from save string.
	/// </summary>
	/// <returns>
	/// The challenge.
	/// </returns>
	/// <param name='s'>
	/// S.
	/// </param>
    public static Challenge CreateChallengeFromSaveString(string s)
    {
		if ( mChallengeController == null ) 
		{
			mChallengeController = GlobalGameObjects.ChallengeController;
		}
        // Field 0 is the short class name, which Type.GetType resolves only for types without a
        // namespace in the calling assembly.
        string[] values = s.Split(new string[] {Challenge.VALUE_SEPERATING_SEQUENCE}, StringSplitOptions.RemoveEmptyEntries);

        Type type = Type.GetType(values[0]);

        Challenge c = mChallengeController.gameObject.AddComponent(type) as Challenge;
		// The subclass's own LoadFromSaveString is used, because the component was created as that
		// type.
		c.LoadFromSaveString(s);
        return c;
    }

	/// <summary>
	/// Loads the challenge from save string.
	/// </summary>
	/// <param name='s'>
	/// S.
	/// </param>
	protected virtual void LoadFromSaveString(string s)
	{
		string[] values = s.Split(new string[] {Challenge.VALUE_SEPERATING_SEQUENCE}, StringSplitOptions.RemoveEmptyEntries);
		
		this.currentAmount = int.Parse(values[1]);
		this.difficulty = float.Parse(values[2]);
		this.targetAmount = int.Parse(values[3]);
		this.rewardAmount = int.Parse(values[4]);
		this.experience = int.Parse(values[5]);
		this.tutorialType = System.Type.GetType(values[6]);
		if( values.Length>7)
		{
			this.balloonPosition = (Vector3)SaveGameValueSerializer.FromSaveGameValue(values[7],typeof(Vector3));
		}
		else
		{
			this.balloonPosition = Vector3.up*3;
		}
		if ( values.Length >8 )
		{
			this.mItem = (ItemEnum)System.Enum.Parse(typeof(ItemEnum), values[8]);
		}
		if ( values.Length >9 )
		{
			this.activeSeconds = int.Parse(values[9]);
		}
		// The session clock restarts on load, so the time spent while the game was closed is not
		// counted.
		this.activeSince = DateTime.Now;
	}
	
	/// <summary>
	/// Gets the progress in percentage.
	/// </summary>
	/// <returns>
	/// The progress in percentage.
	/// </returns>
	public virtual float GetProgress()
    {
        // A targetAmount of 0 gives Infinity or NaN from float division rather than an exception.
        return (float)currentAmount / (float)targetAmount;
    }
    
	/// <summary>
    /// Gets the currentAmount of experience a challenge grants if successfully solved.
    /// </summary>
    /// <returns>The experience amount.</returns>
    protected virtual int GetExperienceAmount(float difficulty)
    {
        // By default, experience is three times the reward, e.g. a reward of 5 gives 15.
        return 3 * GetRewardAmount(difficulty);
    }
	
	public override string ToString()
	{
		return this.GetType().ToString();
	}
	
	/// <summary>
	/// Should be called after challenge was solved.
	/// 
	/// Writes tutorial statistics.
	/// </summary>
	public virtual void Solved()
    {
		if (tutorialType != null)
		{
			// Tutorial challenges also close their tutorial, and are logged under a separate event
			// name.
			GoogleAnalyticsHandler.LogEvent("TUTORIAL_SOLVED", this.GetType().ToString(), activeSeconds);
			TutorialSystem.GetInstance().FinishTutorial(tutorialType,0,false,null);
		}
		else
		{
			GoogleAnalyticsHandler.LogEvent("CHALLENGE_SOLVED", this.GetType().ToString(), activeSeconds);
		}
		
		if ( GetChallengeType() == ChallengeType.GemQuest )
		{
			GlobalGameObjects.StatisticsManager.UpdateStatisticsToken(StatisticsManager.StatisticsTokenIdentifier.SolvedBonusQuests,1.0f, true);
		}
		else
		{
			GlobalGameObjects.StatisticsManager.UpdateStatisticsToken(StatisticsManager.StatisticsTokenIdentifier.SolvedQuests ,1.0f, true);
		}
	}
	
	public virtual ChallengeType GetChallengeType()
	{
		return Challenge.ChallengeType.Challenge;
	}
	
	public bool IsSolved()
	{
		return this.currentAmount >= this.targetAmount;
	}
}
