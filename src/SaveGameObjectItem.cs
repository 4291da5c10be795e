/// <summary>
/// Item save component: category kItemObject, identified by its GameObject name, always saved.
/// </summary>
public class SaveGameObjectItem : SaveGameObject
{
    public override SaveGameObject.SaveType GetObjectType()
    {
        return SaveGameObject.SaveType.kItemObject;
    }

    public override string GetObjectIdentifier()
    {
        return this.name;
    }

    public override bool SafeObject()
    {
        return true;
    }
};
