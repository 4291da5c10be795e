/// <summary>
/// Other save component: category kOther, identified by its GameObject name, always saved.
/// </summary>
public class SaveGameObjectOther : SaveGameObject
{
    public override SaveGameObject.SaveType GetObjectType()
    {
        return SaveGameObject.SaveType.kOther;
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
