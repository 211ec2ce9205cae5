/*
 * Runs the single-product unlock purchase through SA_AmazonBillingManager on the Amazon build, and
 * the object survives scene loads. Start removes the object on other builds and subscribes three
 * handlers. The first Buy initializes billing; the product-data reply marks the store ready and
 * asks for past purchases, and that reply either restores the unlock or starts a purchase. Later
 * Buy calls purchase directly. Every success path stores androidIsUnlocked, saves, closes the
 * androidUnlockMenu object and shows a localized message, while failures show the error message.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class amazonStoreManager : MonoBehaviour {
	
	/// <summary>
	/// Set only by a successful product-data reply; until then Buy only initializes billing.
	/// </summary>
	private bool isInit;
	
	
	private string UNLOCK = "com.melnorix.cardcrawl.unlock";	
	
	private void Awake(){
		DontDestroyOnLoad(gameObject);
	}
	

	private void Start () {
		if(!ObscuredPrefs.GetBool("isAmazon")){
			Destroy(gameObject);
		}
		
		  AMN_Singleton<SA_AmazonBillingManager>.instance.OnPurchaseProductReceived      += OnPurchaseProductReceived;
		  AMN_Singleton<SA_AmazonBillingManager>.instance.OnGetProductDataReceived       += OnGetProductDataReceived;
		  AMN_Singleton<SA_AmazonBillingManager>.instance.OnGetPurchaseProductsUpdatesReceived	+= OnGetPurchaseProductsUpdatesReceived;
			
	}
	
	public void Buy(){
		if(isInit){
			AMN_Singleton<SA_AmazonBillingManager>.instance.Purchase(UNLOCK);		
		}
		else{
			AMN_Singleton<SA_AmazonBillingManager>.instance.Initialize();
		}
 

	}
	
	private void OnGetProductDataReceived (AMN_GetProductDataResponse result) {
		if(result.isSuccess) {
			isInit = true;
			print("Store init");

			AMN_Singleton<SA_AmazonBillingManager>.instance.GetProductUpdates();
								
		} else if(result.isFailure) {
			print("Store fail");
			AndroidMessage.Create(LanguageManager.GetText("androidUnlock.error.title"), LanguageManager.GetText("androidUnlock.error.message"));
		}
	}
	
	
	private void OnGetPurchaseProductsUpdatesReceived (AMN_GetPurchaseProductsUpdateResponse result) {
		if(result.isSuccess) {
			

			bool haveUnlock = false;
			List<SA_AmazonReceipt> receipts = AMN_Singleton<SA_AmazonBillingManager>.instance.listReceipts;
			// Any receipt with the unlock SKU counts as owned; the loop does not stop early, which
			// does not change the result.
			foreach(SA_AmazonReceipt unlock in receipts){
				if(unlock.Sku == UNLOCK){
					haveUnlock = true;
				}
			}
					
			if(haveUnlock){
				ObscuredPrefs.SetBool("androidIsUnlocked", true);
				ObscuredPrefs.Save();
				
				// GameObject.Find needs an active object with this exact name; otherwise it
				// returns null and SendMessage throws.
				GameObject.Find("androidUnlockMenu").SendMessage("Close");
				AndroidMessage.Create(LanguageManager.GetText("androidUnlock.restore.title"), LanguageManager.GetText("androidUnlock.restore.message"));
			}
			else{
				AMN_Singleton<SA_AmazonBillingManager>.instance.Purchase(UNLOCK);
			}
			
			
		} else if(result.isFailure) {
			AndroidMessage.Create(LanguageManager.GetText("androidUnlock.error.title"), LanguageManager.GetText("androidUnlock.error.message"));
		}
	}	
	
	
	private void OnPurchaseProductReceived (AMN_PurchaseResponse result) {
		if(result.isSuccess) {
			if(result.Sku == UNLOCK) {
				ObscuredPrefs.SetBool("androidIsUnlocked", true);
				ObscuredPrefs.Save();
				GameObject.Find("androidUnlockMenu").SendMessage("Close");
				AndroidMessage.Create(LanguageManager.GetText("androidUnlock.complete.title"), LanguageManager.GetText("androidUnlock.complete.message"));
			}
		} else if(result.isFailure) {
			AndroidMessage.Create(LanguageManager.GetText("androidUnlock.error.title"), LanguageManager.GetText("androidUnlock.error.message"));
		}
	}
}
