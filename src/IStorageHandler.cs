/// <summary>
/// Top-level storage contract: init, load, save and reset, and fetch a data container by its type.
/// </summary>
public interface IStorageHandler
{
	void Init();

	bool Load();

	void Reset();

	bool Save();

	CT GetContainer<CT>() where CT : class, IStorageDataContainer;
}
