// Stand-in for the maker's Vodeo input layer (VodeoInput, GenericPointer, VodeoCanvas, PlatformState): named
// actions and one pointer, fed by the player's device through SetPointerScreenPosition, SetPointerButton and
// TriggerAction. Input given between frames shows in the next frame; press edges last one frame. The left button
// drives the "Click" action, the right one "RightClick"; the cancel button is the action "Cancel".
using System.Collections.Generic;
using UnityEngine;

namespace Vodeo
{
    public class VodeoInput
    {
        public class InputAction
        {
            internal bool processing = true;
            internal bool on, down, up, triggered, releaseAfterFrame;
            internal Vector2 value;
            internal float pressTime, releaseTime;

            internal void Press(Vector2 v)
            {
                if (!on)
                {
                    down = true;
                    triggered = true;
                    pressTime = Time.unscaledTime;
                }
                on = true;
                value = v;
            }

            internal void Release()
            {
                if (!on)
                {
                    return;
                }
                on = false;
                up = true;
                value = Vector2.zero;
                releaseTime = Time.unscaledTime;
            }

            internal float lifetime => (on ? Time.unscaledTime : releaseTime) - pressTime;
        }

        public class GenericPointer
        {
            public Vector2 screenPosition;
            public bool isFirstFrame;   // the left button went down this frame
            public bool isDragging;     // the left button is held
            public bool isClick;        // the left button came up this frame
            public bool isRightClick;   // the right button came up this frame
            public bool hasMoved;       // moved more than MoveThreshold pixels since the press
            internal float pressTime;
            internal Vector2 pressPosition;

            public float lifetime => isDragging || isClick ? Time.unscaledTime - pressTime : 0f;
        }

        // Pixels the pointer may move during a press before it counts as moved.
        const float MoveThreshold = 8f;

        static VodeoInput instance;

        public static VodeoInput I => instance ?? (instance = new VodeoInput());

        readonly Dictionary<string, InputAction> actions = new Dictionary<string, InputAction>();
        readonly GenericPointer pointer = new GenericPointer();
        bool hasPointer;

        VodeoInput()
        {
            Engine.frameEnded += EndFrame;
        }

        // The pointer, or null while there is none (not yet placed, or over UI that blocks it).
        public GenericPointer currentPointer => hasPointer && !VodeoCanvas.Blocks(pointer.screenPosition) ? pointer : null;

        #region The device

        public static void SetPointerScreenPosition(Vector2 screenPos)
        {
            var p = I.pointer;
            I.hasPointer = true;
            PlatformState.isUsingGamepad = false;
            p.screenPosition = screenPos;
            if (p.isDragging && (screenPos - p.pressPosition).magnitude > MoveThreshold)
            {
                p.hasMoved = true;
            }
        }

        public static void SetPointerButton(int button, bool held)
        {
            var p = I.pointer;
            I.hasPointer = true;
            PlatformState.isUsingGamepad = false;
            if (button == 0)
            {
                if (held && !p.isDragging)
                {
                    p.isDragging = true;
                    p.isFirstFrame = true;
                    p.hasMoved = false;
                    p.pressTime = Time.unscaledTime;
                    p.pressPosition = p.screenPosition;
                    I.GetAction("Click").Press(Vector2.one);
                }
                else if (!held && p.isDragging)
                {
                    p.isDragging = false;
                    p.isClick = true;
                    I.GetAction("Click").Release();
                }
            }
            else if (button == 1)
            {
                var right = I.GetAction("RightClick");
                if (held)
                {
                    right.Press(Vector2.one);
                }
                else if (right.on)
                {
                    right.Release();
                    p.isRightClick = true;
                }
            }
        }

        // The action is on for the next frame, with that value, and released after it.
        public static void TriggerAction(string actionName, Vector2 value)
        {
            var a = I.GetAction(actionName);
            a.Press(value);
            a.down = true;
            a.triggered = true;
            a.releaseAfterFrame = true;
        }

