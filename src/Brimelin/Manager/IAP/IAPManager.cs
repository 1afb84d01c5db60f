/*
 * Runs purchases through Unity IAP and credits the OTYA_COUNT save value. OnInitializePurchasing
 * loads the product table from the "purchase" JSON into PurchaseDic, registers the catalog
 * products and starts UnityPurchasing. The store then calls OnInitialized, which stores the
 * controller and extension provider, making IsInitialized true, and copies localized prices and
 * titles into PurchaseDic. OnBuy starts a purchase whose outcome arrives in ProcessPurchase or
 * OnPurchaseFailed. m_isRestore marks a restore started by OnRestore, so ProcessPurchase grants
 * nothing while it runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Purchasing;
using Brimelin.Base;
using Brimelin.Manager.Data;
using Brimelin.Manager.UI;
using Brimelin.Manager.Game;
using Brimelin.Manager.Resource;
using Brimelin.Class;
using Brimelin.Utility;

/// <summary>
/// 課金処理を管理するクラス
/// </summary>
namespace Brimelin.Manager.IAP {
    public class IAPManager : BaseSingletonMonoBehaviour<IAPManager>, IStoreListener {
        // 初期化済みフラグ
        private static bool IsInitialized {
            get{
                // Both fields stay null until OnInitialized runs, so after a failed initialization
                // this stays false and OnBuy and OnRestore start initialization again.
                return (StoreController != null && StoreExtensionProvider != null);
            }
        }

        // ストアコントローラ
        public static IStoreController StoreController;

        // ストア拡張コントローラ
        public static IExtensionProvider StoreExtensionProvider;

        // 処理中フラグ
        public bool IsBuyPprocessing = false;

        // リストア用フラグ
        private bool m_isRestore = false;

        // プロダクトIDに対する商品情報
        public static Dictionary<string, PurchaseClass> PurchaseDic;
        
        /// <summary>
        /// ストアの初期化処理
        /// </summary>
        public void OnInitializePurchasing() {
            // Once the callbacks have arrived, the early return stops PurchaseDic and the store
            // setup from being rebuilt. Until then, every call reloads the JSON and starts
            // initialization again.
            if(IsInitialized) {
                return;
            }

            // バリューデータの読み込み
            IAPClass purchaseData = ResourceManager.OnLoadResurce<IAPClass>(ResourceManager.ResurceEnum.JSON, "purchase");
            PurchaseDic = new Dictionary<string, PurchaseClass>();
            foreach(PurchaseClass pData in purchaseData.purchaseList) {
                // Dictionary.Add throws on a repeated Id, so each Id in the JSON must be unique.
                PurchaseDic.Add(pData.Id, pData);
            }

            //ビルダーの生成
            var module = StandardPurchasingModule.Instance();

            // GooglePlayProPurchasingモジュール無し時に動作確認するかどうかのフラグの設定
            module.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;
            if(SystemUtility.IsEditor) {
                module.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;
            }

            var builder = ConfigurationBuilder.Instance(module);

            if(SystemUtility.IsAndroid) {
                builder.Configure<IGooglePlayConfiguration>().SetPublicKey("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
            }

            // Registers each product in the default IAP catalog under its catalog id, and attaches
            // any store-specific IDs so each store can look it up by its own identifier.
            foreach(var product in ProductCatalog.LoadDefaultCatalog().allProducts) {
                if( product.allStoreIDs.Count > 0) {
                    var ids = new IDs();
                    foreach(var storeID in product.allStoreIDs) {
                        ids.Add(storeID.id, storeID.store);
                    }
                    builder.AddProduct(product.id, product.type, ids);
                } else {
                    builder.AddProduct(product.id, product.type);
                }
            }

            // Initialization is asynchronous; the result comes back later through OnInitialized or
            // OnInitializeFailed on this listener.
            UnityPurchasing.Initialize(this, builder);
        }

        /// <summary>
        /// 商品購入処理
        /// </summary>
        public void OnBuy(string id) {
            // The flag is raised before any check, and each branch below clears it only in the
            // close callback of a dialog.
            IsBuyPprocessing = true;
           
            if( IsInitialized ) {
                Product targetProduct = StoreController.products.WithID(id);
                if (targetProduct != null && targetProduct.availableToPurchase ) {
                    // The outcome comes back through ProcessPurchase or OnPurchaseFailed.
                    StoreController.InitiatePurchase(targetProduct);
                } else {
                    SystemUtility.OnIndicatorStop();
                    UIManager.I.OnInitDialogUI(UIManager.I.CurrentParent, DialogUI.DialogEnum.SUBMIT,
                        "購入に失敗しました。", "通信状況を確認してください。", "わかった", "",
                        () => {
                            IsBuyPprocessing = false;
                            if(UIManager.I.purchaseUIObject != null) {
                                UIManager.I.purchaseUIObject.GetComponent<PurchaseUI>().OnPurchaseBuyFailure();
                            }
                        }
                    );
                }
            } else {
                SystemUtility.OnIndicatorStop();
                UIManager.I.OnInitDialogUI(UIManager.I.CurrentParent, DialogUI.DialogEnum.SUBMIT,
                    "購入に失敗しました。", "通信状況を確認してください。", "わかった", "",
                    () => {                            
                        IsBuyPprocessing = false;
                        if(UIManager.I.purchaseUIObject != null) {
                            UIManager.I.purchaseUIObject.GetComponent<PurchaseUI>().OnPurchaseBuyFailure();
                        }
                    }
                );

                // Only initialization is retried here, not the purchase, so the user has to buy
                // again once the store is ready.
                OnInitializePurchasing();
            }
        }

        /// <summary>
        /// 購入の復元
        /// </summary>
        public void OnRestore() {
            // 初期化前の場合は再試行
            if (!IsInitialized) {
                SystemUtility.OnIndicatorStop();
                UIManager.I.OnInitDialogUI(UIManager.I.CurrentParent, DialogUI.DialogEnum.SUBMIT,
                    "復元に失敗しました", "通信状況を確認してください。", "わかった", ""
                );
                OnInitializePurchasing();
                return;
            }

            // Set before the restore starts, so ProcessPurchase calls for restored transactions
            // grant nothing; the callback clears it when the restore ends.
            m_isRestore = true;
            StoreExtensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions((result) => {
                SystemUtility.OnIndicatorStop();
                m_isRestore = false;

                // Only a failed restore shows a dialog; a successful one ends without any message.
                if(!result) {
                    UIManager.I.OnInitDialogUI(UIManager.I.CurrentParent, DialogUI.DialogEnum.SUBMIT,
                        "復元に失敗しました。", "通信状況を確認してください。", "わかった", ""
                    );
                }
            });
        }
        
        /// <summary>
        /// 初期化完了時のコールバック
        /// </summary>
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
            Debug.Log("Purchase OnInitialized Success.");
            
            // コントローラを保持しておく
            StoreController = controller;
            StoreExtensionProvider = extensions;

            // 商品ごとの情報を更新
            foreach(var item in StoreController.products.all) {
                // Products missing from PurchaseDic are skipped, so the JSON decides which items
                // get display data.
                if(PurchaseDic.ContainsKey(item.definition.id)) {
                    PurchaseClass targetData = PurchaseDic[item.definition.id];
                    targetData.CurrencyCode = item.metadata.isoCurrencyCode;
                    targetData.ProductTypeStr = item.definition.type.ToString();
                    // A JPY price is shown as the yen sign plus the whole-number price, so 120.0
                    // gives "￥120". Other currencies use the "c" format of the device's current
                    // culture, so 0.99 under an en-US culture gives "$0.99".
                    if(string.Equals(targetData.CurrencyCode.ToLower(), "jpy")) {
                        targetData.Price = (float)item.metadata.localizedPrice;
                        targetData.PriceString = "￥" + Mathf.FloorToInt(targetData.Price);
                    } else {
                        targetData.Price = (float)item.metadata.localizedPrice;
                        targetData.PriceString = targetData.Price.ToString("c", CultureInfo.CurrentCulture);
                    }
                    targetData.Title = item.metadata.localizedTitle;
                    targetData.Description = item.metadata.localizedDescription;

                    PurchaseDic[item.definition.id] = targetData;
                }
            }

            // Appleストア系の購入の復元
            StoreExtensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions((result) => {
            });
        }

        /// <summary>
        /// 初期化失敗時のコールバック
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason error) {
            Debug.Log("Purchase OnInitialized Failed:" + error);
        }
        
        /// <summary>
        /// 購入成功時
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
            Debug.Log("Purchase Buy Success");

            SystemUtility.OnIndicatorStop();

            // During a restore nothing is credited and no dialog opens, but the transaction is
            // still reported complete below.
            if(!m_isRestore) {
                // The old count is kept for the dialog callback. For example, 10 owned plus a
                // product Count of 5 saves 15, and the callback receives 10.
                int otyaCount = DataManager.OnGet<int>(DataManager.SaveKeyEnum.OTYA_COUNT);
                DataManager.OnSave(
                    DataManager.SaveKeyEnum.OTYA_COUNT,
                    otyaCount + PurchaseDic[args.purchasedProduct.definition.id].Count,
                    true
                );

                UIManager.I.OnInitDialogUI(UIManager.I.CurrentParent, DialogUI.DialogEnum.SUBMIT, "ご購入ありがとうございます！",
                    "お茶が" + PurchaseDic[args.purchasedProduct.definition.id].Count + "杯\n追加されます。", "わかった", "",
                    () => {
                        // On the BAITO screen the counter is updated at once. Elsewhere a particle
                        // travels from the dialog to the header's OtyaText, and the counter update
                        // runs when it arrives.
                        if (GameManager.CurrentGameEvent == GameManager.GameEventEnum.BAITO){
                            UIManager.I.OnGraduallySetOtyaUIByCurrentGameEvent(otyaCount);
                        } else {
                            // パーティクルと共に変更
                            UIManager.I.OnInitLerpParticleSystemObject(
                                // 初期地点と目標地点
                                UIManager.I.CurrentDialogObject.transform.position, UIManager.I.CurrentStatusHeaderUI.OtyaText.transform.position,
                                // ↑目標地点についたら実行する処理を渡す
                                () => { UIManager.I.OnGraduallySetOtyaUIByCurrentGameEvent(otyaCount); }
                            );
                        }
                        // The flag is cleared once the counter update has been started, and then
                        // any open purchase UI is told the purchase finished.
                        IsBuyPprocessing = false;
                        if(UIManager.I.purchaseUIObject != null) {
                            UIManager.I.purchaseUIObject.GetComponent<PurchaseUI>().OnPurchaseBuyComplete();
                        }
                    },
                    null
                );
            }

            // Complete tells Unity IAP the purchase has been handled, so it is not kept pending
            // and delivered again.
            return PurchaseProcessingResult.Complete;
        }

        /// <summary>
        /// 購入失敗時
        /// </summary>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
            SystemUtility.OnIndicatorStop();
            // failureReason is not read, so every failure shows the same dialog, and only closing
            // it clears IsBuyPprocessing.
            UIManager.I.OnInitDialogUI(UIManager.I.CurrentParent, DialogUI.DialogEnum.SUBMIT,
                "購入に失敗しました。", "通信状況を確認してください", "わかった", "",
                () => {                        
                    IsBuyPprocessing = false;
                    if(UIManager.I.purchaseUIObject != null) {
                        UIManager.I.purchaseUIObject.GetComponent<PurchaseUI>().OnPurchaseBuyFailure();
                    }
                }
            );
        }
    }
}
