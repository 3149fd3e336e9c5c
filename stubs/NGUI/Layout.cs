// Stand-in for NGUI 2.x layout components: UIPanel (a panel with no panel above it is a screen, as
// UICamera.Describe prints it), UIGrid and UIDraggablePanel. Nothing is laid out or drawn, so their
// calls do nothing.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    /// <summary>Would rebuild the panel's draw calls; nothing is drawn.</summary>
    public void Refresh() { }
}

public class UIGrid : MonoBehaviour
{
    /// <summary>Would place the children in rows; positions are not read.</summary>
    public void Reposition() { }
}

public class UIDraggablePanel : MonoBehaviour
{
    /// <summary>Would scroll back to the start; nothing scrolls.</summary>
    public void ResetPosition() { }
}
