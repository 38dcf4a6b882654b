using UnityEngine;

/// <summary>
/// A <see cref="WorldSpaceAttributeViewBase"/> that shows nothing.
/// </summary>
public class NullWorldSpaceAttributeView : WorldSpaceAttributeViewBase
{
    /// <summary>
    /// Constructing a MonoBehaviour with new gives an object that is not attached to any
    /// GameObject, so this view has no scene presence.
    /// </summary>
    public NullWorldSpaceAttributeView() {}
    
    /// <summary>
    /// Shared instance to use in place of null when no view should appear.
    /// </summary>
    public static NullWorldSpaceAttributeView Instance { get; } = new();
    
    public override void Show(IHaveAttribute attribute)
    {
        
    }

    public override void Hide()
    {
        
    }
}

/// <summary>
/// Base class for world-space UI that shows and hides information about an <see cref="IHaveAttribute"/>.
/// </summary>
public abstract class WorldSpaceAttributeViewBase : MonoBehaviour
{
    public abstract void Show(IHaveAttribute attribute);
    public abstract void Hide();
}
