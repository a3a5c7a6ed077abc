using UnityEngine;
using UnityEngine.UI;

///<summary> This class is a simple example that makes a text component blink by fading its alpha </summary>
public class PlayAnimationCurve : MonoBehaviour
{
    //We serialize the textToBlink, to set the text that is going to fade
    [SerializeField] private Text textToBlink;
    private Color _col_text;

    //Here we serialize the curve that we are going to use. 
    [SerializeField]
    private AnimationCurve curve = new AnimationCurve();

    private void Awake()
    {
        // The starting colour is cached so only alpha changes; RGB stays as it was at Awake.
        _col_text = textToBlink.color;
    }

    void Update()
    {
        // PingPong runs the curve from 0 to 1 and back every 2 s, e.g. Time.time 1.5 reads it at 0.5.
        _col_text.a = curve.Evaluate(Mathf.PingPong(Time.time, 1f));
        textToBlink.color = _col_text;
    }
}
