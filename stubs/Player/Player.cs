// Stand-in for the person at the keyboard, mouse and display: the player runs the engine's frames and
// reads commands (wait, click, rightclick, drag, pointer, press, release, tap, key, screen, tree, quit)
// that click UI objects through the EventSystems handlers, feed Vodeo's input device and print the screen.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Vodeo;

namespace Player
{
    public class Player
    {
        const int FramesPerSecond = 60;
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        readonly TextWriter output;
        bool quit;
        // The UI object the pointer is over (enter/exit are sent when it changes).
        GameObject hovered;

        public Player(TextWriter output)
        {
            this.output = output;
            Engine.Init();
        }

        // Executes each line until the end of input or quit.
        public void Run(TextReader input)
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                if (!Execute(line))
                {
                    break;
                }
            }
        }

        // Runs one command, then its frames (at least one); false once the player has quit. Empty lines and
        // lines starting with '#' do nothing.
        public bool Execute(string commandLine)
        {
            if (quit)
            {
                return false;
            }
            string line = (commandLine ?? "").Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                return true;
            }
            int space = line.IndexOf(' ');
            string cmd = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            List<string> args = Tokens(rest);
            int frames = 1;
            switch (cmd)
            {
                case "wait":
                    if (args.Count != 1 || !float.TryParse(args[0], NumberStyles.Float, Inv, out float seconds))
                    {
                        output.WriteLine("usage: wait SECONDS");
                        break;
                    }
                    frames = Mathf.Max(1, Mathf.RoundToInt(seconds * FramesPerSecond));
                    break;
                case "click":
                    Click(Unquote(rest), PointerEventData.InputButton.Left);
                    break;
                case "rightclick":
                    Click(Unquote(rest), PointerEventData.InputButton.Right);
                    break;
                case "drag":
                    if (args.Count != 2)
                    {
                        output.WriteLine("usage: drag PATH PATH (quote a path that holds spaces)");
                        break;
                    }
                    Drag(args[0], args[1]);
                    break;
                case "pointer":
                    Pointer(args);
                    break;
                case "press":
                    VodeoInput.SetPointerButton(0, true);
                    break;
                case "release":
                    VodeoInput.SetPointerButton(0, false);
                    break;
                case "tap":
                    int button = args.Count > 0 && args[0] == "right" ? 1 : 0;
                    VodeoInput.SetPointerButton(button, true);
                    Engine.Step();
                    VodeoInput.SetPointerButton(button, false);
                    break;
                case "key":
                    Key(args);
                    break;
                case "screen":
                    PrintScreen();
                    break;
                case "tree":
                    Tree(Unquote(rest));
                    break;
                case "quit":
                    quit = true;
                    return false;
                default:
                    output.WriteLine($"unknown command: {cmd} (wait, click, rightclick, drag, pointer, press, release, tap, key, screen, tree, quit)");
                    break;
            }
            for (int i = 0; i < frames; i++)
            {
                Engine.Step();
            }
            return true;
        }

        #region Paths

        // Words separated by spaces; "double quotes" keep spaces inside one word.
        static List<string> Tokens(string s)
        {
            var list = new List<string>();
            var sb = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char c in s)
            {
                if (c == '"')
                {
                    quoted = !quoted;
                    any = true;
                }
                else if (c == ' ' && !quoted)
                {
                    if (any)
                    {
                        list.Add(sb.ToString());
                    }
                    sb.Clear();
                    any = false;
                }
                else
                {
                    sb.Append(c);
                    any = true;
                }
            }
            if (any)
            {
                list.Add(sb.ToString());
            }
            return list;
        }

        static string Unquote(string s)
        {
            return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;
        }

        static List<GameObject> Children(Transform parent)
        {
            if (parent == null)
            {
                return Engine.rootObjects.Where(g => g != null && g.transform.parent == null).ToList();
            }
            var list = new List<GameObject>();
            for (int i = 0; i < parent.childCount; i++)
            {
                list.Add(parent.GetChild(i).gameObject);
            }
            return list;
        }

        // The object at PATH: names from a root separated by '/'; name[i] is the i-th (0-based) of that name.
        // Inactive objects are found too.
        public static GameObject Find(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            Transform current = null;
            foreach (string part in path.Split('/'))
            {
                string name = part;
                int index = 0;
                int open = part.LastIndexOf('[');
                if (open > 0 && part.EndsWith("]") &&
                    int.TryParse(part.Substring(open + 1, part.Length - open - 2), NumberStyles.None, Inv, out int i))
                {
                    name = part.Substring(0, open);
                    index = i;
                }
                var match = Children(current).Where(g => g.name == name).ElementAtOrDefault(index);
                if (match == null)
                {
                    return null;
                }
                current = match.transform;
            }
            return current.gameObject;
        }

        // The name of go among its siblings, with [i] where siblings share its name.
        static string NameOf(GameObject go)
        {
            var same = Children(go.transform.parent).Where(g => g.name == go.name).ToList();
            return same.Count > 1 ? $"{go.name}[{same.IndexOf(go)}]" : go.name;
        }

        public static string PathOf(GameObject go)
        {
            if (go == null)
            {
                return null;
            }
            var parts = new List<string>();
            for (var t = go.transform; t != null; t = t.parent)
            {
                parts.Insert(0, NameOf(t.gameObject));
            }
            return string.Join("/", parts);
        }

        #endregion

        #region Pointer on UI

        // The object at path if the pointer can reach it, else null after saying why.
        GameObject Target(string path)
        {
            var go = Find(path);
            if (go == null)
            {
                output.WriteLine($"no object at {path}");
            }
            else if (!go.activeInHierarchy)
            {
                output.WriteLine($"{path} is inactive");
            }
            else if (!CanvasGroup.GroupsReceiveRaycasts(go))
            {
                output.WriteLine($"{path} can't be pointed at (a CanvasGroup does not block raycasts)");
            }
            else
            {
                return go;
            }
            return null;
        }

        /// <summary>
        /// The position is the object's transform x/y and no raycast is made. The event therefore
        /// reaches go even when another object covers it, unlike Unity's input module, which
        /// presses whatever its raycast hits first.
        /// </summary>
        static PointerEventData NewEvent(GameObject go, PointerEventData.InputButton button)
        {
            Vector3 p = go.transform.position;
            return new PointerEventData(EventSystem.current) { button = button, position = new Vector2(p.x, p.y) };
        }

        static List<GameObject> Chain(GameObject go)
        {
            var list = new List<GameObject>();
            for (var t = go != null ? go.transform : null; t != null; t = t.parent)
            {
                list.Add(t.gameObject);
            }
            return list;
        }

        // Moves the pointer onto target (null: off the UI): exit goes to the objects it leaves and enter
        // to the ones it comes over, below their common ancestor.
        void Hover(GameObject target, PointerEventData e)
        {
            if (hovered == target)
            {
                return;
            }
            var oldChain = Chain(hovered);
            var newChain = Chain(target);
            foreach (var go in oldChain.TakeWhile(g => !newChain.Contains(g)))
            {
                ExecuteEvents.Execute(go, e, ExecuteEvents.pointerExitHandler);
            }
            hovered = target;
            e.pointerEnter = target;
            foreach (var go in newChain.TakeWhile(g => !oldChain.Contains(g)))
            {
                ExecuteEvents.Execute(go, e, ExecuteEvents.pointerEnterHandler);
            }
        }

        // Pointer down on the first object up from go that handles it (or else the click handler).
        static void Down(GameObject go, PointerEventData e)
        {
            var clickGo = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            e.pointerPress = ExecuteEvents.ExecuteHierarchy(go, e, ExecuteEvents.pointerDownHandler) ?? clickGo;
            e.pointerClick = clickGo;
        }

        // Pointer up on the pressed object; a click when the click handler under the pointer (over) is the
        // one found at the press.
        static void Up(GameObject over, PointerEventData e)
        {
            ExecuteEvents.Execute(e.pointerPress, e, ExecuteEvents.pointerUpHandler);
            var clickGo = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            if (clickGo != null && clickGo == e.pointerClick)
            {
                // Always 1 here, unlike Unity's input module, which counts quick repeated clicks.
                e.clickCount = 1;
                ExecuteEvents.Execute(clickGo, e, ExecuteEvents.pointerClickHandler);
            }
            e.pointerPress = null;
        }

        void Click(string path, PointerEventData.InputButton button)
        {
            var go = Target(path);
            if (go == null)
            {
                return;
            }
            var e = NewEvent(go, button);
            Hover(go, e);
            Down(go, e);
            if (e.pointerPress == null)
            {
                output.WriteLine($"nothing at {path} handles the pointer");
                return;
            }
            Up(go, e);
        }

        /// <summary>
        /// Only hover, down and up are sent. There are no begin-drag, drag, drop or end-drag
        /// events, which Unity's input module sends when the pointer moves while pressed.
        /// </summary>
        void Drag(string fromPath, string toPath)
        {
            var from = Target(fromPath);
            var to = from != null ? Target(toPath) : null;
            if (to == null)
            {
                return;
            }
            var e = NewEvent(from, PointerEventData.InputButton.Left);
            Hover(from, e);
            Down(from, e);
            Hover(to, e);
            Up(to, e);
        }

        #endregion

        #region Device

        void Pointer(List<string> args)
        {
            if (args.Count != 2 || !float.TryParse(args[0], NumberStyles.Float, Inv, out float x) ||
                !float.TryParse(args[1], NumberStyles.Float, Inv, out float z))
            {
                output.WriteLine("usage: pointer X Z");
                return;
            }
            var cam = Camera.main;
            if (cam == null)
            {
                output.WriteLine("no main camera");
                return;
            }
            Vector3 sp = cam.WorldToScreenPoint(new Vector3(x, 0, z));
            // The pointer leaves the UI for the world.
            if (hovered != null)
            {
                Hover(null, NewEvent(hovered, PointerEventData.InputButton.Left));
            }
            VodeoInput.SetPointerScreenPosition(new Vector2(sp.x, sp.y));
        }

        void Key(List<string> args)
        {
            float x = 0, y = 0;
            if (args.Count != 1 && (args.Count != 3 || !float.TryParse(args[1], NumberStyles.Float, Inv, out x) ||
                !float.TryParse(args[2], NumberStyles.Float, Inv, out y)))
            {
                output.WriteLine("usage: key NAME [X Y]");
                return;
            }
            VodeoInput.TriggerAction(args[0], new Vector2(x, y));
        }

        #endregion

        #region Display

        // Active objects below the roots (or below root), depth first.
        static IEnumerable<GameObject> Active(GameObject root)
        {
            var roots = root != null ? new List<GameObject> { root } : Children(null);
            foreach (var go in roots)
            {
                if (go == null || !go.activeInHierarchy)
                {
                    continue;
                }
                yield return go;
                foreach (var child in Children(go.transform))
                {
                    foreach (var d in Active(child))
                    {
                        yield return d;
                    }
                }
            }
        }

        static string TextOf(Component c)
        {
            if (c is TMP_Text tmp && tmp.isActiveAndEnabled)
            {
                return tmp.text;
            }
            if (c is UnityEngine.UI.Text text && text.isActiveAndEnabled)
            {
                return text.text;
            }
            return null;
        }

        // Every visible UI text with its path, then what was drawn in the last frame.
        void PrintScreen()
        {
            output.WriteLine("--- texts");
            foreach (var go in Active(null))
            {
                foreach (var c in go.GetComponents<Component>())
                {
                    string s = TextOf(c);
                    if (!string.IsNullOrEmpty(s) && CanvasGroup.GroupsAlpha(go) > 0)
                    {
                        output.WriteLine($"{PathOf(go)}: {s.Replace("\r", "").Replace("\n", " | ")}");
                    }
                }
            }
            output.WriteLine("--- drawn");
            foreach (string s in UnityEngine.Graphics.drawnLastFrame)
            {
                output.WriteLine(s);
            }
        }

        static string Describe(Component c)
        {
            string s = c.GetType().Name;
            if (c is Behaviour b && !b.enabled)
            {
                s += "(disabled)";
            }
            if (c is Selectable sel && !sel.IsInteractable() || c is ToggleButton && !CanvasGroup.GroupsAllowInteraction(c.gameObject))
            {
                s += "(not interactable)";
            }
            if (c is Toggle toggle && toggle.isOn || c is ToggleButton tb2 && tb2.isOn)
            {
                s += "(on)";
            }
            // The mesh of a graphic the game draws itself (like the line renderer).
            if (c is Graphic g && !(c is Image || c is TMP_Text || c is UnityEngine.UI.Text))
            {
                s += $"({g.meshVertexCount} verts)";
            }
            return s;
        }

        static string F(float f) => f.ToString("0.##", Inv);

        void Tree(string path)
        {
            GameObject root = null;
            if (path.Length > 0)
            {
                root = Find(path);
                if (root == null || !root.activeInHierarchy)
                {
                    output.WriteLine(root == null ? $"no object at {path}" : $"{path} is inactive");
                    return;
                }
            }
            int baseDepth = root != null ? Chain(root).Count : 1;
            foreach (var go in Active(root))
            {
                string indent = new string(' ', 2 * (Chain(go).Count - baseDepth));
                string name = go == root ? PathOf(go) : NameOf(go);
                var comps = go.GetComponents<Component>().Where(c => !(c is Transform)).Select(Describe);
                string pos;
                if (go.transform is RectTransform rt)
                {
                    pos = $"anchored ({F(rt.anchoredPosition.x)}, {F(rt.anchoredPosition.y)})";
                }
                else
                {
                    Vector3 p = go.transform.position;
                    pos = $"({F(p.x)}, {F(p.y)}, {F(p.z)})";
                }
                output.WriteLine($"{indent}{name} [{string.Join(", ", comps)}] {pos}");
            }
        }

        #endregion
    }
}
