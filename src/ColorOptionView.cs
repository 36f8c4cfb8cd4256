/*
 * Shows one ColorOption as a swatch and reports it through onClick when its button is pressed; the
 * button listener is attached only while the object is enabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ColorOptionView : MonoBehaviour
{
    public Action<ColorOption> onClick;

    public Button button;
    public Image colorImage;

    public ColorOption colorOption { get; private set; }

    public void SetColorOption(ColorOption colorOption)
    {
        this.colorOption = colorOption;
        // Only the base shade is shown.
        colorImage.color = colorOption.baseColor;
    }


    private void OnEnable()
    {
        button.onClick.AddListener(OnClick);
    }

    private void OnDisable()
    {
        button.onClick.RemoveListener(OnClick);
    }

    private void OnClick()
    {
        onClick?.Invoke(colorOption);
    }
}
