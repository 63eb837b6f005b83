/*
 * Wraps Unity IAP behind static calls and checks each receipt with the game server. Initialize
 * fetches a product list from the server, registers it with a ConfigurationBuilder and starts
 * UnityPurchasing, with a persistent PurchaseManager instance as the store listener. Purchase
 * either reuses a purchase the store already delivered or opens the store dialog. ProcessPurchase
 * sends the receipt to the server through CheckReceipt, and the server reply decides whether the
 * store transaction is confirmed. All flow state is static (IsInitialized, IsLoading, the current
 * product and DTO, the pending list and the in-flight request), so only one purchase runs at a
 * time, and results go to the IPurchaseListener given to Initialize.
 */
using System;
using System.Collections.Generic;
using JALNEDOR.Json;
using UnityEngine;
using UnityEngine.Purchasing;
using JALNEDOR;

namespace JALNEDOR.Purchase {
	public class PurchaseManager : MonoBehaviour, IStoreListener {
		// Product management
		public static IStoreController StoreController{ get; private set; }
		public static IExtensionProvider ExtensionProvider { get; private set; }

		/// <summary>
		/// Moves Idle to Loading in Initialize, then to Complete in OnInitialized, and back to Idle
		/// when the product list or the store fails, or when the listener's success callback
		/// throws.
		/// </summary>
		public static InitializeStatus IsInitialized { get; private set; }
		/// <summary>
		/// Single-purchase guard: Purchase sets it, and it is cleared by the server callbacks, the
		/// store failure callback, restore failures, or an early rejection inside Purchase.
		/// </summary>
		public static bool IsLoading { get; private set; }
		public static string ProductId { get; private set; }

        /// <summary>
        /// The store product whose receipt is being checked; the matching server DTO below is
        /// chosen by productId in Purchase. The server callbacks' finally blocks clear both.
        /// </summary>
        public static Product CurrenrtProduct { get; private set; }
        public static ProductDto CurrenrtProductDto { get; private set; }

        private static IPurchaseListener _purchaseListener = null;

        public enum InitializeStatus{
			Idle = 0,
			Loading = 1,
			Complete = 2,
		}

        /// <summary>
        /// Server product list, used to find the DTO in Purchase and handed to the listener on a
        /// successful initialization.
        /// </summary>
        private static ProductJson _productJson = null;
        /// <summary>
        /// Non-null while a receipt check request is in flight; OnInitializedProcessPurchase
        /// refuses to start a second one.
        /// </summary>
        private static JsonController<PurchaseJson> _jsonController;


#region 支払ステータス

        private static PurchaseManager _purchaseManager;
        /// <summary>
        /// Store purchases received while no Purchase call was active, for example transactions the
        /// store delivers again at startup. They stay pending with the store until a later Purchase
        /// of the same product verifies them.
        /// </summary>
        private static List<Product> _purchasedProductList = new List<Product>();
        private static string _generateId = string.Empty;

        /// <summary>
        /// Matches on transactionID, so a transaction delivered twice is stored only once.
        /// </summary>
        private static void AddPurchasedProduct(Product product){
            for(int index = 0, max = _purchasedProductList.Count; index < max; index++){
                if(_purchasedProductList[index].transactionID == product.transactionID){
                    return;
                }
            }

            _purchasedProductList.Add(product);
        }

        /// <summary>
        /// Removes at most one entry; the de-duplicated add means there is at most one per
        /// transaction.
        /// </summary>
        private static void RemovePurchasedProduct(Product product){
            for(int index = _purchasedProductList.Count - 1; index >= 0; index--){
                if(_purchasedProductList[index].transactionID == product.transactionID){
                    _purchasedProductList.RemoveAt(index);
                    return;
                }
            }
        }

