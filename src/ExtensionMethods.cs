/*
 * Extension helpers for unit conversion, collider switching, name-based transform search, copying
 * transforms and projectiles from a SaveablePrefab onto an IBase, flag tests, version text, and UI
 * navigation and scrolling. The replicated copy methods post a multiplayer message and then apply
 * the copy locally. Peers handle the message by calling the plain copy methods, which post
 * nothing, so each copy is sent only once. The projectile helpers read and write positions and
 * rotations as parallel arrays, in the order GetProjectiles returns the projectiles.
 */
using Prinelix.Crafting;
using Prinelix.UI;
using Prinelix.Utilities;
using Renmelia;
using Newtonsoft.Json.Linq;
using Rewired.Utils;
using System;
using UnityEngine;
using UnityEngine.UI;
using Prinelix;

public static partial class ExtensionMethods
{
  public static float ToCelsius(this float fahrenheit)
  {
    // .555555 approximates 5/9, so 212 becomes 180 * .555555, about 99.9999 rather than exactly
    // 100.
    return (fahrenheit - 32) * .555555f;
  }

  public static void EnableColliders(this Collider[] colliders, bool enabled, bool isTrigger)
  {
    int len = colliders.Length;
    for (int i = 0; i < len; i++)
    {
      colliders[i].enabled = enabled;
      colliders[i].isTrigger = isTrigger;
    }
  }

  /// <summary>
  /// Searches depth-first and tests each child before its own subtree, so the first match in child
  /// order wins at any depth; the root itself is never tested, and null means no match.
  /// </summary>
  public static Transform FindInChildren(this Transform transform, string name)
  {
    int len = transform.childCount;

    for (int i = 0; i < len; i++)
    {
      var child = transform.GetChild(i);
      if (child.name == name)
        return child;

      var transformInChild = child.FindInChildren(name);
      if (transformInChild != null)
        return transformInChild;
    }

    return null;
  }

  public static void CopyTransformsToRecursive(this Transform source, Transform destination)
  {
    destination.position = source.position;
    destination.rotation = source.rotation;

    // Walks destination's children and looks each one up by name among source's direct children
    // only, so both hierarchies need the same shape; unmatched destination subtrees keep their
    // transforms.
    foreach (Transform meshTransform in destination)
    {
      var weaponTransform = source.Find(meshTransform.name);
      if (weaponTransform)
        CopyTransformsToRecursive(weaponTransform, meshTransform);
    }
  }

  private static void BroadCopyTransformToRecursive(this Transform source, Transform destination)
  {
    // Visits every descendant of source, recursing with the same root destination, and searches
    // the whole destination tree by name, so matching names may sit at different depths; a name
    // with no match is skipped.
    foreach (Transform meshTransform in source)
    {
      Transform destinationTransform = FindInChildren(destination.transform, meshTransform.name);

      if(!destinationTransform.IsNullOrDestroyed())
      {
        destinationTransform.position = meshTransform.position;
        destinationTransform.rotation = meshTransform.rotation;
      }
      BroadCopyTransformToRecursive(meshTransform, destination);
    }
  }

  public static void CopyTransformsTo(this SaveablePrefab source, IBase destination, bool broad = false)
  {
    if (broad)
    {
      // The broad walk only touches descendants, so the roots are copied here first.
      destination.transform.position = source.transform.position;
      destination.transform.rotation = source.transform.rotation;
      BroadCopyTransformToRecursive(source.transform, destination.transform);
    }
    else
    {
      CopyTransformsToRecursive(source.transform, destination.transform);
    }
  }

  public static ProjectileObject[] GetProjectiles(this Transform transform)
  {
    return transform.GetComponentsInChildren<ProjectileObject>();
  }

  public static Vector3[] GetPositions(this ProjectileObject[] projectiles, bool local)
  {
    Vector3[] positions = new Vector3[projectiles.Length];
    for (int i = 0; i < projectiles.Length; i++)
    {
      positions[i] = local ? projectiles[i].transform.localPosition : projectiles[i].transform.position;
    }
    return positions;
  }

  public static Quaternion[] GetRotations(this ProjectileObject[] projectiles, bool local)
  {
    Quaternion[] rotations = new Quaternion[projectiles.Length];
    for (int i = 0; i < projectiles.Length; i++)
    {
      rotations[i] = local ? projectiles[i].transform.localRotation : projectiles[i].transform.rotation;
    }
    return rotations;
  }

  public static void SetPositions(this ProjectileObject[] projectiles, Vector3[] positions, bool local)
  {
    // Lengths are checked before any write, so a mismatch leaves every projectile unchanged.
    if (projectiles.Length != positions.Length)
      throw new Exception("SetPositions projecitles and positions have different lenghts");

    for (int i = 0; i < projectiles.Length; i++)
    {
      if (local)
        projectiles[i].transform.localPosition = positions[i];
      else
        projectiles[i].transform.position = positions[i];
    }
  }
  public static void SetRotation(this ProjectileObject[] projectiles, Quaternion[] rotations, bool local)
  {
    if (projectiles.Length != rotations.Length)
      throw new Exception("SetPositions projecitles and rotations have different lenghts");

    for (int i = 0; i < projectiles.Length; i++)
    {
      if (local)
        projectiles[i].transform.localRotation = rotations[i];
      else
       projectiles[i].transform.rotation = rotations[i];
    }
  }

