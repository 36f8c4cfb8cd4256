// Stand-in for UnityEngine's Animator and UnityEngine.Animations.Rigging's Rig (Unity engine and its
// Animation Rigging package): they keep the values set on them; nothing is animated.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        // Bool and trigger parameters by name.
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        string state;

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
        public void SetTrigger(string name) => bools[name] = true;
        public void CrossFade(string stateName, float normalizedTransitionDuration) => state = stateName;
    }
}

namespace UnityEngine.Animations.Rigging
{
    public class Rig : MonoBehaviour
    {
        public float weight = 1f;
    }
}
