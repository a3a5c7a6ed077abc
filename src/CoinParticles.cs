using UnityEngine;

public class CoinParticles : MonoBehaviour
{
    [SerializeField]
    ParticleSystem _poufParticles;

    // Start is called before the first frame update
    void Start()
    {
        // Subscribes to a static event, and unsubscribes in OnDestroy.
        Coin.OnPicked += PlayPoufAnimation;
    }

    void OnDestroy()
    {
        Coin.OnPicked -= PlayPoufAnimation;
    }

    void PlayPoufAnimation(Coin c)
    {
        transform.position = c.transform.position;
        _poufParticles.Emit(20);
    }
}
