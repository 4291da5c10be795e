/*
 * Runs the opening flow. Start registers this object as a delegate of MoreGamesManager and
 * ExpansionFileManager, shows the "DefaultModule" screen when that module exists, and otherwise
 * goes straight to the play step. Play either starts Loading directly when forceSkipExpansionFile
 * is set, or asks the expansion manager to check, which later calls OnExpansionFileAvailable.
 * Loading fades the overlay around two logo screens and then loads "LoadingScene". Once Loading
 * has begun, any click or touch seen in Update skips straight to that scene.
 */
using UnityEngine;
using System;
using System.Collections;
using galrerel;
using miberen;

public class MoreGames : MonoBehaviour, ExpansionFileManager.Delegate, MoreGamesManager.Delegate
{
	[SerializeField]
	Renderer mOverlay;

	[SerializeField]
	SpriteRenderer mLogoTalriTia;

	[SerializeField]
	SpriteRenderer mLogoUnity;

	public bool forceSkipExpansionFile;

	bool mMoreGamesFinished;

	float mTargetAlpha = 1;

	float mCurrentAlpha = 1;

	/// <summary>
	/// Being static, the flag keeps its value across scene loads, so plugin startup and the sleep
	/// setting run once per process.
	/// </summary>
	static bool initialized = false;

	void Awake()
	{
		if(initialized)
		{
			return;
		}
		initialized = true;

		PluginRegistry.Startup();
		PluginRegistry.DumpRegistry();

		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	void Start()
	{
		MoreGamesManager.Instance.AddDelegate(this);
		MoreGamesManager.Instance.Init();

		ExpansionFileManager.Instance.AddDelegate(this);
		ExpansionFileManager.Instance.Init();

		var m = MoreGamesManager.Instance.GetModule("DefaultModule");
		if(m != null)
		{
			MoreGamesManager.Instance.DisplayMoreGames("DefaultModule");
		}
		else
		{
			OnPlayButtonClicked("DefaultModule");
		}

	}

	void Update()
	{
		if(mMoreGamesFinished)
		{
			if(Input.GetMouseButtonDown(0) || Input.touchCount > 0)
			{
				StopAllCoroutines();
				Application.LoadLevel("LoadingScene");
				return;
			}
		}

		// The alpha moves toward its target at one unit per second of scaled time and stops within
		// 0.005 of it, so a fade from 1 to 0 takes about one second; the last step can pass the
		// target by up to one frame's delta.
		if(Mathf.Abs(mTargetAlpha - mCurrentAlpha) > 0.005f)
		{
			if(mTargetAlpha == 0)
			{
				mCurrentAlpha -= Time.deltaTime;
				mOverlay.material.color = new Vector4(mOverlay.material.color.r, mOverlay.material.color.g, mOverlay.material.color.b, mCurrentAlpha);
			}
			else
			{
				mCurrentAlpha += Time.deltaTime;
				mOverlay.material.color = new Vector4(mOverlay.material.color.r, mOverlay.material.color.g, mOverlay.material.color.b, mCurrentAlpha);
			}
		}
	}

	public void OnPlayButtonClicked(string moduleIdentifier)
	{
		if(forceSkipExpansionFile)
		{
			StartCoroutine(Loading());
		}
		else
		{
			ExpansionFileManager.Instance.CheckForExpansionFiles();
		}
	}

	public void OnExpansionFileAvailable(string moduleIdentifier)
	{
		StartCoroutine(Loading());
	}

	IEnumerator Loading()
	{
		mMoreGamesFinished = true;

		yield return new WaitForSeconds(0.5f);

		FadeOut(0.75f);
		yield return new WaitForSeconds(1.75f);

		FadeIn(0.75f);
		yield return new WaitForSeconds(1.5f);

		Hide(mLogoTalriTia);
		Show(mLogoUnity);

		FadeOut(0.75f);
		yield return new WaitForSeconds(1.75f);

		FadeIn(0.75f);
		yield return new WaitForSeconds(1f);

		Application.LoadLevel("LoadingScene");
	}

	void FadeIn(float duration)
	{
		mCurrentAlpha = 0;
		mTargetAlpha = 1;
	}

	void FadeOut(float duration)
	{
		mCurrentAlpha = 1;
		mTargetAlpha = 0;
	}

	void Show(SpriteRenderer target)
	{
		target.color = new Vector4(target.color.r, target.color.g, target.color.b, 1);
	}

	void Hide(SpriteRenderer target)
	{
		target.color = new Vector4(target.color.r, target.color.g, target.color.b, 0);
	}
}
