/*
 * Save component for pooled objects. Its identifier joins the pool type and variation, and whether
 * it is saved follows the inspector save flag. SetInitialized turns the initialized flag on, and
 * nothing here turns it off. A static lookup finds a pooled object by its unique id.
 */
using System;
using System.Linq;
using UnityEngine;

public abstract class SaveGameObjectPool : SaveGameObject
{
    public ObjectPool.ObjectType type;
    public int variation;
    public bool save;

    private bool mIsInitialized = false;
    public bool isInitialized { get { return mIsInitialized; } }

    public override SaveGameObject.SaveType GetObjectType()
    {
        return SaveGameObject.SaveType.kPoolObject;
    }

    public override String GetObjectIdentifier()
    {
        // Variation 2, for example, formats as the type's enum name followed by ";2".
        return String.Format("{0};{1}", type, variation);
    }

    public override bool SafeObject()
    {
        return save;
    }

    public void SetInitialized()
    {
        mIsInitialized = true;
    }

    /// <summary>
    /// Searches active pool objects that have an assigned id and returns the first match, or null.
    /// Negative ids are filtered out, so -1 always yields null.
    /// </summary>
    public static GameObject GetGameObjectByUniqueId(long id)
    {
        GameObject result = null;

        SaveGameObjectPool[] targetPool = FindObjectsOfType<SaveGameObjectPool>().Where(x => x.hasUniqueId).ToArray();
        for (int i = 0; i < targetPool.Length && result == null; i++)
        {
            if (targetPool[i].uniqueId == id)
            {
                result = targetPool[i].gameObject;
            }
        }

        return result;
    }
};
