/*
 * Balloon whose popup plays a tutorial board animation from its saved description and animation
 * names, and which spawns experience bubbles at its position when popped successfully with a
 * positive mXp.
 */
using UnityEngine;
using galrerel;

/// <summary>
/// Balloon that shows a tutorial board animation and grants experience when popped.
/// </summary>
public class TutorialBalloon : BalloonModule
{
    [SaveGameValue]
    public string mDescription{ get; set; }

    [SaveGameValue]
    public string mAnimation { get; set; }

    [SaveGameValue]
    public int mXp { get; set; }

    public void InitData(string identifier, string description, string animation, int xp) {
        mIdentifier = identifier;
        mDescription = description;
        mAnimation = animation;
        mXp = xp;
    }

    protected override void ShowPopup(Vector3 screenPosition) {
        TutorialSystem.GetInstance().GetTutorialDisplay().ShowBoardAnimation(mDescription,mAnimation,null);
    }

    public override void DestroyBallon(bool success)
    {
        base.DestroyBallon(success);
        // The base destroy logic runs first; bubbles follow only after a successful pop, and a
        // zero or negative mXp grants nothing.
        if (success && mXp > 0) {
            ExpBubbles.Spawn(mXp, transform.position);
        }
    }

    protected override bool UpdatePositionOnDestroy() { return true; }
}
