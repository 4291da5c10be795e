/*
 * Tracks progress for a fixed list of achievements, stores it in the save game, and reconciles it
 * with the progress the SocialGamingManager singleton reports for one module identifier. Awake
 * builds the list and asks the service for current values. OnAchievementsReceived merges those
 * values: if the signed-in player matches the saved one, the higher of local and remote progress
 * wins; otherwise the remote values replace local ones. While a request is pending, AddProgress
 * and SetProgress ignore input. Progress sends that fail go into a resend list, and a coroutine
 * resends each entry after a countdown driven by RealTimesystem.RealDeltaTime.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using galrerel;
using miberen;

public class AchievementManager : MonoBehaviour, ISavegameSerializeable
{
	/// <summary>
	/// Holds one achievement's identifier, its current progress and the number of steps needed to
	/// complete it.
	/// </summary>
	public class Achievement
	{
		public Achievement(string _identifier, int _progress, int _steps)
		{
			identifier = _identifier;
			progress = _progress;
			steps = _steps;
		}
		
		public string identifier { get; private set; }
		public int progress { get; private set; }
		public int steps { get; private set; }
		
		/// <summary>
		/// Never lowers progress: with progress 40, SetProgress(30) keeps 40 and SetProgress(55)
		/// stores 55.
		/// </summary>
		public void SetProgress(int newProgress)
		{
			progress = Mathf.Max(progress, newProgress);
		}
		
		public bool IsDone()
		{
			// Also true when progress has gone past steps, since SetProgress in the manager stores
			// values above steps as they are.
			return progress >= steps;
		}
		
		/// <summary>
		/// Unlike SetProgress this can lower the value; OnAchievementsReceived uses it when the
		/// active player differs from the saved one.
		/// </summary>
		public void ForceProgress(int newProgress)
		{
			progress = newProgress;
		}
	}
	
	/// <summary>
	/// Pairs an achievement with the seconds left before UpdateResend sends it again; each entry
	/// starts at 60.
	/// </summary>
	private class ResendAchievement
	{
		public Achievement achievement;
		public float time;
		
		public ResendAchievement(Achievement _achievement)
		{
			achievement = _achievement;
			time = 60.0f;
		}
	}
	
	/// <summary>
	/// Raised at the end of OnAchievementsReceived, after the remote values have been merged.
	/// </summary>
	public delegate void AchievementsReloaded();
	public AchievementsReloaded OnAchievementsReloaded;
	/// <summary>
	/// Module key passed to every SocialGamingManager call in this class.
	/// </summary>
	private const string MODULE_IDENTIFIER = "DefaultModule";
	
	public bool logStatus;
	private List<Achievement> mAchievements;
	
	/// <summary>
	/// The setter merges rather than replaces. It applies only entries whose identifier already
	/// exists in mAchievements, and only through SetProgress, so loaded data can raise progress but
	/// never lower it. It depends on Awake having filled the list first.
	/// </summary>
	[SaveGameValue]
	public List<Achievement> savedAchievements
	{
		get { return mAchievements; }
		set 
		{ 
			for (int i = 0; i < value.Count; i++)
			{
				Achievement achievement = GetAchievementByIdentifier(value[i].identifier);
				if (achievement != null)
				{
					achievement.SetProgress(value[i].progress);
				}
			}
		}
	}
	
	/// <summary>
	/// The player whose progress is held locally; OnAchievementsReceived compares it with the
	/// active player to decide whether local progress may be kept.
	/// </summary>
	[SaveGameValue]
	public string savedPlayerIdentifier {
		get;
		set;
	}
	
	private List<ResendAchievement> mResendList = new List<ResendAchievement>();
	private IEnumerator mResendAction;
	
	/// <summary>
	/// Set when RequestAchievements goes out and cleared by the success or failure callback;
	/// progress changes are dropped while it is set.
	/// </summary>
	private bool mPendingInformationRequest;
	
	private void Awake()
	{
		mAchievements = new List<Achievement>();
		
		// The third argument is the step count needed to complete the achievement; all entries
		// start at 0 and get saved or remote progress merged in later.
		mAchievements.Add(new Achievement("grp.com.hg.cloudsandsheep2.skyscraper", 0, 100));
		mAchievements.Add(new Achievement("grp.com.hg.cloudsandsheep2.shearleader", 0, 100));
		mAchievements.Add(new Achievement("grp.com.hg.cloudsandsheep2.sheepcounter", 0, 10));
		mAchievements.Add(new Achievement("grp.com.hg.cloudsandsheep2.woolyjumper", 0, 100));
		mAchievements.Add(new Achievement("grp.com.hg.cloudsandsheep2.woolylooping", 0, 1));
		mAchievements.Add(new Achievement("grp.com.hg.cloudsandsheep2.idontgivealamb", 0, 10));
		mAchievements.Add(new Achievement("grp.com.hg.cloudsandsheep2.sheepimpact", 0, 100));
		mAchievements.Add(new Achievement("grp.com.hg.cloudsandsheep2.iloveewe", 0, 1));
		mAchievements.Add(new Achievement("grp.com.hg.cloudsandsheep2.sheephappens", 0, 1));
		mAchievements.Add(new Achievement("grp.com.hg.cloudsandsheep2.cloudburst", 0, 100));
		mAchievements.Add(new Achievement("grp.com.hg.cloudsandsheep2.rainmaker", 0, 3));
		mAchievements.Add(new Achievement("grp.com.hg.cloudsandsheep2.sheephitthefan", 0, 1));
		mAchievements.Add(new Achievement("grp.com.hg.cloudsandsheep2.lawnmower", 0, 100));
		mAchievements.Add(new Achievement("grp.com.hg.cloudsandsheep2.baadhatter", 0, 10));
		mAchievements.Add(new Achievement("grp.com.hg.cloudsandsheep2.paintingbynumbers", 0, 100));
		mAchievements.Add(new Achievement("grp.com.hg.cloudsandsheep2.captainblackbaa", 0, 1));
		mAchievements.Add(new Achievement("grp.com.hg.cloudsandsheep2.billythesheep", 0, 1));
		mAchievements.Add(new Achievement("grp.com.hg.cloudsandsheep2.sheepweek", 0, 7));
		mAchievements.Add(new Achievement("grp.com.hg.cloudsandsheep2.godofthunder", 0, 25));
		mAchievements.Add(new Achievement("grp.com.hg.cloudsandsheep2.artcollector", 0, 10));
		mAchievements.Add(new Achievement("grp.com.hg.cloudsandsheep2.notamomenttoosoon", 0, 1));	
		mAchievements.Add(new Achievement("grp.com.hg.cloudsandsheep2.thegoodshepherd", 0, 100));	
		
		RequestAchievementInformation();
	}
	
	/// <summary>
	/// Linear search for an exact identifier match; returns null for an unknown identifier.
	/// </summary>
	private Achievement GetAchievementByIdentifier(string identifier)
	{
		for (int i = 0; i < mAchievements.Count; i++)
		{
			if (mAchievements[i].identifier.Equals(identifier))
			{
				return mAchievements[i];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Does nothing while a request is already pending or when the service has no module for
	/// MODULE_IDENTIFIER. CancelInvoke drops any retry scheduled by OnFailedToReceiveAchievements,
	/// so only one request goes out.
	/// </summary>
	public void RequestAchievementInformation()
	{
		if (!mPendingInformationRequest && AbstractManager<SocialGamingManager, SocialGamingConnector, SocialGamingManager.Delegate>.Instance.GetModule(MODULE_IDENTIFIER) != null)
		{
			mPendingInformationRequest = true;
			CancelInvoke ("RequestAchievementInformation");
			AbstractManager<SocialGamingManager, SocialGamingConnector, SocialGamingManager.Delegate>.Instance.RequestAchievements(MODULE_IDENTIFIER);
		}
	}
	
	/// <summary>
	/// Example for the same saved player: remote 30 and local 50 sends 50 back to the service;
	/// remote 70 and local 50 raises local to 70. For a different player, the remote value is
	/// forced, even if it is lower.
	/// </summary>
	public void OnAchievementsReceived(List<SocialGamingManager.Achievement> achievementList)
	{
		SocialGamingManager.PlayerProfile activePlayer = AbstractManager<SocialGamingManager, SocialGamingConnector, SocialGamingManager.Delegate>.Instance.GetActivePlayer(null);
		// Stays empty when there is no active player, and that empty value is then compared with
		// and stored as savedPlayerIdentifier.
		string activePlayerIdentifier = string.Empty;
		if (activePlayer != null)
		{
			activePlayerIdentifier = activePlayer.PlayerIdentifier;
		}
		
		for (int i = 0; i < achievementList.Count; i++)
		{
			Achievement achievement = GetAchievementByIdentifier(achievementList[i].AchievementIdentifier);
			if (achievement != null)
			{
				// The service has just answered for this achievement, so any queued resend for it
				// is dropped.
				RemoveAchievementFromResendList(achievement);
				if (activePlayerIdentifier.Equals(savedPlayerIdentifier))
				{
					if (achievementList[i].Progress < achievement.progress)
					{
						SendAchievementProgress(achievement);
					}
					else
					{						
						achievement.SetProgress(achievementList[i].Progress);
					}
				}
				else
				{
					achievement.ForceProgress(achievementList[i].Progress);
				}
			}
		}
		
		// Stored only after the loop, so the comparison above uses the previous player and the
		// next merge uses this one.
		savedPlayerIdentifier = activePlayerIdentifier;
		
		mPendingInformationRequest = false;
		
		if (OnAchievementsReloaded != null)
		{
			OnAchievementsReloaded();
		}
	}
	
	public void OnFailedToReceiveAchievements()
	{
		mPendingInformationRequest = false;
		// Clearing the flag lets progress changes through again until the retry in 30 seconds.
		Invoke ("RequestAchievementInformation", 30.0f);
	}
	
	/// <summary>
	/// Goes through SetProgress, so the same guards apply: with progress 9 of 10, AddProgress(id)
	/// stores 10, and later calls are ignored because the achievement is done.
	/// </summary>
	public void AddProgress(string identifier, int steps = 1)
	{
		if (!mPendingInformationRequest)
		{
			Achievement achievement = GetAchievementByIdentifier(identifier);
			if (achievement != null)
			{
				SetProgress(identifier, achievement.progress + steps);
			}
		}
	}
	
	/// <summary>
	/// Ignored when a request is pending, when newProgress is not positive, when the identifier is
	/// unknown, when the achievement is done, or when the value is not above current progress.
	/// </summary>
	public void SetProgress(string identifier, int newProgress)
	{	
		if (!mPendingInformationRequest && newProgress > 0)
		{
			Achievement achievement = GetAchievementByIdentifier(identifier);
			if (achievement != null && !achievement.IsDone() && newProgress > achievement.progress)
			{	
				// A newer value is sent right after this, so an older queued resend is no longer
				// needed.
				RemoveAchievementFromResendList(achievement);
				achievement.SetProgress(newProgress);
				SendAchievementProgress(achievement);
				
				if (logStatus)
				{
					Debug.Log("Set Achievement Progress: " + identifier + " (" + achievement.progress + "/" + achievement.steps + ")");
				}
			}
		}
	}
	
	private void SendAchievementProgress(Achievement achievement)
	{
		AbstractManager<SocialGamingManager, SocialGamingConnector, SocialGamingManager.Delegate>.Instance.SetAchievementProgress(achievement.identifier, achievement.progress, achievement.steps, false, MODULE_IDENTIFIER);
	}
	
	public void OnAchievementUnlocked(string identifier)
	{
	}
	
	public void OnAchievementSubmitted(string identifier)
	{
	}
	
	public void OnFailedToSubmitAchievement(string identifier)
	{
		AddAchievementToResendList(GetAchievementByIdentifier(identifier));
	}
	
	/// <summary>
	/// Keeps at most one entry per identifier and starts the coroutine only when none is running.
	/// </summary>
	private void AddAchievementToResendList(Achievement achievement)
	{
		if (GetAchievementIndexInResendList(achievement) < 0)
		{
			mResendList.Add(new ResendAchievement(achievement));
			if (mResendAction == null)
			{
				mResendAction = UpdateResend();
				StartCoroutine(mResendAction);
			}
		}
	}
	
	private void RemoveAchievementFromResendList(Achievement achievement)
	{
		int indexInList = GetAchievementIndexInResendList(achievement);
		if (indexInList >= 0)
		{
			mResendList.RemoveAt(indexInList);
		}
	}
	
	private int GetAchievementIndexInResendList(Achievement achievement)
	{
		for(int i = 0; i < mResendList.Count; i++)
		{
			if (mResendList[i].achievement.identifier == achievement.identifier)
			{
				return i;
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// Walks the list backwards so RemoveAt does not skip the next entry. When the list is empty,
	/// the loop ends and mResendAction is cleared, so the next AddAchievementToResendList starts a
	/// new coroutine.
	/// </summary>
	private IEnumerator UpdateResend()
	{
		while(mResendList.Count > 0)
		{
			for(int i = mResendList.Count - 1; i >= 0; i--)
			{
				mResendList[i].time -= RealTimesystem.RealDeltaTime;
				if(mResendList[i].time <= 0)
				{
					SendAchievementProgress(mResendList[i].achievement);
					mResendList.RemoveAt(i);
				}
			}
			
			yield return null;
		}
		
		mResendAction = null;
	}
	
	public void ShowAchievementPopup()
	{
		AbstractManager<SocialGamingManager, SocialGamingConnector, SocialGamingManager.Delegate>.Instance.ShowAchievements(MODULE_IDENTIFIER);
	}

	/// <summary>
	/// Requests remote values again after a save is loaded, so the merge uses the loaded
	/// savedPlayerIdentifier and progress.
	/// </summary>
	public void OnLoad ()
	{
		RequestAchievementInformation ();
	}
}
