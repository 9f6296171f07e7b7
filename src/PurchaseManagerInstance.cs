/*
 * Defines the store-independent purchase API that subclasses implement: ownership checks, purchase
 * counts, prices, purchasing with a result callback, and restoring. The base builds the
 * product-to-store-ID table when it is constructed and lets subclasses raise a shared restore
 * event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class PurchaseManagerInstance
{
    protected Dictionary<Metro2033Product, ProductInfo> Products = new Dictionary<Metro2033Product, ProductInfo>();

    /// <summary>
    /// FillDefaultProducts is a virtual call from the base constructor, so the override runs before
    /// any derived constructor body.
    /// </summary>
    public PurchaseManagerInstance()
    {
        FillDefaultProducts(Products);
    }

    public event Action OnPurchasesRestored;

    protected void RaisePurchasesRestored()
    {
        if (OnPurchasesRestored != null) { OnPurchasesRestored(); }
    }
    

    #region Properties
    public abstract bool IsPremium
    {
        get;
    }

    public abstract bool IsPolish
    {
        get;
    }

    public abstract bool IsSpain
    {
        get;
    }

    #endregion

    public abstract int GetPurchaseCount(Metro2033Product product);

    public abstract void FillDefaultProducts(Dictionary<Metro2033Product, ProductInfo> products);

    public abstract void PurchaseProduct(Metro2033Product product, Action<bool> callback);

    public abstract bool CheckNonConsumableProductPurchasedForAd(Metro2033Product product);

    public abstract bool CheckNonConsumableProductPurchased(Metro2033Product product);

    public abstract string ExtractProductPrice(Metro2033Product product);

    public abstract void RestorePurchases();
}
