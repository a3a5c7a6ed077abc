/*
 * Launches a character that enters the ring's trigger volume. In Start, Ring subscribes to OnEnter
 * on the serialized Trigger. An entering collider tagged "CollideGripAndCoin" that has a
 * MainCharacter or an AI component is marked as boosting. The character is then snapped to the
 * ring's position and the ring tilts toward the propulsion vector. After 0.2 s the character gets
 * a speed boost, and the ring later turns back to identity. All timing uses unscaled time, so it
 * is unaffected by Time.timeScale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Ring : MonoBehaviour
{
    public float ringSpeed { get; private set; } = 125f;
    public float speedDuration { get; private set; } = 1f;
    /// <summary>
    /// Normalized, (0, 1, 1) becomes about (0, 0.707, 0.707): a 45-degree launch that is up and
    /// forward, the same direction the ring tilts to face.
    /// </summary>
    public Vector3 propulsion { get; private set; } = new Vector3(0, 1, 1);
    [SerializeField] private Trigger collider;
    private Animator animator;

    void Awake()
    {
        animator = GetComponent<Animator>();
    }
    // Start is called before the first frame update
    void Start()
    {
        // The collider field must be assigned in the inspector, or this subscription fails.
        collider.OnEnter += Collider_OnEnter;
    }

    private void Collider_OnEnter(Collider other)
    {
        if (other.tag != "CollideGripAndCoin")
        {
            return;
        }
        AI aiComponent = other.GetComponent<AI>();
        MainCharacter mainCharacterComponent = other.GetComponent<MainCharacter>();

        // This is an else-if chain, so a MainCharacter that fails these checks can still fall
        // through to the AI branch if the same object also has an AI component.
        if (mainCharacterComponent && mainCharacterComponent.CanTrigger && !mainCharacterComponent.b_isInBoostState && !mainCharacterComponent.isLooping)
		{
            if (mainCharacterComponent.IsInvincible)
                return;

			// The flag is set before the coroutines start, so a repeat enter during the boost is
			// rejected by the checks above.
			mainCharacterComponent.b_isInBoostState = true;

			StartCoroutine(mainCharacterComponent.SnapToPosition(transform.position, 0.9f, true));
			StartCoroutine(ChangeOrientation(propulsion, 0.5f));
			StartCoroutine(SetPlayerModeBoost(mainCharacterComponent, 0.2f));
			StartCoroutine(ResetRotation(1f));

            // Animation
            animator.SetTrigger("Shoot");
        }
        else if (aiComponent && aiComponent.CanTrigger && !aiComponent.b_isInBoostState && aiComponent.takeBoosts)
        {
            aiComponent.b_isInBoostState = true;

            StartCoroutine(aiComponent.SnapToPosition(transform.position, 0.9f));
            StartCoroutine(ChangeOrientation(propulsion, 0.5f));
            StartCoroutine(SetAIModeBoost(aiComponent, 0.2f));
            StartCoroutine(ResetRotation(1f));

            // Animation
            animator.SetTrigger("Shoot");
        }        

    }

    private IEnumerator ChangeOrientation(Vector3 direction, float duration)
    {
		float elapsedTime = 0.0f;

		Quaternion startRotation = transform.rotation;

		// On the last frame elapsedTime / duration can exceed 1, for example 0.52 / 0.5. Slerp
		// clamps t, and the assignment after the loop lands the exact final rotation.
		while (elapsedTime <= duration)
        {
			elapsedTime += Time.unscaledDeltaTime;
			Quaternion lookRotation = Quaternion.LookRotation(direction);
			transform.rotation = Quaternion.Slerp(startRotation, lookRotation, elapsedTime / duration);
			yield return null;
		}
		transform.rotation = Quaternion.LookRotation(direction);
	}

    private IEnumerator ResetRotation(float duration)
	{
        // The wait is fixed at one second, so the turn back starts after the 0.5 s tilt has ended;
        // duration only sets how long the turn back takes.
        yield return new WaitForSecondsRealtime(1f);

		float elapsedTime = 0.0f;

		Quaternion startRotation = transform.rotation;

		while (elapsedTime <= duration)
		{
			elapsedTime += Time.unscaledDeltaTime;
			// This targets world identity, not the rotation the ring had before the tilt.
			transform.rotation = Quaternion.Slerp(startRotation, Quaternion.identity, elapsedTime / duration);
		    yield return null;
		}
		transform.rotation = Quaternion.identity;
	}

	private IEnumerator SetPlayerModeBoost(MainCharacter character, float delay)
    {
        yield return new WaitForSecondsRealtime(delay);

        // The direction is normalized so that ringSpeed alone sets the launch magnitude, applied
        // for speedDuration seconds.
        character.SetModeSpeedBoost(propulsion.normalized, ringSpeed, speedDuration);
    }

    private IEnumerator SetAIModeBoost(AI ai, float delay)
    {
        yield return new WaitForSecondsRealtime(delay);

        ai.SetModeSpeedBoost(propulsion.normalized, ringSpeed, speedDuration);
    }

    private IEnumerator StartBumpAnim(float delay) {
        yield return new WaitForSecondsRealtime(delay);

        // Animation
        animator.SetTrigger("Shoot");
    }
}
