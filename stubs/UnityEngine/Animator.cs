// Stands in for Unity's Animator: it records the parameters it is told and reports them back. There is no animation
// graph; the current state is the state that a description's bool rule names for the last SetBool
// (e.g. {"parameter": "IsActive", "value": false, "state": "PanelPopupClose"}), starting at "_state".
// Leaves out layers, blending, clips, animation events and root motion.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [Serializable]
        public class BoolState
        {
            public string parameter;
            public bool value;
            public string state;
        }

        [SerializeField] private string _state = "";
        [SerializeField] private List<BoolState> _boolStates = new List<BoolState>();
        private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        private readonly Dictionary<string, int> _integers = new Dictionary<string, int>();
        private readonly HashSet<string> _triggers = new HashSet<string>();

        public bool isInitialized
        {
            get { return true; }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(_state);
        }

        public void SetBool(string name, bool value)
        {
            _bools[name] = value;
            var rule = _boolStates.Find(r => r.parameter == name && r.value == value);
            if (rule != null)
            {
                _state = rule.state;
            }
        }

        public bool GetBool(string name)
        {
            bool value;
            return _bools.TryGetValue(name, out value) && value;
        }

        public void SetInteger(string name, int value)
        {
            _integers[name] = value;
        }

        public void SetTrigger(string name)
        {
            _triggers.Add(name);
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string _name;

        public AnimatorStateInfo(string name)
        {
            _name = name;
        }

        public bool IsName(string name)
        {
            return _name == name;
        }
    }
}
