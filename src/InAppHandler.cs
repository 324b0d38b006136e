/*
 * Connects store purchases to Google Play billing through the Prime31 GoogleIAB plugin and to the
 * player's saved currencies. The handler survives scene loads and initializes the plugin once.
 * When billing is supported it queries the fifteen product IDs, stores their prices in
 * Constants.InApp_PriceList and re-verifies any owned purchases. Static Purchase_ methods start a
 * purchase; the plugin's awaiting-verification event sends the receipt to ServerCallHandler. Only
 * a successful verification reaches updateDataOnInAppSuccess, which consumes the pack, credits
 * coins or cash through PreferenceManager and raises the static events. A failed purchase either
 * re-queries the inventory for an already owned item or raises InAppCanceled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Prime31;

public class InAppHandler : MonoBehaviour
{
	private bool doneInit = false;
	private bool shownOnce = false;

		/// <summary>
		/// The same fifteen IDs are listed in every inventory query, so a new product has to be
		/// added to those arrays and to updateDataOnInAppSuccess.
		/// </summary>
		public const string InAppID_AdRemoval		= "tsb.noads";
		public const string InAppID_Coins1 			= "sb0001";
		public const string InAppID_Coins2			= "sb0002";
		public const string InAppID_Coins3 			= "sb0003";
		public const string InAppID_Coins4			= "sb0004";
		public const string InAppID_Coins5			= "sb0005";
		public const string InAppID_Coins6 			= "sb0006";
		public const string InAppID_Coins7 			= "sb0007";

		public const string InAppID_Cash1		    = "sb0008";
		public const string InAppID_Cash2			= "sb0009";
		public const string InAppID_Cash3			= "sb0010";
		public const string InAppID_Cash4			= "sb0011";
		public const string InAppID_Cash5			= "sb0012";
		public const string InAppID_Cash6			= "sb0013";
		public const string InAppID_Cash7			= "sb0014";

		/// <summary>
		/// Amounts credited per pack; each cash pack is 250 times the coin pack with the same
		/// number, e.g. 15 coins against 3750 cash.
		/// </summary>
		public const int Coins1 = 15;
		public const int Coins2 = 30;
		public const int Coins3 = 80;
		public const int Coins4 = 165;
		public const int Coins5 = 250;
		public const int Coins6 = 520;
		public const int Coins7 = 900;

		public const int Cash1 = 3750;
		public const int Cash2 = 7500;
		public const int Cash3 = 20000;
		public const int Cash4 = 41250;
		public const int Cash5 = 62500;
		public const int Cash6 = 130000;
		public const int Cash7 = 225000;


		/// <summary>
		/// Starting an event with an empty delegate means raising it with no subscriber throws no
		/// NullReferenceException.
		/// </summary>
		public static event Action<bool> AdStatusRecieved = delegate{};

		public static event Action<int>CashPurchased = delegate{}; // to be called with the number of coins purchased..
		
		public static event Action InAppCanceled = delegate{}; //  to be called when inapp purchase is canceled for some reason


		public static event Action ContinuePurchased;
		
		public static event Action InAppCompleted = delegate{}; //  to be called when inapp purchase process is successfully completed
		
		public static event Action AirstrikePurchased;
	
		/// <summary>
		/// DontDestroyOnLoad keeps this handler and its plugin subscriptions across scene loads;
		/// initialize is static and guarded, so a second handler only logs.
		/// </summary>
		public void Start() {
			DontDestroyOnLoad (this);
			initialize();
		}
		
		// adding separate static variable so that this can be accessed without an instance being necessary
		public static bool ShouldQueryInventory = false;
		/// <summary>
		/// Set only in memory by a verified ad-removal purchase; after a restart it becomes true
		/// again only when the inventory query re-verifies that owned purchase.
		/// </summary>
		public static bool areAdsDisabled=false;
		
		
		#region Event Handlers
		
		/// <summary>
		/// Subscriptions follow the component's enabled state, and OnDisable removes the same nine
		/// handlers so the plugin's static events keep no reference to a disabled handler.
		/// </summary>
		void OnEnable()
		{
			// Listen to all events for illustration purposes
			
			// inAPP
			GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
			GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
			GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
			GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
			GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
			GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
			GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
			GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
			GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
			
		}

		void AdStatus(bool status)
		{
			print("Ad Status = "+status);
		}
	

		void OnDisable()
		{
			// inApp
			GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
			GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
			GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
			GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
			GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
			GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
			GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
			GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
			GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
		}
		
		void OnDestroy()
		{
		}
		#endregion

		
		#region InApp
		
		//For Iap

		private static bool	initialized			= false;

		/// <summary>
		/// The static flag makes GoogleIAB.init run at most once per run, even when several
		/// handlers start.
		/// </summary>
		public static void initialize(){
			if(!initialized){
				// IAP
				string key = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
				GoogleIAB.init( key );
				
				Debug.Log("after init");
				initialized = true;
			}
			else{
				Debug.Log("InApp Already initialized.");
			}
		}
		
		void itemDataRequestFailedEvent()
		{
			Debug.Log( "itemDataRequestFailedEvent" );
		}
		
		void purchaseUpdatesRequestFailedEvent()
		{
			Debug.Log( "purchaseUpdatesRequestFailedEvent" );
		}
		
		void onSdkAvailableEvent( bool isTestMode )
		{
			Debug.Log( "onSdkAvailableEvent. isTestMode: " + isTestMode );
		}

		void onGetUserIdResponseEvent( string userId )
		{
			Debug.Log( "onGetUserIdResponseEvent: " + userId );
		}
		
		/// <summary>
		/// Available billing sets ShouldQueryInventory and requests all fifteen products; the
		/// answer arrives in queryInventorySucceededEvent or queryInventoryFailedEvent.
		/// </summary>
		void billingSupportedEvent()
		{
			Debug.Log( "billingSupportedEvent" );
			
			ShouldQueryInventory=true;
			
			GoogleIAB.queryInventory( new string[] { InAppID_AdRemoval,InAppID_Coins1, 
				InAppID_Coins2, InAppID_Coins3,InAppID_Coins4,InAppID_Coins5,InAppID_Coins6,
				InAppID_Coins7,InAppID_Cash1, InAppID_Cash2, InAppID_Cash3,InAppID_Cash4,InAppID_Cash5,
				InAppID_Cash6,InAppID_Cash7} );
		}
		
		/// <summary>
		/// Only logs, so AdStatusRecieved is not raised when billing is unsupported.
		/// </summary>
		void billingNotSupportedEvent( string error )
		{
			Debug.Log( "billingNotSupportedEvent: " + error );
		}
		
		/// <summary>
		/// Only logs; crediting waits for the server check in verifyReceiptForAndroid instead of
		/// this plugin event.
		/// </summary>
		void purchaseSucceededEvent( GooglePurchase purchase )
		{
			Debug.Log( "purchaseSucceededEvent: " + purchase );
		}
		
		void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
		{
			Debug.Log( string.Format( "queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", purchases.Count, skus.Count ) );
			Prime31.Utils.logObject( purchases );
			Prime31.Utils.logObject( skus );

		// Each returned SKU's price is written into the shared price list under its productId.
		for(int i =0; i<skus.Count;i++)
		{
			
			Constants.InApp_PriceList[skus[i].productId]=skus[i].price;
		Debug.LogError(" InAPPGw ..."+skus[i].productId+" _____ "+skus[i].price);
			}

			// verify that all the purchase are valid - if the user has a history with us they could pop up
			for( var i = 0; i < purchases.Count; i++ )
			{
				// Owned purchases go through the same server check as new ones, so a verified pack
				// that was left unconsumed is credited and consumed here, and an owned ad removal
				// sets areAdsDisabled again.
				GooglePurchase purchase = purchases[i];
				verifyReceiptForAndroid(purchase.originalJson, purchase.signature);
			}
			
			// Ads are reported as on unless a verified ad removal has already set areAdsDisabled;
			// a later successful verification still raises AdStatusRecieved(true).
			if(!areAdsDisabled)
			AdStatusRecieved(false);
			
		}
		
		void queryInventoryFailedEvent( string error )
		{
			// A failed query leaves ads reported as on unless they were already disabled.
			Debug.Log( "queryInventoryFailedEvent: " + error );
			if(!areAdsDisabled)
			AdStatusRecieved(false);
		}
		
		void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
		{
			Debug.Log( "purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature );
			// Your app must call verifyPurchase here and disable your in-app purchase button until it returns
			// See the docs for more details: https://developer.android.com/training/in-app-billing/purchase-iab-products.html#Verify
			verifyReceiptForAndroid(purchaseData, signature);
		}
		
		
		//Demo Code not specific to this plugin. Customize as per your needs
		public void verifyReceiptForAndroid(string purchaseData, string signature)
		{
			// The callback gets a status code, a message and the SKU; only Success passes the SKU
			// to updateDataOnInAppSuccess, and any other code just logs, so nothing is credited or
			// consumed.
			Debug.Log( "verifyReceiptForAndroid. purchaseData: " + purchaseData + ", signature: " + signature);			
			
			ServerCallHandler.VerifyInappPurchase(this,purchaseData,signature, delegate(ServerConstants.ResponceStatusCodes code, string msg, string sku) {
				switch(code)
				{
				case ServerConstants.ResponceStatusCodes.Success:
					ServerCallHandler.PrintMessageInLog("Verification Success: "+msg);
					Debug.Log("Purchase successful with Product_id: "+sku); 
					updateDataOnInAppSuccess(sku);
					break;
				default:
					ServerCallHandler.PrintMessageInLog("Verification Failed: "+msg);
					break;
				}
			});
		}


		/// <summary>
		/// Raises InAppCompleted and then replaces it with an empty delegate, so each listener
		/// hears at most one completion and must subscribe again for the next purchase. The product
		/// ID picks one branch, and an unknown ID credits nothing after the event has already
		/// fired.
		/// </summary>
		void updateDataOnInAppSuccess(string purchase)
		{
			Debug.Log( "purchaseSucceededEvent: " + purchase );
			InAppCompleted(); // event to be used in greybkg to close the screen as well as video interstitials
			InAppCompleted=delegate {};

			if(purchase.Equals(InAppID_AdRemoval))
			{
				// Ad removal is never consumed, so it stays owned and comes back in later
				// inventory queries.
				AdStatusRecieved(true);
				areAdsDisabled=true;
			}
			else if(purchase.Equals(InAppID_Coins1))
			{
				// Each pack is consumed before crediting so it can be bought again.
				GoogleIAB.consumeProduct(InAppID_Coins1);
				PreferenceManager.incrementPlayerCoins(Coins1);
				// CashPurchased carries the coin count here and the cash amount in the cash
				// branches, so the number alone doesn't say which currency was bought.
				CashPurchased(Coins1);
			}
			else if(purchase.Equals(InAppID_Coins2))
			{
				GoogleIAB.consumeProduct(InAppID_Coins2);
				PreferenceManager.incrementPlayerCoins(Coins2);
				CashPurchased(Coins2);
			}
			else if(purchase.Equals(InAppID_Coins3))
			{
				GoogleIAB.consumeProduct(InAppID_Coins3);
				PreferenceManager.incrementPlayerCoins(Coins3);
				CashPurchased(Coins3);
			}
			else if(purchase.Equals(InAppID_Coins4))
			{
				GoogleIAB.consumeProduct(InAppID_Coins4);
				PreferenceManager.incrementPlayerCoins(Coins4);
				CashPurchased(Coins4);
			}
			else if(purchase.Equals(InAppID_Coins5))
			{
				GoogleIAB.consumeProduct(InAppID_Coins5);
				PreferenceManager.incrementPlayerCoins(Coins5);
				CashPurchased(Coins5);
			}
			else if(purchase.Equals(InAppID_Coins6))
			{
				GoogleIAB.consumeProduct(InAppID_Coins6);
				PreferenceManager.incrementPlayerCoins(Coins6);
				CashPurchased(Coins6);
			}
			else if(purchase.Equals(InAppID_Coins7))
			{
				GoogleIAB.consumeProduct(InAppID_Coins7);
				PreferenceManager.incrementPlayerCoins(Coins7);
				CashPurchased(Coins7);
			}

			else if(purchase.Equals(InAppID_Cash1))
			{
				GoogleIAB.consumeProduct(InAppID_Cash1);
				PreferenceManager.incrementPlayerCash(Cash1);
				CashPurchased(Cash1);
			}
			else if(purchase.Equals(InAppID_Cash2))
			{
				GoogleIAB.consumeProduct(InAppID_Cash2);
				PreferenceManager.incrementPlayerCash(Cash2);
				CashPurchased(Cash2);
			}
			else if(purchase.Equals(InAppID_Cash3))
			{
				GoogleIAB.consumeProduct(InAppID_Cash3);
				PreferenceManager.incrementPlayerCash(Cash3);
				CashPurchased(Cash3);
			}
			else if(purchase.Equals(InAppID_Cash4))
			{
				GoogleIAB.consumeProduct(InAppID_Cash4);
				PreferenceManager.incrementPlayerCash(Cash4);
				CashPurchased(Cash4);
			}
			else if(purchase.Equals(InAppID_Cash5))
			{
				GoogleIAB.consumeProduct(InAppID_Cash5);
				PreferenceManager.incrementPlayerCash(Cash5);
				CashPurchased(Cash5);
			}
			else if(purchase.Equals(InAppID_Cash6))
			{
				GoogleIAB.consumeProduct(InAppID_Cash6);
				PreferenceManager.incrementPlayerCash(Cash6);
				CashPurchased(Cash6);
			}
			else if(purchase.Equals(InAppID_Cash7))
			{
				GoogleIAB.consumeProduct(InAppID_Cash7);
				PreferenceManager.incrementPlayerCash(Cash7);
				CashPurchased(Cash7);
			}
			
		}
		
		
		/// <summary>
		/// An already owned item is not treated as a cancel: the inventory is queried again so the
		/// owned purchase is verified and credited through queryInventorySucceededEvent. The check
		/// is a case-sensitive substring match on the error text. Any other error raises
		/// InAppCanceled once and clears its listeners the same way InAppCompleted is cleared.
		/// </summary>
		void purchaseFailedEvent( string error )
		{
			Debug.Log( "purchaseFailedEvent: " + error );
			// the user could not authorize the payment for an in-app item. It failed.
			if(error.Contains("Item Already Owned"))
			{
				Debug.Log("Item Already Owned, now querying");
				GoogleIAB.queryInventory( new string[] { InAppID_AdRemoval,InAppID_Coins1, 
					InAppID_Coins2, InAppID_Coins3,InAppID_Coins4,InAppID_Coins5,InAppID_Coins6,
					InAppID_Coins7,InAppID_Cash1, InAppID_Cash2, InAppID_Cash3,InAppID_Cash4,InAppID_Cash5,
					InAppID_Cash6,InAppID_Cash7} );
				
			}
			else{
				InAppCanceled();
				InAppCanceled=delegate {};
			}
		}
		
		void consumePurchaseSucceededEvent( GooglePurchase purchase )
		{
			// Consume results only log; the credit was already given before consumeProduct was
			// called.
			Debug.Log( "consumePurchaseSucceededEvent: " + purchase );
		}
		
		void consumePurchaseFailedEvent( string error )
		{
			Debug.Log( "consumePurchaseFailedEvent: " + error );
		}
		
		
		///// Buttons Corresponding to the InApp Purchase
		
		#region Buttons
		public static void Purchase_AdRemoval()
		{
			Debug.Log("Purchasing ad removal");
			GoogleIAB.purchaseProduct(InAppID_AdRemoval);
		}
		
		/// <summary>
		/// Each Purchase_ method only starts the store flow for one product ID; they are static so
		/// menus need no instance, and the outcome arrives through
		/// purchaseCompleteAwaitingVerificationEvent or purchaseFailedEvent on the persistent
		/// handler.
		/// </summary>
		public static void Purchase_Cash1()
		{
			GoogleIAB.purchaseProduct(InAppID_Cash1);
		}

		public static void Purchase_Cash2()
		{
			GoogleIAB.purchaseProduct(InAppID_Cash2);
		}
		
		public static void Purchase_Cash3()
		{
			GoogleIAB.purchaseProduct(InAppID_Cash3);
		}
		
		public static void Purchase_Cash4()
		{
			GoogleIAB.purchaseProduct(InAppID_Cash4);
		}

		public static void Purchase_Cash5()
		{
			GoogleIAB.purchaseProduct(InAppID_Cash5);
		}

		public static void Purchase_Cash6()
		{
			GoogleIAB.purchaseProduct(InAppID_Cash6);
		}

		public static void Purchase_Cash7()
		{
			GoogleIAB.purchaseProduct(InAppID_Cash7);
		}

		public static void Purchase_Coins1()
		{
			GoogleIAB.purchaseProduct(InAppID_Coins1);
		}

		public static void Purchase_Coins2()
		{
			GoogleIAB.purchaseProduct(InAppID_Coins2);
		}

		public static void Purchase_Coins3()
		{
			GoogleIAB.purchaseProduct(InAppID_Coins3);
		}

		public static void Purchase_Coins4()
		{
			GoogleIAB.purchaseProduct(InAppID_Coins4);
		}

		public static void Purchase_Coins5()
		{
			GoogleIAB.purchaseProduct(InAppID_Coins5);
		}

		public static void Purchase_Coins6()
		{
			GoogleIAB.purchaseProduct(InAppID_Coins6);
		}

		public static void Purchase_Coins7()
		{
			GoogleIAB.purchaseProduct(InAppID_Coins7);
		}
		
		/// <summary>
		/// Runs the same query as billingSupportedEvent; restoring happens in
		/// queryInventorySucceededEvent, which re-verifies every owned purchase.
		/// </summary>
		public static void RestorePurchases()
		{
			GoogleIAB.queryInventory( new string[] { 	InAppID_AdRemoval,InAppID_Coins1, 
				InAppID_Coins2, InAppID_Coins3,InAppID_Coins4,InAppID_Coins5,InAppID_Coins6,
				InAppID_Coins7,InAppID_Cash1, InAppID_Cash2, InAppID_Cash3,InAppID_Cash4,InAppID_Cash5,
				InAppID_Cash6,InAppID_Cash7} );
		}
		
		#endregion

		//IOS Reactions
		void purchaseSuccessfulEvent_iOS(string productID)
		{

			// Raises events only, without consuming products or writing preferences; only ad
			// removal and packs 1 to 4 of each currency are matched, and other IDs do nothing.
			Debug.Log("*****purchaseSuccessfulEvent: " + productID);

			if(productID.Equals(InAppID_AdRemoval))
			{
				AdStatusRecieved(true);
				areAdsDisabled=true;
			}
			else if(productID.Equals(InAppID_Coins1))
			{
				CashPurchased(Coins1);
			}
			else if(productID.Equals(InAppID_Coins2))
			{
				CashPurchased(Coins2);
			}

			else if(productID.Equals(InAppID_Coins3))
			{
				CashPurchased(Coins3);
			}

			else if(productID.Equals(InAppID_Coins4))
			{
				CashPurchased(Coins4);
			}

			else if(productID.Equals(InAppID_Cash1))
			{

				CashPurchased(Cash1);
			}
			else if(productID.Equals(InAppID_Cash2))
			{

				CashPurchased(Cash2);
			}
			else if(productID.Equals(InAppID_Cash3))
			{

				CashPurchased(Cash3);
			}

			else if(productID.Equals(InAppID_Cash4))
			{

				CashPurchased(Cash4);
			}

		}

		void purchaseFailureEvent_iOS(string productID)
		{
			// Only logs, so no InAppCanceled is raised for a failed purchase on this path.
			Debug.Log("IOS: ******Store purchase fail");

		}
		#endregion

}
