/*
 * Spawns a tombstone where a sheep died and animates it into view. Two flag arrays, sized in Start
 * from the object pool's variation counts, record which regular and special tombstone variations
 * are already placed. CreateTombstoneForSheep picks a free variation, logs the cause of death to
 * analytics and statistics, and initialises the Tombstone at ground height. It then starts
 * ShowTombstone, which grows the tombstone and its shadow from zero. Start must run before
 * CreateTombstoneForSheep or SetVariationUsed, because both index the arrays it creates.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The tombstone manager is responsible for spawning tombstones when sheep die.
/// </summary>
public class TombstoneManager : MonoBehaviour
{
    public const int GEM_COST_FOR_REVIVE = 25;

    [HideInInspector]
    public Sprite[] deathIcons;
    /// <summary>
    /// Only the length of this array is used here, to pick a random icon index in the range 0 to
    /// Length minus 1.
    /// </summary>
    public Sprite[] sheepIcons;
    /// <summary>
    /// Each index is a pool variation index, and true means a tombstone of that variation is
    /// currently placed.
    /// </summary>
    bool[] specialTombstoneVariationInUse;
    bool[] tombstoneVariationInUse;

    void Start()
    {
        // Until this runs both arrays are null, so any earlier call that indexes them throws.
        specialTombstoneVariationInUse = new bool[ObjectPool.GetInstance().GetVariationCount(ObjectPool.ObjectType.kPropTombstoneSpecial)];
        tombstoneVariationInUse = new bool[ObjectPool.GetInstance().GetVariationCount(ObjectPool.ObjectType.kPropTombstone)];
    }

    /// <summary>
    /// Lets other code set a variation's flag, for example to free it again; the variation must be
    /// a valid index into the chosen array.
    /// </summary>
    public void SetVariationUsed(int variation, bool used, bool special)
    {
        if (special)
            specialTombstoneVariationInUse[variation] = used;
        else
            tombstoneVariationInUse[variation] = used;
    }

    /// <summary>
    /// Creates the tombstone for sheep.
    /// </summary>
    /// <param name="sheep">Sheep.</param>
    public void CreateTombstoneForSheep(FlockSheep sheep)
    {
        GameObject tombstone = null;
        int specialVariant = GetAvailableSpecialVariant();
        int variant = GetAvailableVariant();
        // This is a 50/50 coin flip that the next checks may override. With specialVariant 2 and
        // variant -1, special is forced. With specialVariant -1, the regular path is taken even if
        // variant is also -1.
        bool isSpecial = (Random.Range(0, 2) == 0);
        if (specialVariant != -1 && variant == -1)
            isSpecial = true;
        else if (specialVariant == -1)
            isSpecial = false;
        if (isSpecial)
        {
            tombstone = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kPropTombstoneSpecial, specialVariant, false, true, new Vector3(100.0f, 100.0f, 100.0f));
            specialTombstoneVariationInUse[specialVariant] = true;
        }
        else if (variant != -1)
        {
            tombstone = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kPropTombstone, variant, false, true, new Vector3(100.0f, 100.0f, 100.0f));
            // Marking the flag makes GetAvailableVariant skip this variation until
            // SetVariationUsed clears it.
            tombstoneVariationInUse[variant] = true;
        }
        else
        {
            // This is reached only when no regular variation is free and special was not chosen.
            // It requests variation 0 with a different third argument, and it sets no flag.
            tombstone = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kPropTombstone, 0, true, true, new Vector3(100.0f, 100.0f, 100.0f));
        }

        SheepColor woolColorType = sheep.GetComponent<BaseAnimationController>().GetWoolColorType();
        AnimatedSprite.HatType headWearType = AnimatedSprite.HatType.kNone;
        HatSpriteProvider.Hat hatType = HatSpriteProvider.Hat.kHatNone;

        // Babies never get a hat. The head-wear type is read only when a hat sprite is present;
        // otherwise it stays kNone.
        if (!sheep.IsBaby())
            hatType = sheep.GetComponent<SheepAnimationController>().GetHatSprite();

        if (hatType != HatSpriteProvider.Hat.kHatNone)
            headWearType = sheep.GetComponent<SheepAnimationController>().GetHatType();

        Tombstone.CauseOfDeath causeOfDeath = sheep.GetCauseOfDeath();

        // Each listed cause logs one analytics event and adds 1 to both its own counter and
        // SheepDeaths. Any other cause only writes a debug message, and the tombstone is still
        // placed.
        switch (causeOfDeath)
        {
            case Tombstone.CauseOfDeath.kDehydration:
            GoogleAnalyticsHandler.LogEvent("SHEEP_DEATH_CAUSE", "dehydration");
            GlobalGameObjects.StatisticsManager.UpdateStatisticsToken(StatisticsManager.StatisticsTokenIdentifier.DeathThirst, 1.0f, true);
            GlobalGameObjects.StatisticsManager.UpdateStatisticsToken(StatisticsManager.StatisticsTokenIdentifier.SheepDeaths, 1.0f, true);
            break;
            case Tombstone.CauseOfDeath.kHypothermia:
            GoogleAnalyticsHandler.LogEvent("SHEEP_DEATH_CAUSE", "hypothermia");
            GlobalGameObjects.StatisticsManager.UpdateStatisticsToken(StatisticsManager.StatisticsTokenIdentifier.DeathFrozen, 1.0f, true);
            GlobalGameObjects.StatisticsManager.UpdateStatisticsToken(StatisticsManager.StatisticsTokenIdentifier.SheepDeaths, 1.0f, true);
            break;
            case Tombstone.CauseOfDeath.kLightning:
            GoogleAnalyticsHandler.LogEvent("SHEEP_DEATH_CAUSE", "lightning");
            GlobalGameObjects.StatisticsManager.UpdateStatisticsToken(StatisticsManager.StatisticsTokenIdentifier.DeathLightning, 1.0f, true);
            GlobalGameObjects.StatisticsManager.UpdateStatisticsToken(StatisticsManager.StatisticsTokenIdentifier.SheepDeaths, 1.0f, true);
            break;
            case Tombstone.CauseOfDeath.kPoisoning:
            GoogleAnalyticsHandler.LogEvent("SHEEP_DEATH_CAUSE", "poisoning");
            GlobalGameObjects.StatisticsManager.UpdateStatisticsToken(StatisticsManager.StatisticsTokenIdentifier.DeathPoison, 1.0f, true);
            GlobalGameObjects.StatisticsManager.UpdateStatisticsToken(StatisticsManager.StatisticsTokenIdentifier.SheepDeaths, 1.0f, true);
            break;
            case Tombstone.CauseOfDeath.kStarvation:
            GoogleAnalyticsHandler.LogEvent("SHEEP_DEATH_CAUSE", "starvation");
            GlobalGameObjects.StatisticsManager.UpdateStatisticsToken(StatisticsManager.StatisticsTokenIdentifier.DeathHunger, 1.0f, true);
            GlobalGameObjects.StatisticsManager.UpdateStatisticsToken(StatisticsManager.StatisticsTokenIdentifier.SheepDeaths, 1.0f, true);
            break;
            default:
            Debug.Log("invalid cause of death");
            break;
        }

        Tombstone placedTombstone = tombstone.GetComponent<Tombstone>();

        var tombstonePosition = sheep.transform.position;
        // The z nudge happens first, so the ground height is sampled at the adjusted z.
        tombstonePosition.z += 0.01f;
        tombstonePosition.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(tombstonePosition.x, tombstonePosition.z);
        
        placedTombstone.Init((int) causeOfDeath, sheep.Name, Random.Range(0, sheepIcons.Length), (isSpecial ? specialVariant : variant), isSpecial, 
                                       (int) sheep.GetWoolSize(), hatType, headWearType, woolColorType, sheep.gender, sheep.statisticsLifeTime, tombstonePosition);
        placedTombstone.isFirstStart = true;

        // This keeps the tombstone invisible until ShowTombstone scales it up.
        tombstone.transform.localScale = Vector3.zero;
        
        // These are this manager's own child sprite renderers, not the tombstone's; ShowTombstone
        // enables them again on its first step, which runs as soon as it is started below.
        var children = GetComponentsInChildren<SpriteRenderer>(true).ToArray();

        for (int i = 0; i < children.Length; i++) {
            children[i].enabled = false;
        }
        StartCoroutine(ShowTombstone(tombstone));
    }

    /// <summary>
    /// The tombstone stays at zero scale for 1.25 seconds, then grows linearly to full size over
    /// 0.25 seconds, with its shadow growing alongside. Highlighting stays off during the
    /// animation. For example, at timer 1.375 the value is 0.5, so scale and shadow are both half
    /// size.
    /// </summary>
    IEnumerator ShowTombstone(GameObject tombstone)
    {
        float target = 1.0f;
        float timer = 0.0f;
        float delay = 1.25f;
        float duration = 0.25f;

        var renderers = GetComponentsInChildren<SpriteRenderer>(true).ToArray();

        tombstone.transform.localScale = Vector3.zero;

        PlaceableObject placeableObject = tombstone.GetComponent<PlaceableObject>();
        placeableObject.SetObjectHighlighting(false);
        ShadowMeshGenerator tombstoneShadow = tombstone.GetComponent<ShadowMeshGenerator>();
        Vector2 shadowSize = tombstoneShadow.GetDefaultSize();
        tombstoneShadow.shadowSize = Vector2.zero;
        tombstoneShadow.SetDirty();

        for (int i = 0; i < renderers.Length; i++) {
            renderers[i].enabled = true;
        }

        // The loop runs until the timer reaches delay plus duration, 1.5 seconds. Each pass waits
        // for the end of the frame before adding deltaTime.
        while (timer - delay < duration) {
            yield return new WaitForEndOfFrame();
            timer += Time.deltaTime;
            if (timer < delay) {
                tombstone.transform.localScale = Vector3.zero;
            } else {
                float value = (timer - delay) / duration;
                tombstone.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one * target, value);
                tombstoneShadow.shadowSize = shadowSize * value;
                tombstoneShadow.SetDirty();
            }
        }

        // On the last frame the value can pass 1 and the shadow size is not clamped, so the exact
        // final sizes are set here.
        tombstone.transform.localScale = Vector3.one * target;
        tombstoneShadow.shadowSize = shadowSize;
        tombstoneShadow.SetDirty();
        // Highlighting is restored only after the tombstone has reached full size.
        placeableObject.SetObjectHighlighting(true);
    }

    /// <summary>
    /// Collects every free index and returns one chosen uniformly at random, or -1 when all are in
    /// use or the array is empty. For example, flags of true, false, false return 1 or 2.
    /// </summary>
    private int GetAvailableVariant()
    {
        List<int> availableVariants = new List<int>();
        for (int i = 0; i < tombstoneVariationInUse.Length; i++)
        {
            if (!tombstoneVariationInUse[i])
                availableVariants.Add(i);
        }

        if (availableVariants.Count > 0)
            return availableVariants[Random.Range(0, availableVariants.Count)];

        return -1;
    }

    /// <summary>
    /// Works the same way as GetAvailableVariant, but on the special-variation flags.
    /// </summary>
    private int GetAvailableSpecialVariant()
    {
        List<int> availableVariants = new List<int>();
        for (int i = 0; i < specialTombstoneVariationInUse.Length; i++)
        {
            if (!specialTombstoneVariationInUse[i])
                availableVariants.Add(i);
        }

        if (availableVariants.Count > 0)
            return availableVariants[Random.Range(0, availableVariants.Count)];

        return -1;
    }
}
