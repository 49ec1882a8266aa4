/*
 * Converts strings to raw UTF-16 bytes, with an optional length prefix, and tests for emptiness.
 */
using System.Collections.Generic;

public static class CzStringExtensions 
{
  public static byte[] GetBytes(this string _this)
  {
    byte[] result = new byte[_this.Length * sizeof(char)];
    System.Buffer.BlockCopy(_this.ToCharArray(), 0, result, 0, result.Length);
    return result;
  }

  public static byte[] GetBytesWithLenght(this string _this)
  {
    List<byte> bytes = new List<byte>();
    // The four-byte prefix holds the byte count, not the char count: "ab" gives 4, then four data
    // bytes.
    bytes.AddRange(System.BitConverter.GetBytes(_this.Length * sizeof(char)));
    bytes.AddRange(_this.GetBytes());
    return bytes.ToArray();
  }

  public static bool IsEmpty(this string _this)
  {
    return _this == string.Empty;
  }
}
