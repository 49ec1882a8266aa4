/*
 * Reads a byte count, not a character count, and turns each pair of bytes into one UTF-16 char; an
 * odd last byte is dropped.
 */
using System.IO;

public static class CzBinaryReaderExtensions
{
    public static string GetString (this BinaryReader _this, int stringLenght)
    {
        byte[] stringBytes = _this.ReadBytes(stringLenght);
        char[] charArray = new char[stringBytes.Length / 2];
        System.Buffer.BlockCopy(stringBytes, 0, charArray, 0, charArray.Length * 2);

        return new string(charArray);
    }
}
