// Stand-in for the in-app billing plug-in: reads the store's product list that the host fills; every purchase answers unpaid.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class UM_ProductTemplate {
	public string title, description, price;
}

[Serializable]
public class UM_InAppProduct {
	public string id;
	public bool IsConsumable;
	public UM_ProductTemplate AndroidTemplate = new UM_ProductTemplate();

	public UM_InAppProduct() { }
	public UM_InAppProduct(string id, string title, string description, string price, bool consumable) {
		this.id = id; IsConsumable = consumable;
		AndroidTemplate.title = title; AndroidTemplate.description = description; AndroidTemplate.price = price;
	}
}

public class UM_PurchaseResult {
	public bool isSuccess;
	public UM_InAppProduct product;
}

public class UM_BillingExample : MonoBehaviour {
	// Host: the store's product list, as the store's console holds it.
	public static List<UM_InAppProduct> StoreProducts = new List<UM_InAppProduct>();
	// Record: the ids asked for.
	public List<string> purchaseRequests = new List<string>();
	List<UM_InAppProduct> products = new List<UM_InAppProduct>();

	public void StartIAP(GameObject systemObject) {
		products = new List<UM_InAppProduct>(StoreProducts);
		systemObject.SendMessage("InAppProductsReadyCallBack", products.Count > 0);
	}

	public List<UM_InAppProduct> ProductResult() { return products; }

	// Never paid: the caller always gets isSuccess false.
	public void BuyProduct(string id, GameObject caller) {
		purchaseRequests.Add(id);
		UM_PurchaseResult result = new UM_PurchaseResult();
		result.product = products.Find(p => p.id == id) ?? new UM_InAppProduct(id, "", "", "", false);
		caller.SendMessage("InAppProductsBoughtCallBack", result);
	}

	// Nothing was ever bought, so nothing is restored.
	public void IosRestorePurchases() { }
}
