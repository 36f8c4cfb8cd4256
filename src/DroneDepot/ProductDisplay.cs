/*
 * Fills a scrolling panel with one block per product from the product pool: a name label, the
 * supplier's name, and live views of its depot and order amounts. ProductList is a plain value
 * bundle of those fields plus the product's index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Vodeo;
using Vodeo.GameDesign.Resources;
using Vodeo.VoLog;
using static Vodeo.VoHelp;

namespace DroneDepot
{
  public struct ProductList
  {
    public Resource depotAmount;
    public Resource orderAmount;
    public string name;
    public float fee;
    public string supplier;
    public int index;
    public ProductList(Resource depotAmount, Resource orderAmount, string name, float fee, string supplier, int index)
    {
      this.depotAmount = depotAmount;
      this.orderAmount = orderAmount;
      this.name = name;
      this.fee = fee;
      this.supplier = supplier;
      this.index = index;
    }
  }
  public class ProductDisplay : MonoBehaviour
  {
    List<GameObject> generatedObjects = new List<GameObject>();
    List<ProductList> products = new List<ProductList>();

    public ProductPool productPool;
    public SupplierPool supplierPool;
    public SupplierMenuController menu;

    public Vodeo.GameDesign.Resources.ResourceView depotAmount;
    public Vodeo.GameDesign.Resources.ResourceView orderAmount;
    public GameObject depotAmountTemplate;
    public GameObject productInfoTemplate;

    // Start is called before the first frame update
    void Start()
    {
      GenerateMenuText();
    }

    public void GenerateMenuText()
    {
      // Create the text for each product
      GameObject content = GetComponentInChildren<ScrollRect>(true).content.gameObject;
      if(productPool != null)
      {
        // All products
        for(int i = 0; i < productPool.allProductData.GetLength(0); i++)
        {
          int  supplier = productPool.allProductData[i].supplier;
          string name = productPool.allProductData[i].name +" ";
          GenerateProductText(content, name);
          // The product's supplier field is used as an index into supplierPool.allSuppliers.
          name = supplierPool.allSuppliers[supplier].name +" ";
          GenerateProductText(content, name);
          GenerateResourceText(productPool.allProductData[i].depotAmount, content);
          GenerateResourceText(productPool.allProductData[i].orderAmount, content);
        }
      }
      else
      {
        Debug.Log("No product pool assigned");
      }
    }

    /// <summary>
    /// Binds a new copy of the amount template to the given Resource so the view follows that
    /// resource. The depotAmount field ends up holding the last view made, whichever amount it
    /// shows.
    /// </summary>
    public void GenerateResourceText(Resource resource, GameObject content)
    {
      GameObject item = Instantiate(depotAmountTemplate);
      item.transform.SetParent(content.transform, false);
      depotAmount = item.GetComponent<Vodeo.GameDesign.Resources.ResourceView>();
      depotAmount.SetResource(resource);
      item.SetActive(true);
    }

    /// <summary>
    /// Instantiates the info template as a child of content and sets its TextMeshPro text.
    /// </summary>
    public void GenerateProductText(GameObject content, string txt)
    {
      GameObject item = Instantiate(productInfoTemplate);
      item.transform.SetParent(content.transform, false);
      item.SetActive(true);
      item.GetComponent<TextMeshProUGUI>().text = txt;
      item.SetActive(true);
    }
  }
}
