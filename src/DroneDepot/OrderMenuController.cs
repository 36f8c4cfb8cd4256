/*
 * Handles order fulfilment and id lookups against the product, supplier and order pool components
 * found on one shared pool object. FulfillOrder is subscribed to onOrderFulfilled while enabled,
 * so invoking that action settles an order. Stock and order counts drop, suppliers are paid, and
 * the order list view is rebuilt.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vodeo.GameDesign.Resources;
using Vodeo.VoLog;


namespace DroneDepot
{
  public class OrderMenuController : MonoBehaviour
  {
    public GameObject pool;

    public SupplierMenuController supplierMenu;

    public DepotController depotController;
    SupplierPool supplierPool;
    ProductPool productPool;
    OrderPool orderPool;

    public List<DepotObject> productList;

    public Product product;

    GameObject[] productArray;

    public Action<OrderState> onOrderFulfilled;

    // Start is called before the first frame update
    void Start()
    {
      SetPools(pool);
    }

    void OnEnable()
    {
      onOrderFulfilled += FulfillOrder;
    }

    void OnDisable()
    {
      onOrderFulfilled -= FulfillOrder;
    }
    // Update is called once per frame
    void Update()
    {

    }

    public void SetPools(GameObject pool)
    {
      supplierPool = pool.GetComponent<SupplierPool>();
      productPool = pool.GetComponent<ProductPool>();
      orderPool = pool.GetComponent<OrderPool>();
    }

    /// <summary>
    /// Only "product" yields a value: the id of the most recently generated product, or null when
    /// none exist. Any other type returns null.
    /// </summary>
    public string GetID(string type)
    {
      if(type == "product")
      {
        int last = productPool.generatedProducts.Count;
        if(last > 0)
        {
          return productPool.generatedProducts[last-1].id;
        }
        return null;
      }
      else if(type == "order")
      {
        return null;
      }
      return null;
    }

    public void FulfillOrder(OrderState order)
    {
      Debug.Log("order fulfilled");
      // Orders are matched by reference, so an order already removed or never added only logs a
      // warning and changes nothing.
      if(!orderPool.allOrders.Contains(order))
      {
        Debug.LogWarning("Trying to remove order that we don't have");
        return;
      }
      foreach(string pid in order.productInfo)
      {
        int index = productPool.GetIndexFromId(pid);
        int supplier = productPool.allProductData[index].supplier;
        Debug.Log("Removing order: " + pid);
        supplierMenu.ChangeDepotAmount(index, -1, new string[]{pid});
        productPool.allProductData[index].orderAmount.Lose(1);
        // The order's current rating, the third entry of timeInfo, is passed as the fee value once
        // for each product in the order.
        supplierMenu.AddSupplierFee(supplier, (int)order.timeInfo[2]);
      }
      orderPool.allOrders.Remove(order);
      orderPool.orderMenuView.GenerateText();
    }

  }
}
