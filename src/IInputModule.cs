#define DEBUG_INPUTMODULE

using UnityEngine;


/// <summary>
/// Base IInput Module. represent an object able to receive input event
/// If you want to make any difference in the prio, take a look at the InputDispatcher GetRightModuleForInput method.
/// </summary>
public abstract class IInputModule : MonoBehaviour, System.IComparable<IInputModule> 
{
	/// <summary>
	/// Lower values sort first under CompareTo, so an entry's place here only matters relative to
	/// the others; ScrollAreaModule sets its handler's priority separately through SetPriority.
	/// </summary>
	public enum InputPriorities
	{
		kPrioritySheepInputHandler = -100,
		// typically pulled things
		kPriorityDefault = 0,
		kPriorityPullTail= 100,
		// typically the shop
		kPriorityShopHud = 200,
		kPriorityPopup = 300,
		kPrioritySheepChallengeHandler = 400,
		kPriorityTutorialElement = 500,
		kPriorityPlacingProp = 550,
		kPrioritySelectedShopItemHandler = 600,
		kPriorityLongpressable = 700,
		kPriorityToyModule = 800
	};
	
	private int _prio;
    /// <summary>
    /// Every assignment re-sorts the owning dispatcher's list once one is attached, so a change
    /// made before AddToInputHandler sorts nothing until the module is added.
    /// </summary>
    public int priority
    {
        get { return _prio; }
		protected set 
		{
			_prio = value;
			if(mModuleDispatcher != null)
				mModuleDispatcher.SortModules();
		}
    }
	
	protected IInputModuleDispatcher mModuleDispatcher = null;
	
	public bool releaseGamepadOnAButtonRelease = true;

	/// <summary>
	/// Start this instance and set the default priority to 0.
	/// </summary>
	protected virtual void Start()
	{
		// This runs before Init, so an override of Init can read the default and raise it, as
		// ScrollableButton does.
		priority = (int)InputPriorities.kPriorityDefault;
		
		Init();
		// Registration comes last so the dispatcher sorts this module by the priority set in Init.
		AddToInputHandler();
	}
    protected void AddToInputHandler()
	{
		IInputModuleDispatcher dispatcher = null;
		// GetComponentsInParent includes this object itself, so a handler here wins over one on a
		// parent.
		InputHandler[] inputHandler = GetComponentsInParent<InputHandler>();
        //Search from the bottom to the top of the hierarchy
        //walk for the first input handler that implement IInputModuleDispatcher in the family
		for(int i=0; i<inputHandler.Length && dispatcher == null; dispatcher=inputHandler[i] as IInputModuleDispatcher, ++i);

        if (dispatcher != null)
        {
            mModuleDispatcher = dispatcher;
            dispatcher.AddInputModule(this);
        }
	}
	/// <summary>
	/// Removes this module from the dispatcher AddToInputHandler registered it with, falling back
	/// to a handler on this object.
	/// </summary>
	protected virtual void RemoveFromInputHandler()
    {
		//walk for the first input handler on this object that implements IInputModuleDispatcher
        IInputModuleDispatcher dispatcher = mModuleDispatcher;
        InputHandler[] inputHandler = GetComponents<InputHandler>();
		
		for(int i=0; i<inputHandler.Length && dispatcher == null; dispatcher=inputHandler[i] as IInputModuleDispatcher, ++i);
        if (dispatcher != null)
        {
            dispatcher.RemoveInputModule(this);
        }
    }

	
	/// <summary>
	/// Used by camera to determine whether inputs like scrolling should be claimed. 
	/// Returning true means the module takes care of the inputs and camera should keep its hands off.
	/// Otherwise camera will apply scrolling.
	/// </summary>
	/// <param name="screenPosition"></param>
	/// <param name="startPosition"></param>
	/// <param name="scrollUpwards"> Whether the first finger(s) is the "bottom" one(s), ie. does the scripts that applies the scrolling calculation scroll upwards (the camera) or twoards the hands (scrollbars)</param>
    /// <param name="zoomOutAtBottomEdge"> Whether the zoom/scroll at the bottom edge of the screen should be inverted </param>
	/// <returns></returns>
	public virtual bool ApplyCameraScrolling(Vector3 screenPosition, Vector3 startPosition, bool scrollUpwards = false, bool zoomOutAtBottomEdge = false)
	{
		// The base never claims scrolling, so the camera scrolls unless a subclass returns true.
		return false;
	}
	
	public virtual bool WantsToClaim()
	{
		return false;
	}
	
