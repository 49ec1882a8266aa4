using System.IO;

public static class CzStreamExtensions 
{
  public static byte[] ReadBytes(this Stream _this)
  {
    // The stream must support Length, and the rest of it is read from the current position, as many
    // Read calls as it takes.
    byte[] bytes = new byte[_this.Length - _this.Position];
    int offset = 0;
    int read;
    while (offset < bytes.Length && (read = _this.Read(bytes, offset, bytes.Length - offset)) > 0)
    {
      offset += read;
    }
    // The stream is closed here, so callers must not use it afterwards.
    _this.Close();
    return bytes;
  }
}
