/*
 * Extension helpers for int parity and per-component Vector2/Vector3 edits; the vector helpers
 * return new values.
 */
using UnityEngine;

public static class CzSimpleTypesExtensions 
{
  public static bool IsEven(this int _this)
  {
    // -3 % 2 is -1, not 1, so negative numbers still test correctly against zero.
    return _this % 2 == 0;
  }

  public static Vector3 MultiplyByCoordinates(this Vector3 _this, Vector3 vector)
  {
    return new Vector3
    {
      x = _this.x * vector.x,
      y = _this.y * vector.y,
      z = _this.z * vector.z,
    };
  }

  public static Vector2 ChangeX(this Vector2 _this, float x)
  {
    _this = new Vector2(x, _this.y);
    return _this;
  }
  public static Vector2 ChangeY(this Vector2 _this, float y)
  {
    _this = new Vector2(_this.x, y);
    return _this;
  }
}