  public static void AttachTo(this ProjectileObject[] projectiles, IBase destination)
  {
    foreach (ProjectileObject projectile in projectiles)
    {
      // The transform is unparented before the new parent is recorded in TransformParent and
      // applied by Parent(), and ProjectileMovement is pointed at the same base.
      projectile.transform.parent = null;
      projectile.TransformParent = destination.transform;
      projectile.Parent();
      projectile.ProjectileMovement.AttachedBase = destination;
    }
  }

  public static void CopyProjectilesTo(this SaveablePrefab source, IBase destination)
  {
    var projectiles = source.transform.GetProjectiles();
    projectiles.AttachTo(destination);
  }

  public static void ReplicatedCopyProjectilesTo(this SaveablePrefab source, IBase destination)
  {
    if (Game.Mode.IsMultiplayer())
      new ReplicateCopyProjectilesTo() { Source = source, Destination = destination, }.Post();

    source.CopyProjectilesTo(destination);
  }

  public static void ReplicatedCopyTransformsTo(this SaveablePrefab source, IBase destination, bool broad = false)
  {
    if (Game.Mode.IsMultiplayer())
      new ReplicateCopyTransformTo() { Source = source, Destination = destination, Broad = broad}.Post();
    source.CopyTransformsTo(destination, broad);
  }

  private class ReplicateCopyProjectilesTo : I_MultiplayerMessage
  {
    [Replicate] public SaveablePrefab Source;
    [I_Replicate] public IBase Destination;

    /// <summary>
    /// Runs the non-replicated copy, so a receiving peer does not post the message again.
    /// </summary>
    public override void OnPeer()
    {
      ExtensionMethods.CopyProjectilesTo(Source, Destination);
    }
  }

  private class ReplicateCopyTransformTo : I_MultiplayerMessage
  {
    [Replicate] public SaveablePrefab Source;
    [I_Replicate] public IBase Destination;
    [Replicate] public bool Broad;

    public override void OnPeer()
    {
      ExtensionMethods.CopyTransformsTo(Source, Destination, Broad);
    }
  }
  public static bool HasConstraint(this UsingConstraint value, UsingConstraint flag)
  {
    // True when value shares any bit with flag, so a combined flag matches if any one of its bits
    // is set.
    return (value & flag) != 0;
  }

  public static string ToPaddedString(this Version version)
  {
    // Minor and build are padded to two digits, so version 1.2.3 gives 1.02.03; the revision is
    // not shown.
    return $"{version.Major}.{version.Minor:00}.{version.Build:00}";
  }

  public static void SetNavigation<T>(this T component, NavigationDirection direction, T element)
    where T : Component
  {
    // If either side lacks a Selectable, the call does nothing.
    var selectable = component?.GetComponent<Selectable>();
    if (selectable == null)
      return;

    var dest = element?.GetComponent<Selectable>();
    if (dest == null)
      return;

    // Navigation is a struct, so the edited copy must be assigned back; in Explicit mode the other
    // directions keep whatever the copy already held.
    var nav = selectable.navigation;
    nav.mode = Navigation.Mode.Explicit;

    switch (direction)
    {
      case NavigationDirection.Left: nav.selectOnLeft = dest; break;
      case NavigationDirection.Right: nav.selectOnRight = dest; break;
      case NavigationDirection.Up: nav.selectOnUp = dest; break;
      case NavigationDirection.Down: nav.selectOnDown = dest; break;
    }

    selectable.navigation = nav;
  }

  public static void FocusElement(this IScrollviewViewAdapter scrollview, Transform selectable)
  {
    var scrollRect = (RectTransform)scrollview.transform;
    var selectableRect = (RectTransform)selectable;
    // Expresses the element's rect in the scroll view's space, so the two can be compared.
    var selectableRectT = selectableRect.rect.TransformRect
    (
      selectableRect,
      scrollRect
    );

    var containerRect = scrollRect.rect; 
    var visibleContentRect = scrollRect.rect; 

    if (MathTools.RectContains(visibleContentRect, selectableRectT))
      return;

    // Returns when the element is larger than the view on either axis.
    if (!GetOffsetToContainRect(containerRect, selectableRectT, out Vector2 offset))
      return;

    var content = (RectTransform)scrollview.Content.Transform;
    var anchoredPosition = content.anchoredPosition;
    // The shifted position is clamped on each axis between 0 and the gap between the view size and
    // the content size.
    anchoredPosition.x = Mathf.Clamp(anchoredPosition.x + offset.x, 0, Mathf.Abs(containerRect.width - content.sizeDelta.x));
    anchoredPosition.y = Mathf.Clamp(anchoredPosition.y + offset.y, 0, Mathf.Abs(containerRect.height - content.sizeDelta.y));
    content.anchoredPosition = anchoredPosition;
  }

  public static bool GetOffsetToContainRect(Rect container, Rect child, out Vector2 offset)
  {
    offset = Vector2.zero;
    // A child larger than the container cannot fit, so false is returned with a zero offset.
    if (container.width < child.width)
      return false;

    if (container.height < child.height)
      return false;

    // Each edge that sticks out adds the distance needed to bring it back inside; with a container
    // spanning 0 to 100 and a child spanning -10 to 40, offset.x becomes 10.
    if (child.xMin < container.xMin)
      offset.x += container.xMin - child.xMin;
    if (child.yMin < container.yMin)
      offset.y += container.yMin - child.yMin;
    if (child.xMax > container.xMax)
      offset.x += container.xMax - child.xMax;
    if (child.yMax > container.yMax)
      offset.y += container.yMax - child.yMax;
    return true;
  }
}
