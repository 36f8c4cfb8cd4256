using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using Vodeo.GameDesign.Resources;
using System.Linq;
using System;

namespace DroneDepot{
    /// <summary>
    /// Per-type catalogue entry. supplier is a position in SupplierPool.allSuppliers and is matched
    /// by index when suppliers deliver stock; the counters are Resource values that other code
    /// raises and lowers.
    /// </summary>
    public struct ProductData{
        public Resource depotAmount;
        public Resource scannedAmount;
        public string name;
        public int supplier;
        public int size;
        public float weight;
        public int demand;
        public Resource orderAmount;

        public ProductData(Resource depotAmount, string name, int supplier, int size, float weight, int demand, Resource orderAmount)
        {
            this.depotAmount = depotAmount;
            // scannedAmount is not a constructor argument: every type starts from the same
            // Resource(0, -1, false, false) value, and SetScannedTrue and
            // RemoveProductFromGeneratedList move it afterwards.
            this.scannedAmount = new Resource(0, -1, false, false);
            this.name = name;
            this.supplier = supplier;
            this.size = size;
            this.weight = weight;
            this.demand = demand;
            this.orderAmount = orderAmount;
        }
    }

    /// <summary>
    /// Mutable state of one product instance. Because it is a class, the reference held in
    /// generatedProducts and the one returned to callers are the same object, so a flag change made
    /// through either is seen by both. SetOrderedTrue raises onOrdered.
    /// </summary>
    public class ProductState{
        public Action onOrdered;
        public int dataIndex;
        public string id;
        public bool isOrdered;
        public bool isScanned;
        public bool isPacked;
        public bool isReserved;
        public Product productObject;

        public ProductState(int dataIndex, string id){
            this.dataIndex = dataIndex;
            this.id = id;
            this.isOrdered = false;
            this.isScanned = false;
            this.isPacked = false;
            this.isReserved = false;
            this.productObject = null;
        }
    }

    public class ProductPool : MonoBehaviour{
        public static ProductPool I;
        public SupplierPool supplierPool;
        public List<ProductState> generatedProducts = new List<ProductState>();
        /// <summary>
        /// Positions in this array are the dataIndex values stored in ProductState, so entries must
        /// not be reordered without updating every stored index.
        /// </summary>
        public ProductData[] allProductData = new ProductData[]{
            new ProductData(new Resource(0, -1, false, false), "Clock", 0, 2, 0.299f, 2, new Resource(0, -1, false, false)), //0
            new ProductData(new Resource(0, -1, false, false), "Ivory Soap", 1, 2, 0.999f, 5, new Resource(0, -1, false, false)), // 1
            new ProductData(new Resource(0, -1, false, false), "Blazer VX3000 Laptop", 2, 3, 2.200f, 9, new Resource(0, -1, false, false)), // 2
            new ProductData(new Resource(0, -1, false, false), "Silver Bell", 3, 1, 0.113f, 4, new Resource(0, -1, false, false)), //3
            new ProductData(new Resource(0, -1, false, false), "Model Car", 3, 3, 0.567f, 6, new Resource(0, -1, false, false)), //4
            new ProductData(new Resource(0, -1, false, false), "Bubblegum Pink Men's Pajama Set", 4, 2, 0.311f, 7, new Resource(0, -1, false, false)), //5
            new ProductData(new Resource(0, -1, false, false), "Box of Crackler Crackers", 3, 2, 0.999f, 4, new Resource(0, -1, false, false)), //6
            new ProductData(new Resource(0, -1, false, false), "Cat Litter", 3, 3, 7.0f, 4, new Resource(0, -1, false, false)), //7
            new ProductData(new Resource(0, -1, false, false), "NatureMaster Foldable Camping Chair", 3, 3, 5.67f, 3, new Resource(0, -1, false, false)), //8
            new ProductData(new Resource(0, -1, false, false), "Gaming Mouse", 2, 2, 0.122f, 7, new Resource(0, -1, false, false)), //9
            new ProductData(new Resource(0, -1, false, false), "Feather Teaser Cat Toy", 5, 2, 0.090f, 8, new Resource(0, -1, false, false)), //10
            new ProductData(new Resource(0, -1, false, false), "Large Rubber Hammer", 6, 3, 0.658f, 2, new Resource(0, -1, false, false)), //11
            new ProductData(new Resource(0, -1, false, false), "Circular Saw", 6, 3, 3.99f, 2, new Resource(0, -1, false, false)) //12
        };

