// Stand-in for TextMeshPro (TMPro package): TMP_Text keeps its text and colour (nothing is drawn);
// TextMeshProUGUI is the UI text.
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [UnityEngine.SerializeField] string m_text = "";

        public virtual string text
        {
            get => m_text;
            set
            {
                m_text = value ?? "";
                SetVerticesDirty();
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
