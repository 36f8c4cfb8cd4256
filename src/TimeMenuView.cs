/*
 * Maps toggle buttons to time modes by array index: while enabled, confirming a toggle reports its
 * index through onSetTimeMode, and SetTimeMode switches a toggle on from code and reports the same
 * way.
 */
using System;
using UnityEngine;
using Vodeo;

public class TimeMenuView : MonoBehaviour
{
    public Action<int> onSetTimeMode;
    public ToggleButton[] timeToggles;

    private void OnEnable()
    {
        for(int i = 0; i < timeToggles.Length; i++)
        {
            // Copying i into a local gives each lambda its own index; capturing i itself would
            // make every toggle report the final count.
            int timeMode = i;
            timeToggles[i].onConfirm = () => { onSetTimeMode?.Invoke(timeMode); };
        }
    }

    private void OnDisable()
    {
        for (int i = 0; i < timeToggles.Length; i++)
        {
            timeToggles[i].onConfirm = null;
        }
    }

    public void SetTimeMode(int timeModeIndex)
    {
        timeToggles[timeModeIndex].isOn = true;
        onSetTimeMode?.Invoke(timeModeIndex);
    }
}
