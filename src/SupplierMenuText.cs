/*
 * Replaces the string shown by the assigned Text with the one passed in.
 */
using DroneDepot;
using UnityEngine;
using UnityEngine.UI;

public class SupplierMenuText : MonoBehaviour
{
    public Text myText;
    public SupplierMenuController controller;

    public void changeText(string listText)
    {
        myText.text = listText;

    }
}
