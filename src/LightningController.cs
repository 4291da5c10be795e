/*
 * Counts the sheep hit by each lightning flash, keyed by flash id, and reports the growing chain
 * length to challenges and statistics on every hit. currentStrikes counts hits still in progress
 * and totalStrikes counts all hits of the chain. The entry is dropped once every hit has ended.
 */
using System.Collections.Generic;
using UnityEngine;

public class LightningController : MonoBehaviour
{
    public const float TIME_FLASHED = 0.75f;

    private class LightningCounter
    {
        public int currentStrikes;
        public int totalStrikes;
    }


    Dictionary<int, LightningCounter> mLightningCount = new Dictionary<int, LightningCounter>();

    public void InformSheepStrike(int flashId)
    {
        int currentStrikes = 1;
        int totalStrikes = 1;
        if( mLightningCount.ContainsKey(flashId))
        {
            currentStrikes = mLightningCount[flashId].currentStrikes + 1;
            totalStrikes = mLightningCount[flashId].totalStrikes + 1;
        }
        else
        {
            mLightningCount[flashId] = new LightningCounter();    
        }

        mLightningCount[flashId].currentStrikes = currentStrikes;
        mLightningCount[flashId].totalStrikes = totalStrikes;
        GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeChainLightning>(totalStrikes, false, ItemEnum.PlaceHolder, transform.position + new Vector3(0,1,0));
    
		GlobalGameObjects.StatisticsManager.UpdateStatisticsToken(StatisticsManager.StatisticsTokenIdentifier.LongestChainLightning, totalStrikes, false);
    }
    public void InformSheepStrikeEnd(int flashId)
    {
        LightningCounter counter = null;
        if(mLightningCount.TryGetValue(flashId, out counter))
        {
            counter.currentStrikes--;
            // For example, three hits with two of them ended leave current 1 and total 3, and a
            // fourth hit reports 4. After removal, a later strike with the same id starts again at
            // 1.
            if( counter.currentStrikes <= 0)
            {
                mLightningCount.Remove(flashId);
            }
        }
    }
}
