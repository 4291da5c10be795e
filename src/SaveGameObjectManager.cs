/// <summary>
/// Manager save component: category kManagerObject, identified by its GameObject name, always
/// saved.
/// </summary>
public class SaveGameObjectManager : SaveGameObject
{
    public override SaveGameObject.SaveType GetObjectType()
    {
        return SaveGameObject.SaveType.kManagerObject;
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
