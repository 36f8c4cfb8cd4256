using UnityEngine;

/// <summary>
/// Scrolls the texture offset on an object based on the 
/// time and scroll speed
/// </summary>
public class ScrollTexture : MonoBehaviour
{
    public Vector2 direction = new Vector2(-1, 0);
    public float speed = 0.4f;
    public string textureName = "_MainTex";
    Vector2 uvOffset = Vector2.zero;
    private Material scrollableMaterial;
    // Start is called before the first frame update
    void Start()
    {
        // Renderer.material gives this object its own material instance, so scrolling leaves other
        // objects that share the material unchanged.
        scrollableMaterial = GetComponent<Renderer>().material;
        uvOffset = scrollableMaterial.GetTextureOffset(textureName);
    }

    // Update is called once per frame
    void Update()
    {
        // The offset keeps advancing while the renderer is hidden, so it shows where the scroll
        // would have got to.
        uvOffset += (direction * speed * Time.deltaTime);
        if (GetComponent<Renderer>().enabled)
        {
            scrollableMaterial.SetTextureOffset(textureName, uvOffset);
        }

    }

    // The material instance made in Start is this object's own, so it goes with it.
    void OnDestroy()
    {
        Destroy(scrollableMaterial);
    }
}
