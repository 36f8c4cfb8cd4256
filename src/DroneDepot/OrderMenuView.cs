/*
 * Rebuilds a scrolling text list of all open orders from the order pool. Each GenerateText call
 * first hands the previous entries to the supplier menu's ClearPrefabs. It then instantiates one
 * copy of the text template per order under the ScrollRect's content.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.UI;
using Vodeo.GameDesign.Resources;
using Vodeo.VoLog;
using static Vodeo.VoHelp;

namespace DroneDepot
{
  public class OrderMenuView : MonoBehaviour
  {
    List<GameObject> generatedObjects = new List<GameObject>();
    public SupplierMenuController menu;
    public GameObject pool;

    public GameObject textTemplate;
    SupplierPool supplierPool;
    ProductPool productPool;
    OrderPool orderPool;
    // Start is called before the first frame update
    void Start()
    {
      SetPools(pool);
      GenerateText();
    }
    public void SetPools(GameObject pool)
    {
      supplierPool = pool.GetComponent<SupplierPool>();
      productPool = pool.GetComponent<ProductPool>();
      orderPool = pool.GetComponent<OrderPool>();
    }
    public void GenerateText()
    {
      // Entries from the previous call go to ClearPrefabs first; this runs whenever an order is
      // added, fulfilled or its rating drops.
      menu.ClearPrefabs(generatedObjects);
      // Create the text for each
      GameObject content = GetComponentInChildren<ScrollRect>(true).content.gameObject;
      if(orderPool != null)
      {
        // Order numbers are list positions counted from 0, so they shift when an earlier order is
        // removed.
        int orderNumber = 0;
        foreach(OrderState order in orderPool.allOrders)
        {
          string list = "";
          int rating = 0;
          float time = 0f;
          int numOfProducts = order.productInfo.GetLength(0);
          // timeInfo holds elapsed time, time limit and rating; the first is shown rounded to one
          // decimal and the last as an int rating.
          time = Round(order.timeInfo.First(), 1);
          rating = (int)order.timeInfo.Last();
          foreach(string id in order.productInfo)
          {
            // Each id is looked up in the product data to show its name, and every entry is
            // followed by ", ", so the list text ends with one.
            int index = productPool.GetIndexFromId(id);
            list += productPool.allProductData[index].name +" "+id+", ";
          }

          GameObject item = Instantiate(textTemplate);
          generatedObjects.Add(item);
          item.SetActive(true);
          item.transform.SetParent(content.transform, false);
          item.GetComponent<TextMeshProUGUI>().text = "Order#: "+orderNumber +"\nItems: "+list
            +" # of items: "+numOfProducts +" Time: "+ time+" Rating: "+rating;
          orderNumber++;
        }
      }
      else
      {
        Debug.Log("orderPool is null");
      }
    }
  }
}
