/// <summary>
/// Three callbacks for a menu background object: created, activated and deactivated.
/// </summary>
public interface IMenuBackgroundObject
{
	void CreatedBackgroundObject();

	void ActivateBackgroundObject();

	void DeactivateBackgroundObject();
}
