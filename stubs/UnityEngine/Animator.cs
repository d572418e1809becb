// Stand-in for UnityEngine: Animator. There are no animation controllers here: Play sets the current
// state's name, parameters keep their values, and triggers are remembered. A prefab's view may name the
// controller's transitions ("from trigger to"; from "*" is from any state; without a trigger the state goes on
// when it ends, at once, since states have no length here): a trigger then moves the state along them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        // Not a Unity API: the controller's transitions, which the art would hold.
        public List<string> transitions = new List<string>();
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly HashSet<string> triggers = new HashSet<string>();
        private string stateName = "";

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            this.stateName = stateName ?? "";
            Follow(null);
        }

        public void PlayInFixedTime(string stateName, int layer, float fixedTime)
        {
            this.stateName = stateName ?? "";
            Follow(null);
        }

        public void SetTrigger(string name)
        {
            if (Follow(name))
            {
                Follow(null);
                return;
            }
            triggers.Add(name);
        }

        // Takes the transition from the current state on the trigger (null: the one taken when the state ends).
        private bool Follow(string trigger)
        {
            for (int step = 0; step < 10; step++)
            {
                string next = null;
                foreach (string transition in transitions)
                {
                    string[] parts = transition.Split(' ');
                    string from = parts[0];
                    string on = parts.Length == 3 ? parts[1] : null;
                    if ((from == stateName || from == "*") && on == trigger)
                    {
                        next = parts[parts.Length - 1];
                        break;
                    }
                }
                if (next == null)
                {
                    return step > 0;
                }
                stateName = next;
                if (trigger != null)
                {
                    return true;
                }
            }
            return true;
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
