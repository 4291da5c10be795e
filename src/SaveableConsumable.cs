/// <summary>
/// Consumable whose type name is stored as a save-game value and whose load hook does nothing.
/// </summary>
public abstract class SaveableConsumable : Consumable, ISavegameSerializeable
{
	public string consumableTypeName;

	[SaveGameValue]
	public string ConsumableTypeName
	{
		get
		{
			return consumableTypeName;
		}
		set
		{
			consumableTypeName = value;
		}
	}

	public override void OnLoad()
	{
	}
}