        /// <summary>
        /// Matches on storeSpecificId rather than transaction, so any pending purchase of the same
        /// product is returned, the earliest added first.
        /// </summary>
        private static Product GetPurchasedProduct(Product product){
            for(int index = 0, max = _purchasedProductList.Count; index < max; index++){
                if(_purchasedProductList[index].definition.storeSpecificId == product.definition.storeSpecificId){
                    return _purchasedProductList[index];
                }
            }

            return null;
        }


		/// <summary>
		/// Creates the listener object lazily on first use and keeps it across scene loads, because
		/// the store and restore callbacks arrive on instance methods.
		/// </summary>
		private static PurchaseManager Instance{
			get{
				if (_purchaseManager == null) {
					var obj = new GameObject ("PurchaseManager");
					DontDestroyOnLoad (obj);
					_purchaseManager = obj.AddComponent<PurchaseManager> ();
				}
				return _purchaseManager;
			}
		}

		/// <summary>
		/// Uses only the reachability the device reports; a server that cannot be reached still
		/// passes this check.
		/// </summary>
		private static bool HasNetworkConnection{
			get{ return (Application.internetReachability != NetworkReachability.NotReachable); }
		}

#endregion


		/// <summary>
		/// Initialize the specified purchaseListener.
		/// </summary>
		/// <param name="purchaseListener">Purchase listener.</param>
		public static void Initialize (IPurchaseListener purchaseListener) {
            // Uses the current user's GenerateId as the id sent with every server request.
            Initialize(purchaseListener, MainManager.User.GenerateId);
        }


        /// <summary>
        /// Initialize the specified purchaseListener.
        /// </summary>
        /// <param name="purchaseListener">Purchase listener.</param>
        public static void Initialize(IPurchaseListener purchaseListener, string generateId) {
            // 通信できるかチェック
            if (!HasNetworkConnection) {
                // These checks run before the new listener is stored. Their messages go to a
                // listener from an earlier Initialize call, or to no one on the first call.
                OnInitializeFailed("通信ができません");
                return;
            }

            // 初期化処理が実行中の場合は処理終了
            if (IsInitialized == InitializeStatus.Loading) {
                OnInitializeFailed("初期化処理が実行中です");
                return;
            }
            // 支払い処理中は処理を終了
            if (IsLoading) {
                OnInitializeFailed("他の課金処理が実行中です");
                return;
            }

            // Both are stored before the null check, so passing null also drops any earlier
            // listener.
            _generateId = generateId;
            _purchaseListener = purchaseListener;

            CurrenrtProduct = null;
            CurrenrtProductDto = null;

            if(_purchaseListener == null){
                OnInitializeFailed("IPurchaseListenerが登録されていません");
                return;
            }

            _productJson = null;
            // Loading is set before the request so a repeated Initialize is rejected until the
            // product list or the store reports back.
            IsInitialized = InitializeStatus.Loading;
            // Arguments are the URL, the success and failure callbacks, then alternating key and
            // value strings.
            new JsonController<ProductJson>(Url.Purchase("GetProductList"), OnGetProductListSuccess, OnGetProductListFailed, "generateId", _generateId);
        }




        /// <summary>
        /// 商品リストの取得に成功した場合
        /// </summary>
        /// <param name="json">Json.</param>
        private static void OnGetProductListSuccess(ProductJson json) {
            // 取得した商品リストを保存
            _productJson = json;

            // 標準の課金モジュールを使用する宣言
            var module = StandardPurchasingModule.Instance();

            // ビルダーを作成
            var builder = ConfigurationBuilder.Instance(module);

            // 商品リストを登録
            var ps = ProductParameter.ToProductParameter(_productJson.productList);
            Debug.Log(ps.ToString());
			// Null entries are skipped; each product is registered under its Name with its type
			// and store IDs.
			if (ps != null) {
				for (int index = 0, max = ps.Length; index < max; index++) {
					if (ps [index] == null) {
						continue;
					}
					builder.AddProduct (ps [index].Name, ps [index].ProductType, ps [index].IDs);
				}
			}

            // ストアコントローラー作成
            UnityPurchasing.Initialize(Instance, builder);
        }


