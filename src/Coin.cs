/*
 * Spins a collectible coin about its vertical axis every frame. When a collider tagged
 * CollideGripAndCoin that carries a MainCharacter enters it, the coin plays a sound, raises the
 * static OnPicked event, gives a haptic pulse and destroys itself. CurrentCoin is a plain data
 * holder with a rect, a start position and two durations.
 */
using MoreMountains.NiceVibrations;
using UnityEngine;

public class CurrentCoin
{
    public RectTransform CoinRect;
    public Vector3 StartPosition;
    public float MoveDuration;
    public float DisplayDuration;
}

public class Coin : MonoBehaviour
{
    /// <summary>
    /// Shared by all coins, so haptics alternate across pickups: 0→1 gives a medium impact, then
    /// 1→2 resets to 0 and gives a light one.
    /// </summary>
    public static int i_coin_vibrationID = 0;

    public static event System.Action<Coin> OnPicked;
    private bool isPicked = false;

    [SerializeField, Range(0.0f, 200.0f)]
    private float _spinSpeed = 30.0f;

    [SerializeField]
    private bool _clockwise = true;

    private Vector3 initialRequiredRotation;

    float f_rotation = 0;

    void Awake()
    {
        initialRequiredRotation = transform.rotation.eulerAngles;
    }

    private void LateUpdate() 
    {
        // C# % keeps the sign, so a counter-clockwise spin wraps within -360..0 rather than
        // 0..360, for example -365 % 360 = -5.
        f_rotation += ((_clockwise) ? 1 : -1) * _spinSpeed * Time.deltaTime;
        if (f_rotation > 360 || f_rotation < 0)
        {
            f_rotation = f_rotation % 360;
        }

        // Only the y angle is driven; the x and z tilt captured in Awake are kept.
        transform.eulerAngles = new Vector3(initialRequiredRotation.x, f_rotation, initialRequiredRotation.z);
    }

    private void OnTriggerEnter(Collider other)
    {
        // isPicked guards against a second trigger arriving before the deferred Destroy takes
        // effect at the end of the frame.
        if (other.tag != "CollideGripAndCoin" || other.GetComponent<MainCharacter>() == null || isPicked)
            return;

        isPicked = true;
        SC_SoundManager.PlaySoundEffect("coin", .3f);
        // Listeners are invoked before Destroy, so they still receive a live coin.
        OnPicked?.Invoke(this);

        i_coin_vibrationID++;

        if (i_coin_vibrationID >= 2)
        {
            i_coin_vibrationID = 0;
            if (SC_SaveManager.saveContainer.b_vibrationsOn)
                MMVibrationManager.Haptic(HapticTypes.LightImpact);
        }
        else
        {
            if (SC_SaveManager.saveContainer.b_vibrationsOn)
                MMVibrationManager.Haptic(HapticTypes.MediumImpact);
        }

        Destroy(gameObject);
    }
}
