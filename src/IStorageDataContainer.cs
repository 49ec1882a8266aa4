/*
 * Contract for a group of stored variables under a key prefix, loaded, saved and reset against a
 * StorageBase.
 */
using System.Collections.Generic;

public interface IStorageDataContainer
{
	List<StorageDataVariableBase> StorageDataVariableList { get; set; }

	void Init(string keyPrefix);

	bool Load(StorageBase storage);

	void Reset();

	void Save(StorageBase storage);
}
