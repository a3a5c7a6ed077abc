// Stand-ins for third-party Unity plug-ins used by src/: Nice Vibrations (MMVibrationManager),
// Curved World (CurvedWorld_Controller) and the EasingFunction helper. Written from how src/
// calls them (Coin.cs, MainCharacter.cs, SC_CurvedWorldManager.cs, SC_CoinsEffectsV2.cs, ...),
// not from the makers' code. Only the members src/ uses are here.
using System;

namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes
    {
        Selection, Success, Warning, Failure, LightImpact, MediumImpact, HeavyImpact, None
    }

    /// <summary>No device to vibrate: each haptic request is recorded instead.</summary>
    public static class MMVibrationManager
    {
        /// <summary>The last haptic requested; None before any.</summary>
        public static HapticTypes LastHaptic { get; private set; } = HapticTypes.None;
        /// <summary>Whether the last request asked to fall back to a regular vibration.</summary>
        public static bool LastDefaultToRegularVibrate { get; private set; }
        /// <summary>How many haptics were requested.</summary>
        public static int HapticCount { get; private set; }

        public static void Haptic(HapticTypes type, bool defaultToRegularVibrate = false)
        {
            LastHaptic = type;
            LastDefaultToRegularVibrate = defaultToRegularVibrate;
            HapticCount++;
        }
    }
}

namespace VacuumShaders.CurvedWorld
{
    /// <summary>
    /// Holds the world-bend settings the shaders would read. Nothing is drawn; the values are
    /// kept so they can be read back.
    /// </summary>
    public class CurvedWorld_Controller : UnityEngine.MonoBehaviour
    {
        /// <summary>The controller in use: the last one that woke up.</summary>
        public static CurvedWorld_Controller current;

        public float upDownSize;
        public float leftRightSize;
        public float upDownOffset;
        public float leftRightOffset;
        public bool bendEnabled = true;

        void Awake() { current = this; }

        void OnDestroy() { if (current == this) current = null; }

        public void SetUpDown(float size) { upDownSize = size; }
        public void SetLeftRight(float size) { leftRightSize = size; }
        public void SetUpDownOffset(float offset) { upDownOffset = offset; }
        public void SetLeftRightOffset(float offset) { leftRightOffset = offset; }
        public void EnableBend() { bendEnabled = true; }
        public void DisableBend() { bendEnabled = false; }
    }
}

/// <summary>Derivatives of the easing curves used by src/ (start/end/value form).</summary>
public static class EasingFunction
{
    /// <summary>d/dv of (end-start)*sin(v*pi/2)+start.</summary>
    public static float EaseOutSineD(float start, float end, float value)
    {
        return MathF.PI / 2f * (end - start) * MathF.Cos(value * MathF.PI / 2f);
    }

    /// <summary>d/dv of (end-start)*v^3+start.</summary>
    public static float EaseInCubicD(float start, float end, float value)
    {
        return 3f * (end - start) * value * value;
    }
}
