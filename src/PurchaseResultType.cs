/// <summary>
/// Outcomes of a store purchase, restore or connection attempt.
/// </summary>
public enum PurchaseResultType
{
	PurchaseSuccessfull,
	PurchaseFailed,
	PurchaseCanceled,
	PurchaseRestored,
	ConnectingFailed
}
