/*
 * Sets the male gender and the flowers-03 text before the shared start logic reads them.
 */
using UnityEngine;

public class TutorialPartnerMale : TutorialPartner
{
    protected override bool OnStart()
    {
        mGender = FlockSheep.SheepGender.Male;
        mText = "T_TUTORIAL_FLOWERS_03";
        return base.OnStart();
    }
}
