using System.IO;

public static class CzStreamExtensions 
{
  public static byte[] ReadBytes(this Stream _this)
  {
    // The stream must support Length, and its whole length is read from the current position in
    // one Read call.
    byte[] members = new byte[_this.Length];
    _this.Read(members, 0, (System.Convert.ToInt32(_this.Length)));
    // The stream is closed here, so callers must not use it afterwards.
    _this.Close();
    return members;
  }
}
