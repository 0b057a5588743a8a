// Stand-in for Unity's Animator: parameters are set and read back; `parameters` lists those of
// its RuntimeAnimatorController (named by the host).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class RuntimeAnimatorController : Object
    {
        /// <summary>
        /// Stand-in only: the controller's parameters, named by the host.
        /// </summary>
        public List<AnimatorControllerParameter> parameterList = new List<AnimatorControllerParameter>();
    }

    public enum AnimatorControllerParameterType
    {
        /// <summary>
        /// Unity also has Float, Int and Bool; this stub has only Trigger.
        /// </summary>
        Trigger = 9
    }

    public class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type;
    }

    public partial class Animator : Behaviour
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public AnimatorControllerParameter[] parameters =>
            runtimeAnimatorController == null ? new AnimatorControllerParameter[0] : runtimeAnimatorController.parameterList.ToArray();

        /// <summary>
        /// Unlike in Unity, no transition consumes the trigger here, so it stays set until
        /// ResetTrigger.
        /// </summary>
        public void SetTrigger(string name) => _values[name] = true;

        public void ResetTrigger(string name) => _values[name] = false;

        public void SetBool(string name, bool value) => _values[name] = value;

        public void SetFloat(string name, float value) => _values[name] = value;

        public void SetInteger(string name, int value) => _values[name] = value;

        public bool GetBool(string name) => _values.TryGetValue(name, out var v) && v is bool b && b;

        public float GetFloat(string name) => _values.TryGetValue(name, out var v) && v is float f ? f : 0;

        public int GetInteger(string name) => _values.TryGetValue(name, out var v) && v is int i ? i : 0;
    }
}
