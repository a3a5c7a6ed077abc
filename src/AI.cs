/*
 * Drives a computer-controlled racer through a per-frame state machine. Each SetMode method stores
 * one DoAction handler and sets animator flags, and Update runs that handler every frame. The
 * usual path is wait, run, fly, then repeated swing and fly cycles on grips, then air finish and
 * ground end; boosts, bounces, ragdoll and snapping break into it from outside. Trigger code feeds
 * nearby grips in through UpdateInRangeGrips. Flight picks a grip with GetCurrentGrip and
 * ShouldSwing, and ShouldFly decides the release against random thresholds rerolled every second.
 * The static members list lets static methods start, reset and retune every racer at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class AI : Character
{
    /// <summary>
    /// Registry of live racers: Awake adds each instance once and OnDestroy removes it. Every
    /// static helper below loops over this list.
    /// </summary>
    public static List<AI> members = new List<AI>();

    [Header("References")]
    [SerializeField] private Transform ground = default;

    [SerializeField] private LineRenderer rope = default;
    [SerializeField] private LayerMask environementLayer = default;
    [SerializeField] private LayerMask groundLayer = default;

    [Header("Max speed")]
    [SerializeField, Range(2000, 6000)] private float maxSwingSpeed = 4000;
    public bool collideWithObstacles { get; private set; }
    public bool takeBoosts { get; private set; }

    [Header("Grip selection")]
    [SerializeField, Range(0f, 1f)] private float gripBackRatio = .25f;

    [Header("Physics Movements")]
    [SerializeField] private float baseRopeSpeed = 800f;
    /// <summary>
    /// Rope angle, clamped to minMaxAngularSpeed, times this value is added to ropeSpeed per
    /// second. With the defaults the most it can add is 30 × .71 = 21.3 per second.
    /// </summary>
    [SerializeField] private float speedBonusPerAngle = .71f;
    /// <summary>
    /// Clamp range for the magnitude of the release impulse in DoActionSwing.
    /// </summary>
    [SerializeField] private Vector2 minMaxAirImpulse = new Vector2(10f, 40f);
    [SerializeField] private Vector2 minMaxAngularSpeed = new Vector2(-30f, 30f);
    /// <summary>
    /// Clamp range for the bounce impulse in SetModeBounce. With the default (0, 0) the clamp turns
    /// every bounce velocity into zero.
    /// </summary>
    [SerializeField] private Vector2 minMaxBounceImpulse = new Vector2(0f, 0f);
    [SerializeField] private float airImpulse = 100f;
    [SerializeField] private float bounceImpulse = 300f;
    [SerializeField] private float gravity = 11.772f;
    /// <summary>
    /// Target absolute rope speed. DoActionSwing moves |ropeSpeed| toward it at stabilizationSpeed
    /// per second, whether it starts above or below.
    /// </summary>
    [SerializeField] private float stabilization = 2500f;
    [SerializeField] private float stabilizationSpeed = 500f;

    [Header("Rotations")]
    [SerializeField] private float fallRotationSpeed = 5f;
    [SerializeField] private float airRotationSpeed = 5f;
    [SerializeField] private float airToRopeRotationSpeed = 5f;
    /// <summary>
    /// Smoothing time that, together with rotationVelocity, feeds SmoothDampAngle when the body
    /// turns toward the grip.
    /// </summary>
    private float smoothTimeRotation = .2f;
    private float rotationVelocity;

    [Header("Animation")]
    [SerializeField] private float angleRopeAnimVariation = 20f;

    [Header("Run")]
    [SerializeField] private float runSpeed = 5f;
    [SerializeField] private float jumpDistanceBeforeFalling = 5f;
    [SerializeField] private float jumpForce = 10f;

    [Header("AI Params")]
    [SerializeField, Range(-15, 300)] private float spawnLocationY = 30f;
    [SerializeField, Range(0, 1)] private float percentageSpawnLocationZ = .1f;
    [SerializeField, Range(50, 100)] private float defaultInitialOffsetZ = 50f;
    [SerializeField, Range(10, 50)] private float defaultFinalOffsetZ = 10f;
    /// <summary>
    /// randomAngle is drawn between the low and high values. A forward release needs the rope angle
    /// to lie between -randomAngle and -maxReleaseAngle.
    /// </summary>
    [SerializeField, Range(1, 75)] private float minReleaseAngleLow = 30f;
    [SerializeField, Range(1, 75)] private float minReleaseAngleHigh = 60f;
    [SerializeField, Range(75, 90)] private float maxReleaseAngle = 90f;
    /// <summary>
    /// ShouldFly negates these. With the defaults the back window is rope angles 135 to 180, and
    /// the front pair below gives -180 to -165.
    /// </summary>
    [SerializeField, Range(-135f, -180f)] private float minReleaseAngleBackJumpBack = -135f;
    [SerializeField, Range(-135f, -180f)] private float maxReleaseAngleBackJumpBack = -180f;
    [SerializeField, Range(180f, 165f)] private float minReleaseAngleBackJumpFront = 180f;
    [SerializeField, Range(180f, 165f)] private float maxReleaseAngleBackJumpFront = 165f;
    /// <summary>
    /// randomDistance is drawn in [0.75×, 1.25×] of this value, so 10 gives 7.5 to 12.5.
    /// </summary>
    [SerializeField, Range(4, 12)] private float minimalDistanceToGrip = 10;
    private Coroutine readyUpCoroutine;
    private float randomAngle;
    private float randomDistance;
    private Grip previousGrip;
    /// <summary>
    /// Seconds spent in the current swing and flight. SetModeSwing and SetModeFly reset them, and
    /// ShouldFly and ShouldSwing compare them against their minimum durations.
    /// </summary>
    private float beenGripped;
    private float beenFlying;
    [SerializeField, Range(.01f, 1f)] private float minGrippedDuration = .4f;
    [SerializeField, Range(1f, 10f)] private float maxGrippedDuration = 5f;
    [SerializeField, Range(.1f, 1f)] private float minFlyingDuration = .2f;
    [SerializeField, Range(150f, 1500f)] private float minimalSpeedToRelease = 500f;
    /// <summary>
    /// Negative threshold: a back-jump release needs ropeSpeed below it, which means swinging in
    /// the negative direction.
    /// </summary>
    [SerializeField, Range(-150f, -1500f)] private float minimalSpeedToReleaseBackJump = -500f;
    [Header("When To Start")]
    [SerializeField] private bool minPlayerDistanceNeeded = default;

    // AI End Offset
    [Header("AI End Offset")]
    [SerializeField, Range(0, 20)] private float endSideOffset = 9f;
    /// <summary>
    /// Measured in pattern lengths: ReadyUp waits while the racer is more than this many patterns
    /// ahead of the player.
    /// </summary>
    [SerializeField, Range(.1f, 15)] private float maxPatternsToPlayer = 1f;
    /// <summary>
    /// Current mode handler. Update calls it with no null check, so one of the SetMode methods has
    /// to assign it before the first frame.
    /// </summary>
    private System.Action DoAction;
    private float ropeSpeed;
    /// <summary>
    /// speedMultiplier is set by UpdateSpeedMultipliers. battleSpeedMultiplier is set to 1,
    /// battleSpeed or catchupSpeed by UpdateBattleSpeedMultipliers. Both scale the flight impulse
    /// and the rope speed on entering a swing.
    /// </summary>
    public float speedMultiplier { get; private set; } = 1f;
    public float battleSpeedMultiplier { get; private set; } = 1f;
    public float battleSpeed { get; private set; } = 1.3f;
    public float catchupSpeed { get; private set; } = 1.8f;
    /// <summary>
    /// Filled by UpdateInRangeGrips. A null entry makes both grip searches return null for the
    /// whole frame.
    /// </summary>
    public List<Grip> inRangeGrips = new List<Grip>();
    private Vector3 lastPosition;
    private Vector3 lastSwingDirection;
    private Vector3 airVelocity;
    private Vector3 acceleration;
    /// <summary>
    /// Displacement over the last frame, measured after DoAction ran. Bounce reflection, the end of
    /// a boost and the clockwise test all read it.
    /// </summary>
    private Vector3 deltaPosition;
    public Grip CurrentGrip { get; private set; }
    public bool HasFinished { get; set; }
    public bool IsInvincible { get; private set; }
    public bool CanTrigger { get; set; } = true;

    private float speedBoostStartTime;
    private float speedBoostDuration;
    [HideInInspector] public bool b_isInBoostState = false;
    /// <summary>
    /// Start of the swept obstacle raycast in LateUpdate. It is reset wherever the racer teleports,
    /// so the sweep never spans a jump.
    /// </summary>
    private Vector3 previousFramePosition;

    /// <summary>
    /// Gap = player z minus racer z, compared in pattern lengths. Example: patternLengthZ 100,
    /// catchup 3, sweetspot (1, 2). A gap of 350 gives catchupSpeed and 150 gives battleSpeed. Gaps
    /// of 50, 250, or exactly 100 or 200 fall back to 1, because all the bounds are strict.
    /// </summary>
    public static void UpdateBattleSpeedMultipliers(Vector2 battleSweetspotInPatterns, float catchupDistanceInPatterns)
    {
        foreach (var ai in members)
        {
            if (MainCharacter.Instance.transform.position.z - ai.transform.position.z > catchupDistanceInPatterns * PatternManager.Instance.patternLengthZ)
            {
                ai.battleSpeedMultiplier = ai.catchupSpeed;
            }
            else if (MainCharacter.Instance.transform.position.z - ai.transform.position.z > battleSweetspotInPatterns.x * PatternManager.Instance.patternLengthZ
            && MainCharacter.Instance.transform.position.z - ai.transform.position.z < battleSweetspotInPatterns.y * PatternManager.Instance.patternLengthZ)
            {
                ai.battleSpeedMultiplier = ai.battleSpeed;
            }
            else
            {
                ai.battleSpeedMultiplier = 1;
            }

        }
    }

    public static void UpdateSpeedMultipliers(float value)
    {

        foreach (var ai in members)
        {
            ai.speedMultiplier = value;
        }
    }

    /// <summary>
    /// Racers flagged minPlayerDistanceNeeded poll in ReadyUp. All others start running right away.
    /// </summary>
    public static void StartAll()
    {
        foreach (var ai in members)
        {
            if (ai.minPlayerDistanceNeeded)
            {
                ai.readyUpCoroutine = ai.StartCoroutine(ai.ReadyUp());
            }
            else
            {
                ai.SetModeRun();
            }
        }
    }

    public static void ResetAll()
    {
        foreach (var ai in members)
        {
            ai.ResetCharacter();
        }
    }

    /// <summary>
    /// Gives every racer a new empty list instead of clearing the old one.
    /// </summary>
    public static void ResetInRangeGrips()
    {
        foreach (var ai in members)
        {
            ai.inRangeGrips = new List<Grip>();
        }
    }

    private void Awake()
    {
        // The guard keeps a racer from being registered twice.
        if (!members.Contains(this))
        {
            members.Add(this);
        }

        this.previousFramePosition = this.transform.position;
        ropeSpeed = baseRopeSpeed;
        // The rope always has exactly two points, which SetPosition(0) and SetPosition(1) rely on
        // throughout the class.
        rope.positionCount = 2;
        // Rolls the first thresholds so randomDistance and randomAngle are set before
        // InvokeRepeating takes over.
        UpdateRandomValues();
    }

    private void Start()
    {
        this.StartCoroutine(LateStart());
    }

    private IEnumerator LateStart()
    {
        // Yielding null resumes on the next frame, so skin generation runs one frame after Start.
        yield return null;
        this.GetComponent<SC_CharacterSkins>().GenerateRandomSkin();
    }

    private void Update()
    {
        // Invincibility and the boost flag only survive frames whose mode is DoActionSpeedBoost.
        // The check runs before DoAction, so a mode change made inside the handler shows here only
        // on the next frame.
        if (this.DoAction != DoActionSpeedBoost)
        {
            this.IsInvincible = false;
            this.b_isInBoostState = false;
        }

        // CurrentGrip is kept only while swinging. After a release inside DoActionSwing it stays
        // set until the next frame's check.
        if (this.DoAction != DoActionSwing)
        {
            this.CurrentGrip = null;
        }

        this.DoAction();

        this.deltaPosition = this.transform.position - this.lastPosition;
        this.lastPosition = this.transform.position;
    }

    private void LateUpdate()
    {
        // Obstacle check along the straight path moved this frame. It uses the "Environement"
        // layer by name, not the serialized mask.
        if (this.collideWithObstacles && !this.IsInvincible && this.CanTrigger)
        {
            RaycastHit[] raycastHits = Physics.RaycastAll(this.previousFramePosition, this.transform.position - this.previousFramePosition, (this.transform.position - this.previousFramePosition).magnitude, LayerMask.GetMask("Environement"));
            if (raycastHits.Length != 0)
            {
                foreach (RaycastHit raycastHit in raycastHits.ToList())
                {
                    // Only hits whose collider carries an Obstacle component count, and only the
                    // first such hit in the array is used.
                    if (raycastHit.collider.GetComponent(typeof(Obstacle)) != null)
                    {
                        // Moves the racer to the hit object's transform position, not to the ray's
                        // hit point.
                        this.transform.position = raycastHit.transform.position;
                        break;
                    }
                }
            }
            previousFramePosition = this.transform.position;
        }
        else
        {
            previousFramePosition = this.transform.position;
        }
    }

    private void SetModeWait()
    {

        // Rebind resets the animator to its default pose before idling.
        sc_CharSkel_current.animator.Rebind();
        this.DoAction = DoActionWait;
    }

    public void SetModeRun()
    {
        // Rerolls the release thresholds once per second, starting after one second.
        // ResetCharacter and OnDestroy cancel it.
        this.InvokeRepeating("UpdateRandomValues", 1, 1);
        sc_CharSkel_current.animator.SetTrigger("run");
        this.DoAction = DoActionRun;
    }

    private void SetModeFlyInputSoon(Vector3 impulse)
    {
        this.SetModeFly(impulse);
    }

    private void SetModeFly(Vector3 impulse)
    {
        this.beenFlying = 0f;
        // Both multipliers scale the impulse. Example: length 10 with speedMultiplier 1 and
        // battleSpeedMultiplier 1.8 gives an air speed of 18.
        this.airVelocity = impulse * speedMultiplier * battleSpeedMultiplier;
        this.acceleration = Vector3.down * gravity;
        this.DoAction = DoActionFly;
        // Both rope points at the origin collapse the line, so no rope is drawn in flight.
        this.rope.SetPosition(0, Vector3.zero);
        this.rope.SetPosition(1, Vector3.zero);

        sc_CharSkel_current.animator.SetBool("isAirborne", true);
        sc_CharSkel_current.animator.SetBool("isOnRope", false);
        sc_CharSkel_current.animator.SetFloat("yVelocity", (this.transform.position - this.lastPosition).y);
    }

    private void SetModeSwing(Grip grip, bool clockWise)
    {
        this.beenGripped = 0f;
        this.CurrentGrip = grip;
        this.DoAction = DoActionSwing;

        sc_CharSkel_current.animator.SetBool("isAirborne", false);
        sc_CharSkel_current.animator.SetBool("isOnRope", true);
        // Entry rope speed comes from air speed. Example: air speed 25, base 800, multipliers 1
        // gives 800 × 0.25 = 200. airVelocity already carries the multipliers from SetModeFly, so
        // they apply a second time here.
        this.ropeSpeed = baseRopeSpeed * (this.airVelocity.magnitude / 100) * speedMultiplier * battleSpeedMultiplier;

        if (clockWise)
            this.ropeSpeed = -this.ropeSpeed;
    }

    public void SetModeBounce(Vector3 direction)
    {
        // On a swing a bounce reverses the direction and adds 20%, so 300 becomes -360.
        if (this.DoAction == DoActionSwing)
        {
            this.ropeSpeed = -ropeSpeed * 1.2f;
            return;
        }

        // In the air the last frame's displacement is reflected about the given normal. Its length
        // times bounceImpulse sets the speed, for example 0.1 × 300 = 30 before the clamp.
        Vector3 result = Vector3.Reflect(this.deltaPosition, direction);
        float impulse = this.deltaPosition.magnitude * this.bounceImpulse;
        impulse = Mathf.Clamp(impulse, this.minMaxBounceImpulse.x, this.minMaxBounceImpulse.y);
        this.airVelocity = result.normalized * impulse;
        // X is dropped, so the bounce stays in the Y-Z plane that all the movement here uses.
        this.airVelocity = new Vector3(0, this.airVelocity.y, this.airVelocity.z);
    }

    public void SetModeAirFinish()
    {
        this.ResetRope();
        this.DoAction = DoActionAirFinish;
        // Started by name, so the string form of StopCoroutine in ResetCharacter can stop it.
        this.StartCoroutine("GoToTheSide");
        sc_CharSkel_current.animator.SetBool("isAirborne", true);
        sc_CharSkel_current.animator.SetBool("isOnRope", false);
    }

    private void SetModeGroundEnd()
    {
        this.ResetRope();
        this.DoAction = DoActionGroundEnd;
        sc_CharSkel_current.animator.SetBool("isVictory", true);
        sc_CharSkel_current.animator.SetTrigger("isGrounded");

    }

    public void SetModeVoid()
    {
        this.DoAction = DoActionVoid;
    }

    public void SetModeSpeedBoost(Vector3 direction, float speed, float duration)
    {
        // The boost velocity is set directly without the speed multipliers. Update keeps
        // IsInvincible only while this mode lasts.
        this.IsInvincible = true;
        this.speedBoostStartTime = Time.time;
        this.speedBoostDuration = duration;

        this.airVelocity = direction * speed;
        this.acceleration = gravity * Vector3.down;
        this.DoAction = DoActionSpeedBoost;
        this.rope.SetPosition(0, Vector3.zero);
        this.rope.SetPosition(1, Vector3.zero);
        sc_CharSkel_current.animator.SetBool("isAirborne", true);
        sc_CharSkel_current.animator.SetBool("isOnRope", false);
        sc_CharSkel_current.animator.SetFloat("yVelocity", (this.transform.position - this.lastPosition).y);
    }

    private void DoActionWait()
    {
    }

    private void DoActionRun()
    {
        // Moves forward at a constant speed, then looks for ground jumpDistanceBeforeFalling ahead
        // within 10 units down. No hit means a ledge, so the racer jumps.
        this.transform.position += Vector3.forward * runSpeed * Time.deltaTime;

        bool airborne = !Physics.Raycast(this.transform.position + Vector3.forward * jumpDistanceBeforeFalling, Vector3.down, out RaycastHit hit, 10f, environementLayer);

        if (airborne)
        {
            sc_CharSkel_current.animator.SetTrigger("jump");
            this.ropeSpeed = jumpForce;
            // Diagonal up-forward impulse of length airImpulse / 3, about 33.3 with the default.
            Vector3 impulse = (Vector3.up + Vector3.forward).normalized / 3f * airImpulse;
            this.SetModeFlyInputSoon(impulse);
        }
    }

    private void DoActionFly()
    {
        this.beenFlying += Time.deltaTime;

        // Gravity is integrated before the grip test. On the frame a swing starts, the racer does
        // not move.
        this.airVelocity += this.acceleration * Time.deltaTime;
        Grip currentGrip = GetCurrentGrip();
        if (currentGrip != null && this.ShouldSwing(currentGrip))
        {
            this.SetModeSwing(currentGrip, this.IsPlayerGoingClockWise(currentGrip));
        }
        else
        {
            this.transform.position += this.airVelocity * Time.deltaTime;
            float yVelocity = (this.transform.position - this.lastPosition).y;
            // Falling and rising use different pitch rates in degrees per second around the
            // racer's own right axis.
            if (yVelocity <= 0)
            {
                this.transform.rotation = Quaternion.AngleAxis(this.fallRotationSpeed * Time.deltaTime, this.transform.right) * this.transform.rotation;
            }
            else
            {
                this.transform.rotation = Quaternion.AngleAxis(this.airRotationSpeed * Time.deltaTime, this.transform.right) * this.transform.rotation;
            }
            sc_CharSkel_current.animator.SetFloat("yVelocity", yVelocity);
        }
    }

    private void DoActionSwing()
    {
        this.beenGripped += Time.deltaTime;
        // Release is checked first. On release, the last swing step sets the throw direction and
        // its length × airImpulse sets the strength. Example: 0.3 × 100 = 30 stays as is, while
        // 0.05 × 100 = 5 is raised to 10.
        if (this.ShouldFly())
        {
            float impulse = this.lastSwingDirection.magnitude * this.airImpulse;
            impulse = Mathf.Clamp(impulse, this.minMaxAirImpulse.x, this.minMaxAirImpulse.y);
            Vector3 releaseImpulse = this.lastSwingDirection.normalized * impulse;
            this.SetModeFly(releaseImpulse);
            return;
        }

        float distanceToGrip = Vector3.Distance(transform.position, this.CurrentGrip.transform.position);
        // A floor of 2 on the radius keeps the angular speed finite when the racer is at or near
        // the grip.
        if (distanceToGrip < 2f) distanceToGrip = 2f;

        float speedBonus = Mathf.Clamp(GetAngleToGrip(), this.minMaxAngularSpeed.x, this.minMaxAngularSpeed.y) * this.speedBonusPerAngle;
        this.ropeSpeed += speedBonus * Time.deltaTime;

        // Stabilizing the magnitude keeps the swing direction. Example: 3000 moves toward 2500 at
        // 500 per second and reaches it after one second.
        float signSpeed = Mathf.Sign(this.ropeSpeed);

        this.ropeSpeed = Mathf.Abs(this.ropeSpeed);
        this.ropeSpeed = Mathf.MoveTowards(this.ropeSpeed, this.stabilization, this.stabilizationSpeed * Time.deltaTime);
        this.ropeSpeed *= signSpeed;

        if (System.Math.Abs(this.ropeSpeed) >= maxSwingSpeed)
        {
            this.ropeSpeed = Mathf.Sign(this.ropeSpeed) * maxSwingSpeed;
        }

        // Degrees per second are rope speed divided by radius, for example 2500 / 10 = 250. The
        // rotation is about world left, so it stays in the Y-Z plane.
        float angularSpeed = this.ropeSpeed / distanceToGrip;
        this.transform.RotateAround(this.CurrentGrip.transform.position, Vector3.left, angularSpeed * Time.deltaTime);

        // Kept for the release impulse on the frame ShouldFly fires.
        this.lastSwingDirection = this.transform.position - this.lastPosition;

        // Rope endpoints run from the right hand to the grip, converted into the rope transform's
        // local space.
        rope.SetPosition(0, rope.transform.InverseTransformPoint(sc_CharSkel_current.t_right_hand.position));
        rope.SetPosition(1, rope.transform.InverseTransformPoint(CurrentGrip.transform.position));

        Vector3 desiredUp = (this.CurrentGrip.transform.position - this.transform.position).normalized;
        float angleToDesiredUp = Vector3.Angle(this.transform.up, desiredUp);

        // SmoothDampAngle from 0 yields this frame's step toward the grip direction. The
        // SignedAngle sign about world right picks which way to turn.
        float newAngle = Mathf.SmoothDampAngle(0f, angleToDesiredUp, ref rotationVelocity, smoothTimeRotation);
        Vector3 newAxisRotation = Vector3.SignedAngle(this.transform.up, desiredUp, Vector3.right) < 0f ? -this.transform.right : this.transform.right;
        this.transform.rotation = Quaternion.AngleAxis(newAngle, newAxisRotation) * this.transform.rotation;

        // Maps rope angle to the animator: -20 gives 1, 0 gives 0.5, 20 gives 0 with the default
        // variation.
        float ropeAngleFactor = 1f - ((this.GetAngleToGrip() + this.angleRopeAnimVariation) / (this.angleRopeAnimVariation * 2f));
        sc_CharSkel_current.animator.SetFloat("ropeAngleNormalized", ropeAngleFactor);
    }

    private void DoActionAirFinish()
    {
        // Probes 2.65 units down on the ground mask. On a hit the racer is set exactly 2.65 above
        // the hit point and switches to GroundEnd without moving further.
        bool airborne = !Physics.Raycast(this.transform.position, Vector3.down, out RaycastHit hit, 1.5f + 1.15f, groundLayer);
        if (!airborne)
        {
            this.transform.position = hit.point + Vector3.up * (1.5f + 1.15f);
            this.SetModeGroundEnd();
            return;
        }
        this.airVelocity += this.acceleration * Time.deltaTime;

        this.transform.position += this.airVelocity * Time.deltaTime;

        // Floor so the racer never falls below y = -19.5 while finishing.
        if (this.transform.position.y < -19.5f)
        {
            this.transform.position = new Vector3(this.transform.position.x, -19.5f, this.transform.position.z);
        }
        float yVelocity = (this.transform.position - this.lastPosition).y;
        if (yVelocity <= 0)
        {
            this.transform.rotation = Quaternion.AngleAxis(this.fallRotationSpeed * Time.deltaTime, this.transform.right) * this.transform.rotation;
        }
        else
        {
            this.transform.rotation = Quaternion.AngleAxis(this.airRotationSpeed * Time.deltaTime, this.transform.right) * this.transform.rotation;
        }
        sc_CharSkel_current.animator.SetFloat("yVelocity", yVelocity);
    }

    private void DoActionGroundEnd()
    {
    }

    private void DoActionVoid()
    {
    }

    private void DoActionSpeedBoost()
    {
        // When the boost time is used up, the racer flies on along its last displacement at
        // airImpulse, scaled by the multipliers in SetModeFly. The rest of this method still runs
        // once this frame with the new velocity.
        if (this.speedBoostStartTime + this.speedBoostDuration <= Time.time)
        {
            Vector3 impulse = (this.deltaPosition.normalized * airImpulse);
            this.SetModeFly(impulse);
            this.IsInvincible = false;
            this.b_isInBoostState = false;
        }

        this.airVelocity += this.acceleration * Time.deltaTime;
        this.transform.position += this.airVelocity * Time.deltaTime;
        this.transform.rotation = Quaternion.AngleAxis(this.fallRotationSpeed * Time.deltaTime, this.transform.right) * this.transform.rotation;
        sc_CharSkel_current.animator.SetFloat("yVelocity", -1f);
    }

    private void UpdateRandomValues()
    {
        this.randomAngle = UnityEngine.Random.Range(this.minReleaseAngleLow, this.minReleaseAngleHigh);
        // Example: minimalDistanceToGrip 10 gives a distance between 7.5 and 12.5.
        this.randomDistance = UnityEngine.Random.Range(this.minimalDistanceToGrip * .75f, this.minimalDistanceToGrip * 1.25f);
    }

    private bool ShouldSwing(Grip nearestGrip)
    {
        // Swinging is only allowed after the minimum flight time and while not rising.
        if (this.beenFlying < this.minFlyingDuration)
            return false;

        if (this.airVelocity.y > 0f)
            return false;

        // previousGrip is updated on every call, so sameGrip means the same grip was also the
        // candidate on the last check.
        bool sameGrip = previousGrip == nearestGrip;
        this.previousGrip = nearestGrip;

        // Distance plus a margin of 2. isBelow is true when the grip is higher than the racer.
        // aboveGround needs the grip's height over ground to exceed that distance: at height 20,
        // dist 12 passes and dist 22 fails.
        float dist = Mathf.Abs((nearestGrip.transform.position - this.transform.position).magnitude) + 2f;
        bool isBelow = nearestGrip.transform.position.y - this.transform.position.y > 0f;
        bool isFarEnough = dist > this.randomDistance;
        bool aboveGround = nearestGrip.transform.position.y - ground.transform.position.y > dist;

        // A grip ahead, or the same grip again, must also be higher than the racer. A grip behind
        // only needs distance and ground clearance.
        if (nearestGrip.transform.position.z - this.transform.position.z > 0f || sameGrip)
        {
            return isBelow && isFarEnough && aboveGround;
        }


        return isFarEnough && aboveGround;
    }

    private bool ShouldFly()
    {
        //min time
        if (this.beenGripped < this.minGrippedDuration)
            return false;

        // Order matters: the minimum hold time blocks everything, then being too close (distance +
        // 2 < randomDistance) forces a release before any angle test.
        if (Mathf.Abs((this.CurrentGrip.transform.position - this.transform.position).magnitude) + 2f < randomDistance)
            return true;

        if (this.beenGripped < this.maxGrippedDuration)
        {
            float angle = GetAngleToGrip();

            // Forward window. Example: randomAngle 45 and maxReleaseAngle 90 accept angles between
            // -90 and -45, for instance -60, if ropeSpeed exceeds minimalSpeedToRelease.
            if (angle < 0f - this.randomAngle && angle > 0f - this.maxReleaseAngle)
            {
                return ropeSpeed > this.minimalSpeedToRelease;
            }

            if ((angle >= 0f - this.minReleaseAngleBackJumpBack && angle <= 0f - this.maxReleaseAngleBackJumpBack)
                || (angle >= 0f - this.minReleaseAngleBackJumpFront && angle <= 0f - this.maxReleaseAngleBackJumpFront))
            {
                return ropeSpeed < this.minimalSpeedToReleaseBackJump;
            }

            return false;
        }

        //max time reached
        //check only randomAngle
        return GetAngleToGrip() < 0f - this.randomAngle;
    }

    public void EnableRagdoll()
    {
        this.sc_CharSkel_current.animator.enabled = false;
        // Non-kinematic rigidbodies let physics move the body, and the void mode stops scripted
        // movement.
        this.SetBodyKinematic(false);
        this.SetModeVoid();
    }

    private void SetBodyKinematic(bool isKinematic)
    {
        var rigidBodies = this.GetComponentsInChildren<Rigidbody>();
        for (int i = 0; i < rigidBodies.Length; i++)
        {
            rigidBodies[i].isKinematic = isKinematic;
        }
    }

    private void FreezeRagdollPosition()
    {
        var rigidBodies = this.GetComponentsInChildren<Rigidbody>();
        for (int i = 0; i < rigidBodies.Length; i++)
        {
            rigidBodies[i].constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
        }
    }

    /// <summary>
    /// Full reset: stops the threshold rerolls and both coroutines, reenables animation and makes
    /// the bones kinematic before the racer is repositioned.
    /// </summary>
    public void ResetCharacter()
    {
        CancelInvoke("UpdateRandomValues");
        if (readyUpCoroutine != null) StopCoroutine(readyUpCoroutine);
        StopCoroutine("GoToTheSide");
        this.HasFinished = false;
        this.CanTrigger = true;

        this.sc_CharSkel_current.animator.enabled = true;
        this.SetBodyKinematic(true);
        this.ropeSpeed = baseRopeSpeed;
        this.transform.rotation = Quaternion.identity;
        // Spawn: player x, y 0, z + initial offset, then advanced by a share of the remaining
        // track. Example: player at z 0 gives 50. With the end at 1050 and a final offset of 10,
        // 990 × 0.1 = 99 is added, giving z 149, then y is raised by 30.
        this.transform.position = MainCharacter.Instance.transform.position + Vector3.forward * this.defaultInitialOffsetZ;
        this.transform.position = new Vector3(this.transform.position.x, 0, this.transform.position.z);

        float endOffset = (EndLevel.Instance.transform.position.z - this.transform.position.z - this.defaultFinalOffsetZ);
        endOffset = Mathf.Clamp(endOffset, 0f, float.PositiveInfinity);
        this.transform.position += Vector3.forward * endOffset * this.percentageSpawnLocationZ;

        this.transform.position += Vector3.up * this.spawnLocationY;

        this.SetModeWait();
        this.ResetRope();
        this.b_isInBoostState = false;
        this.IsInvincible = false;
        // Restarting the sweep here keeps LateUpdate from casting across the teleport.
        this.previousFramePosition = this.transform.position;
    }

    private void ResetRope()
    {
        this.rope.SetPosition(0, Vector3.zero);
        this.rope.SetPosition(1, Vector3.zero);
    }

    public void Die()
    {
        if (readyUpCoroutine != null) StopCoroutine(readyUpCoroutine);
        this.CurrentGrip = null;
        this.ResetRope();
        this.CanTrigger = false;
        this.EnableRagdoll();
    }

    public void UpdateInRangeGrips(Grip someGrip, bool add)
    {
        // Adding a grip already in the list does nothing. Removing drops its first occurrence, if
        // any.
        if (add && !this.inRangeGrips.Contains(someGrip))
        {
            this.inRangeGrips.Add(someGrip);
            return;
        }

        if (!add)
        {
            this.inRangeGrips.Remove(someGrip);
        }
    }

    private IEnumerator ReadyUp()
    {
        // Polls every 0.3 s while the racer is more than maxPatternsToPlayer patterns ahead. With
        // 1 and a pattern length of 100, it starts running once the gap is 100 or less.
        while (this.transform.position.z - MainCharacter.Instance.transform.position.z > maxPatternsToPlayer * PatternManager.Instance.patternLengthZ)
        {
            yield return new WaitForSeconds(0.3f);
        }
        this.SetModeRun();
    }

    public IEnumerator SnapToPosition(Vector3 targetedPosition, float duration)
    {
        // The void mode stops every other handler from moving the racer during the snap.
        this.SetModeVoid();
        this.transform.rotation = Quaternion.identity;

        float elapsedTime = 0f;
        Vector3 startingPos = this.transform.position;
        while (elapsedTime < duration)
        {
            // Unscaled time lets the snap run while timeScale is 0. The final assignment lands
            // exactly on the target, and a duration of 0 snaps at once.
            elapsedTime += Time.unscaledDeltaTime;
            this.transform.position = Vector3.Lerp(startingPos, targetedPosition, (elapsedTime / duration));
            yield return null;
        }

        this.transform.position = targetedPosition;
    }

    private IEnumerator GoToTheSide()
    {
        // Picks a random side. x follows how much of the vertical distance to Ground is covered:
        // an initial 40 with 10 left gives t = 0.75 along the sideways offset.
        bool left = UnityEngine.Random.value > .5f;
        float startPositionX = this.transform.position.x;
        float endPositionX = this.transform.position.x + (left ? endSideOffset : -endSideOffset);

        float initialDistanceToGround = Ground.Instance.transform.position.y - this.transform.position.y;

        // Runs only while the mode stays AirFinish. After that x snaps to the full offset.
        while (this.DoAction == DoActionAirFinish)
        {
            float currentDistanceToGround = Ground.Instance.transform.position.y - this.transform.position.y;
            this.transform.position = new Vector3(Mathf.Lerp(startPositionX, endPositionX, 1f - (currentDistanceToGround / initialDistanceToGround)), this.transform.position.y, this.transform.position.z);
            yield return null;
        }

        this.transform.position = new Vector3(endPositionX, this.transform.position.y, this.transform.position.z);
    }

    public MeshRenderer Crown;
    public void ToggleCrown(bool state)
    {
        this.Crown.gameObject.SetActive(state);
    }

    private float GetAngleToGrip()
    {
        // Signed angle between grip-to-racer and the grip's down axis, about the grip's negative
        // right axis. It is 0 when the racer hangs straight below the grip.
        return Vector3.SignedAngle(transform.position - this.CurrentGrip.transform.position, -this.CurrentGrip.transform.up, -this.CurrentGrip.transform.right);
    }

    private Grip GetCurrentGrip()
    {
        Grip frontGrip = this.GetCloserGripFront();
        Grip backGrip = this.GetCloserGripBack();

        if (frontGrip == null && backGrip == null)
            return null;

        if (frontGrip == null)
            return backGrip ? backGrip : null;

        if (backGrip == null)
            return frontGrip ? frontGrip : null;

        // Both grips exist here, so gripBackRatio decides between them on squared distances.
        float backGripDistance = (this.transform.position - backGrip.transform.position).sqrMagnitude;
        float sqrDistanceSum = (frontGrip.transform.position - this.transform.position).sqrMagnitude + backGripDistance;

        return backGripDistance / sqrDistanceSum <= this.gripBackRatio ? backGrip : frontGrip;
    }

    /// <summary>
    /// Front means z at or beyond the racer's z, and GetCloserGripBack takes strictly smaller z, so
    /// each grip falls on exactly one side.
    /// </summary>
    private Grip GetCloserGripFront()
    {
        Grip grip = null;
        float shortestDistance = float.MaxValue;

        for (int i = inRangeGrips.Count - 1; i >= 0; --i)
        {
            // A null entry ends the whole search with null, even if a valid grip was already
            // found.
            if (inRangeGrips[i] == null)
                return null;

            float currentDistance = Vector3.Distance(transform.position, inRangeGrips[i].transform.position);

            if (currentDistance < shortestDistance && this.transform.position.z <= inRangeGrips[i].transform.position.z)
            {
                grip = inRangeGrips[i];
                shortestDistance = currentDistance;
            }
        }

        return grip;
    }

    private Grip GetCloserGripBack()
    {
        Grip grip = null;
        float shortestDistance = float.MaxValue;

        for (int i = inRangeGrips.Count - 1; i >= 0; --i)
        {
            if (inRangeGrips[i] == null)
                return null;

            float currentDistance = Vector3.Distance(transform.position, inRangeGrips[i].transform.position);

            if (currentDistance < shortestDistance && this.transform.position.z > inRangeGrips[i].transform.position.z)
            {
                grip = inRangeGrips[i];
                shortestDistance = currentDistance;
            }
        }

        return grip;
    }

    /// <summary>
    /// Compares the racer's motion with the rope direction in the Z-Y plane. A true result makes
    /// SetModeSwing negate ropeSpeed.
    /// </summary>
    private bool IsPlayerGoingClockWise(Grip currentGrip)
    {
        Vector3 ropeDirection = currentGrip.transform.position - this.transform.position;
        Vector2 directionToGripInZYPlan = new Vector2(ropeDirection.z, ropeDirection.y);
        Vector2 currentDirectionInZYPlan = new Vector2(this.deltaPosition.z, this.deltaPosition.y);

        // The threshold depends on where the racer is: ahead and above the grip uses 45°, ahead
        // and below 75°, behind and above -45°, behind and below -75°. SignedAngle counts
        // counterclockwise as positive.
        if (currentGrip.transform.position.z > this.transform.position.z)
        {
            if (this.transform.position.y > currentGrip.transform.position.y)
            {
                return Vector2.SignedAngle(directionToGripInZYPlan, currentDirectionInZYPlan) >= 45;
            }
            else
            {
                return Vector2.SignedAngle(directionToGripInZYPlan, currentDirectionInZYPlan) >= 75;
            }
        }
        else
        {
            if (this.transform.position.y > currentGrip.transform.position.y)
            {
                return Vector2.SignedAngle(directionToGripInZYPlan, currentDirectionInZYPlan) >= -45;
            }
            else
            {
                return Vector2.SignedAngle(directionToGripInZYPlan, currentDirectionInZYPlan) >= -75;
            }
        }
    }

    public void ResetRotationAtPistolEnd()
    {
        this.transform.localRotation = Quaternion.identity;
        // Sets the world rotation to identity.
        transform.rotation = Quaternion.identity;
    }

    private void OnDestroy()
    {
        // Stops the rerolls and ReadyUp and unregisters, so the static helpers never touch a
        // destroyed racer.
        this.CancelInvoke("UpdateRandomValues");
        if (readyUpCoroutine != null) StopCoroutine(readyUpCoroutine);

        if (members.Contains(this))
        {
            members.Remove(this);
        }
    }
}
