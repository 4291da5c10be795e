/*
 * Base type for item unlock conditions, plus the factory that collects them for one item.
 * GetRequirements asks each listed subclass in a fixed order for its public static
 * GetRequirement(ItemEnum) through reflection. It keeps every non-null result with the item
 * identifier stamped on it. The base IsFulfilled returns false and the base GetUnlockMessage
 * returns an empty string.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

[System.Serializable]
public class Requirement
{
    public string RequirementType;
    protected ItemEnum mItemIdentifier = ItemEnum.PlaceHolder;

    public Requirement()
    {
        // Records the runtime subclass name, for example "TutorialRequirement", in a public
        // serializable field.
        RequirementType = this.GetType().Name;
    }

    public virtual bool IsFulfilled() { return false; }

    /// <summary>
    /// A subclass without a public static GetRequirement method, or one whose method returns null,
    /// adds nothing to the list.
    /// </summary>
    private static void AddRequirement<T>(List<Requirement> list, ItemEnum itemIdentifier) where T : Requirement
    {
        BindingFlags flags = BindingFlags.Static | BindingFlags.Public;

        MethodInfo method = typeof(T).GetMethod("GetRequirement", flags);
        if (method != null)
        {
            Requirement requirement = method.Invoke(null, new object[] { itemIdentifier }) as Requirement;
            if (requirement != null)
            {
                requirement.mItemIdentifier = itemIdentifier;
                list.Add(requirement);
            }
        }
    }

    public static Requirement[] GetRequirements(ItemEnum itemIdentifier)
    {
        List<Requirement> requirements = new List<Requirement>();

        AddRequirement<TutorialRequirement>(requirements, itemIdentifier);
        AddRequirement<LevelRequirement>(requirements, itemIdentifier);
        AddRequirement<EnvironmentRequirement>(requirements, itemIdentifier);
        AddRequirement<PastureSizeRightRequirement>(requirements, itemIdentifier);

        return requirements.ToArray();
    }

    public virtual string GetUnlockMessage() { return string.Empty; }
}
