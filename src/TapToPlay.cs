/*
 * Sets the Animator's TapToPlay flag; OnEndDisable deactivates the object only once layer 0 is in
 * the Nothing state.
 */
using UnityEngine;

public class TapToPlay : MonoBehaviour
{
    [SerializeField]
    Animator _tapToPlay;

    public void ToggleOn()
    {
        _tapToPlay.SetBool("TapToPlay", true);
    }


    public void ToggleOff()
    {
        _tapToPlay.SetBool("TapToPlay", false);
    }

    public void OnEndDisable()
    {
        if (_tapToPlay.GetCurrentAnimatorStateInfo(0).IsName("Nothing"))
            gameObject.SetActive(false);
    }
}
