/*
 * Drives the player character of a rope-swinging runner. Each Update first picks and highlights
 * the best grip in range, then calls the DoAction delegate, and only the SetMode methods change
 * that delegate, keeping the animator and rope line in step. A run ends at a cliff and launches
 * flight. A tap in flight grabs the nearest grip into a swing, and releasing throws the character
 * back into flight with an impulse that can stack a bonus. airVelocity, ropeSpeed, deltaPosition
 * and lastSwingDirection carry speed from one mode to the next. LateUpdate sweeps the path between
 * frames against obstacles, while Die, Revive and ResetCharacter restore the ragdoll, camera FOV,
 * rope and flags.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MoreMountains.NiceVibrations;
public class MainCharacter : Character
{
    /// <summary>
    /// Grip the character is hanging from. It is set only by SetModeSwing, and cleared by Update
    /// once the mode is no longer swinging, or by Die.
    /// </summary>
    public Grip CurrentGrip { get; private set; }
    /// <summary>
    /// Candidate from GetCurrentGrip this frame. It is the highlighted grip and the one a tap in
    /// flight grabs. It is null when no grip qualifies.
    /// </summary>
    public Grip NearestGrip { get; private set; }
    /// <summary>
    /// Captured once in Awake. ResetCharacter returns here, Revive reuses its x, and Die measures
    /// level progress from its z.
    /// </summary>
    public Vector3 startPosition { get; private set; }
    /// <summary>
    /// Every falling mode uses this through acceleration = Vector3.down * gravity.
    /// </summary>
    public float gravity { get; private set; } = 11.772f;

    [HeaderAttribute("Respawn")]
    [SerializeField][Range(5,100)] private float reviveHeight = 100;

    [HeaderAttribute("Max speed")]
    [SerializeField][Range(2000, 6000)] private float maxSwingSpeed = 4000f;

    /// <summary>
    /// gripBackRatio: GetCurrentGrip picks the grip behind only when its squared distance is at
    /// most this share of both squared distances added together.
    /// </summary>
    [HeaderAttribute("Grip selection")]
    [SerializeField] [Range(0.0f, 1.0f)] private float gripBackRatio = 0.25f;

    [HeaderAttribute("References")]
    [SerializeField] private MainCamera mainCamera;
    [SerializeField] private Transform ground;
    [SerializeField] private LineRenderer rope;

    [SerializeField] private LayerMask environementLayer;
    [SerializeField] private LayerMask groundLayer;

    [HeaderAttribute("Ad")]
    public PossiblePause deathPauseIfAd;

    /// <summary>
    /// Raised by Die and cleared only through ResetDeathCountOnCurrentLevel.
    /// </summary>
    int deathCountOnCurrentLevel;
    /// <summary>
    /// Limits the revive offer in Die to once until ResetAlreadyAskedRevive runs. ResetCharacter
    /// calls it.
    /// </summary>
    bool alreadyAskedRevive;

    [HeaderAttribute("Physics Move")]
    [SerializeField] private float baseRopeSpeed = 800f;
    /// <summary>
    /// While swinging, the clamped angle to the grip times this factor is added to ropeSpeed each
    /// second.
    /// </summary>
    [SerializeField] private float speedBonusPerAngle = 0.71f;
    /// <summary>
    /// Bounds for the release impulse in GetImpulse, before any stacked bonus is added.
    /// </summary>
    [SerializeField] private Vector2 minMaxAirImpulse = new Vector2(10, 40);
    /// <summary>
    /// Clamp on the grip angle used for the swing speed bonus. With the defaults the bonus is at
    /// most 30 * 0.71 = 21.3 per second.
    /// </summary>
    [SerializeField] private Vector2 minMaxAngularSpeed = new Vector2(-30, 30);
    /// <summary>
    /// With the default (0, 0) a bounce outside swinging leaves zero air velocity, unless the
    /// inspector widens the range or the clamp flag lifts it to 60.
    /// </summary>
    [SerializeField] private Vector2 minMaxBounceImpulse = new Vector2(0, 0);
    [SerializeField] private float airImpulse = 100f;
    [SerializeField] private float bounceImpulse = 300f;
    /// <summary>
    /// Magnitude that ropeSpeed is pulled toward while swinging, at stabilizationSpeed units per
    /// second.
    /// </summary>
    [SerializeField] private float stabilization = 2500f;
    [SerializeField] private float stabilizationSpeed = 500f;

    [HeaderAttribute("Rotations")]
    [SerializeField] private float fallRotationSpeed = 5;
    [SerializeField] private float airRotationSpeed = 5;
    [SerializeField] private float airToRopeRotationSpeed = 5;
    private float smoothTimeRotation = 0.2f;
    /// <summary>
    /// SmoothDampAngle velocity state for the swing rotation. It must persist between frames.
    /// </summary>
    private float rotationVelocity;

    [HeaderAttribute("Animation")]
    [SerializeField] private float angleRopeAnimVariation = 20;

    [HeaderAttribute("Run")]
    [SerializeField] private float runSpeed = 5.0f;
    [SerializeField] private float runSpeedPlatform = 5.0f;
    /// <summary>
    /// How far ahead of the character DoActionRun probes for ground. A larger value launches
    /// earlier.
    /// </summary>
    [SerializeField] private float jumpDistanceBeforeFalling = 5.0f;
    [SerializeField] private float jumpForce = 10.0f;

    [HeaderAttribute("Impulse Bonus")]
    [SerializeField] private float impulseBonus = 15.0f;
    /// <summary>
    /// Cap on the stacked bonus, in multiples of impulseBonus. The defaults give 15 * 5 = 75.
    /// </summary>
    [SerializeField] private float stackCount = 5;
    /// <summary>
    /// x is the upper and y the lower bound of the release angle that earns a bonus, so the
    /// defaults accept 20 to 50 degrees.
    /// </summary>
    [SerializeField] private Vector2 minMaxBoostAngle = new Vector2(50.0f, 20.0f);
    /// <summary>
    /// Builds up over consecutive bonus releases. It drops to zero on a release outside the angle
    /// window, and in ResetCharacter and Revive.
    /// </summary>
    private float currentImpulseBonus = 0.0f;

    [HeaderAttribute("Speed Particles")]
    [SerializeField] private ParticleSystem speedParticles1;
    [SerializeField] private ParticleSystem speedParticles2;
    [SerializeField] private ParticleSystem speedParticles3;
    [SerializeField] private ParticleSystem[] boostParticles;
    /// <summary>
    /// PlaySpeedEffect indexes entries 0 to 2.
    /// </summary>
    [SerializeField] private ParticleSystem[] trail_speed_particles;

    [HeaderAttribute("Input Delay")]
    [SerializeField][Range(0.1f, 1f)] private float jumpInputDelay = 0.5f;
    /// <summary>
    /// Average forward speed, in units per second, that SpeedEffect treats as fast.
    /// </summary>
    [SerializeField][Range(30, 60)] private float minimalSpeedForParticles = 45.0f;
    [SerializeField][Range(20, 150)] private float speedFov = 70.0f;
    [SerializeField][Range(0.1f, 1f)] private float transitionDuration = 0.5f;
    /// <summary>
    /// SpeedEffect evaluates only once every this many frames.
    /// </summary>
    [SerializeField][Range(3, 20)] private int frameModulo = 5;
    // Frames variables
    private int frameCount = 0;
    /// <summary>
    /// Time and z position accumulated since SpeedEffect last evaluated.
    /// </summary>
    private float elapsedSinceModulo = 0f;
    private float lastModuloFramePosition = 0f;
    // FOV variables
    private float defaultFov;
    /// <summary>
    /// Handle to the running FOV lerp, so the next lerp can stop it.
    /// </summary>
    private Coroutine currentFovCoroutine = null;
    /// <summary>
    /// True while LerpFOVvalue runs. SpeedEffect starts no new transition until the lerp clears it.
    /// </summary>
    private bool swappingFOV = false;
    // Particles
    private ParticleSystem currentSpeedEffect = null;
    private ParticleSystem currentTrailSpeedEffect = null;

    // Update methode
    private System.Action DoAction;

    // Variables
    private float ropeSpeed;

    /// <summary>
    /// Position at the end of the previous Update. deltaPosition and the yVelocity values are
    /// differences from it.
    /// </summary>
    private Vector3 lastPosition;
    /// <summary>
    /// One-frame displacement recorded while swinging, not normalized. Its length sets the release
    /// impulse and its direction the release direction.
    /// </summary>
    private Vector3 lastSwingDirection;

    /// <summary>
    /// Transform tracked in static animation mode. SetModeFlyAfterStaticAnim clears it.
    /// </summary>
    private Transform targetfollow;
    private Vector3 targetFollowOffset;
    /// <summary>
    /// airVelocity persists across modes. acceleration is set by each falling mode setter.
    /// </summary>
    private Vector3 airVelocity, acceleration;
    /// <summary>
    /// Displacement between consecutive Updates. It includes moves made by LateUpdate and
    /// coroutines, and feeds bounces, the swing direction choice and the end of a boost.
    /// </summary>
    private Vector3 deltaPosition;

    private float speedBoostStartTime;
    private float speedBoostDuration;
    [HideInInspector] public bool b_isInBoostState;

    /// <summary>
    /// When true, DoActionFly leaves the rotation untouched.
    /// </summary>
    [HideInInspector] public bool isLooping;

    private Vector3 previousFramePosition;

    public System.Action OnGripTaken;
    public System.Action OnBounce;

    public bool isPortal;
    public bool isPlatform;

    #region PROPERTY
    /// <summary>
    /// Assigned in Awake, so the last character to wake is the one referenced.
    /// </summary>
    public static MainCharacter Instance { get; private set; }
    /// <summary>
    /// When false, LateUpdate skips the obstacle sweep. Die clears it, and ResetCharacter and
    /// Revive set it again.
    /// </summary>
    public bool CanTrigger { get; set; } = true;
    public bool HasFinished { get; set; }
    /// <summary>
    /// Set only by SetModeSpeedBoost. It also disables the obstacle sweep, and BooleanChecks clears
    /// it once the boost mode ends.
    /// </summary>
    public bool IsInvincible { get; private set; }
    /// <summary>
    /// Set through SetEndStatus and read by SetModeGroundEnd to choose between the victory and
    /// defeat events.
    /// </summary>
    public bool IsVictory { get; private set; }
    public bool isRunning { get; set; }
    #endregion
    #region EVENTS
    /// <summary>
    /// Raised from Die with the object stored in deathPauseIfAd. Handlers may change shouldPause on
    /// that shared instance.
    /// </summary>
    public event System.Action<PossiblePause> OnCouldDie;
    /// <summary>
    /// A reference type, so every event handler sees and can change the same flag.
    /// </summary>
    public class PossiblePause
    {
        public bool shouldPause;
        public PossiblePause(bool shouldDirectlyPause)
        {
            shouldPause = shouldDirectlyPause;
        }
    }

    /// <summary>
    /// Carries the delayNeeded argument passed to FinishDie.
    /// </summary>
    public event System.Action<bool> OnDie;
    public event System.Action OnPlayerGroundVictory;
    public event System.Action OnPlayerGroundDefeat;
    public event System.Action OnSpeedBoostTaken;
    public event System.Action<int> OnPerfectBoostTaken;
    #endregion

    #region MONO_BEHAVIOUR
    /// <summary>
    /// The FOV read here becomes the value that speed effects and resets lerp back to.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        previousFramePosition = transform.position;
        startPosition = transform.position;

        defaultFov = Camera.main.fieldOfView;
        lastModuloFramePosition = transform.position.z;
    }

    /// <summary>
    /// Time of the last bounce. For 0.2 s after it, grabs are postponed by
    /// DelayedSetModeSwingCoroutine.
    /// </summary>
    float f_timer_bounce_swing = 0;

    /// <summary>
    /// The rope keeps two points, which SetPosition 0 and 1 address everywhere else.
    /// </summary>
    private void Start()
    {
        ropeSpeed = baseRopeSpeed;
        rope.positionCount = 2;
    }

    /// <summary>
    /// Mode setters do not undo the previous mode's flags, so this clears them by checking
    /// DoAction. Running first in Update keeps the flags consistent before the mode acts.
    /// </summary>
    private void BooleanChecks()
    {
        if(isRunning && DoAction != DoActionRun)
        {
            isRunning = false;    
        }
        if (DoAction != DoActionSpeedBoost)
        {
            IsInvincible = false;
            b_isInBoostState = false;
        }
        if (DoAction != DoActionFly && DoAction != DoActionSpeedBoost)
        {
            if (currentSpeedEffect != null && currentSpeedEffect.isPlaying)
            {
                currentSpeedEffect.Stop();
            }
            if(currentTrailSpeedEffect != null && currentTrailSpeedEffect.isPlaying)
            {
                currentTrailSpeedEffect.Stop();
            }
        }
    }

    private void Update()
    {
        BooleanChecks();
        // Chosen every frame, whatever the mode, so the highlight follows the character even while
        // it runs or swings.
        Grip potentialGrip = GetCurrentGrip();
        bool forgetOldGrip = false;

        // Outside swinging, the held grip is dropped at the end of this Update. Its highlight
        // stays on only if it is still the candidate.
        if (DoAction != DoActionSwing)
        {
            if (CurrentGrip != null)
            {
                if (CurrentGrip == potentialGrip)
                    CurrentGrip.ToggleVisual(true, false);
                else
                    CurrentGrip.ToggleVisual(false, false);

                forgetOldGrip = true;
            }
        }

        // Moves the highlight to the new candidate. The held grip is skipped, because its visual
        // is managed separately.
        if (potentialGrip && potentialGrip != NearestGrip)
        {
            if (NearestGrip && NearestGrip != CurrentGrip)
                NearestGrip.ToggleVisual(false, false);

            NearestGrip = potentialGrip;

            if (NearestGrip && NearestGrip != CurrentGrip)
                NearestGrip.ToggleVisual(true, false);
        }
        else if (!potentialGrip && NearestGrip)
        {
            if (NearestGrip != CurrentGrip)
                NearestGrip.ToggleVisual(false, false);

            NearestGrip = null;
        }

        // Cleared after the candidate block, so that block still compares against the old grip and
        // does not toggle it twice.
        if(forgetOldGrip)
        {
            CurrentGrip = null;
        }

        // DoAction is called unconditionally, so some mode setter must have run before the first
        // Update.
        DoAction();

        // Taken after the mode has moved the character. lastPosition also absorbs the previous
        // LateUpdate snap.
        deltaPosition = (transform.position - lastPosition);
        lastPosition = transform.position;

        // A switches to the ragdoll, and Q jumps the character 100 units forward along z.
        if (Input.GetKeyDown(KeyCode.A))
        {
            EnableRagdoll();
        }

        if(Input.GetKeyDown(KeyCode.Q))
        {
            transform.position += Vector3.forward * 100f;
        }
    }

    // To check if the player has crossed an obstacle
    private void LateUpdate()
    {
        // With no sweep this frame, the start point still advances, so the next sweep does not
        // cover this stretch.
        if (IsInvincible || !CanTrigger)
        {
            previousFramePosition = transform.position;
        }
        else
        {
            // Sweeps from last frame's position to the current one so a fast move cannot skip
            // through an obstacle collider. On the nearest hit that has an Obstacle, the character
            // is snapped back to that contact point.
            RaycastHit[] hits = Physics.RaycastAll(previousFramePosition, transform.position - previousFramePosition,
                                                   (transform.position - previousFramePosition).magnitude,
                                                   LayerMask.GetMask("Environement"));
            if (hits.Length > 0)
            {
                // RaycastAll returns hits in no set order. Sorting nearest first makes the first
                // obstacle along the path the one that stops the character.
                var linqHits = hits.OrderBy(h => h.distance).ToList();
                foreach (var element in linqHits)
                {
                    if (element.collider.GetComponent(typeof(Obstacle)))
                    {
                        transform.position = element.point;
                        break;
                    }
                }
            }
            previousFramePosition = transform.position;
        }
    }
    #endregion

    #region SPEED_EFFECT
    // Methode called to toggle the FOV speed effect and the particle system
    private void SpeedEffect()
    {
        // Example: with 5 frames lasting 0.1 s in total and z advanced by 5, the threshold is 45 *
        // 0.1 = 4.5, so the FOV widens to speedFov.
        frameCount++;
        elapsedSinceModulo += Time.deltaTime;
        // Frames in between only accumulate time, so the average covers the whole window.
        if (frameCount % frameModulo != 0)
        { return; }
        // Fov effect
        if ((transform.position.z - lastModuloFramePosition >= minimalSpeedForParticles * elapsedSinceModulo) && !swappingFOV)
        {
            // The 1-degree tolerance avoids restarting a lerp when the FOV is already close to the
            // target.
            if (System.Math.Abs(Camera.main.fieldOfView - speedFov) > 1f)
            {
                if (currentFovCoroutine != null)
                {
                    StopCoroutine(currentFovCoroutine);
                }
                swappingFOV = true;
                currentFovCoroutine = StartCoroutine(LerpFOVvalue(Camera.main.fieldOfView, speedFov, transitionDuration));
            }
        }
        else if ((transform.position.z - lastModuloFramePosition < minimalSpeedForParticles * elapsedSinceModulo) && !swappingFOV)
        {
            if (System.Math.Abs(Camera.main.fieldOfView - defaultFov) > 1f)
            {
                if (currentFovCoroutine != null)
                {
                    StopCoroutine(currentFovCoroutine);
                }
                swappingFOV = true;
                currentFovCoroutine = StartCoroutine(LerpFOVvalue(Camera.main.fieldOfView, defaultFov, transitionDuration));
            }
        }
        // Starts the next measuring window from here, whether or not a transition began.
        lastModuloFramePosition = transform.position.z;
        frameCount = 0;
        elapsedSinceModulo = 0f;
    }

    // Swap the camera FOV between start and end smoothly
    private IEnumerator LerpFOVvalue(float start, float end, float time)
    {
        // Time.timeSinceLevelLoad follows scaled time, so the lerp stalls at a zero time scale.
        // Example: from 60 to 70 over 0.5 s, the FOV is 65 after 0.25 s.
        float startTime = Time.timeSinceLevelLoad;
        while (Time.timeSinceLevelLoad < startTime + time)
        {
            Camera.main.fieldOfView = Mathf.Lerp(start, end, (Time.timeSinceLevelLoad - startTime) / time);
            yield return null;
        }
        // Sets the exact end value, since the last loop step stops short of t = 1.
        Camera.main.fieldOfView = end;
        swappingFOV = false;
    }

    // Reset the speed effect when the player dies 
    private void ResetSpeedEffect()
    {
        // Setting the flag stops SpeedEffect from starting a competing transition while the FOV
        // returns to default.
        swappingFOV = true;
        currentFovCoroutine = StartCoroutine(LerpFOVvalue(Camera.main.fieldOfView, defaultFov, transitionDuration));
    }
    #endregion
    #region METHODES

    private void SetModeWait()
    {
        // The animator is rebound before the character idles in wait mode.
        sc_CharSkel_current.animator.Rebind();
        DoAction = DoActionWait;
    }

    // Reset the @DoAction to DoActionRun and update the animator
    public void SetModeRun(bool _is_platform = false)
    {
        // Chooses runSpeedPlatform over runSpeed in DoActionRun until the next cliff clears it.
        isPlatform = _is_platform;
        sc_CharSkel_current.animator.SetTrigger("run");
        sc_CharSkel_current.animator.SetBool("isAirborne", false);
        DoAction = DoActionRun;
    }

    // Swap the @DoAction to DoActionFly and add an input delay
    private void SetModeFlyInputSoon(Vector3 impulse)
    {
        // Pause gameplay if it's the first death and display tap to play UI
        if(!UIManager.Instance.TutorialPlayed)
        {
            // Invoke calls PauseGameplay by name after jumpInputDelay seconds of scaled time. This
            // only happens while the tutorial has not been played.
            Invoke("PauseGameplay", jumpInputDelay);
        }
        SetModeFly(impulse);
    }

    // Reset the @DoAction to DoActionFly and update the animator & graphs
    public void SetModeFly(Vector3 impulse, bool _no_impulse = false)
    {
        // With _no_impulse, the air velocity from before is kept. DoActionSwing uses this for a
        // release within 0.1 s of grabbing.
        if(!_no_impulse)
        {
            airVelocity = impulse ;
        }
        acceleration = Vector3.down * gravity;
        DoAction = DoActionFly;

        // Putting both rope ends on the same point collapses the line, so no rope is visible in
        // flight.
        rope.SetPosition(0, Vector3.zero);
        rope.SetPosition(1, Vector3.zero);

        sc_CharSkel_current.animator.SetBool("isAirborne", true);
        sc_CharSkel_current.animator.SetBool("isOnRope", false);
        sc_CharSkel_current.animator.SetFloat("yVelocity", (transform.position - lastPosition).y);
    }

    // Reset the @DoAction to DoActionFly after a static animation and update the animator & graphs
    public void SetModeFlyAfterStaticAnim(Vector3 impulse)
    {
        // Ignored once a level end mode has taken over, so a static animation that finishes late
        // cannot restart flight.
        if (DoAction == DoActionAirFinish || DoAction == DoActionGroundEnd)
        { return; }

        // Clearing the target ends the tracking done in DoActionStaticAnim.
        targetfollow = null;
        targetFollowOffset = Vector3.zero;

        //just get back to the normal DoAction.
        airVelocity = impulse;
        acceleration = Vector3.down * gravity;
        DoAction = DoActionFly;

        rope.SetPosition(0, Vector3.zero);
        rope.SetPosition(1, Vector3.zero);

        sc_CharSkel_current.animator.SetBool("isAirborne", true);
        sc_CharSkel_current.animator.SetBool("isOnRope", false);
        sc_CharSkel_current.animator.SetFloat("yVelocity", (transform.position - lastPosition).y);
    }

    // Swap the @DoAction to DoActionSwing and update the graph
    float f_set_mode_swing_time = 0;
    private void SetModeSwing(Grip grip, bool clockWise)
    {
        // A release within 0.1 s of this time keeps the incoming air velocity instead of computing
        // a release impulse.
        f_set_mode_swing_time = Time.timeSinceLevelLoad;
        OnGripTaken?.Invoke();

        CurrentGrip = grip;
        CurrentGrip.ToggleVisual(false, true);
        DoAction = DoActionSwing;
        sc_CharSkel_current.animator.SetBool("isAirborne", false);
        sc_CharSkel_current.animator.SetBool("isOnRope", true);

        // Example: |airVelocity| 50 with a base of 800 gives 400, and a clockwise grab gives -400.
        // The sign sets the turn direction, and GetImpulse grants bonuses only while it is
        // positive.
        ropeSpeed = baseRopeSpeed * (airVelocity.magnitude / 100);
        if (clockWise)
        {
            ropeSpeed *= -1;
        }

        // Haptics only play when the saved settings enable vibrations.
        if (SC_SaveManager.saveContainer.b_vibrationsOn)
        {
            MMVibrationManager.Haptic(HapticTypes.MediumImpact, false);
        }
    }


    // Bounce off a surface: reverse the rope speed while swinging, otherwise reflect the air velocity
    public void SetModeBounce(Vector3 direction, bool _b_clamp = false)
    {
        f_timer_bounce_swing = Time.timeSinceLevelLoad;

        OnBounce?.Invoke();

        if (DoAction == DoActionSwing)
        {
            // Reverses the swing and strengthens it by 20 percent, for example 1000 becomes -1200.
            ropeSpeed *= -1.2f;
        }
        else
        {
            // The last frame's displacement is mirrored about direction, which Vector3.Reflect
            // treats as the surface normal. Example: a displacement of 0.2 times 300 gives 60,
            // before clamping.
            Vector3 reflection = Vector3.Reflect(deltaPosition, direction);
            float impulse = deltaPosition.magnitude * bounceImpulse;

            impulse = Mathf.Clamp(impulse, minMaxBounceImpulse.x, minMaxBounceImpulse.y);

            airVelocity = reflection.normalized * impulse;
            // Zeroing x keeps the motion in the ZY plane used by the rest of the movement.
            airVelocity = new Vector3(0, airVelocity.y, airVelocity.z);

            if(_b_clamp)
            {
                // Lifts a slow bounce to 60. A zero vector stays zero, because its normalized form
                // is zero.
                if (airVelocity.magnitude < 60)
                {
                    airVelocity = airVelocity.normalized * 60;
                }
            }
        }
    }

    // Swap the @DoAction to DoActionAirFinish  and update the animator
    public void SetModeAirFinish()
    {
        ResetRope();

        DoAction = DoActionAirFinish;
        sc_CharSkel_current.animator.SetBool("isAirborne", true);
        sc_CharSkel_current.animator.SetBool("isOnRope", false);
    }

    // Swap the @DoAction to DoActionGroundEnd and update the animator
    private void SetModeGroundEnd()
    {
        ResetRope();

        DoAction = DoActionGroundEnd;

        // IsVictory must be set through SetEndStatus before this runs for the right animation and
        // event.
        sc_CharSkel_current.animator.SetBool("isVictory", IsVictory);
        sc_CharSkel_current.animator.SetTrigger("isGrounded");

        if (IsVictory)
        {
            OnPlayerGroundVictory?.Invoke();
        }
        else
        {
            OnPlayerGroundDefeat?.Invoke();
        }
    }

    // Swap the @DoAction to DoActionVoid (doing nothing)
    public void SetModeVoid()
    {
        DoAction = DoActionVoid;
    }

    // Swap the @DoAction to DoaActionStaticAnim (following the target)
    Vector3 pos_spirale_local_offset;
    /// <summary>
    /// Euler offset applied on top of the followed transform's rotation each frame.
    /// </summary>
    public Vector3 rotToAlignSpline;

    public void SetModeAnimStatic(Transform tFollow, Vector3 offset, Vector3 angleRot, loopingManager.CurveType curveTypeAnimation)
    {
        ResetRope();

        DoAction = DoActionStaticAnim;
        rotToAlignSpline = angleRot;
		// Spirale and Looping use the rope pose, and Toboggant the airborne pose. Other curve
		// types leave the animator flags as they were.
		switch (curveTypeAnimation)
		{
            case loopingManager.CurveType.Spirale:
                Debug.Log("Spirale");
                sc_CharSkel_current.animator.SetBool("isAirborne", false);
                sc_CharSkel_current.animator.SetBool("isOnRope", true);
                break;
			case loopingManager.CurveType.Looping:
                Debug.Log("Looping");
                sc_CharSkel_current.animator.SetBool("isAirborne", false);
                sc_CharSkel_current.animator.SetBool("isOnRope", true);
                break;
			case loopingManager.CurveType.Toboggant:
                Debug.Log("Toboggant");
                sc_CharSkel_current.animator.SetBool("isAirborne", true);
                sc_CharSkel_current.animator.SetBool("isOnRope", false);
                break;
			default:
				break;
		}

        targetfollow = tFollow;
        targetFollowOffset = offset;

        // The character is moved temporarily only to express target plus offset in the target's
        // local space, then put back. The jump to the target happens in the next
        // DoActionStaticAnim. Example: target at (0,10,50) with offset (0,-2,0) stores the local
        // form of (0,8,50).
        Vector3 currentPosition = transform.position;

        transform.position = targetfollow.position + targetFollowOffset;
        pos_spirale_local_offset = targetfollow.InverseTransformPoint(transform.position);
        
        transform.position = currentPosition;
    }

    // Swap the @DoAction to DoActionSpeedBoost
    public void SetModeSpeedBoost(Vector3 direction, float speed, float duration)
    {
        // Tier 4 is the speed boost variant of the speed effect.
        PlaySpeedEffect(4);
        // Invincibility skips the LateUpdate obstacle sweep until BooleanChecks sees the mode
        // change.
        IsInvincible = true;
        speedBoostStartTime = Time.time;
        speedBoostDuration = duration;

        airVelocity = direction * speed;
        acceleration = gravity * Vector3.down;
        
        DoAction = DoActionSpeedBoost;

        rope.SetPosition(0, Vector3.zero);
        rope.SetPosition(1, Vector3.zero);

        sc_CharSkel_current.animator.SetBool("isAirborne", true);
        sc_CharSkel_current.animator.SetBool("isOnRope", false);
        sc_CharSkel_current.animator.SetFloat("yVelocity", (transform.position - lastPosition).y);
        
        OnSpeedBoostTaken?.Invoke();
        // Started and stopped by name so a new boost cancels the previous run. The particle stop
        // timer then counts from this boost.
        StopCoroutine("StartBoostParticleCoroutine");
        StartCoroutine("StartBoostParticleCoroutine");
    }
    #endregion

    #region ACTION
    // No movement, gameplay setup
    // Local empty function
    private void DoActionWait()
    {

    }

    // Move forward by the run speed and listen for cliff detection
    private void DoActionRun()
    {
        if (!isPlatform)
        {
            transform.position += Vector3.forward * runSpeed * Time.deltaTime;
        }
        else
        {
            transform.position += Vector3.forward * runSpeedPlatform * Time.deltaTime;
        }

        // If the player comes to a "cliff"
        if (!Physics.Raycast(transform.position + Vector3.forward * jumpDistanceBeforeFalling, Vector3.down, out RaycastHit hit, 10, environementLayer))
        {
            // Reached when nothing on environementLayer lies within 10 units below the point
            // jumpDistanceBeforeFalling ahead of the character.
            sc_CharSkel_current.animator.SetTrigger("jump");

            ropeSpeed = jumpForce;

            // Input input delay
            Vector3 impulse = (Vector3.up + Vector3.forward).normalized / 3 * airImpulse;
            

            // (up + forward) normalized is about (0, 0.707, 0.707). Divided by 3 and times 100,
            // that gives about 23.6 on y and z, or 33.3 in length. A platform doubles it to 66.7.
            if(isPlatform)
            {
                impulse = (Vector3.up + Vector3.forward).normalized / 3 * airImpulse*2f;
            }
            else
            {
                impulse = (Vector3.up + Vector3.forward).normalized / 3 * airImpulse;
            }
            SetModeFlyInputSoon(impulse);
            // The platform speed applies to one run only.
            isPlatform = false;
        }
    }

    // The player free fall and wait for a grip enter detection
    private void DoActionFly()
    {
        // Velocity is updated before position, so this frame's gravity already affects this
        // frame's step.
        airVelocity += acceleration * Time.deltaTime;

        // When the player touch the screen
        if (Input.GetMouseButtonDown(0))
        {
            // If it's the first "death", trigger the tutorial 
            if (!UIManager.Instance.TutorialPlayed && UIManager.Instance.TutorialRunning)
            {
                // During the tutorial, a tap both dismisses the tap-to-play UI and grabs. Before
                // the tutorial starts running, taps in flight are ignored.
                UnpauseGameplay();
                // If the player takes a grip, start the movements
                if (NearestGrip != null)
                {
                    StopCoroutine("DelayedSetModeSwingCoroutine");
                    StartCoroutine("DelayedSetModeSwingCoroutine");
                }
            }
            // Otherwise, if the player takes a grip, start the movements
            else if(UIManager.Instance.TutorialPlayed && NearestGrip != null)
            {
                StopCoroutine("DelayedSetModeSwingCoroutine");
                StartCoroutine("DelayedSetModeSwingCoroutine");
            }
        }

        transform.position += airVelocity * Time.deltaTime;

        float yDelta = (transform.position - lastPosition).y;
        // Pitches around the local right axis, at fallRotationSpeed while not rising and
        // airRotationSpeed while rising, in degrees per second.
        if(!isLooping)
        {
            if (yDelta <= 0)
            {
                transform.rotation = Quaternion.AngleAxis(fallRotationSpeed * Time.deltaTime, transform.right) * transform.rotation;
            }
            else
            {
                transform.rotation = Quaternion.AngleAxis(airRotationSpeed * Time.deltaTime, transform.right) * transform.rotation;
            }
        }
        sc_CharSkel_current.animator.SetFloat("yVelocity", yDelta);
    }

    IEnumerator DelayedSetModeSwingCoroutine()
	{
		// Example: a bounce at t = 10.00 and a tap at 10.05 wait 0.15 s, then grab only if still
		// flying with a candidate.
		if (Time.timeSinceLevelLoad > (f_timer_bounce_swing + 0.2f))
		{
            SetModeSwing(NearestGrip, IsPlayerGoingClockWise(NearestGrip));
		}
		else
		{
            yield return new WaitForSeconds(f_timer_bounce_swing + 0.2f - Time.timeSinceLevelLoad);
            if (DoAction == DoActionFly && NearestGrip)
            {
                SetModeSwing(NearestGrip, IsPlayerGoingClockWise(NearestGrip));
            }
        }

        yield return null;
    }

	// Follow the target with the spline alignment
	private void DoActionStaticAnim()
    {
        // Runs each frame, so the character keeps up with a moving or rotating target.
        transform.rotation = targetfollow.rotation * Quaternion.Euler(rotToAlignSpline);
        
        transform.position = targetfollow.TransformPoint(pos_spirale_local_offset);
	}

    // Rotate around the grip with a fix radius, listen for the player release
    private void DoActionSwing()
    {
        // Grip pulled
        if (Input.GetMouseButton(0))
        {
            // The radius is whatever distance the character has when the frame starts, floored at
            // 2.
            float radius = Vector3.Distance(transform.position, CurrentGrip.transform.position);
            // The floor caps the angular speed. With ropeSpeed 2500, a radius of 1 would give 2500
            // degrees per second, and the floor gives 1250.
            if (radius < 2.0f)
            {
                radius = 2.0f;
            }

            // Speed bonus
            float speedBonus = Mathf.Clamp(GetAngleToGrip(), minMaxAngularSpeed.x, minMaxAngularSpeed.y) * speedBonusPerAngle;
            ropeSpeed += speedBonus * Time.deltaTime;

            // Stabilization
            float sign = Mathf.Sign(ropeSpeed);
            // The pull toward stabilization acts on the magnitude, so the swing direction is
            // preserved.
            ropeSpeed = Mathf.Abs(ropeSpeed);
            ropeSpeed = Mathf.MoveTowards(ropeSpeed, stabilization, stabilizationSpeed * Time.deltaTime);
            ropeSpeed *= sign;

            // Keeps |ropeSpeed| at or below maxSwingSpeed after the bonus and stabilization.
            if (System.Math.Abs(ropeSpeed) >= maxSwingSpeed)
            {
                ropeSpeed = Mathf.Sign(ropeSpeed) * maxSwingSpeed;
            }

            // Turns linear rope speed into degrees per second around the grip. Example: 2500 over
            // a radius of 5 gives 500 degrees per second.
            float speed = ropeSpeed / radius;
            transform.RotateAround(CurrentGrip.transform.position, Vector3.left, speed * Time.deltaTime);
            // Recorded after the rotation, so the release uses this frame's motion.
            lastSwingDirection = transform.position - lastPosition;

            rope.SetPosition(0, sc_CharSkel_current.t_right_hand.position);
            rope.SetPosition(1, CurrentGrip.transform.position);

            // Rotation adjustment
            Vector3 up = (CurrentGrip.transform.position - transform.position).normalized;
            // Smooth-damps the character's up axis toward the rope, so the body leans along it
            // instead of snapping.
            float targetAngle = Vector3.Angle(transform.up, up);
            float damppedAngle = Mathf.SmoothDampAngle(0, targetAngle, ref rotationVelocity, smoothTimeRotation);
            // The sign of the angle around world right decides which way to turn.
            Vector3 axis = Vector3.SignedAngle(transform.up, up, Vector3.right) < 0 ? -transform.right : transform.right;
            transform.rotation = Quaternion.AngleAxis(damppedAngle, axis) * transform.rotation;

            // Animation
            float normalizedAngle = 1.0f - (GetAngleToGrip() + angleRopeAnimVariation) / (angleRopeAnimVariation * 2);
            // With a variation of 20, an angle of -20 maps to 1, 0 maps to 0.5 and 20 maps to 0.
            // Angles beyond that go outside 0 to 1.
            sc_CharSkel_current.animator.SetFloat("ropeAngleNormalized", normalizedAngle);
        }
        // Grip released
        else
        {
            if (Time.timeSinceLevelLoad > (f_set_mode_swing_time + 0.1f))
            {
                // Frop off impulse
                float angle = GetAngleToGrip();
                // GetImpulse also updates the stacked bonus and may play a speed effect.
                float impulse = GetImpulse(angle);
                Vector3 dropImpulse = lastSwingDirection.normalized * impulse;
                SetModeFly(dropImpulse);
            }
            else
            {
                SetModeFly(Vector3.zero,true);
			}
        }
    }

    // Free fall out of the limits of the level
    private void DoActionAirFinish()
    {
        // Ground detection
        if (Physics.Raycast(transform.position, Vector3.down, out RaycastHit hitInfo, 2.65f, groundLayer))
        {
            // Keeps the character's pivot 2.65 units above the ground hit, the same length as the
            // probe.
            transform.position = hitInfo.point + Vector3.up * 2.65f;
            SetModeGroundEnd();
        }
        // Free fall
        else
        {
            airVelocity += acceleration * Time.deltaTime;
            transform.position += airVelocity * Time.deltaTime;

            // Flooring y at -19.5 stops the fall there even when no ground is hit.
            if (transform.position.y < -19.5f)
            {
                transform.position = new Vector3(transform.position.x, -19.5f, transform.position.z);
            }

            float yDelta = (transform.position - lastPosition).y;
            if (yDelta <= 0)
            {
                transform.rotation = Quaternion.AngleAxis(fallRotationSpeed * Time.deltaTime, transform.right) * transform.rotation;
            }
            else
            {
                transform.rotation = Quaternion.AngleAxis(airRotationSpeed * Time.deltaTime, transform.right) * transform.rotation;
            }

            sc_CharSkel_current.animator.SetFloat("yVelocity", yDelta);
        }
    }

    // Local empty function
    private void DoActionGroundEnd()
    {

    }

    // Local empty function
    private void DoActionVoid()
    {

    }

    // Free fall and end after a duration
    private void DoActionSpeedBoost()
    {
        if (speedBoostStartTime + speedBoostDuration <= Time.time)
        {
            // The new direction comes from the last displacement. Since there is no return, the
            // rest of this frame already moves with the new velocity.
            Vector3 impulse = deltaPosition.normalized * airImpulse;
            SetModeFly(impulse);
            IsInvincible = false;
            b_isInBoostState = false;
        }

        airVelocity += acceleration * Time.deltaTime;
        transform.position += airVelocity * Time.deltaTime;

        // Pour que le joueur est une chance de capter la barre si elle est juste en dessous
        transform.rotation = Quaternion.AngleAxis(fallRotationSpeed * Time.deltaTime, transform.right) * transform.rotation;
        // A fixed negative value holds the falling pose for the whole boost.
        sc_CharSkel_current.animator.SetFloat("yVelocity", -1);
    }
    IEnumerator StartBoostParticleCoroutine()
    {
        foreach (ParticleSystem boostParticle in boostParticles)
        {
            boostParticle.Play();
        }
        // The particles keep playing for 2 s after the boost's own duration.
        yield return new WaitForSeconds(speedBoostDuration + 2);
        foreach (ParticleSystem boostParticle in boostParticles)
        {
            boostParticle.Stop();
        }
    }
    #endregion

    #region RESPAWN_METHODS
    /// <summary>
    /// Three phases: a lerp to maxFov, a hold, then a lerp to initFov. Note the argument order: in
    /// duration, out duration, then hold duration. Scaled time drives all three phases.
    /// </summary>
    private IEnumerator LerpFovValue(float currentFov, float maxFov, float initFov, float lerpInDuration, float lerpOutDuration, float lerpWaitDuration, float wait_at_start = 0f)
    {
        yield return new WaitForSeconds(wait_at_start);
        float startTime = Time.timeSinceLevelLoad;
        while (Time.timeSinceLevelLoad < startTime + lerpInDuration)
        {
            Camera.main.fieldOfView = Mathf.Lerp(currentFov, maxFov, (Time.timeSinceLevelLoad - startTime) / lerpInDuration);
            yield return null;
        }
        Camera.main.fieldOfView = maxFov;

        yield return new WaitForSeconds(lerpWaitDuration);

        startTime = Time.timeSinceLevelLoad;
        while (Time.timeSinceLevelLoad < startTime + lerpOutDuration)
        {
            Camera.main.fieldOfView = Mathf.Lerp(maxFov, initFov, (Time.timeSinceLevelLoad - startTime) / lerpOutDuration);
            yield return null;
        }
        Camera.main.fieldOfView = initFov;
    }

    private void EnableRagdoll()
    {
        // With the animator off and the bodies non-kinematic, physics drives the limbs, and void
        // mode stops scripted movement.
        sc_CharSkel_current.animator.enabled = false;
        SetBodyKinematic(false);
        SetModeVoid();
    }

    private void DisableRagdoll()
    {
        sc_CharSkel_current.animator.enabled = true;
        SetBodyKinematic(true);
        // Relaunches with the same doubled impulse a platform run uses, about 66.7 units per
        // second.
        SetModeFly((Vector3.up + Vector3.forward).normalized / 3 * airImpulse * 2f);
    }

    private void SetBodyKinematic(bool isKinematic)
    {
        // Passing true includes inactive children, so every body changes state.
        Rigidbody[] rigidbodies = GetComponentsInChildren<Rigidbody>(true);

        for (int i = 0; i < rigidbodies.Length; i++)
        {
            rigidbodies[i].isKinematic = isKinematic;
        }
    }

    private void FreezeRagdollPosition()
    {
        // Unlike SetBodyKinematic, this finds only active children.
        Rigidbody[] rigidbodies = GetComponentsInChildren<Rigidbody>();

        for (int i = 0; i < rigidbodies.Length; i++)
        {
            rigidbodies[i].constraints = RigidbodyConstraints.FreezePosition;
        }
    }

    // Reset the player and the gameplay
    public void ResetCharacter()
    {
        // Several steps here repeat Revive, but this one also returns to startPosition, clears the
        // victory state and ends in wait mode.
        ResetAlreadyAskedRevive();
        ResetSpeedEffect();
        IsVictory = false;
        HasFinished = false;
        CanTrigger = true;
        sc_CharSkel_current.animator.enabled = true;
        SetBodyKinematic(true); //To reset model to its default state
        ropeSpeed = baseRopeSpeed;
        transform.rotation = Quaternion.identity;

        transform.position = startPosition;
        // The model child is reset too, since the ragdoll may have left it rotated or displaced.
        sc_CharSkel_current.animator.transform.localRotation = Quaternion.identity;
        sc_CharSkel_current.animator.transform.rotation = Quaternion.identity;
        sc_CharSkel_current.animator.transform.localPosition = Vector3.down;

		mainCamera.InstantTeleport();
        SetModeWait();
        ResetRope();
        currentImpulseBonus = 0.0f;
        b_isInBoostState = false;
        IsInvincible = false;
        // Prevents the first LateUpdate sweep from spanning the jump back to the start.
        previousFramePosition = transform.position;
    }

    private void ResetRope()
    {
        rope.SetPosition(0, Vector3.zero);
        rope.SetPosition(1, Vector3.zero);
    }

    // Call when the player dies
    public void Die()
    {
        // Order matters: the grip and effects are dropped before the ragdoll takes over, and
        // CanTrigger is cleared so the ragdoll's motion is not swept against obstacles.
        UIManager.Instance.enableWatchVidioButton();
        deathCountOnCurrentLevel++;


        SC_SoundManager.PlaySoundEffect("death", 0.5f);

        if (CurrentGrip != null)
        {
            CurrentGrip.ToggleVisual(false, false);
            CurrentGrip = null;
        }
        ResetSpeedEffect();
        ResetRope();

        CanTrigger = false;
        EnableRagdoll();

        deathPauseIfAd = new PossiblePause(false);
        OnCouldDie?.Invoke(deathPauseIfAd);

        // Mathf.Lerp clamps to 0 to 1. Example: start z 0, end z 200 and death at z 120 give 0.6,
        // so a revive is offered.
        float progress = Mathf.Lerp(0f, 1f, (transform.position.z - startPosition.z) / (EndLevel.Instance.transform.position.z - startPosition.z));
        if (alreadyAskedRevive == false && progress > 0.5f)
        {
            alreadyAskedRevive = true;

            
                StartCoroutine(ReviveForAdPostDelay());
            
        }
        else
        {
            // Deaths before halfway, or after the offer was used, go straight to the death event.
            FinishDie(true);
        }
    }

    public void FinishDie(bool delayNeeded)
    {
        // Public so the revive flow can end the death after declining.
        OnDie?.Invoke(delayNeeded);
    }

    IEnumerator SkipForAdPostDelay()
    {
        // WaitForSecondsRealtime keeps counting when the time scale is zero.
        yield return new WaitForSecondsRealtime(2f);
        DeathScreenReviveOrSkip._instance.InitButton_Revive();
    }

    IEnumerator ReviveForAdPostDelay()
    {
        Debug.Log("die1111");
        yield return new WaitForSecondsRealtime(2f);
        DeathScreenReviveOrSkip._instance.InitButton_Revive();
    }

    public void ResetDeathCountOnCurrentLevel()
    {
        deathCountOnCurrentLevel = 0;
    }

    public void ResetAlreadyAskedRevive()
    {
        alreadyAskedRevive = false;
    }

    // Respawn the player at his respawn point without resetting the gameplay
    public void Revive()
    {
        // Reappears above the ground by reviveHeight, at the start x but the death z, so progress
        // is kept.
        transform.position = new Vector3(startPosition.x, Ground.Instance.transform.position.y + reviveHeight, transform.position.z);
       
		DisableRagdoll();
        CanTrigger = true;
        currentImpulseBonus = 0.0f;
        b_isInBoostState = false;
        IsInvincible = false;
        ResetSpeedEffect();
        ResetRope();
        ropeSpeed = baseRopeSpeed;
        // Grip.ResetGrips runs as part of the revive.
        Grip.ResetGrips(true);

        transform.rotation = Quaternion.identity;
        

        sc_CharSkel_current.animator.transform.localRotation = Quaternion.identity;
        sc_CharSkel_current.animator.transform.rotation = Quaternion.identity;
        sc_CharSkel_current.animator.transform.localPosition = Vector3.down;

		mainCamera.InstantTeleport();
        // Must come after the teleport so the next sweep starts from the new position.
        IgnoreRaycast();
    }

    public IEnumerator WaitTapToPlay()
    {
        // Realtime wait, unaffected by the time scale.
        yield return new WaitForSecondsRealtime(UIManager.Instance.TutorialDuration);
        UnpauseGameplay();
    }

    private void PauseGameplay()
    {
        UIManager.Instance.StartTapToPlay();
    }

    private void UnpauseGameplay()
    {
        UIManager.Instance.StopTapToPlay();
    }
    #endregion

    #region INPUT
    // Return the speed bonus and plais the speed effect based on the current velocity, the angle to the grip, etc
    private float GetImpulse(float angleToGrip)
    {
        // Example: a 0.3-unit swing step times 100 gives 30, inside 10 to 40. A slow 0.05 step
        // gives 5, which is raised to 10.
        var impulse = Mathf.Clamp(lastSwingDirection.magnitude * airImpulse, minMaxAirImpulse.x, minMaxAirImpulse.y);
        // The bonus requires a release angle between the bounds and a positive ropeSpeed, meaning
        // the grab was not clockwise or the swing has been reversed since.
        if ((angleToGrip <= minMaxBoostAngle.x) && (angleToGrip >= minMaxBoostAngle.y) && ropeSpeed > 0)
        {
            currentImpulseBonus += impulseBonus;
            // Each qualifying release adds 15, up to 75 with the defaults. Tiers therefore climb
            // 1, 2, then stay at 3.
            currentImpulseBonus = Mathf.Clamp(currentImpulseBonus, 0, impulseBonus * stackCount);
            PlaySpeedEffect(GetImpulseBoostTier(currentImpulseBonus));
        }
        else
        {
            currentImpulseBonus = 0;
        }

        return impulse + currentImpulseBonus;
    }

    // Return the current boost tier read in the inspector
    private int GetImpulseBoostTier(float stackedBonus)
    {
        // Turns the stacked bonus into a tier number. 15 gives 1 and 45 gives 3. Higher stacks stay
        // at 3: PlaySpeedEffect has no case above 3 but 4, which only the speed boost uses.
        return Mathf.Min(Mathf.RoundToInt(stackedBonus / impulseBonus), 3);
    }

    // Stop the current particle and the coroutine before plays the new one
    private void PlaySpeedEffect(int boostTier)
    {
        // Stops whatever effect and FOV lerp is running, so two speed effects never overlap.
        if (currentSpeedEffect != null && currentSpeedEffect.isPlaying)
        {
            currentSpeedEffect.Stop();
        }
        if (currentTrailSpeedEffect != null && currentTrailSpeedEffect.isPlaying)
        {
            currentTrailSpeedEffect.Stop();
        }

        if (currentFovCoroutine != null)
        {
            StopCoroutine(currentFovCoroutine);
        }
        // A tier outside 1 to 4 only stops the current effects.
        switch (boostTier)
        {
            case 1:
                currentSpeedEffect = speedParticles1;
                currentTrailSpeedEffect = trail_speed_particles[0];
                speedParticles1.Play();
                trail_speed_particles[0].Play();
                
                SC_SoundManager.PlaySoundEffect("boost1", 1f);
                // Lerps from the current FOV to 80 in 0.3 s, holds 0.5 s, then returns to 60 in
                // 0.5 s.
                currentFovCoroutine = StartCoroutine(LerpFovValue(Camera.main.fieldOfView, 80, 60, 0.3f, 0.5f, 0.5f));
                break;
            case 2:
                currentSpeedEffect = speedParticles2;
                currentTrailSpeedEffect = trail_speed_particles[1];
                speedParticles2.Play();
                trail_speed_particles[1].Play();

                SC_SoundManager.PlaySoundEffect("boost2", 1f);
                currentFovCoroutine = StartCoroutine(LerpFovValue(Camera.main.fieldOfView, 90, 60, 0.4f, 0.5f, 0.5f));
                break;
            case 3:
                currentSpeedEffect = speedParticles3;
                currentTrailSpeedEffect = trail_speed_particles[2];
                speedParticles3.Play();
                trail_speed_particles[2].Play();

                SC_SoundManager.PlaySoundEffect("boost3", 1f);
                currentFovCoroutine = StartCoroutine(LerpFovValue(Camera.main.fieldOfView, 100, 60, 0.6f, 0.5f, 1f));
                break;
            case 4:
                currentSpeedEffect = speedParticles2; // Fake 3 Gold boost
                currentTrailSpeedEffect = trail_speed_particles[1];
                speedParticles2.Play();
                trail_speed_particles[1].Play();
                currentFovCoroutine = StartCoroutine(LerpFovValue(Camera.main.fieldOfView, 100, 60, 0.5f, 1.5f, 0.5f, 0.2f));
                break;
        }
    }

    /// <summary>
    /// Restarts the obstacle sweep from the current position. Call it after any teleport.
    /// </summary>
    public void IgnoreRaycast()
    {
        previousFramePosition = transform.position;
    }

    //landing th etransition position of the star of all level
    public IEnumerator SnapToPosition(Vector3 targetedPosition, float duration, bool _b_is_canon= false)
    {
        // The mode stays void afterwards, so the caller must set the next mode.
        SetModeVoid();
		transform.rotation = Quaternion.identity;
		float elapsedTime = 0;
        Vector3 startingPos = transform.position;
        
        while (elapsedTime < duration)
        {
			
            // Unscaled time lets the move finish while the game runs at a zero time scale. A zero
            // duration skips the loop and places the character directly.
            elapsedTime += Time.unscaledDeltaTime;
            transform.position = Vector3.Lerp(startingPos, targetedPosition, (elapsedTime / duration));
            
            yield return null;
        }

        transform.position = targetedPosition;
        if (_b_is_canon)
        {
            SC_SoundManager.PlaySoundEffect("canon", 1f);
        }

    }

    public IEnumerator SnapToPositionPortal(Vector3 targetedPosition)
	{
		ResetRope();
        SetModeVoid();
		// Swaps to the culling mask without the visual for 0.3 s of scaled time, while isPortal is
		// true.
		Camera.main.cullingMask = CullingMaskWithoutVisual;
		isPortal = true;
        transform.rotation = Quaternion.identity;
        Vector3 _old_velocity = airVelocity;
        airVelocity = Vector3.zero;
		transform.position = targetedPosition;
        IgnoreRaycast();
        yield return new WaitForSeconds(0.3f);
        Camera.main.cullingMask = CullingMashWithVisual;
        isPortal = false;

        // Guarantees an exit that moves up and forward. Example: an old velocity of (0, -10, 2)
        // becomes (0, 3, 5).
        if (_old_velocity.y < 3)
        {
            _old_velocity.y = 3;
        }

        if (_old_velocity.z < 5)
        {
            _old_velocity.z = 5;
        }

        // A level end that started during the wait is not overridden.
        if (DoAction != DoActionAirFinish)
        {
            SetModeFly(_old_velocity);
        }

        yield break;
	}

    #endregion
    
    #region PRIVATE_METHODS
    public LayerMask CullingMaskWithoutVisual;
    public LayerMask CullingMashWithVisual;
    [SerializeField] public MeshRenderer Crown;

    // Called to toggle the crown 
    public void ToggleCrown(bool state)
    {
        Crown.gameObject.SetActive(state);
    }
    // Return the angle between the player and the current grip
    private float GetAngleToGrip()
    {
        // Signed angle between the grip-to-player vector and the grip's down axis, measured around
        // the grip's negative right axis. It is 0 when the character hangs straight along that
        // axis. It reads CurrentGrip, so it requires a held grip.
        return Vector3.SignedAngle(transform.position - CurrentGrip.transform.position, -CurrentGrip.transform.up, -CurrentGrip.transform.right);
    }

    // Return the closer grip
    private Grip GetCurrentGrip()
    {
        // Combines the nearest grip ahead and the nearest behind. A grip behind is taken only when
        // it is clearly closer.
        Grip closerGripFront = GetCloserGripFront();
        Grip closerGripBack = GetCloserGripBack();

        if (closerGripFront == null && closerGripBack == null)
        {
            return null;
        }
        else if (closerGripFront == null)
        {
            // The conditional uses Unity's object truth test, so a destroyed grip gives null.
            return closerGripBack ? closerGripBack : null;
        }
        else if (closerGripBack == null)
        {
            return closerGripFront ? closerGripFront : null;
        }

        float backGripDist = (transform.position - closerGripBack.transform.position).sqrMagnitude;
        float totalDist = (closerGripFront.transform.position - transform.position).sqrMagnitude + backGripDist;

        // Example: behind at distance 3 (9) and ahead at 6 (36) gives 9 / 45 = 0.2, within 0.25,
        // so the grip behind wins. Behind at 4 gives 16 / 52 ≈ 0.31, so the grip ahead wins.
        if (backGripDist / totalDist <= gripBackRatio)
        {
            return closerGripBack;
        }
        else
        {
            return closerGripFront;
        }
    }

    // Return the closer tip in front of the player
    public static List<Grip> inRangeGrips = new List<Grip>(); //To select the grip
    /// <summary>
    /// inRangeGrips is static, so the list is shared by every instance. The loop walks it from the
    /// end and keeps the closest grip whose z is at or beyond the character's.
    /// </summary>
    private Grip GetCloserGripFront()
    {
        Grip returnGrip = null;
        float minDist = float.MaxValue;

        for (int i = (inRangeGrips.Count - 1); i >= 0; i--)
        {
            // A null entry makes the whole search return null for this frame.
            if (inRangeGrips[i] == null)
            {
                return null;
            }

            float dist = Vector3.Distance(transform.position, inRangeGrips[i].transform.position);

            if (dist < minDist)
            {
                if(transform.position.z <= inRangeGrips[i].transform.position.z)
                {
                    returnGrip = inRangeGrips[i];
                    minDist = dist;
                }
            }
        }

        return returnGrip;
    }

    // Return the closer grip behind the player
    private Grip GetCloserGripBack()
    {
        Grip returnGrip = null;
        float minDist = float.MaxValue;

        for (int i = (inRangeGrips.Count - 1); i >= 0; i--)
        {
            if (inRangeGrips[i] == null)
            {
                return null;
            }

            float dist = Vector3.Distance(transform.position, inRangeGrips[i].transform.position);

            if (dist < minDist)
            {
                // A strictly smaller z counts as behind, so a grip at equal z belongs to the front
                // search.
                if (transform.position.z > inRangeGrips[i].transform.position.z)
                {
                    returnGrip = inRangeGrips[i];
                    minDist = dist;
                }
            }
        }

        return returnGrip;
    }

    private bool IsPlayerGoingClockWise(Grip currentGrip)
    {
        // Compares, in the ZY plane, the direction to the grip with the last frame's motion. The
        // grip's position relative to the character picks the threshold.
        Vector3 ropeDirection = currentGrip.transform.position - transform.position;
        Vector2 directionToGripInZYPlan = new Vector2(ropeDirection.z, ropeDirection.y);
        Vector2 currentDirectionInZYPlan = new Vector2(deltaPosition.z, deltaPosition.y);
        // Plays the grab sound as a side effect, so each call sounds once.
        SC_SoundManager.PlaySoundEffect("grip", 1f);
        if (currentGrip.transform.position.z > transform.position.z)
        {
            if (transform.position.y > currentGrip.transform.position.y)
            {
                // Grip ahead and character above: the swing counts as clockwise when the motion
                // turns at least 45 degrees from the rope direction, or 75 when the character is
                // below.
                return Vector2.SignedAngle(directionToGripInZYPlan, currentDirectionInZYPlan) >= 45;
            }
            else
            {
                return Vector2.SignedAngle(directionToGripInZYPlan, currentDirectionInZYPlan) >= 75;
            }
        }
        else
        {
            if (transform.position.y > currentGrip.transform.position.y)
            {
                // Grip behind: the thresholds become -45 above and -75 below, so most motions
                // count as clockwise.
                return Vector2.SignedAngle(directionToGripInZYPlan, currentDirectionInZYPlan) >= -45;
            }
            else
            {
                return Vector2.SignedAngle(directionToGripInZYPlan, currentDirectionInZYPlan) >= -75;
            }
        }
    }

    public void SetEndStatus(bool victory)
    {
        IsVictory = victory;
    }

    public void ResetRotationAtPistolEnd()
    {
        // Resets the root and the model child the same way as ResetCharacter and Revive, including
        // the model offset of one unit down.
        transform.localRotation = Quaternion.identity;
        transform.rotation = Quaternion.identity;
        sc_CharSkel_current.animator.transform.localRotation = Quaternion.identity;
        sc_CharSkel_current.animator.transform.rotation = Quaternion.identity;
        sc_CharSkel_current.animator.transform.localPosition = Vector3.down;
    }

	#endregion

}
