/*
 * Resizes a GridLayoutGroup's cells every frame, in edit mode too, so that whole cells fill the
 * available width or height: it fits as many minimum-size cells as the padded space allows and
 * shares the space evenly among them.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteAlways]
[RequireComponent(typeof(GridLayoutGroup))]
public class GridLayoutExpander : MonoBehaviour
{
    public UnityEngine.UI.GridLayoutGroup gridLayout { get; private set; }
    public RectTransform rectTransform { get; private set; }

    public bool expandWidth;
    [ShowIfBool("expandWidth")] public float minWidth = 100;
    public bool expandHeight;
    [ShowIfBool("expandHeight")] public float minHeight = 100;

    private void Awake()
    {
        gridLayout = GetComponent<UnityEngine.UI.GridLayoutGroup>();
        rectTransform = GetComponent<RectTransform>();
    }

    private void Update()
    {
        UpdateExpander();
    }

    void UpdateExpander()
    {
        // A zero minimum would divide by zero, so that axis is left unchanged.
        if (expandWidth && minWidth != 0)
        {
            float containerWidth = rectTransform.rect.width - (gridLayout.padding.left + gridLayout.padding.right);
            int count = Mathf.FloorToInt(containerWidth / minWidth);
            // Example: inner width 350 and minimum 100 give 3 cells, so each cell becomes 116.67
            // wide.
            containerWidth /= Mathf.Max(count, 1);
            // When not even one cell fits, count is clamped to 1 and the cell keeps the minimum;
            // for example, width 80 and minimum 100 give 100.
            gridLayout.cellSize = new Vector2(Mathf.Max(containerWidth, minWidth), gridLayout.cellSize.y);
        }

        if (expandHeight && minHeight != 0)
        {
            float containerHeight = rectTransform.rect.height - (gridLayout.padding.top + gridLayout.padding.bottom);
            int count = Mathf.FloorToInt(containerHeight / minHeight);
            containerHeight /= Mathf.Max(count, 1);
            gridLayout.cellSize = new Vector2(gridLayout.cellSize.x, Mathf.Max(containerHeight, minHeight));
        }
    }
}
