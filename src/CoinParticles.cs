using UnityEngine;

public class CoinParticles : MonoBehaviour
{
    [SerializeField]
    ParticleSystem _poufParticles;

    // Start is called before the first frame update
    void Start()
    {
        // Subscribes to a static event and never unsubscribes, so the event keeps a reference to
        // this object even after it is destroyed.
        Coin.OnPicked += PlayPoufAnimation;
    }

    void PlayPoufAnimation(Coin c)
    {
        transform.position = c.transform.position;
        _poufParticles.Emit(20);
    }
}
