/*
 * Matches the store's products from SystemaScript to five fixed slots by product id and writes
 * each price into its GUI label through GUIController.SetLabel. The constructor finds the
 * "zSystem" object, so it must exist and be active in the scene. SetProductsList can be called
 * repeatedly and stops doing work once all five slots are filled.
 */
using UnityEngine;
using System;

public class InappPurchase 
{		
	public SystemaScript.InAppProds[] inappProdArray;

	private int totProducts;
	private SystemaScript systemaScript;
    private GUIController guiControllerScript;
    /// <summary>
    /// Set once every slot holds a product; after that SetProductsList does nothing.
    /// </summary>
    private bool inappOnce; 

    public InappPurchase(GUIController guiScriptRef) {
		// Five slots, one for each product id handled in SetProductsList.
		totProducts = 5;

        inappOnce = false; 

		inappProdArray = new SystemaScript.InAppProds[totProducts];
		systemaScript = GameObject.Find("zSystem").GetComponent<SystemaScript>();
		guiControllerScript = guiScriptRef;
	}

    /// <summary>
    /// Returns false at the first empty slot and logs the ids of the slots filled before it.
    /// </summary>
    private bool CheckProducts() { 
        bool result = true; 
        for (int i = 0; i < inappProdArray.Length; i++) { 
            if (inappProdArray[i] == null) { 
                result = false; 
                break; 
            } 
            Debug.Log(i + " prod name " + inappProdArray[i].id); 
        } 
        return result; 
    } 

	public void SetProductsList() {
		// Skipped while the store is not ready. Each pass re-fills slots and labels from the
		// current product list.
		if(systemaScript.inapp != null && !inappOnce) {
            foreach (SystemaScript.InAppProds prod in systemaScript.inappProds) { 
                if (prod.id == "lifeX1") {
                    inappProdArray[0] = prod;
                    guiControllerScript.SetLabel("LifeX1Price", prod.price); 
                } else if (prod.id == "lifeX3") { 
                    inappProdArray[1] = prod;
                    guiControllerScript.SetLabel("LifeX3Price", prod.price); 
                } else if (prod.id == "lifeX5") {
                    inappProdArray[2] = prod;
                    guiControllerScript.SetLabel("LifeX5Price", prod.price); 
                } else if (prod.id == "OldLadyX3") {
                    inappProdArray[3] = prod;
                    // SetLabel throws when the label is not in this scene's label hash, so the
                    // error is logged instead. The life price labels are set without this guard.
                    try {
                        guiControllerScript.SetLabel("OldLadyX3Price", prod.price);
                    } catch (System.Exception) {
                        Debug.LogWarning("set di una label (OldLadyX3Price) non presente in questa scena");
                    }
                } else if (prod.id == "WipX3") {
                    inappProdArray[4] = prod;
                    try {
                        guiControllerScript.SetLabel("WipX3Price", prod.price);
                    } catch (System.Exception) {
                        Debug.LogWarning("set di una label (WipX3Price) non presente in questa scena");
                    }
                }
            }

            // Only a full set of five products stops further refreshes; otherwise the next call
            // tries again.
            if (this.CheckProducts()) {
                inappOnce = true;
            }
		}
	}	
}