        void Awake(){
            I = this;
        }

        void OnDestroy(){
            I = null;
        }

        void Start(){
            GenerateProductList();
        }

        public void GenerateProductList(){
            
            // Creates one instance for each unit of each type's depotAmount and logs the running
            // count after each one.
            for (int i = 0; i < allProductData.GetLength(0); i++){
                if (allProductData[i].depotAmount > 0){
                    for (int j = 0; j < allProductData[i].depotAmount; j++){
                        AddProductToGeneratedList(i);
                        Debug.Log("Generated product list count: " + generatedProducts.Count);
                    }
                }
            }
        }

        public void RemoveProductFromGeneratedList(string id){
            // Removes each entry with the given id. If a removed entry was scanned, its type's
            // scannedAmount drops by one so the count keeps matching the scanned instances.
            for (int i = 0; i < generatedProducts.Count; i++){
                if (generatedProducts[i].id == id){
                    if (generatedProducts[i].isScanned){
                        allProductData[generatedProducts[i].dataIndex].scannedAmount.Lose(1);
                    }
                    generatedProducts.Remove(generatedProducts[i]);
                }
            }
        }

        public ProductState AddProductToGeneratedList(int dataIndex){
            ProductState newProduct = new ProductState(dataIndex, GenerateID());
            generatedProducts.Add(newProduct);
            return newProduct;
        }

        public string GenerateID(){
            Guid guid = System.Guid.NewGuid();
            // IDs are GUID strings in the "N" format: 32 hex digits without hyphens.
            return guid.ToString("N");
        }

        public void PrintAllGeneratedProducts(){
            foreach (ProductState product in generatedProducts){
                Debug.Log("Product type:" + product.dataIndex + " ID: " + product.id);
            }
        }

        /// <summary>
        /// Returns the product type (dataIndex) of the instance, not its list position; on no match
        /// it logs and returns 0.
        /// </summary>
        public int GetIndexFromId(string id){
            for (int i = 0; i < generatedProducts.Count; i++){
                if (generatedProducts[i].id == id){
                   return generatedProducts[i].dataIndex;
                }
            }   
            Debug.Log("this shouldn't happen");
            return 0;
        }

        /// <summary>
        /// Returns the position in generatedProducts; on no match it logs and returns 0. The flag
        /// getters and setters below index the list with this result.
        /// </summary>
        public int GetGeneratedProductIndex(string id){
            for (int i = 0; i < generatedProducts.Count; i++){
                if (generatedProducts[i].id == id){
                   return i;
                }
            }
            Debug.Log("No matching product index found for id: " + id);
            return 0;
        }

        public bool GetOrdered(string id){
            int productIndex = GetGeneratedProductIndex(id);
            if (generatedProducts[productIndex] != null){
                return generatedProducts[productIndex].isOrdered;
            }
            return false;
        }

        public void SetOrderedTrue(string id){
            int productIndex = GetGeneratedProductIndex(id);
            if (generatedProducts[productIndex] != null){
                generatedProducts[productIndex].isOrdered = true;
                // onOrdered fires only after isOrdered is set, so handlers that read the state see
                // the instance as ordered.
                generatedProducts[productIndex].onOrdered?.Invoke();
            }
        }

        public bool GetScanned(string id){
            int productIndex = GetGeneratedProductIndex(id);
            if (generatedProducts[productIndex] != null){
                return generatedProducts[productIndex].isScanned;
            }
            return false;
        }

        public void SetScannedTrue(string id){
            // Returning early for an already scanned instance keeps scannedAmount from counting
            // the same item twice.
            if (GetScanned(id)) return;
            int productIndex = GetGeneratedProductIndex(id);
            if (generatedProducts[productIndex] != null){
                generatedProducts[productIndex].isScanned = true;
            }
            allProductData[GetIndexFromId(id)].scannedAmount.Gain(1);
        }

        public bool GetPacked(string id){
            int productIndex = GetGeneratedProductIndex(id);
            if (generatedProducts[productIndex] != null){
                return generatedProducts[productIndex].isPacked;
            }
            return false;
        }

        public void SetPackedTrue(string id){
            int productIndex = GetGeneratedProductIndex(id);

            if (generatedProducts[productIndex] != null){
                generatedProducts[productIndex].isPacked = true;
            }
        }
        public ProductState GetState(string id)
        {
            // SingleOrDefault returns null when no instance has the id and throws if more than one
            // does.
            return generatedProducts.SingleOrDefault(p => p.id == id);
        }
    }
}
