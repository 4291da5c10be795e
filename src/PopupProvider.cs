/*
 * Holds inspector-assigned sprite, sizes, materials and fonts that popup builders read through
 * GlobalGameObjects.PopupProvider, such as materialText, materialSpeechBubble and
 * materialChallengeDescription.
 */
using UnityEngine;

public class PopupProvider : MonoBehaviour
{
	public Sprite background;

	public float heightDialogue;

	public float widthDialogue;

	public float widthDialogueWithPicture;

	public Material materialText;

	public Material materialStretchbox;

	public Material materialSpeechBubble;

	public Material materialTutorialBoard;

	public Material materialChallengeTitle;

	public Material materialChallengeAmount;

	public CCFont fontChallengeAmount;

	public Material materialChallengeDescription;

	public Material materialChallengeReward;

	public CCFont fontChallengeReward;

	public Material materialShadow;

	public Material materialBackground;

	public Material buttonMaterial;

	public Material materialUpgradePasture;

	public CCFont fontUpgradePasture;

	public float borderRatio;
}
