/*
 * Generates customer orders from scanned stock and ages them over time. doOrders rolls a chance
 * that grows with the number of scanned, unordered products. A successful roll draws a
 * demand-weighted random set of product ids, marks them ordered, and stores them as a new
 * OrderState, then refreshes the order menu. Every frame, each open order's elapsed time advances
 * and its rating steps down.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vodeo.GameDesign.Resources;
using Vodeo.VoLog;

namespace DroneDepot
{
  public class OrderPool : MonoBehaviour
  {
    public static OrderPool I;
    public DepotController depotController;
    public SupplierPool supplierPool;
    public ProductPool productPool;

    public ProductDisplay productDisplay;

    public OrderMenuView orderMenuView;

    public SupplierMenuController supplierMenu;
    public OrderMenuController orderMenuController;

    public int orderMin;
    public int orderMax;
    public float timeMax;
    public float productNumberWeight = 0.05f;
    public float chanceWeight = 0.85f;

    DepotObject depotObject;

    VoDeck<string> myDeck = new VoDeck<string>(1);
    List<string> tempList = new List<string>();
    List<Product> tempListObjects = new List<Product>();

    int orderRating = 5;
    public List<OrderState> allOrders = new List<OrderState>();

    public void doOrders()
    {
      float marketShare = CompanyController.I.state.marketShare;
      if(marketShare < 0.1f)
      {
        marketShare = 0.1f;
      }

      int products = 0;
      foreach(ProductState productState in productPool.generatedProducts)
      {
        bool isOrdered = productState.isOrdered;
        bool isScanned = productState.isScanned;
        if(isOrdered == false)
        {
          if(isScanned == true)
          {
            products+=1;
          }
        }
      }
      // Example: 10 eligible products at weight 0.05 give 1 - 1/1.5 = 0.333; at the 0.1 market
      // share floor and 0.85 weight the roll succeeds about 2.8% of the time. With no eligible
      // products the chance is 0.
      float chance = 1-(1.0f/((products * productNumberWeight) + 1.0f));
      chance = chance*marketShare;
      chance = chance*chanceWeight;

      if(UnityEngine.Random.Range(0,1f) < chance)
      {
        NewOrder();
      }
    }
    void Awake()
    {
      I = this;
    }

    void OnDestroy()
    {
      I = null;
    }
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
      if(allOrders.Count != 0)
      {
        SetOrderTime();
      }
    }

    void SetOrderTime()
    {
      if(allOrders.Count != 0)
      {
        for(int i = 0; i < allOrders.Count; i++)
        {
          OrderState currentOrder = allOrders[i];
          // timeInfo is elapsed, limit, rating. A drop happens once elapsed passes limit times (6
          // - rating). With a 60 s limit, rating 5 falls at 60 s, 4 at 120 s, 3 at 180 s, and so
          // on until 0.
          float startTime = 6f-currentOrder.timeInfo[2];
          if(currentOrder.timeInfo[0] > (currentOrder.timeInfo[1]*startTime) && currentOrder.timeInfo[2] > 0)
          {
            currentOrder.timeInfo[2]-=1;
            orderMenuView.GenerateText();
          }
          currentOrder.timeInfo[0] += Time.deltaTime;
        }
      }
    }
    void NewOrder()
    {
      if(GetTotalAvailable() > 0)
      {
        AddProductstoOrderList();
        CompileOrders();
        orderMenuView.GenerateText();
      }
    }
    void AddProductstoOrderList()
    {
      int numOfProducts = ReturnOrderTotal(orderMax, orderMin);
      myDeck = new VoDeck<string>(1);
      myDeck.removeDraws = true;
      tempList.Clear();

      // Only unordered, scanned products whose order count is below their scanned count enter the
      // deck, with their demand passed alongside the id.
      foreach(ProductState productState in productPool.generatedProducts)
      {
        var index = productState.dataIndex;
        var id = productState.id;
        bool isOrdered = productState.isOrdered;
        bool isScanned = productState.isScanned;
        ProductData data = productPool.allProductData[index];

        if(isOrdered == false)
        {
          if(isScanned == true)
          {
            if(data.scannedAmount > 0)
            {
              // Ordering more products than can exist
              if(data.orderAmount < data.scannedAmount)
              {
                myDeck.Add(id, data.demand);
              }
            }
          }
        }
      }
      myDeck.Shuffle();
      if(numOfProducts > 0)
      {
        // Loop ends once numOfProducts ids are picked or no stock is left; draws that fail the check
        // are skipped.
        while(tempList.Count < numOfProducts)
        {
          string id = myDeck.Draw();
          int index = productPool.GetIndexFromId(id);
          bool isOrdered = productPool.GetOrdered(id);

          ProductData data = productPool.allProductData[index];
          // A draw is kept only if the product still has spare stock and is not already in an
          // order. Keeping it raises orderAmount, marks it ordered and removes its deck entries
          // demand-many times.
          if(data.orderAmount < data.scannedAmount && isOrdered == false)
          {
            tempList.Add(id);
            tempListObjects.Add(productPool.generatedProducts[productPool.GetGeneratedProductIndex(id)].productObject);
            productPool.allProductData[index].orderAmount.Gain(1);
            productPool.SetOrderedTrue(id);
            for(int i = 0; i < data.demand; i++)
            {
              myDeck.Remove(id);
            }
          }
          // Stops early once all scanned stock is committed, so an order may hold fewer than
          // numOfProducts ids.
          if(GetTotalAvailable() == 0)
            break;
        }
      }
    }

    void CompileOrders()
    {

      // Copies the ids and objects gathered by AddProductstoOrderList, then clears both lists for
      // the next order.
      string[] newStringArray = tempList.ToArray();
      Product[] newProductArray = tempListObjects.ToArray();
      tempList.Clear();
      tempListObjects.Clear();
      // New orders start with elapsed 0, the configured limit and the starting rating of 5.
      float[] time = new float[]{0f,timeMax, orderRating};
      allOrders.Add(new OrderState(newStringArray, time, newProductArray));
    }

    /// <summary>
    /// Clamps both bounds to at least 1 and max to the stock left, then calls the integer
    /// Random.Range, whose max is exclusive. For example, min 1 and max 4 with 10 in stock gives 1
    /// to 3.
    /// </summary>
    int ReturnOrderTotal(int max, int min = 1)
    {
      int productsAvailable = GetTotalAvailable();
      if(min < 1)
      {
        min = 1;
      }
      if(max < 1)
      {
        max = 1;
      }
      if(max > productsAvailable)
      {
        max = productsAvailable;
      }
      return UnityEngine.Random.Range(min, max);
    }

    int GetTotalAvailable()
    {
      int available = 0;
      for(int i = 0; i < productPool.allProductData.GetLength(0); i++)
      {
        available += GetProductsAvailable(i);
      }
      return available;
    }

    /// <summary>
    /// Spare stock for one product: the scanned count minus the count already in orders.
    /// </summary>
    int GetProductsAvailable(int dataIndex)
    {
      int productsAvailable = 0;
      productsAvailable += productPool.allProductData[dataIndex].scannedAmount;
      productsAvailable -= productPool.allProductData[dataIndex].orderAmount;
      return productsAvailable;
    }

    public OrderState GetOrderForProduct(string productId)
    {
      foreach(OrderState order in allOrders)
      {
        if(order.productInfo.Contains(productId))
        {
          return order;
        }
      }
      return null;
    }
  }
}