        /// <summary>
        /// 商品リストの取得に失敗した場合
        /// </summary>
        private static void OnGetProductListFailed() {
            // Going back to Idle lets Initialize be called again.
            IsInitialized = InitializeStatus.Idle;
            _purchaseListener.OnInitializeFailed("商品リストの取得に失敗しまいした");
        }




        /// <summary>
        /// ストアコントローラーの作成に成功した場合
        /// </summary>
		public void OnInitialized(IStoreController controller, IExtensionProvider extensions){
            // ネットワークがオフラインは処理しない
            if (!HasNetworkConnection) {
                // Going offline before the store answers counts as a failure with
                // PurchasingUnavailable, which also resets the status to Idle.
                OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable);
                return;
            }

            // ストアコントローラーとエクステンションプロバイダーを登録
			StoreController = controller;
			ExtensionProvider = extensions;

			// Deferred purchase notifications are registered only on iOS and macOS players, where
			// the Apple extension exists.
			if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer ){
                var appleExtensions = ExtensionProvider.GetExtension<IAppleExtensions> ();
				appleExtensions.RegisterPurchaseDeferredListener(OnRegisterPurchaseDeferred);
			}

			// Complete is set before the listener runs. If the listener throws, the status drops
			// to Idle and the exception is only logged, while StoreController stays assigned.
			try{
                IsInitialized = InitializeStatus.Complete;
                _purchaseListener.OnInitializeSeccess(_productJson);
			}catch(Exception e){
                IsInitialized = InitializeStatus.Idle;
                Debug.LogError (e.Message);
			}
		}


        /// <summary>
        /// ストアコントローラーの作成に失敗した場合
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason initializationFailureReason) {
            // The listener hears twice: first a generic message, then the failure reason's name
            // through the string overload.
            IsInitialized = InitializeStatus.Idle;
            if (_purchaseListener != null){
                _purchaseListener.OnInitializeFailed("初期化処理に失敗しました");
			}

            OnInitializeFailed(initializationFailureReason.ToString());
        }


        /// <summary>
        /// ストアコントローラーの作成に失敗した場合
        /// </summary>
        /// <param name="error">Error.</param>
        private static void OnInitializeFailed(string error) {
            // Does nothing when no listener is registered.
            if (_purchaseListener != null) {
                _purchaseListener.OnInitializeFailed(error);
            }
        }


