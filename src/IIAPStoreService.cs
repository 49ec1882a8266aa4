/*
 * Contract for an in-app purchase store. Init takes the configured purchases together with the app
 * and bundle ids; ConnectToStore reports success and the list of store products. Purchase and
 * RestorePurchases run transactions. Connecting, purchasing and restoring each raise a started
 * event and a completion event.
 */
using System;
using Assets.PrisaNor.Plugins;
using System.Collections.Generic;

public interface IIAPStoreService
{
	event Action EventConnectToStoreStarted;

	event Action<IapInfo> EventPurchaseStarted;

	event Action EventRestoreStarted;

	event Action<bool, List<StoreIapInfo>> EventConnectedToStore;

	event Action<StoreIapInfo, PurchaseResultType> EventPurchaseComplited;

	event Action<StoreIapInfo, PurchaseResultType> EventRestoreComplited;

	List<StoreIapInfo> AvaliablePurchases { get; }

	bool IsStoreConnected { get; }

	string ApplicationID { get; }

	string BundleID { get; }

	string ApplicationURI { get; }

	void ConnectToStore(Action<bool, List<StoreIapInfo>> callback = null);

	void Init(List<IapInfo> iapsConfigsList, string appID, string bundleId);

	void DeInit();

	void Purchase(IapInfo iapInfo, Action<StoreIapInfo, PurchaseResultType> callback);

	/// <summary>
	/// The callback only receives a bool, while the result for each item arrives through
	/// EventRestoreComplited.
	/// </summary>
	void RestorePurchases(Action<bool> callback);

	bool IsIAPAvaliable(string iapId);
}
