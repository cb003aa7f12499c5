/*
 * Declares the callback signatures for in-app purchase events: restoring transactions, querying
 * inventory, download updates, purchase updates, success and failure, consumption, and signature
 * verification. It also declares an enum that classifies purchase failures. Handlers that match
 * these delegates receive the purchase, error, SKU or download objects directly.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// イベントのデリゲート定義
/// </summary>
public delegate void RestoreTransactionSuccessEvent();
public delegate void RestoreTransactionFailedEvent(InAppPurchaseError error);
public delegate void RestoreTransactionGetItem(string productID);

public delegate void QueryInventoryFailedEvent(InAppPurchaseError error);
/// <summary>
/// A successful query delivers both the purchases and the SKU details in one call.
/// </summary>
public delegate void QueryInventorySucceededEvent(List<InAppPurchase> purchase, List<InAppSkuInfo> skus);
public delegate void PaymentQueueUpdateDownloadEvent(List<InAppDownload> downloads);

// 支払い成功/失敗イベント
public delegate void PurchaseAwaitingConfirm(InAppPurchase purchase);

public delegate void PurchaseUpdateFailedEvent(InAppPurchaseError error);
public delegate void PurchaseUpdateSucceededEvent(List<InAppPurchase> purchases);

/// <summary>
/// The second argument lets a handler tell an error apart from a cancellation.
/// </summary>
public delegate void PurchaseFailedEvent(InAppPurchaseError error, E_IN_APP_PURCHASE_ERROR_TYPE errorType);
public delegate void PurchaseSucceededEvent(InAppPurchase purchase);

// 消費成功/失敗イベント
public delegate void ConsumePurchaseFailedEvent(InAppPurchaseError error);
public delegate void ConsumePurchaseSucceededEvent(InAppPurchase purchase);

public delegate void PurchaseCompleteAwaitingVerificationEvent(InAppVerifiSignature data);

/// <summary>
/// ERROR is 0 and CANCEL is 1.
/// </summary>
public enum E_IN_APP_PURCHASE_ERROR_TYPE
{
    ERROR,
    CANCEL,    
};
