/// <summary>
/// Three storage backends: PlayerPrefs, a second PlayerPrefs variant, or binary storage.
/// </summary>
public enum StorageType
{
	PlayerPrefs,
	ObfuscatePlayerPrefs,
	BinaryStorage
}
