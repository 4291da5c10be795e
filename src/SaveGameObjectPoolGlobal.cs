/// <summary>
/// Pool object that is saved in the shared GlobalObjects file.
/// </summary>
public class SaveGameObjectPoolGlobal : SaveGameObjectPool
{

}
