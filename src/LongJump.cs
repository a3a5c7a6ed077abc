/*
 * Measures and displays the player's jump distance past the level end, then shows it on the end
 * screen and saves a new record. Reaching the end starts the LongJumping coroutine, and landing in
 * victory or defeat starts Stop. LongJumping loops while the readout is active, so hiding the
 * readout also ends the loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class LongJump : MonoBehaviour {

    [SerializeField]
    private Text myText;
    [SerializeField]
    private Text myTextEndScreen;
    [SerializeField] private string myEndOfText = "m";

    public static int distance;

    private void Awake() {
        myText.gameObject.SetActive(false);
    }
    // Use this for initialization
    void Start () {
        EndLevel.Instance.OnPlayerReachEnd += LongJump_StartJump;

		MainCharacter.Instance.OnPlayerGroundVictory += LongJump_EndJump;
		MainCharacter.Instance.OnPlayerGroundDefeat += LongJump_EndJump;
    }


    IEnumerator LongJumping() {
        while (myText.gameObject.activeSelf) {
            // Distance is the z offset from the end marker, truncated toward zero: 12.7 minus 3.0
            // gives 9.
            distance = (int)(MainCharacter.Instance.transform.position.z - EndLevel.Instance.transform.position.z);
            myText.text = distance + myEndOfText;
            yield return null;
		}
    }

    IEnumerator Stop() {
        StopCoroutine("LongJumping");
        // Only a strictly greater distance is saved as the record and shown with an extra
        // localized line.
        if (SC_SaveManager.saveContainer.i_LongJump < distance) {
            myTextEndScreen.text = SC_LanguageManager.GetText(13) + "\n" + distance + myEndOfText;
            SC_SaveManager.saveContainer.i_LongJump = distance;
            SC_SaveManager.Save();
        } else {
            myTextEndScreen.text = distance + myEndOfText;
        }
        yield return new WaitForSeconds(GameManager.Instance.gameWon ? GameManager.Instance.winDelay : GameManager.Instance.loseDelay);
        myText.text = "";
        myText.gameObject.SetActive(false);
    }

    private void LongJump_StartJump() {
        myText.text = "";
        myText.gameObject.SetActive(true);
		StartCoroutine("LongJumping");
    }

    private void LongJump_EndJump() {
        StartCoroutine("Stop");
    }
}
