/// <summary>
/// A single stored value that saves to a StorageBase, loads from one, or resets to its default.
/// </summary>
public interface IStorageDataVariable
{
	void SaveToStorage(StorageBase storage);

	bool LoadFromStorage(StorageBase storage);

	void ResetToDefault();
}
