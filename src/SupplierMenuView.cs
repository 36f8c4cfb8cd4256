/*
 * Flips one panel between shown and hidden and, as a separate call, hides every active panel in a
 * list; a null panel or list makes the matching call do nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SupplierMenuView : MonoBehaviour
{
    public GameObject panel;
    public List<GameObject> otherPanels;

    public void ShowPanel()
    {
        if (panel != null)
        {
            bool isActive = panel.activeSelf;

            panel.SetActive(!isActive);
        }

    }

    public void CloseOtherPanels()
    {
        if(otherPanels!=null)
            foreach (GameObject g in otherPanels)
            {
                if (g.activeSelf)
                {

                    g.SetActive(false);
                }
            }

    }
}
