// Stand-in for the maker's Vodeo floating texts (TextStampManager, TextStampInfo): a stamp is a UI text placed
// over a world point as the camera sees it, rising and fading for a while (unscaled time), then removed.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Vodeo
{
    [Serializable]
    public class TextStampInfo
    {
        public float duration = 1.5f;
        public float riseSpeed = 40f;   // pixels a second
    }

    public class TextStampManager : MonoBehaviour
    {
        class StampEntry
        {
            public TMP_Text text;
            public Vector3 world;
            public Camera camera;
            public TextStampInfo info;
            public Color color;
            public float age;
        }

        static TextStampManager instance;

        // Built on first use: the overlay canvas "TextStamps" outside the scenes; each stamp is a child "Stamp".
        public static TextStampManager I
        {
            get
            {
                if (instance == null)
                {
                    var root = new GameObject("TextStamps", typeof(RectTransform));
                    root.AddComponent<Canvas>();
                    UnityEngine.Object.DontDestroyOnLoad(root);
                    instance = root.AddComponent<TextStampManager>();
                }
                return instance;
            }
        }

        readonly List<StampEntry> stamps = new List<StampEntry>();
        static readonly TextStampInfo defaultInfo = new TextStampInfo();

        // worldCamera places the text; uiCamera would map it into a camera-space canvas (this one is an overlay).
        public void Stamp(string text, Color color, Vector3 worldPos, TextStampInfo info, Camera worldCamera, Camera uiCamera)
        {
            var s = new StampEntry
            {
                text = VodeoToolbox.NewText("Stamp", transform, text),
                world = worldPos,
                camera = worldCamera,
                info = info ?? defaultInfo,
                color = color
            };
            s.text.color = color;
            stamps.Add(s);
            Place(s);
        }

        void Update()
        {
            for (int i = stamps.Count - 1; i >= 0; i--)
            {
                var s = stamps[i];
                s.age += Time.unscaledDeltaTime;
                if (s.age >= s.info.duration || s.text == null || s.camera == null)
                {
                    if (s.text != null)
                    {
                        Destroy(s.text.gameObject);
                    }
                    stamps.RemoveAt(i);
                    continue;
                }
                Place(s);
            }
        }

        void Place(StampEntry s)
        {
            Vector3 screen = s.camera.WorldToScreenPoint(s.world);
            s.text.transform.position = new Vector3(screen.x, screen.y + s.info.riseSpeed * s.age, 0f);
            var c = s.color;
            c.a *= 1f - Mathf.Clamp01(s.age / s.info.duration);
            s.text.color = c;
        }
    }
}
