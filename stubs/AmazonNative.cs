// Stands in for Stan's Amazon Native plugin: Amazon in-app billing (SA_AmazonBillingManager) and
// its responses. Only the members the scripts use. The store's answers arrive on a later frame, as
// the plugin's callbacks do. Billing answers unpaid: the Amazon account has no purchase of the
// player's, and a purchase does not go through.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AMN_Singleton<T> : MonoBehaviour where T : MonoBehaviour {
	static T _instance;

	public static T instance {
		get {
			if (_instance == null) {
				_instance = new GameObject(typeof(T).Name).AddComponent<T>();
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}
}

public class AMN_Result {
	public bool isSuccess;
	public bool isFailure { get { return !isSuccess; } }
}

public class AMN_GetProductDataResponse : AMN_Result {
}

public class AMN_GetPurchaseProductsUpdateResponse : AMN_Result {
}

public class AMN_PurchaseResponse : AMN_Result {
	public string Sku;
}

public class SA_AmazonReceipt {
	public string Sku;
}

public class SA_AmazonBillingManager : AMN_Singleton<SA_AmazonBillingManager> {
	public event Action<AMN_PurchaseResponse> OnPurchaseProductReceived;
	public event Action<AMN_GetProductDataResponse> OnGetProductDataReceived;
	public event Action<AMN_GetPurchaseProductsUpdateResponse> OnGetPurchaseProductsUpdatesReceived;

	// The products the player owns on this Amazon account: none, unless a test says otherwise.
	static readonly HashSet<string> owned = new HashSet<string>();

	// a new world is a fresh install on a fresh account
	static SA_AmazonBillingManager() {
		Engine.WorldReset += owned.Clear;
	}

	public List<SA_AmazonReceipt> listReceipts = new List<SA_AmazonReceipt>();

	// For tests only: the Amazon account owns this product from now on (until the world is reset).
	public static void SetOwnedForTest(string sku) {
		owned.Add(sku);
	}

	public void Initialize() {
		Engine.Later(() => { if (OnGetProductDataReceived != null) OnGetProductDataReceived(new AMN_GetProductDataResponse { isSuccess = true }); });
	}

	// The account's receipts: one for each product it owns.
	public void GetProductUpdates() {
		Engine.Later(() => {
			listReceipts = owned.Select(sku => new SA_AmazonReceipt { Sku = sku }).ToList();
			if (OnGetPurchaseProductsUpdatesReceived != null) OnGetPurchaseProductsUpdatesReceived(new AMN_GetPurchaseProductsUpdateResponse { isSuccess = true });
		});
	}

	public void Purchase(string sku) {
		Debug.Log("Amazon purchase: " + sku + " - the payment did not go through");
		Engine.Later(() => { if (OnPurchaseProductReceived != null) OnPurchaseProductReceived(new AMN_PurchaseResponse { isSuccess = false, Sku = sku }); });
	}
}
