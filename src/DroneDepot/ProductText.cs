/*
 * Shows a given string in the attached UI Text component.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DroneDepot{
    public class ProductText : MonoBehaviour{
        public Text myText;
        public void changeText(string listText){
            myText.text = listText; 
        }
    }
}
