/*
 * Serializable catalogue of purchase products, each with store identifiers, currency, count and
 * product type as text, and its price both as a number and as a display string.
 */
using UnityEngine;

namespace Brimelin.Class
{
    [System.Serializable]
    public class IAPClass
    {
        public PurchaseClass[] purchaseList;
    }

    [System.Serializable]
    public class PurchaseClass
    {
        public string Id;
        public string StoreSpecificId;
        public string CurrencyCode;
        public int Count;
        public string ProductTypeStr;
        public float Price;
        public string PriceString;
        public string Title;
        public string Description;
    }
}