#region UnityIAPのListener
/// <summary>
/// Checks run in order: network, initialization, then any purchase in progress; none of these early
/// rejections change IsLoading.
/// </summary>
public static void Purchase(string productId){
            // ネットワークがオフラインは処理しない
            if (!HasNetworkConnection) {
                OnPurchaseFailed("通信ができません");
                return;
            }

            // 初期化処理が終わってない場合は処理を終了
            if (IsInitialized != InitializeStatus.Complete) {
                OnPurchaseFailed("初期化処理が終わっていません");
                return;
            }

            // 支払い処理中は処理を終了
            if (IsLoading == true) {
                OnPurchaseFailed("他の課金処理が実行中です");
                return;
            }

            // 支払い処理中のフラグ
            IsLoading = true;

            // If no entry matches productId, CurrenrtProductDto keeps its previous value; if
            // several match, the last one wins.
            CurrenrtProduct = null;
            for(int index = 0; index < _productJson.productList.Length; index++){
                if(_productJson.productList[index].productId == productId){
                    CurrenrtProductDto = _productJson.productList[index];
                }
            }

            ProductId = productId;

            // 支払い処理
            var product = StoreController.products.WithID(ProductId);
            // Looks for a purchase the store delivered earlier but that was not yet verified.
            var purchasedProduct = product != null ? GetPurchasedProduct(product) : null;

            // A missing product fails and clears the flag. A pending purchase is verified without
            // opening the store. An available product opens the store dialog, and its result
            // arrives in ProcessPurchase or OnPurchaseFailed. Anything else fails.
            if(product == null){
                IsLoading = false;
                OnPurchaseFailed("商品が存在しません");

            }else if(purchasedProduct != null){
                OnInitializedProcessPurchase(purchasedProduct);

            }else if(product.availableToPurchase){
                // ストアコントローラーを登録するため、ストアのダイアログが表示
                StoreController.InitiatePurchase(ProductId);

            }else{
                IsLoading = false;
                OnPurchaseFailed("商品が課金できる状態ではありません");
            }
        }


        /// <summary>
        /// 支払い完了
        /// </summary>
        /// <returns>The process purchase.</returns>
        /// <param name="e">E.</param>
		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e){
            // The listener hears about every purchase event before any receipt is handled.
            OnProcessPurchase(e);

            // 課金処理が成功した
            if (e != null) {
                // With no DTO, no Purchase call is active, so the product is only parked in the
                // pending list; otherwise its receipt is sent to the server.
                if(CurrenrtProductDto == null){
                    OnInitializeProcessPurchase(e.purchasedProduct);
                }else{
                    OnInitializedProcessPurchase(e.purchasedProduct);
                }
            }

            // Pending keeps the transaction open with the store, which delivers it again after the
            // next initialization until ConfirmPendingPurchase is called.
            return PurchaseProcessingResult.Pending;
		}

        private static void OnInitializeProcessPurchase(Product product){
            if (product == null) {
                return;
            }

            AddPurchasedProduct(product);
        }

        private static void OnInitializedProcessPurchase(Product product){
            // A product without a receipt cannot be checked by the server.
            if (product == null || string.IsNullOrEmpty(product.receipt)) {
                OnPurchaseFailed("有効な商品ではありません");
                return;
            }

            // Only one receipt check may be in flight at a time.
            if (_jsonController != null) {
                OnPurchaseFailed("通信中です");
                return;
            }

            CurrenrtProduct = product;
            CheckReceipt(CurrenrtProduct.receipt);
        }


        /// <summary>
        /// レシートをサーバーで確認する
        /// </summary>
        /// <param name="receipt">Receipt.</param>
        private static void CheckReceipt(string receipt){
            // The DTO supplies the server's product id. Without it, the server failure path runs
            // instead, which also clears the flow state and IsLoading.
            if(CurrenrtProductDto == null){
                OnPurchaseServerFailed();
                return;
            }

            // Six key and value pairs, written as alternating strings.
            string[] param = {"generateId", _generateId,
                              "productId", CurrenrtProductDto.id.ToString(),
                              "language", Application.systemLanguage.ToString(),
                              "receipt", receipt,
                              "appVer", Application.version,
                              "model", SystemInfo.deviceModel};
            // Keeping the request marks a receipt check as in flight until one of the two
            // callbacks clears it.
            _jsonController = new JsonController<PurchaseJson>(Url.Purchase("Purchase"), OnPurchaseServerSeccess, OnPurchaseServerFailed, param);
        }


        private static void OnProcessPurchase(PurchaseEventArgs purchaseEventArgs){
            Debug.LogError("OnProcessPurchase.OnProcessPurchase(purchaseEventArgs:" + (purchaseEventArgs != null ? purchaseEventArgs.ToString() : "null") + ")");

            try{
                if (_purchaseListener != null) {
                    _purchaseListener.OnProcessPurchase(purchaseEventArgs);
                }
            }catch(Exception e){
                throw e;
            }
        }


		/// <summary>
		/// 支払いがサーバー側で認証された場合
		/// </summary>
        private static void OnPurchaseServerSeccess(PurchaseJson purchaseJson) {
            string errorMessage;

            try {
                if(_purchaseListener == null){
                    OnPurchaseFailed("OnPurchaseServerSeccess(_purchaseListener : null)");
                    return;
                }

            	var purchaseStatus = PurchaseStatus.Failed;
                // Status values the enum does not define stay Failed and fall to the default
                // branch.
                if (Enum.IsDefined(typeof(PurchaseStatus), purchaseJson.status)) {
                    purchaseStatus = (PurchaseStatus)Enum.ToObject(typeof(PurchaseStatus), purchaseJson.status);
                    Debug.Log("OnPurchaseServerSeccess.StoreController.ConfirmPendingPurchase : " + purchaseStatus);

                }else{
                    Debug.Log("OnPurchaseServerSeccess.StoreController.ConfirmPendingPurchase : " + purchaseJson.status);
                }

                // Purchased and Tester succeed. Canceled, Refunded and Consumed are reported as
                // failures but still confirmed and removed. Any other status returns before
                // confirming, so that transaction stays pending with the store and in the list.
                switch(purchaseStatus){
                    case PurchaseStatus.Purchased:
                    case PurchaseStatus.Tester:
                        _purchaseListener.OnPurchaseSeccess(purchaseJson);
                        break;

                    case PurchaseStatus.Canceled:
                    case PurchaseStatus.Refunded:
                    case PurchaseStatus.Consumed:
                        OnPurchaseFailed("OnPurchaseServerSeccess.PurchaseStatus : " + purchaseStatus);
                        break;

                    default:
                        OnPurchaseFailed("OnPurchaseServerSeccess.PurchaseStatus : " + purchaseStatus);
                        return;
                }

                // Confirming closes the store transaction; removing it keeps a later Purchase of
                // the same product from checking this receipt again.
                StoreController.ConfirmPendingPurchase(CurrenrtProduct);
                RemovePurchasedProduct(CurrenrtProduct);

            }catch(Exception e){
                // The error is reported to the listener and then rethrown, after the finally block
                // has run.
                errorMessage = "OnPurchaseServerSeccess error : " + e.Message;
                Debug.Log(errorMessage);
                OnPurchaseFailed(errorMessage);

                throw e;
                    
            }finally{
                // Runs on every path, including the early returns, so the next Purchase starts
                // from a clean state.
                IsLoading = false;

                _jsonController = null;
                CurrenrtProduct = null;
                CurrenrtProductDto = null;
                ProductId = null;
            }
        }


		/// <summary>
        /// 支払いがサーバー側で認証されなかった場合
        /// </summary>
        private static void OnPurchaseServerFailed() {
            // Reached when the request fails, or when CheckReceipt finds no DTO.
            Debug.LogError ("PurchaseManager.OnPurchaseServerFailed()");

            try {
                if (_purchaseListener != null) {
                    _purchaseListener.OnPurchaseFailed("サーバーでの処理が失敗しました");
                }
            } catch (Exception e) {
                throw e;
            } finally {
                // Same reset as after a server reply, so a failed check does not block later
                // purchases.
                IsLoading = false;

                _jsonController = null;
                CurrenrtProduct = null;
                CurrenrtProductDto = null;
                ProductId = null;
            }
        }


		/// <summary>
		/// 会計済みでない支払いを完了する
		/// </summary>
		/// <param name="product">Product.</param>
		public void OnRegisterPurchaseDeferred(Product product){
			// Forwards the deferred product to the listener and leaves IsLoading unchanged.
			Debug.Log ("OnRegisterPurchaseDeferred(Product product : " + product.ToString () + ")");
            _purchaseListener.OnRegisterPurchaseDeferred(product);
		}


		/// <summary>
		/// 支払いの履歴からアイテムを消費する
		/// </summary>
		public static void RestoreNonConsumableIOS() {
			// デバイスがiOSでない場合は処理終了
			if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.OSXPlayer) {
				// Every guard reports through OnRestoreTransactionsFailed, which also clears
				// IsLoading.
				Instance.OnRestoreTransactionsFailed ("iOS環境ではありません");
				return;
			}

            // 初期化処理が終わってない場合は処理を終了
            if (IsInitialized != InitializeStatus.Complete) {
                Instance.OnRestoreTransactionsFailed("初期化が終わっていません");
                return;
            }

			// ネットワークがオフラインは処理しない
			if (!HasNetworkConnection) {
                Instance.OnRestoreTransactionsFailed("通信ができません");
                return;
			}

			// ストアを取得
			var _appleExt = ExtensionProvider.GetExtension<IAppleExtensions> ();

			// 支払い済みアイテムを消費する
			_appleExt.RestoreTransactions (Instance.OnRestoreTransactionsSuccess);
		}


		/// <summary>
		/// 支払いの履歴からアイテムを消費した場合
		/// </summary>
		/// <param name="result">If set to <c>true</c> result.</param>
		public void OnRestoreTransactionsSuccess(bool result){
			// The store's result flag goes straight to the listener.
			Debug.Log ("OnRestoreTransactionsSuccess(bool " + result + ")");

            _purchaseListener.OnRestoreTransactionsSuccess(result);
		}


		/// <summary>
		/// 支払いの履歴からアイテムの消費に失敗した場合
		/// </summary>
		/// <param name="error">Error.</param>
		public void OnRestoreTransactionsFailed(string error){
			Debug.LogError ("OnRestoreTransactionsFailed(string error : " + error + ")");

            try{
                if (_purchaseListener != null) {
                    _purchaseListener.OnRestoreTransactionsFailed(error);
                }

            }catch(Exception e){
                throw e;

            }finally{
                // Cleared even when the listener throws.
                IsLoading = false;
            }
		}




		/// <summary>
		/// 支払いに失敗した場合
		/// </summary>
        /// <param name="item">Item.</param>
        /// <param name="r">Failure reason.</param>
        public void OnPurchaseFailed(Product item, PurchaseFailureReason r){
            // The store rejected or aborted a purchase. The listener gets a generic message, then
            // a detail line with the receipt, or "null" if there is none, and the failure reason.
            try{
                if (_purchaseListener != null){
                    _purchaseListener.OnPurchaseFailed("課金処理が失敗しました");
                }

                var receipt = "null";
                if (item != null && !string.IsNullOrEmpty(item.receipt)) {
                    receipt = item.receipt;
                }
                OnPurchaseFailed("Product:" + receipt + ", PurchaseFailureReason:" + r.ToString());

            }catch(Exception e){
                throw e;

            }finally{
                // Only IsLoading is reset here; the current product and DTO keep their values.
                IsLoading = false;
            }
		}


        /// <summary>
        /// Logs and forwards the message only. Resetting IsLoading is left to the caller.
        /// </summary>
        private static void OnPurchaseFailed(string error){
            Debug.LogError("PurchaseManager.OnPurchaseFailed(error:" + (!string.IsNullOrEmpty(error) ? error : "null") + ")");

            try{
                if (_purchaseListener != null){
                    _purchaseListener.OnPurchaseFailed(error);
                }

            }catch(Exception e){
                throw e;
            }
        }

#endregion
/// <summary>
/// Posts one error record with no callbacks and returns the request object to the caller.
/// </summary>
private static JsonController<JsonBase> InsertHistoryPurchaseFailed(string error){
    string[] param = {"error", error};
    var jsonBase = new JsonController<JsonBase>(Url.Purchase("InsertHistoryPurchaseFailed"), null, null, param);

    return jsonBase;
}

		/// <summary>
		/// Converts each argument to a string and posts eleven key and value pairs, with no
		/// callbacks.
		/// </summary>
		private static JsonController<JsonBase> InsertHistoryPurchaseFailed(int status, int userId, int productId, string language, string store, string transactionId, string payload, string receipt, string appVer, string model, string error){
			string[] param = {"status", status.ToString(),
				"userId", userId.ToString(),
				"productId", productId.ToString(),
				"language", language,
				"store", store,
				"transactionId", transactionId,
				"payload", payload,
				"receipt", receipt,
				"appVer", appVer,
				"model", model,
				"error", error};
			
			var jsonBase = new JsonController<JsonBase>(Url.Purchase("InsertHistoryPurchaseFailed"), null, null, param);

			return jsonBase;
		}

	}
}
