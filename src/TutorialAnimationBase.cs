using UnityEngine;

/// <summary>
/// Contains common functionality for tutorial animations
/// </summary>
public class TutorialAnimationBase : MonoBehaviour
{
    /// <summary>
    /// Null until LoadComponents runs. Subclasses look up their children under it.
    /// </summary>
    protected Transform m_screen;                           // Screen Object
    protected GameObject m_container;                       // Tutorial container on the screen

    public virtual void Awake()
    {}

    // Use this for initialization
    public virtual void Start()
    {}

    public virtual void OnDestroy()
    {
    }

    public virtual void OnEnable()
    {}

    public virtual void OnDisable()
    {}

    // Update is called once per frame
    public virtual void Update()
    {}

    /// <summary>
    /// Signals an start for the blinks
    /// </summary>
    public virtual void Show()
    {}

    /// <summary>
    /// Signals the blinks to stop
    /// </summary>
    public virtual void Hide()
    {}

    /// <summary>
    /// Loads items
    /// </summary>
    public virtual void LoadComponents()
    {
        // Subclasses must call this base version before searching m_screen.
        m_screen = GameManager.instance.m_menu.GetScreen("ScreenGame").transform;
    }

    /// <summary>
    /// Enables/Disables the tutorial visuals based on the parameter state
    /// </summary>
    /// <param name="state">Boolean state, y to enable, n to disable</param>
    public virtual void EnableVisuals(bool state)
    {}

    /// <summary>
    /// Updates the animation movement
    /// </summary>
    public virtual void UpdateMovement()
    {}

    /// <summary>
    /// Updates the items movement
    /// </summary>
    public virtual void UpdateVisuals()
    {}

    /// <summary>
    /// Resets variables and calls their initial Awake statement
    /// </summary>
    public virtual void Reset()
    {}
}
