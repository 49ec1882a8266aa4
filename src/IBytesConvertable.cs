/*
 * Contract for objects that serialize themselves to a byte array and restore their state from a
 * BinaryReader.
 */
using System.IO;

public interface IBytesConvertable
{
	byte[] GetBytes();

	void LoadByBinaryReader(BinaryReader binaryReader);
}
