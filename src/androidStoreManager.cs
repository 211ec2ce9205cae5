/*
 * Drives the single-product unlock on the Google Play build through the
 * AndroidInAppPurchaseManager singleton, and the object lives across scene loads. Start, which is
 * skipped on the Amazon build, connects billing in a quiet mode, flagged by requestPurchaseInfo,
 * that only fetches the price label into localizedPrice. Buy clears that flag, so the same
 * connect-then-retrieve chain either restores an owned unlock or starts a purchase. Each handler
 * removes itself from its static event as soon as it runs, so every request subscribes again.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using CodeStage.AntiCheat.ObscuredTypes;



public class androidStoreManager : MonoBehaviour {
		


	public const string UNLOCK = "com.melnorix.cardcrawl.fullgame";
	
	
	
	/// <summary>
	/// Set once product details have loaded, which lets Buy skip reconnecting billing.
	/// </summary>
	private bool isInit;
	
	/// <summary>
	/// True only for the startup lookup. It decides whether the handlers quietly fill the price
	/// label or act on a user purchase and report errors. Because Buy clears it, a startup reply
	/// that arrives after Buy is handled as a purchase.
	/// </summary>
	private bool requestPurchaseInfo;
	
	
	public string localizedPrice;

	
	
	private void Awake () {
		DontDestroyOnLoad(gameObject);
	}
	
	
	private void Start () {
		
		if(ObscuredPrefs.GetBool("isAmazon")){
			Destroy(gameObject);
		}
		
		requestPurchaseInfo = true;
		
		SA_Singleton <AndroidInAppPurchaseManager>.instance.AddProduct(UNLOCK);
		AndroidInAppPurchaseManager.ActionBillingSetupFinished	+= OnBillingConnected;
		
		SA_Singleton<AndroidInAppPurchaseManager>.instance.LoadStore();
	}
	
	
	
	
	public void Buy () {
		requestPurchaseInfo = false;
		
		if(isInit){
			AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinised;
			
			
			SA_Singleton <AndroidInAppPurchaseManager>.instance.RetrieveProducDetails(); 
		}
		else{
			SA_Singleton <AndroidInAppPurchaseManager>.instance.AddProduct(UNLOCK);
			AndroidInAppPurchaseManager.ActionBillingSetupFinished	+= OnBillingConnected;
			
			SA_Singleton<AndroidInAppPurchaseManager>.instance.LoadStore();
		}
	}
	

	
	//--------------------------------------
	//	EVENTS
	//--------------------------------------
	private void OnBillingConnected(BillingResult result) {
		// Unsubscribing first makes this a one-shot handler, since Start and Buy subscribe again
		// on each attempt.
		AndroidInAppPurchaseManager.ActionBillingSetupFinished  -= OnBillingConnected;

		if(result.isSuccess) {
			AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinised;
			SA_Singleton <AndroidInAppPurchaseManager>.instance.RetrieveProducDetails(); 
		} 
		else{
			if(!requestPurchaseInfo){
				AndroidMessage.Create(LanguageManager.GetText("androidUnlock.error.title"), LanguageManager.GetText("androidUnlock.error.message"));
			}
		}
	}
	
	private void OnRetrieveProductsFinised(BillingResult result) {
		AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveProductsFinised;
		
		
		
		// A failed startup lookup leaves isInit false and shows nothing, so the next Buy
		// reconnects billing.
		if (requestPurchaseInfo){
			if(result.isSuccess) {
				isInit = true;
				requestPurchaseInfo = false;
				
				
				
				string price = SA_Singleton<AndroidInAppPurchaseManager>.Instance.inventory.GetProductDetails(UNLOCK).price;
				string currencyCode = SA_Singleton<AndroidInAppPurchaseManager>.Instance.inventory.GetProductDetails(UNLOCK).priceCurrencyCode;
				
				
				// Strips everything except digits and dots, so a price of "$1.99" becomes "1.99",
				// and the currency code is appended after it.
				price = Regex.Replace(price, "[^.0-9]+", string.Empty);
				
				
				
				localizedPrice = LanguageManager.GetText("androidUnlock.button")+" "+price+" "+currencyCode;
				
				
				// If the unlock is already owned, the restore label replaces the price.
				if(SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(UNLOCK)){
					localizedPrice = LanguageManager.GetText("androidUnlock.restore");
				}
			}
		}
		else{
			if(result.isSuccess) {
				isInit = true;
				
				
				if(SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(UNLOCK)){
					ObscuredPrefs.SetBool("androidIsUnlocked", true);
					ObscuredPrefs.Save();
					
					GameObject.Find("androidUnlockMenu").SendMessage("Close");
					AndroidMessage.Create(LanguageManager.GetText("androidUnlock.restore.title"), LanguageManager.GetText("androidUnlock.restore.message"));
				}
				else{					
					// Subscribed just before Purchase and removed in OnProductPurchased, so the
					// handler runs once per attempt.
					AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
					
					SA_Singleton<AndroidInAppPurchaseManager>.instance.Purchase(UNLOCK);
				}
			} 
			else {
				AndroidMessage.Create(LanguageManager.GetText("androidUnlock.error.title"), LanguageManager.GetText("androidUnlock.error.message"));
			}
		}
	}
	
	private void OnProductPurchased(BillingResult result) {
		AndroidInAppPurchaseManager.ActionProductPurchased -= OnProductPurchased;
		
		if(result.isSuccess) {
			// Only a purchase of the unlock SKU unlocks the game; a successful result for another
			// SKU does nothing.
			if(result.purchase.SKU == UNLOCK) {
				ObscuredPrefs.SetBool("androidIsUnlocked", true);
				ObscuredPrefs.Save();
				GameObject.Find("androidUnlockMenu").SendMessage("Close");
				AndroidMessage.Create(LanguageManager.GetText("androidUnlock.complete.title"), LanguageManager.GetText("androidUnlock.complete.message"));
			}
		} 
		else{
			AndroidMessage.Create(LanguageManager.GetText("androidUnlock.error.title"), LanguageManager.GetText("androidUnlock.error.message"));
		}
	}
}
