/// <summary>
/// Target store: Google Play, iOS, or the editor.
/// </summary>
public enum StoreType
{
	GooglePlayStore,
	IOSStore,
	EditorStore
}
