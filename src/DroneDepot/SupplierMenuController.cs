/*
 * Runs the supplier menu and the periodic stock deliveries. Start reads the pool components,
 * copies the available suppliers into a list, sorts it by name and builds rows under the scroll
 * view; this order matters because GenerateButtons empties the list when it is done. Clicking a
 * button marks that supplier as added and pays its bonus. After a 5 second delay and then every 25
 * seconds, AddProducts spreads each added supplier's daily products over the product types it
 * supplies. The units go into the depot only while an incoming zone has room.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using System.Security.Cryptography.X509Certificates;

namespace DroneDepot{
    /// <summary>
    /// Menu-side copy of one supplier. index is its position in SupplierPool.allSuppliers, so it
    /// still points to the right supplier after sorting.
    /// </summary>
    public struct SupplierList{
        public int dailyProducts;
        public int bonus;
        public float fee;
        public string name;
        public int index;

        public SupplierList(int dailyProducts, int bonus, float fee, string name, int index){
            this.dailyProducts = dailyProducts;
            this.bonus = bonus;
            this.fee = fee;
            this.name = name;
            this.index = index;
        }
    }

    public class SupplierMenuController : MonoBehaviour{
        private List<SupplierList> suppliers = new List<SupplierList>();
        private List<GameObject> generatedObjects = new List<GameObject>();
        public GameObject pool;
        public ProductDisplay productDisplay;
        public SupplierMenuButton supplierButton;
        public System.Action onProductSpawns;
        private SupplierPool supplierPool;
        private ProductPool productPool;
        private OrderPool orderPool; 
        public DepotController depotController;
        public CompanyController companyController;
        public GameObject buttonTemplate;
        public GameObject textTemplate;
        public bool needText;
        public bool needButtons;
        public float repeatRate;
        int sortType;
        
        void Start() {
            SetPools(pool);
            sortType = 3;
            GenerateList();
            SortList(sortType);
            GenerateButtons(needText, needButtons);
            // InvokeRepeating finds the method by its name string, so renaming AddProducts breaks
            // this call.
            InvokeRepeating("AddProducts", 5.0f, 25.0f); 
        }
        
        void Update(){

        }

        public void SetPools(GameObject pool){
            supplierPool = pool.GetComponent<SupplierPool>();
            productPool = pool.GetComponent<ProductPool>();
            orderPool = pool.GetComponent<OrderPool>();
        }

        public void GenerateList(){
            suppliers.Clear();
            for (int i = 0; i < supplierPool.allSuppliers.GetLength(0); i++){
                SupplierData supplier = supplierPool.allSuppliers[i];
                if (supplier.isAvailable){
                    suppliers.Add(new SupplierList(supplier.dailyProducts, supplier.bonus, supplier.fee, supplier.name, i));
                }
            }
        }

        public void ButtonClicked(int index, Text myText, Button myButton){
            // Array elements of a struct type are assigned in place, so this updates the pool's
            // own SupplierData and not a copy. Disabling the button means the bonus is paid once
            // per button.
            supplierPool.allSuppliers[index].isAdded = true;
            companyController.state.money.Gain(supplierPool.allSuppliers[index].bonus);
            myText.text = "Added";
            myButton.interactable = false;
        }

        public void AddProducts(){
            // for if invoking repeating continously calls in the editor
            if (!Application.isPlaying) { 
                return;
            }
            List<int> products = new List<int>();
            for (int i = 0; i < supplierPool.allSuppliers.GetLength(0); i++){
                SupplierData supplier = supplierPool.allSuppliers[i];
                int supplierProducts = 0;
                if (supplier.isAdded){
                    for (int j = 0; j < productPool.allProductData.GetLength(0); j++){
                        if (productPool.allProductData[j].supplier == i){
                            supplierProducts++;
                            products.Add(j);
                        }
                    }
                    // products is cleared after each supplier, so its Count equals
                    // supplierProducts and the division below never runs with zero.
                    if (products.Count > 0){
                        // Integer division: BigBen (10 daily, 5 product types) gives 2 per type,
                        // and Wired World (2 daily, 2 types) gives 1.
                        int amountPerProduct = (int)Mathf.Round(supplier.dailyProducts / supplierProducts);
                        foreach (int product in products)
                        {
                            // Random.Range with ints excludes the maximum, so 2 per type yields 0
                            // or 1 and 1 per type always yields 0. The check below turns that 0
                            // into 1 so suppliers with one unit per type still deliver.
                            int amount = Random.Range(0, amountPerProduct);
                            if (amount == 0 && amountPerProduct == 1){
                                amount = 1;
                            }
                            ChangeDepotAmount(product, amount);
                        }
                        products.Clear();
                    }else{
                        Debug.Log("no products to add");
                    }
                }
            }
        }
        
        /// <summary>
        /// Positive amounts add stock one unit at a time. Each unit raises depotAmount, creates a
        /// ProductState and hands it to the depot, and zone room is checked again after each unit,
        /// so units beyond the free capacity are dropped. Negative amounts with an idArray lower
        /// depotAmount by the absolute amount and remove the listed instances; zero with no idArray
        /// does nothing.
        /// </summary>
        public void ChangeDepotAmount(int dataIndex, int amount, string[] idArray = null){
            if (amount > 0){
                bool incomingZonesAvailable = CheckIncomingZonesAvailable();
                for (int j = 0; j < amount; j++){
                    if(incomingZonesAvailable){
                        productPool.allProductData[dataIndex].depotAmount.Gain(1);
                        ProductState product = productPool.AddProductToGeneratedList(dataIndex);
                        depotController.ReceiveProduct(product);
                    
                        onProductSpawns?.Invoke(); //current product type display
                        incomingZonesAvailable = CheckIncomingZonesAvailable(); 
                    }
                
                }
            }
            else if(idArray != null){
                amount = Mathf.Abs(amount);
                productPool.allProductData[dataIndex].depotAmount.Lose(amount);
                // The outer loop repeats the removal of the same ids amount times. After the first
                // pass those ids are no longer in the list, so later passes find nothing.
                for (int AmtToSend = 0; AmtToSend < amount; AmtToSend++)
                    {
                        foreach(string ID in idArray)
                        {
                            productPool.RemoveProductFromGeneratedList(ID);
                        }
                    }
            }
        }

        /// <summary>
        /// True when at least one incoming zone is not full; false when there are no zones.
        /// </summary>
        public bool CheckIncomingZonesAvailable(){
           if(depotController.state.incomingZones.Count > 0)
            {
                foreach (IncomingZone zone in depotController.state.incomingZones)
                {
                    if (zone.isFull == false)
                    {
                        return true;
                    }
                }
                return false;
            }
            else{
                return false; 
            }
        }

        /// <summary>
        /// Pays the supplier's fee plus the rating into company money; an index past the end of the
        /// array is only logged.
        /// </summary>
        public void AddSupplierFee(int index, int rating){
            if (index < supplierPool.allSuppliers.GetLength(0)){
                int fee = supplierPool.allSuppliers[index].fee + rating;
                companyController.state.money.Gain(fee);
            }else{
                Debug.Log("Index for supplier larger than length of array");
            }
            
        }

        /// <summary>
        /// 1 sorts by fee, 2 by bonus and 3 by name, all ascending; any other value keeps the
        /// current order and logs.
        /// </summary>
        public void SortList(int type){
            if (type == 1){
                
                suppliers.Sort((o1, o2) => o1.fee.CompareTo(o2.fee));
            }
            else if (type == 2){
                
                suppliers.Sort((o1, o2) => o1.bonus.CompareTo(o2.bonus));
            }
            else if (type == 3){
                
                suppliers.Sort((o1, o2) => o1.name.CompareTo(o2.name));
            }
            else{
                Debug.Log("Sort type unknown");                           
            }
        }
        
        public void GenerateButtons(bool needText, bool needButtons){
            // Objects from an earlier build are destroyed first, so rows are not duplicated.
            ClearPrefabs(generatedObjects);
            // The true argument lets GetComponentInChildren find a ScrollRect on an inactive
            // child. Rows are parented to its content with worldPositionStays false, so they take
            // the layout's local space.
            var content = GetComponentInChildren<ScrollRect>(true).content.gameObject;
                foreach (var supplier in suppliers){
                    if (needText){
                        GameObject tempText = Instantiate(textTemplate);
                        generatedObjects.Add(tempText);
                        tempText.SetActive(true);
                        tempText.GetComponent<SupplierMenuText>().controller = this;
                        Text myText = tempText.GetComponent<Text>();
                        myText.text = "Name: " + supplier.name + " Fee: " + supplier.fee + " Bonus: " + supplier.bonus + " Daily Products: " + supplier.dailyProducts;
                        tempText.transform.SetParent(content.transform, false);
                    }

                    if(needButtons){
                        supplierButton.index = supplier.index;
                        GameObject tempButton = Instantiate(buttonTemplate);
                        generatedObjects.Add(tempButton);
                        tempButton.SetActive(true);
                        tempButton.GetComponent<SupplierMenuButton>().controller = this;
                        tempButton.GetComponent<SupplierMenuButton>().SetText("Add " + supplier.name);
                        tempButton.GetComponent<SupplierMenuButton>().SetIndex(supplier.index);
                        tempButton.transform.SetParent(content.transform, false);
                    }
            }
            // The supplier list is emptied after building, so GenerateList must run again before
            // another call shows any rows.
            suppliers.Clear();
        }

        public void ClearPrefabs(List<GameObject> list){
        foreach (GameObject item in list){
                Destroy(item);
            }
            list.Clear();
        }
    }
}
