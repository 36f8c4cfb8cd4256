/*
 * Holds the fixed table of suppliers. A supplier's position in allSuppliers is its identity
 * elsewhere: ProductData.supplier and the menu's button indices refer to it by position, so
 * reordering entries changes which products each supplier delivers. isAdded starts false and is
 * set when the player adds the supplier, which pays its bonus and makes its dailyProducts feed the
 * periodic deliveries.
 */
using UnityEngine;

namespace DroneDepot
{
    public struct SupplierData
    {
        public string name;
        public bool isAdded;
        public bool isAvailable;
        public int fee;
        public string[] tags;
        public int bonus;
        public int dailyProducts;

        public SupplierData(string name, bool isAdded, bool isAvailable, int fee, string[] tags, int bonus, int dailyProducts)
        {
            this.name = name;
            this.isAdded = isAdded;
            this.isAvailable = isAvailable;
            this.fee = fee;
            this.tags = tags;
            this.bonus = bonus;
            this.dailyProducts = dailyProducts;
        }
    }

    public class SupplierPool : MonoBehaviour
    {
        public SupplierData[] allSuppliers = new SupplierData[]{
            new SupplierData("ClocksRUS", false, true, 1, new string[]{}, 300, 4), //0
            new SupplierData("SqueakyKlean", false, true, 3, new string[]{}, 500, 10), //1
            new SupplierData("Wired World", false, true, 5, new string[]{"fragile"}, 1000, 2), //2
            new SupplierData("BigBen", false, true, 4, new string[]{"fragile", "big"}, 500, 10), //3
            new SupplierData("Pyjamas Allure", false, true, 3, new string[]{}, 200, 4), //4
            new SupplierData("Toytastic", false, true, 2, new string[]{}, 400, 6), //5
            new SupplierData("Tools 2 Go", false, true, 2, new string[]{}, 400, 10) //6
        };
    }
}