        // Press edges last one frame; triggered actions are let go after their frame.
        void EndFrame()
        {
            foreach (var a in actions.Values)
            {
                a.down = false;
                a.triggered = false;
                a.up = false;
                if (a.releaseAfterFrame)
                {
                    a.releaseAfterFrame = false;
                    a.Release();
                }
            }
            pointer.isFirstFrame = false;
            pointer.isClick = false;
            pointer.isRightClick = false;
        }

        #endregion

        #region Actions

        public InputAction GetAction(string actionName)
        {
            if (!actions.TryGetValue(actionName, out var a))
            {
                a = new InputAction();
                actions[actionName] = a;
            }
            return a;
        }

        // Stopped actions report nothing until started again.
        public void StartProcessingAction(InputAction action)
        {
            action.processing = true;
        }

        public void StopProcessingAction(InputAction action)
        {
            action.processing = false;
        }

        InputAction Live(string actionName)
        {
            return actions.TryGetValue(actionName, out var a) && a.processing ? a : null;
        }

        public bool IsActionTriggered(string actionName) => Live(actionName)?.triggered ?? false;

        public bool IsActionDown(string actionName) => Live(actionName)?.down ?? false;

        public bool IsActionDown(InputAction action) => action.processing && action.down;

        public bool IsActionUp(string actionName) => Live(actionName)?.up ?? false;

        public bool IsActionOn(string actionName) => Live(actionName)?.on ?? false;

        public Vector2 GetActionVector(string actionName) => Live(actionName)?.value ?? Vector2.zero;

        public float GetActionFloat(string actionName) => Live(actionName)?.value.x ?? 0f;

        // Seconds the action has been held (or was held, once let go).
        public float GetActionLifetime(string actionName) => Live(actionName)?.lifetime ?? 0f;

        // The cancel button ("Cancel") went down this frame; the device has one action map, whatever its name.
        public bool IsCancelButtonDown(string actionMap) => IsActionDown("Cancel");

        #endregion

        // The point where the main camera's ray through screenPos meets the plane through the origin with that
        // normal (the ray origin projected onto it when the ray runs parallel).
        public static Vector3 WorldPos(Vector2 screenPos, Vector3 planeNormal)
        {
            Ray ray = Camera.main.ScreenPointToRay(screenPos);
            float denom = Vector3.Dot(planeNormal, ray.direction);
            if (Mathf.Abs(denom) < 1e-6f)
            {
                return Vector3.ProjectOnPlane(ray.origin, planeNormal);
            }
            float t = -Vector3.Dot(planeNormal, ray.origin) / denom;
            return ray.origin + ray.direction * t;
        }
    }

    public static class PlatformState
    {
        // Whether the last input came from a gamepad (the pointer device sets it false).
        public static bool isUsingGamepad { get; set; }
    }

    // On a canvas: while blockPointers is set, the canvas's raycast targets under the pointer hide it from the world.
    public class VodeoCanvas : MonoBehaviour
    {
        static readonly List<VodeoCanvas> canvases = new List<VodeoCanvas>();

        public bool blockPointers { get; set; } = true;

        void OnEnable()
        {
            canvases.Add(this);
        }

        void OnDisable()
        {
            canvases.Remove(this);
        }

        internal static bool Blocks(Vector2 screenPos)
        {
            foreach (var canvas in canvases)
            {
                if (!canvas.blockPointers)
                {
                    continue;
                }
                foreach (var g in canvas.GetComponentsInChildren<UnityEngine.UI.Graphic>())
                {
                    if (g.raycastTarget && g.isActiveAndEnabled && CanvasGroup.GroupsReceiveRaycasts(g.gameObject) &&
                        g.transform is RectTransform rt && ScreenRect(rt).Contains(screenPos))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        // The rect's screen area on an overlay canvas (world position is in pixels; scale is kept, rotation ignored).
        static Rect ScreenRect(RectTransform rt)
        {
            Rect r = rt.rect;
            Vector3 p = rt.position;
            Vector3 s = rt.lossyScale;
            return new Rect(p.x + r.xMin * s.x, p.y + r.yMin * s.y, r.width * s.x, r.height * s.y);
        }
    }
}
