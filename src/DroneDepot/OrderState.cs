/*
 * Holds one order: product ids and objects, a timing array of elapsed time, limit and rating, and
 * a random distance between 5 and 25.
 */
using UnityEngine;

namespace DroneDepot
{
  public class OrderState
  {
    public string[] productInfo;
    public Product[] productObjects;
    public float[] timeInfo;
    public float distance;
    public bool packagingReserved;

    public OrderState(string[] productInfo, float[] timeInfo, Product[] productObjects)
    {
      this.productInfo = productInfo;
      this.timeInfo = timeInfo;
      this.productObjects = productObjects;
      distance = Random.Range(5f, 25f);
      packagingReserved = false;
    }
  }
}
