/*
 * Receives pointer clicks through Unity's event system and forwards each one to the callback set
 * for the pressed mouse button; a button with no callback is ignored.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class ClickDetector : MonoBehaviour, IPointerClickHandler
{
    public Action onLeftClick;
    public Action onRightClick;
    public Action onMiddleClick;
    

    public void OnPointerClick(PointerEventData eventData)
    {
        // Each click invokes at most one of the three callbacks.
        if(eventData.button == PointerEventData.InputButton.Left)
        {
            onLeftClick?.Invoke();

        }else if(eventData.button == PointerEventData.InputButton.Right)
        {
            onRightClick?.Invoke();
        }
        else if(eventData.button == PointerEventData.InputButton.Middle)
        {
            onMiddleClick?.Invoke();
        }
    }
}
