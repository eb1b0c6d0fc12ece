// Stand-in for the Standard Assets touch joystick: it registers its virtual axes while enabled and
// RemoveAxis unregisters them, so the next scene's joystick can register the same names.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public class Joystick : MonoBehaviour
    {
        public static readonly HashSet<string> VirtualAxes = new HashSet<string>();
        public string horizontalAxisName = "Horizontal";
        public string verticalAxisName = "Vertical";

        void OnEnable()
        {
            foreach (var axis in new[] { horizontalAxisName, verticalAxisName })
                if (!VirtualAxes.Add(axis)) Debug.LogError("There is already a virtual axis named " + axis + " registered.");
        }

        public void RemoveAxis()
        {
            VirtualAxes.Remove(horizontalAxisName);
            VirtualAxes.Remove(verticalAxisName);
        }
    }
}