	public virtual float GetInputValue(Vector3 screenPosition)
	{
		return 0.0f;
	}
	
	/// <summary>
	/// Override this method if you still want to receive events after the game has been paused.
	/// </summary>
	/// <returns></returns>
	public virtual bool ContinueOnPause()
	{
		return false;
	}

	/// <summary>
	/// Mouse input received on this module
	/// </summary>
	public virtual bool MouseBegin(int mouseBtn)
	{
		return false;
	}
	
	/// <summary>
	/// No more mouse input on this module
	/// The release param is true if the input had already past the Update stage. 
	/// false if the module request to release the input BEFORE the update stage.
	/// It's provided to prevent ending a task.
	/// </summary>
	public virtual bool MouseEnded(int mouseBtn, bool justCleanUp)
	{
		return false;
	}
	
	/// <summary>
	/// New mouse input for this module 
	/// </summary>
	public virtual bool MouseUpdate(int btnId, Vector3 movement)
	{
		return false;
	}
	
	/// <summary>
	/// Mouse wheel input for this module 
	/// </summary>
	public virtual bool MouseWheelUpdate(float wheel)
	{
		return false;
	}
	
	/// <summary>
	/// Touch input received on this module
	/// </summary>
	public virtual bool TouchBegin(int fingerId)
	{
		return false;
	}
	
	/// <summary>
	/// No more mouse input on this module
	/// The release param is true if the input had already past the Update stage. 
	/// false if the module request to release the input BEFORE the update stage.
	/// It's provided to prevent ending a task.
	/// </summary>
	public virtual bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
	{
		return false;
	}
	
	/// <summary>
	/// New touch input for this module 
	/// </summary>
	public virtual bool TouchUpdate(int fingerId, Vector3 movement, Touch touch)
	{
		return false;
	}
	
	/// <summary>
	/// GamePad input for this module 
	/// </summary>
	public virtual bool GamePadBegin(int index)
	{
		return false;
	}
	/// <summary>
	/// GamePad input for this module 
	/// The release param is true if the input had already past the Update stage. 
	/// false if the module request to release the input BEFORE the update stage.
	/// It's provided to prevent ending a task.
	/// </summary>
	public virtual bool GamePadEnd(int index, bool justCleanUp)
	{
		return false;
	}
	/// <summary>
	/// GamePad input for this module 
	/// </summary>
	public virtual bool GamePadUpdate(GamePad gamePad, Vector3 movement)
	{
		return false;
	}

	/// <summary>
	/// Initialize the any variable that this object uses for his funcionalities.
	/// </summary>
	protected virtual void Init(){}
	
	/// <summary>
	/// Disable disables the input to be claimed for the given touch id.
	/// Only call this inside UI or care!
	/// </summary>
	public virtual void HitTouch(int fingerId){}

	/// <summary>
	/// Disable this instance, so the input will not be disables (for mouse)
	/// Only call this inside UI or care!
	/// </summary>
	public virtual void HitMouseInput(int buttonNumber){}
	
	/// <summary>
	/// Disable this instance, so the input will not be disables (for gamepad)
	/// Only call this inside UI or care!
	/// </summary>
	public virtual void HitControllerInput(int number){}


	/// <summary>
	/// This will be called when the back button was pressed on a mobile platform.
	/// Use this function to safely close down your object.
	/// </summary>
	public virtual void OnBackButtonPressed()
	{
	}

    public virtual bool AllowResourceShopToBeOpened()
    {
        return false;
    }


    public virtual bool AllowShopHudToBeOpened()
    {
        return false;
    }


	public virtual void ReleaseMouseInput(int mouseBtn) {
	}

	public virtual void ReleaseTouchInput(int fingerId) {
	}

	public virtual void ReleaseControllerInput(int number) {
	}

	public bool ShouldReleaseGamePadInputWhenButtonAIsReleased()
	{
		return releaseGamepadOnAButtonRelease;
	}

	public virtual System.Func<Vector3> GetHighlightPositionMethodPointer()
	{
		return null;
	}
	
	public virtual System.Func<Vector3> GetHighlightSizeMethodPointer()
	{
		return null;
	}

	/// <summary>
	/// Orders by ascending priority: 100 against 700 gives -1. A null argument sorts before this
	/// module.
	/// </summary>
	public int CompareTo(IInputModule obj)
	{
		if (obj != null) {
			if(this.priority != obj.priority)
				return this.priority > obj.priority ? 1 : -1;
			else return 0;
		}
		// Equal priorities return 0, so their relative order is left to the sort the dispatcher
		// uses.
		return 1;
	}
}
