/*
 * Defines a color asset with base, light and dark shades, and loads every such asset from the
 * ColorOptions resources folder on first request, caching the array.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ColorOption", menuName = "Vo/ColorOption", order = 20)]
public class ColorOption : ScriptableObject
{
    private static ColorOption[] allColorOptions;

    public static ColorOption[] GetAllOptions ()
    {
        if(allColorOptions == null)
        {
            // Later calls reuse this same array.
            allColorOptions = Resources.LoadAll<ColorOption>("ColorOptions");
        }

        return allColorOptions;
    }

    public Color baseColor = Color.white;
    public Color lightColor = Color.white;
    public Color darkColor = Color.white;

}
