using System.Collections;
using UnityEngine;

/// <summary>
/// cam_cinematic shows the game from the end of the race until the level is reset; the main
/// camera shows the race.
/// </summary>
public class SC_CinematicCamera : MonoBehaviour
{
    public static SC_CinematicCamera instance;

    public Camera cam_cinematic;
    public Camera cam_main;

    [Header("Finish")]
    public Vector3 v3_finish_offset = new Vector3(10f, 3f, 0f);
    public float f_finish_follow_speed = 2f;

    [Header("Finish 2")]
    public Vector3 v3_finish2_offset = new Vector3(0f, 2f, 6f);
    public float f_finish2_duration = 1f;

    bool b_following = false;

    void Awake()
    {
        instance = this;
    }

    void LateUpdate()
    {
        // From the main camera's view, eases to the side of the player and follows the jump.
        if (b_following)
        {
            Transform _t_player = MainCharacter.Instance.transform;
            cam_cinematic.transform.position = Vector3.Lerp(cam_cinematic.transform.position, _t_player.position + v3_finish_offset, Time.deltaTime * f_finish_follow_speed);
            cam_cinematic.transform.LookAt(_t_player);
        }
    }

    public void StartCinematic()
    {
        b_following = false;
        cam_cinematic.enabled = false;
    }

    public void StartFinishCinematic()
    {
        cam_cinematic.transform.position = cam_main.transform.position;
        cam_cinematic.transform.rotation = cam_main.transform.rotation;
        cam_cinematic.fieldOfView = cam_main.fieldOfView;
        cam_cinematic.enabled = true;
        b_following = true;
    }

    public void ResetCameraCinematic()
    {
        StopCoroutine("StartFinish2CinematicCoroutine");
        b_following = false;
        cam_cinematic.enabled = false;
    }

    public void SetCamerasColor(Color _color)
    {
        cam_cinematic.backgroundColor = _color;
        cam_main.backgroundColor = _color;
    }

    /// <summary>
    /// Started by name behind the end screen: swings round to face the player.
    /// </summary>
    IEnumerator StartFinish2CinematicCoroutine()
    {
        b_following = false;
        Transform _t_player = MainCharacter.Instance.transform;
        Vector3 _v3_start_offset = cam_cinematic.transform.position - _t_player.position;
        float _f_start_time = Time.time;

        while (Time.time < _f_start_time + f_finish2_duration)
        {
            float _f_t = (Time.time - _f_start_time) / f_finish2_duration;
            cam_cinematic.transform.position = _t_player.position + Vector3.Lerp(_v3_start_offset, v3_finish2_offset, _f_t);
            cam_cinematic.transform.LookAt(_t_player);
            yield return null;
        }

        cam_cinematic.transform.position = _t_player.position + v3_finish2_offset;
        cam_cinematic.transform.LookAt(_t_player);
    }
}
