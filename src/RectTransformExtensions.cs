/*
 * Shortcut getters and setters for a RectTransform's anchored position and sizeDelta. Each setter
 * builds a new Vector2 because a struct returned by a property can't be edited in place.
 */
using UnityEngine;

public static class RectTransformExtensions 
{
  public static void SetWidth(this RectTransform _this, float width)
  {
    // sizeDelta equals the rect's width only when both anchors coincide; with stretched anchors it
    // is the difference from the anchor span.
    _this.sizeDelta = new Vector2(width, _this.sizeDelta.y);
  }

  public static void SetHeight(this RectTransform _this, float height)
  {
    _this.sizeDelta = new Vector2(_this.sizeDelta.x, height);
  }

  public static void SetX(this RectTransform _this, float x)
  {
    // The position is relative to the anchors, not to the parent's origin or to world space.
    _this.anchoredPosition = new Vector2(x, _this.anchoredPosition.y);
  }

  public static void SetY(this RectTransform _this, float y)
  {
    _this.anchoredPosition = new Vector2(_this.anchoredPosition.x, y);
  }
  public static void SetSize(this RectTransform _this, float width, float height)
  {
    _this.sizeDelta = new Vector2(width, height);
  }

  public static void SetPosition(this RectTransform _this, float x, float y)
  {
    _this.anchoredPosition = new Vector2(x, y);
  }

  public static float GetY(this RectTransform _this)
  {
    return _this.anchoredPosition.y;
  }

  public static float GetX(this RectTransform _this)
  {
    return _this.anchoredPosition.x;
  }

  public static float GetWidth(this RectTransform _this)
  {
    return _this.sizeDelta.x;
  }

  public static float GetHeight(this RectTransform _this)
  {
    return _this.sizeDelta.y;
  }
}
