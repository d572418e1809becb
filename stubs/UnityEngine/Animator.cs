// Stand-in for UnityEngine: Animator. There are no animation controllers here: Play sets the current
// state's name, parameters keep their values, and triggers are only remembered, unless the scene or a prefab view
// gives the transitions that the controller makes on a trigger.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly HashSet<string> triggers = new HashSet<string>();
        private string stateName = "";

        // Not a Unity API: the controller's transitions on a trigger (trigger -> state), which the art would hold.
        public Dictionary<string, string> transitions = new Dictionary<string, string>();

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            this.stateName = stateName ?? "";
        }

        public void PlayInFixedTime(string stateName, int layer, float fixedTime)
        {
            this.stateName = stateName ?? "";
        }

        public void SetTrigger(string name)
        {
            triggers.Add(name);
            string state;
            if (transitions.TryGetValue(name, out state))
            {
                stateName = state;
            }
        }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        public bool GetBool(string name)
        {
            bool value;
            return bools.TryGetValue(name, out value) && value;
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public float GetFloat(string name)
        {
            float value;
            return floats.TryGetValue(name, out value) ? value : 0f;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(stateName);
        }
    }

    // The state last played, of length 0 (it is over as soon as it starts).
    public struct AnimatorStateInfo
    {
        private readonly string m_Name;

        internal AnimatorStateInfo(string name)
        {
            m_Name = name;
        }

        public float length
        {
            get { return 0f; }
        }

        public bool IsName(string name)
        {
            if (string.IsNullOrEmpty(m_Name) || name == null)
            {
                return false;
            }
            // Unity accepts the bare state name or "Layer.State".
            return name == m_Name || name.EndsWith("." + m_Name, StringComparison.Ordinal) || m_Name.EndsWith("." + name, StringComparison.Ordinal);
        }
    }
}
