// Stand-in for NGUI 2.x buttons: UIImageButton (swaps its sprite on press), UIButton (type only),
// UIButtonSound (holds its clip) and UIButtonMessage, the NGUI way a click reaches a screen: it
// receives the messages UICamera sends to the touched object and forwards the one of its trigger to
// its target as SendMessage(functionName, button).
using UnityEngine;

/// <summary>A button whose sprite follows its state: normal, hover, pressed, disabled.</summary>
public class UIImageButton : MonoBehaviour
{
    public UISprite target;
    public string normalSprite;
    public string hoverSprite;
    public string pressedSprite;
    public string disabledSprite;

    void Awake()
    {
        if (target == null)
            target = GetComponentInChildren<UISprite>();
    }

    void OnPress(bool isPressed)
    {
        if (!enabled || target == null)
            return;
        string sprite = isPressed ? pressedSprite : normalSprite;
        if (!string.IsNullOrEmpty(sprite))
            target.spriteName = sprite;
    }
}

/// <summary>Only looked up by type (BattleStartView).</summary>
public class UIButton : MonoBehaviour
{
}

/// <summary>The clip a button plays; the game plays it itself (ScreenOptions).</summary>
public class UIButtonSound : MonoBehaviour
{
    public AudioClip audioClip;
}

/// <summary>Forwards a touch message to a target: target.SendMessage(functionName, this button).</summary>
public class UIButtonMessage : MonoBehaviour
{
    public enum Trigger
    {
        OnClick,
        OnMouseOver,
        OnMouseOut,
        OnPress,
        OnRelease,
        OnDoubleClick,
    }

    /// <summary>Who receives the message; none means this button itself.</summary>
    public GameObject target;
    public string functionName = "OnClick";
    public Trigger trigger = Trigger.OnClick;

    void OnClick()
    {
        if (trigger == Trigger.OnClick)
            Send();
    }

    void OnPress(bool isPressed)
    {
        if ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))
            Send();
    }

    void Send()
    {
        if (!enabled || string.IsNullOrEmpty(functionName))
            return;
        GameObject receiver = target != null ? target : gameObject;
        receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}
