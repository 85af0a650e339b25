/*
 * A first-person controller built on a rigidbody. Update reads keys and axes into speed and state
 * fields and rotates the view. FixedUpdate moves, jumps and climbs from those fields, so input and
 * physics share state only through them. Horizontal motion is a direct transform translation,
 * while the rigidbody keeps only vertical velocity, which a fixed gravity step lowers on every
 * physics tick. GroundCheck and the ladder triggers set the grounded and climb flags. Subscribers
 * observe jumps, movement, rotation and falls through events. The instance becomes the static
 * singleton in Awake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class PlayerController : MonoBehaviour
{
    [Header("General")]
    public Transform bottomPosition;
    [HideInInspector]
    public Transform playerCamera;


    [Header("Movement")]
    [Range(0, 15)]
    public float maxSpeed;

    [Range(0, 15)]
    public float maxSideSpeed;

    [Space]
    [SerializeField]
    private float backwardMovingModificator;

    [SerializeField]
    private float sprintSpeedModificator;

    [SerializeField]
    private float crouchSpeedModificator;

    /// <summary>
    /// This external multiplier is applied to both axes in GetInputInfo, together with the sprint
    /// and crouch factors.
    /// </summary>
    public float speedModificator = 1;


    [Space]
    public bool sprinting;
    public bool crouching;

    [Header("Rotating")]
    public LookingType lookingType;

    public enum LookingType
    {
        Linear,
        Force
    }

    [Space]
    [SerializeField]
    private float horizontalRotationSpeedLinear;
    [SerializeField]
    private float verticalRotationSpeedLinear;

    [Space]
    [SerializeField]
    private float horizontalRotationSpeedForce;
    [SerializeField]
    private float verticalRotationSpeedForce;

    [SerializeField]
    [Range(0, 90)]
    private float maxVerticalRotationAngle;
    [SerializeField]
    [Range(0, -90)]
    private float minVerticalRotationAngle;
    public float Sensitivity;

    [Space]
    public Transform playerCameraParent;
    private Rigidbody playerCameraRigidbody;

    [Header("Jumping")]
    [SerializeField]
    private bool grounded = true;

    [SerializeField]
    private float jumpForce;

    [SerializeField]
    [Range(0, 1)]
    private float gravity;

    [SerializeField]
    private float jumpForceModificator = 1;

    [SerializeField]
    [Range(0, 10)]
    [Tooltip("jumping frequency in seconds")]
    private float jumpingFrequency;

    /// <summary>
    /// This wait is built once in Start, so later changes to jumpingFrequency have no effect. Being
    /// realtime, it ignores the time scale.
    /// </summary>
    private WaitForSecondsRealtime waitForJump;

    public bool ableToJump = true;

    [SerializeField]
    private bool jumping;

    [Header("Climbing ladders")]
    [SerializeField]
    private float climbingSpeed;

    [SerializeField]
    private bool ableToClimb;

    [SerializeField]
    private bool climbing;

    public enum ClimbingDirectionType
    {
        World,
        Local
    }

    [SerializeField]
    private ClimbingDirectionType climbingDirType;

    public GameObject Ladder;

    private int ladderLayer = 10;

    [Header("Keys")]
    public KeyCode JumpKey = KeyCode.Space;
    public KeyCode SprintKey = KeyCode.LeftControl;
    public KeyCode CrouchKey = KeyCode.LeftShift;
    public KeyCode ClimbKey = KeyCode.W;

    [Space]
    public string MouseXAxisName = "Mouse X";
    public string MouseYAxisName = "Mouse Y";
    public string StraightMovementAxisName = "Vertical"; 
    public string SideMovementAxisName = "Horizontal";

    [Header("Animator")]
    [HideInInspector]
    public Animator animator;
    [Header("Input Info")]
    [SerializeField]
    private float x;
    [SerializeField]
    private float z;
    [SerializeField]
    private float camVerticalAngle;

    [HideInInspector]
    public Rigidbody rb;

    /// <summary>
    /// SetGettingAxisState points this at either smoothed or raw input, and Start picks smoothed
    /// before the first Update uses it.
    /// </summary>
    private Func<string, float> GetAxis;

    // events
    public event _jump jumpBeforeEvent;
    public event _jump jumpAfterEvent;
    public event _movement movementEvent;
    public event _rotation rotationEvent;
    public event _fall fallEvent;

    public static PlayerController singleton { get; private set; }
    
    void Awake() {
        singleton = this;
    }
    void Start()
    {
        rb = GetComponent<Rigidbody>();

        // hide cursor
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;

        // jump initialize
        waitForJump = new WaitForSecondsRealtime(jumpingFrequency);

        // components
        animator = GetComponent<Animator>();
        playerCameraRigidbody = playerCameraParent.GetComponent<Rigidbody>();

        playerCamera = Camera.main.transform;

        SetGettingAxisState(true);
    }

    void Update()
    {
        // While paused, input and rotation are skipped and the fields keep their last values.
        if (Time.timeScale == 0)
            return;
        
        GetInputInfo();

        Rotate();
    }
    void FixedUpdate()
    {
        Move();
        

        // Holding the jump key jumps again only once the cooldown has cleared ableToJump and
        // GroundCheck has reported ground again.
        if(jumping && grounded && ableToJump)
            Jump();

        // Climb runs after Move, so while inside a ladder trigger its velocity replaces the one
        // Move set.
        if(ableToClimb)
            Climb();
    }

    void OnTriggerStay(Collider other) {
        if(other.gameObject.layer == ladderLayer){
            ableToClimb = true;
            Ladder = other.gameObject;
        }
    }

    void OnTriggerExit(Collider other){
        if(other.gameObject.layer == ladderLayer){
            ableToClimb = false;
            Ladder = null;
        }
    }

    public virtual void GetInputInfo()
    {
        

        sprinting = Input.GetKey(SprintKey);
        crouching = Input.GetKey(CrouchKey);
        // Climbing requires being inside a ladder trigger, as well as holding the key.
        climbing = Input.GetKey(ClimbKey) && ableToClimb;
        jumping = Input.GetKey(JumpKey);

        float sprintModificator = sprinting ? sprintSpeedModificator : 1;
        float crouchModificator = crouching ? crouchSpeedModificator : 1;

        // Example: with axis 1, maxSpeed 5, sprint factor 1.5, crouch not held and
        // speedModificator 1, z is 7.5 units/s.
        z = GetAxis(StraightMovementAxisName) * maxSpeed * sprintModificator * crouchModificator * speedModificator;
        x = GetAxis(SideMovementAxisName) * maxSideSpeed * sprintModificator * crouchModificator * speedModificator;

        if(x != 0 || z != 0)
            animator.SetBool("walking", true);
        else 
            animator.SetBool("walking", false);

        // The backward factor applies only to the forward axis and comes after the walking check,
        // so it never changes the animation state.
        if(z < 0)
        {
            z *= backwardMovingModificator;
        }
    }
    public virtual void Move()
    {
        // Inside FixedUpdate, deltaTime returns the fixed step, so these values are distances for
        // a single physics step.
        float _x = x * Time.deltaTime;
        float _z = z * Time.deltaTime;
        float _y = climbing ? 0 : rb.velocity.y - gravity;

        if(z != 0 || x !=0)
            transform.Translate(_x, 0, _z);
        
        // Horizontal rigidbody velocity is zeroed every step, so external pushes don't carry over,
        // and horizontal travel comes only from the translation above.
        rb.velocity = new Vector3(0, _y, 0);

        // Subscribers receive per-step displacement and vertical velocity, not horizontal speeds.
        movementEvent?.Invoke(_x, _y, _z);
    }
    public virtual void Rotate()
    {
        if (lookingType == LookingType.Linear)
        {
            float _x = GetAxis(MouseXAxisName) * horizontalRotationSpeedLinear * Sensitivity;
            transform.Rotate(Vector3.up * _x);

            camVerticalAngle += GetAxis(MouseYAxisName) * -verticalRotationSpeedLinear * Sensitivity;

            camVerticalAngle = Mathf.Clamp(camVerticalAngle, minVerticalRotationAngle, maxVerticalRotationAngle);

            playerCameraParent.transform.localEulerAngles = new Vector3(camVerticalAngle, 0, 0);


            rotationEvent?.Invoke(_x, camVerticalAngle);
        }
        else if(lookingType == LookingType.Force)
        {
            float _x = GetAxis(MouseXAxisName) * horizontalRotationSpeedForce * Sensitivity;
            // In this mode yaw is driven as the camera body's angular velocity, and pitch is not
            // updated.
            playerCameraRigidbody.angularVelocity = Vector3.up * _x;
            // Copies the yaw of the camera's body, keeping the player's own pitch and roll.
            transform.rotation = Quaternion.Euler(transform.eulerAngles.x, playerCameraRigidbody.transform.eulerAngles.y, transform.eulerAngles.z);
        }
    }
    public virtual void Jump()
    {
        
        jumpBeforeEvent?.Invoke(jumpForce * jumpForceModificator);

        // A single call in the default Force mode adds velocity equal to force × fixed step /
        // mass, so jumpForce must be large.
        rb.AddForce(Vector3.up * jumpForce * jumpForceModificator);

        // Clearing grounded and starting the cooldown keeps the next physics step from jumping
        // again while the ground trigger still overlaps.
        SetGroundedState(false);
        ableToJump = false;

        StartCoroutine("WaitForJump");

        jumpAfterEvent?.Invoke(jumpForce * jumpForceModificator);
    }

    public virtual void Climb()
    {
        Vector3 direction;
        if(climbing)
        {
            // Ladder is set whenever ableToClimb is true, because both are assigned together in
            // the trigger callbacks. Local mode follows the ladder's own up axis.
            direction = climbingDirType == ClimbingDirectionType.World ? Vector3.up : Ladder.transform.up;
            rb.velocity = direction * climbingSpeed;
        }
        else
        {
            // Inside a ladder without the climb key held, the player slides down at climbing
            // speed.
            direction = climbingDirType == ClimbingDirectionType.World ? Vector3.down : -Ladder.transform.up;
            rb.velocity = direction * climbingSpeed;
        }
    }

    public void Fall(float yVelocity)
    {
        fallEvent?.Invoke(yVelocity);
    }
    public void SetGroundedState(bool state)
    {
        grounded = state;
    }

    /// <summary>
    /// Smoothed axes ramp toward ±1, while raw axes jump straight to -1, 0 or 1.
    /// </summary>
    public void SetGettingAxisState(bool smooth)
    {
        if(smooth)
            GetAxis = Input.GetAxis;
        else 
            GetAxis = Input.GetAxisRaw;


    }

    IEnumerator WaitForJump()
    {
        yield return waitForJump;

        ableToJump = true;
    }


    public delegate void _jump(float velocity);
    public delegate void _movement(float x, float y, float z);
    public delegate void _rotation(float horizontalAngle, float verticalAngle);
    public delegate void _fall(float fallVelocity);
}
