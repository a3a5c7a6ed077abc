/*
 * Keeps the camera at an offset from the target, captured at Start from baseTransform, easing
 * toward it with SmoothDamp in LateUpdate. The two zoom coroutines run on unscaled time and set
 * smoothTime to 0 while they run, so the camera follows the animated offset almost directly. The
 * first blends field of view back to its starting value and the offset toward zoomTransform's. The
 * second pushes field of view toward 50 and then restores it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainCamera : MonoBehaviour
{
  [Header("References")]
  [SerializeField] private Transform target;
  [SerializeField] private Camera cam;
  [SerializeField] private Transform baseTransform;
  [SerializeField] private Transform zoomTransform;

  [Header("Settings")]
  [SerializeField, Range(0, 1)] private float smoothTime;
  [SerializeField] private AnimationCurve zoomCurve;
  [SerializeField] private AnimationCurve zoomCurve2;

  private Vector3 currentOffset;
  private Vector3 defaultOffset;
  private Vector3 zoomOffset;
  private Vector3 velocity;
  private Vector3 targetedPosition;
  private float defaultFOV;

  private void Start()
  {
    defaultFOV = cam.fieldOfView;
    // Offsets are measured once against the target, so the marker transforms' scene placement
    // defines them.
    defaultOffset = baseTransform.position - target.position;
    zoomOffset = zoomTransform.position - target.position;

    currentOffset = defaultOffset;

    cam.transform.position = target.position + currentOffset;
  }

  private void LateUpdate()
  {
    targetedPosition = target.position + currentOffset;
    // SmoothDamp clamps tiny smoothing times internally, so a smoothTime of 0 makes the camera
    // track almost instantly.
    cam.transform.position = Vector3.SmoothDamp(cam.transform.position, targetedPosition, ref velocity, smoothTime * .8f);
  }

  /// <summary>
  /// Jumps straight to the offset position; velocity is left as is for the next SmoothDamp.
  /// </summary>
  public void InstantTeleport()
  {
    targetedPosition = target.position + currentOffset;
    cam.transform.position = targetedPosition;
  }

  public void StartZoomFade(float duration)
  {
    StartCoroutine(FadeZoomInOut(duration));
  }

  public void StartZoomFade2(float duration)
  {
    StartCoroutine(FadeZoomInOut2(duration));
  }

  public IEnumerator FadeZoomInOut(float zoomDuration)
  {
    float elapsedTime = 0f;
    float startFov = cam.fieldOfView;

    Vector3 realOffset = cam.transform.position - target.position;
    smoothTime = 0;

    while (elapsedTime <= zoomDuration)
    {
      // Unscaled time keeps the zoom running when Time.timeScale is 0.
      elapsedTime += Time.unscaledDeltaTime;
      cam.fieldOfView = Mathf.Lerp(startFov, defaultFOV, zoomCurve.Evaluate(elapsedTime / zoomDuration));
      // The offset goes from the camera's actual offset at the start to zoomOffset, following the
      // same curve as the field of view.
      currentOffset = Vector3.Lerp(realOffset, zoomOffset, zoomCurve.Evaluate(elapsedTime / zoomDuration));

      yield return null;
    }

    // Smoothing resumes at a fixed 0.15 whatever the inspector value was. The offset snaps back to
    // default, so the camera glides back.
    smoothTime = .15f;
    currentOffset = defaultOffset;
  }

  public IEnumerator FadeZoomInOut2(float zoomDuration)
  {
    float elapsedTime = 0f;
    float startFov = cam.fieldOfView;
    float endFOV = 50f;

    smoothTime = 0;
    while (elapsedTime <= zoomDuration)
    {
      elapsedTime += Time.unscaledDeltaTime;
      cam.fieldOfView = Mathf.Lerp(startFov, endFOV, zoomCurve2.Evaluate(elapsedTime / zoomDuration));

      yield return null;
    }

    // The field of view returns to its starting value at once, whatever the curve ended at.
    cam.fieldOfView = startFov;

    smoothTime = .15f;
  }
}
