// Stand-in for the vibration plug-in (MoreMountains.NiceVibrations): this is the device, which
// prints each haptic it is asked for.
using UnityEngine;

namespace MoreMountains.NiceVibrations
{
    public static class MMVibrationManager
    {
        public static void iOSInitializeHaptics() { }

        public static void Haptic(HapticTypes type, bool defaultToRegularVibrate = false)
        {
            Debug.Log("Haptic: " + type);
        }
    }
}
