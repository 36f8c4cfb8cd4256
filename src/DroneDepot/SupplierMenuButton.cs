/*
 * One row button of the supplier menu. While enabled, it forwards clicks to
 * SupplierMenuController.ButtonClicked with its stored index, which is a position in
 * SupplierPool.allSuppliers. It also passes its own text and button so the controller can relabel
 * and disable it.
 */
using UnityEngine.UI;
using UnityEngine;

namespace DroneDepot
{
    public class SupplierMenuButton : MonoBehaviour {
        public Text myText;
        public SupplierMenuController controller;
        public Button myButton;
        public GameObject myObject;
        public int index;
        
        void OnEnable() {
            myButton.onClick.AddListener(TaskOnClick);
        }

        void OnDisable(){
            myButton.onClick.RemoveListener(TaskOnClick);
        }
        
        public void SetText(string buttonText){
            myText.text = buttonText;
        }

        public void SetIndex(int arrayIndex){
            index = arrayIndex;
        }

        public void TaskOnClick() {
            controller.ButtonClicked(index, myText, myButton);
        }
        
        public void DisableButton(){
            myObject.SetActive(false);
        }
    }
}
