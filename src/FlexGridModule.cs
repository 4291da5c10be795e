using UnityEngine;

//you won't have to edit this one
public abstract class FlexGridModule : MonoBehaviour
{
    // Empty fields are an indicator for scaling offsets: A two high and two width module for example
    // would have a grid description like this:
    //
    //  x | x
    //    |  
    //    |  
    // --- ---
    //  x | x
    //    |  
    //    |
    //
    // even if the ascii art does not express that by itself. This doesn't help you when scaling a spritesheet
    // in Unity tho, so you have to write down the amount of rows and grids the sprite should be centered on
    // here as float values. x formed by two lines should have GridWidth as one and GridHeight as 0.5 for example.
    // On upscaling it is also important that this this value is double what you entered in ascii art.
    public float GridWidth, GridHeight;

    // Reference to the layout the module is in. Use this to print text and stuff.
    protected FlexGridLayout mParent;

    //Save grid coordinates
    private int mGridPosX = -1, mGridPosY = -1;

    // This function is called much like in iOS. Build up UI elements in here just like in a normal popup, children of "transform"
    protected abstract void InitModule();

    // Called whenever a  modification  has been detected that might make it neccessary to redraw the module,
    // like when a houseneeds to be updated in Wonderland
    public abstract void UpdateModule();

    // Internal code, do not modify but use if necessary
    public void InitializeModule(int x, int y, float width, float height, FlexGridLayout layout, Transform parentObject)
    {
        // Set before InitModule so subclasses can read layout settings such as Scrollable while
        // they build.
        mParent = layout;

        name = GetType().Name;
        gameObject.transform.parent = parentObject;
        gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);

        mGridPosX = x;
        mGridPosY = y;

        InitModule();

        // Passing the cell size times the grid span and then dividing by the span gives a scale
        // equal to the cell size. For example a cell of 2 and a GridWidth of 1.5 give a width of 3
        // and an x scale of 2.
        ResizeModule(width * GridWidth, height * GridHeight);
    }

    public void ResizeModule(float width, float height)
    {
        transform.localScale = new Vector3(width / GridWidth, height / GridHeight, 1.0f);
    }

    protected void AddButtonComponents(GameObject root, ButtonInputHandler.InputEndDelegate callback)
    {
        ModularInputHandler modHandler = root.AddComponent<ModularInputHandler>();
        // A fixed priority of 12100 sits above the 5000 default used by BasicButton.
        modHandler.SetPriority(12100.0f);

        ButtonInputHandler inputHandler = root.AddComponent<ButtonInputHandler>();
        inputHandler.OnInputEnd += callback;

        // Helper for making clicks filter through scrollable modules
        if (mParent.Scrollable)
        {
            ScrollableButton scrollableButton = root.AddComponent<ScrollableButton>();
            scrollableButton.scrollArea = mParent.GetScrollModule();
        }
    }

    /// <summary>
    /// A uniform scale that fits the label inside maxX by maxY without distortion; a label with
    /// zero-size bounds would divide by zero.
    /// </summary>
    protected Vector3 GetTextScale(CCText label, float maxX, float maxY)
    {
        label.mesh.RecalculateBounds();
        float x = maxX / label.mesh.bounds.size.x;
        float y = maxY / label.mesh.bounds.size.y;
        return Vector3.one * Mathf.Min(x, y);
    }

    public void GetPositionInGrid(out int x, out int y)
    {
        x = mGridPosX;
        y = mGridPosY;
    }
}
