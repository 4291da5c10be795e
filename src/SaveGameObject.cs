/*
 * Base component for objects the save system serializes. Each subclass reports a save category, an
 * identifier and whether it should be saved. A uniqueId of -1 means none is assigned, and any
 * value of 0 or more counts as an id.
 */
using System;
using UnityEngine;

public abstract class SaveGameObject : MonoBehaviour
{
    public enum SaveType
    {
        kPoolObject,
        kManagerObject,
        kItemObject,
        kOther
    }

    public long uniqueId = -1;

    public bool hasUniqueId { get { return uniqueId >= 0; } }

    public abstract SaveGameObject.SaveType GetObjectType();
    public abstract String GetObjectIdentifier();
    public abstract bool SafeObject();
}
