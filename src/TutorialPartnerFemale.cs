/*
 * Sets the female gender and the flowers-02 text before base.OnStart reads them.
 */
using UnityEngine;
using galrerel;

public class TutorialPartnerFemale : TutorialPartner
{
    protected override bool OnStart()
    {
        mGender = FlockSheep.SheepGender.Female;
        mText = "T_TUTORIAL_FLOWERS_02";
        return base.OnStart();
    }
}
