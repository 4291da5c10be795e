/// <summary>
/// Pool object that is saved in the current environment's SpecificObjects file.
/// </summary>
public class SaveGameObjectPoolSpecific : SaveGameObjectPool
{

}
