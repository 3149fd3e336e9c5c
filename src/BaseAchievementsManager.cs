using UnityEngine;

/// <summary>
/// Achievements manager. Base for the platform specific managers for Android and iOS
/// </summary>
public class BaseAchievementsManager : MonoBehaviour
{
    /// <summary>
    /// Set by the platform managers on sign-in and cleared on failure or sign-out.
    /// </summary>
    protected bool m_authenticated;

    protected bool m_achievementsIntent;

    /// <summary>
    /// Component initialization
    /// </summary>
	public virtual void Awake()
	{
    
	}
	
    public virtual void Start()
    {

    }

    /// <summary>
    /// Subscribe on delegates when is component enabled
    /// </summary>
    public virtual void OnEnable()
    {
        EventManager.OnResetProfile += OnResetProfile;
        EventManager.OnAchievementUpdate += UpdateAchievement;
    }
	
    /// <summary>
    /// Unsubscribe from delegates when is component disabled
    /// </summary>
    public virtual void OnDisable()
    {
        // Derived managers call base.OnDisable, so this removal runs for them too.
        EventManager.OnResetProfile -= OnResetProfile;
        EventManager.OnAchievementUpdate -= UpdateAchievement;
    }
		
    /// <summary>
    /// Update components
    /// </summary>
    public virtual void Update()
    {
        
    }

    /// <summary>
    /// Init
    /// </summary>
    public virtual void Init()
    {
        
    }
	
    /// <summary>
    /// Update Achievement item
    /// </summary>
    public virtual void UpdateAchievement(AchievementItem item)
    {
        
    }

    /// <summary>
    /// Show UI
    /// </summary>
    public virtual void Show()
    {
        
    }

    /// <summary>
    /// OnProfileReset
    /// </summary>
    private void OnResetProfile()
    {
        if (GameManager.DEBUG_ENABLED)
        {
            Debug.Log("Achievements: Reset");
        }
        // Dispatches to the platform override; the base Reset does nothing.
        Reset();
    }

    /// <summary>
    /// Reset achievements
    /// </summary>
    public virtual void Reset()
    {

    }

    /// <summary>
    /// For Test only
    /// </summary>
    public virtual void GetAchievements()
    {
    }
}
