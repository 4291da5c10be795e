/*
 * A pooled thought bubble. Init fetches the animator and sets the inner sprite. Show and Hide fire
 * the Appear and Disappear triggers only when visibility actually changes, and LateUpdate
 * re-applies the flip to the root and the inner object every frame.
 */
using UnityEngine;

public class ThoughtBubble : MonoBehaviour, IPoolable
{

    public GameObject thoughtObject;    
    
    private Animator mAnimator;
    private bool mFlipped;
    private bool mVisible;

    public void Init(Sprite sprite)
    {
        // Init must run before Show, Hide or SetAlarm, which all use mAnimator.
        mAnimator = GetComponent<Animator>();
        SpriteRenderer renderer = thoughtObject.GetComponent<SpriteRenderer>();
        renderer.sprite = sprite;
    }

    public void SetPosition(Vector3 target)
    {
        transform.position = target;
    }

    public void SetFlip(bool flip)
    {
        mFlipped = flip; 
    }

    private void LateUpdate()
    {
        // root
        var scale = transform.localScale;
        // Taking the absolute value first means repeated frames keep the sign set by mFlipped
        // instead of toggling it.
        scale.x = Mathf.Abs(scale.x);
        scale.x = mFlipped ? -scale.x : scale.x;
        transform.localScale = scale;

        // thought object
        scale = thoughtObject.transform.localScale;
        scale.x = Mathf.Abs(scale.x);
        scale.x = mFlipped ? -scale.x : scale.x;
        thoughtObject.transform.localScale = scale;
    }

    public void Show()
    {
        if(mVisible)
        {
            return;
        }

        mVisible = true;
        mAnimator.SetTrigger("Appear");
    }

    public void SetAlarm(bool alarm)
    {
        mAnimator.SetBool("Alarm", alarm);
    }

    public void Hide()
    {
        if(!mVisible)
        {
            return;
        }

        mVisible = false;
        mAnimator.SetTrigger("Disappear");
    }
	
	public bool IsVisible()
	{
		return mVisible;
	}

    public void OnActivated()
    {
        
    }

    public void OnDeactivated()
    {
        // Returning to the pool hides the bubble, so a reused bubble starts hidden and can fire
        // Appear again.
        Hide();
    }

    public void OnCreated()
    {
        
    }

    public int GetPoolPriority()
    {
        return 1;
    }
}
