using UnityEngine;
using DarkTonic.MasterAudio;

public class ExpBubbles : MonoBehaviour, ISavegameSerializeable
{

    // This is not a save game value becaust it's only important for the frame in Update()
    protected static Vector3 targetPosition;
    
    public static void Spawn(int amount, Vector3 position)
    {
        // All but the last bubble carry one experience each; the rest is merged into one big
        // bubble so at most MaxResourceInstancesAtOnce bubbles are spawned per call. Example: with
        // a limit of 20 and amount 50, 19 normal bubbles and one bubble worth 31.
        int spawnNormal = Mathf.Min(amount, Config.MaxResourceInstancesAtOnce-1);
        int spawnBig = amount - spawnNormal;
        
        for(int i = 0; i < spawnNormal; i++)
        {
            GameObject expBubbles = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kDefaultExpBubble);
            expBubbles.GetComponent<ExpBubbles>().Init(position);
        }
        if(spawnBig > 0)
        {
            GameObject expBubbles = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kDefaultExpBubble);
            expBubbles.GetComponent<ExpBubbles>().Init(position, spawnBig);
        }
    }

    [SaveGameValue] public Vector3 startingPosition { get; set; }
    [SaveGameValue] public float timer { get; set; }
    [SaveGameValue] public float duration { get; set; }
    [SaveGameValue] public float amplitude { get; set; }
    [SaveGameValue] public float waves { get; set; }
    [SaveGameValue] public float offset { get; set; }
    [SaveGameValue] public int expValue { get; set; }


    #region init

    /// <summary>
    /// Randomizes amplitude, wave count, phase and duration so bubbles spawned at the same spot
    /// take different paths. Resets timer to 0 because pooled instances are reused.
    /// </summary>
    public void Init(Vector3 position, int exp = 1)
    {
        timer = 0f;
        amplitude = Random.Range(0.5f, 0.75f);
        waves = Random.Range(2f, 3f);
        offset = Random.Range(0f, Mathf.PI);
        duration = Random.Range(1f, 1.5f);
        expValue = exp;
        startingPosition = position;
        transform.position = position;
    }

    #endregion
    
    #region routines

    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update()
    {
        // If game is paused we stop here to avoid particles running out of the game
        if (Time.timeScale <= 0f) return;

        // Lerp position between point A and B
        Vector3 uiPos = GlobalGameObjects.UICamera.WorldToScreenPoint(GlobalGameObjects.ExperienceDisplay.GetBubblePosition());
        
        // Converts the display bubble's UI screen position into a world point 13 units in front of
        // the main camera, so the target follows the display when it moves.
        targetPosition = Camera.main.ScreenToWorldPoint(uiPos + new Vector3(0f, 0f, 13f));
        timer += Time.deltaTime / duration;

        // Calculate angle towards bubble board and use orthogonal for sinus on wiggle effect
        float angle = Mathf.Atan2((targetPosition.y - transform.position.y), targetPosition.x - transform.position.x) - Mathf.PI / 2;
        // Wiggle offset perpendicular to the flight direction; it fades linearly to zero as timer
        // reaches 1, so the bubble lands exactly on the target.
        float dist = Mathf.Sin(offset + timer * Mathf.PI * waves) * (amplitude * (1 - timer));
        Vector3 offsetPos = new Vector3(Mathf.Cos(angle) * dist,Mathf.Sin(angle) * dist, 0);
        
        // Calculate positions
        transform.position  = Vector3.Lerp(startingPosition, targetPosition, timer);
        // Position is rebuilt each frame from the start point rather than accumulated, so a change
        // in target only bends the remaining path.
        transform.position += offsetPos;

        // Check arrival
        if (timer >= 1f)
        {
            // Destroy object and play sound
            ObjectPool.GetInstance().PoolObject(gameObject, ObjectPool.ObjectType.kDefaultExpBubble);
            // Experience is added after the bubble is returned to the pool, so when the last
            // bubble arrives the pool count CheckLevelUp reads is already zero and a pending
            // level-up can resolve.
            MasterAudio.PlaySound3DAtVector3AndForget("ExpBubbleDestroy", Vector3.zero);
            GlobalGameObjects.PlayerStats.Experience += expValue;
        }
    }

    #endregion
    
    #region interface

    public void OnLoad()
    {

    }

    #endregion
}
