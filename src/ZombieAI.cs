/*
 * Runs one zombie enemy. A repeating 0.2-second AIupdate measures the squared distance to the
 * player and asks CheckPlayer whether the player is inside the view cone and not hidden by an
 * obstacle. It then turns the zombie, walks it toward the last seen position, or attacks.
 * Initialize runs from Start and again on every OnEnable: it resets the state flags, picks a
 * random mesh and a weapon through SetWeapon, and restarts the loop, so a re-enabled zombie starts
 * fresh. Attacks start a coroutine taken from the chosen weapon (AttackDelegate). Turning and arm
 * aiming run as self-recursive coroutines that share rotated, looking and aimingInProcess with the
 * update loop.
 */
using System;
using System.Collections;
using UnityEngine;

public class ZombieAI : MonoBehaviour
{

    private Transform player;
    private UnityEngine.AI.NavMeshAgent agent;
    private PlayerHealth playerHealthScript;
    private ZombieMesh zombieMesh;

    public ZombieType TypeOfZombie;
    public ZombieHealth hpScript { get; private set; }
    #region Radious settings
    [Header("General")]
    [SerializeField] private int SquaredDistance = 256;
    /// <summary>
    /// Also a squared distance. SetWeapon overwrites it with the chosen weapon's Distance, so the
    /// inspector value only matters until then.
    /// </summary>
    [SerializeField] private int SquaredDistanceAttack = 64;
    /// <summary>
    /// Threshold for idle sound 1/value
    /// </summary>
    public float crouchingIdleFreqMode { get { return 1.125f; } }
    /// <summary>
    /// Threshold for idle sound value
    /// </summary>
    public float runningIdleFreqMode { get { return 0.85f; } }
    #endregion
    #region Viewing settings
    /// <summary>
    /// Sprinting widens the view cone and lengthens the sight test by these factors, and crouching
    /// narrows and shortens them; with viewAngle 150 a sprinting player is checked against 172.5
    /// degrees.
    /// </summary>
    [Header("Player Crouching&Running modificators")]
    private float crouchingViewAngleMod = 0.85f;
    private float runningViewAngleMod = 1.15f;
    private float crouchingViewDistanceMod = 0.825f;
    private float runningViewDistanceMod = 1.125f;
    /// <summary>
    /// Full width of the view cone in degrees, split evenly either side of the zombie's forward
    /// axis: 150 gives 75 degrees each way before modifiers.
    /// </summary>
    [Header("Viewing settings")]
    public int viewAngle = 150;
    /// <summary>
    /// Modifier of the arms' aiming angle
    /// </summary>
    private float aimingAngleMod = 0.6f;
    #endregion


    [Space]
    [SerializeField] private bool stopped = true;
    private bool _isPlayerNere;
    public bool ready = true;  //fire rate cool down check for shooting
    public bool rotated = true;
    /// <summary>
    /// Setting false also clears ableToSeePlayer, so sight never outlives proximity.
    /// </summary>
    public bool isPlayerNere { get { return _isPlayerNere; } set { _isPlayerNere = value; if (!value) { ableToSeePlayer = false; } } }
    public bool ableToSeePlayer;
    /// <summary>
    /// Sight from the previous tick, kept so AIupdate can detect when sight is gained or lost.
    /// </summary>
    private bool wasAbleToSeePlayer;

    /// <summary>
    /// Turned each check to face the player: its local yaw gives the angle to the player, and its
    /// forward vector gives the raycast direction.
    /// </summary>
    [SerializeField] private Transform rayCaster;
    private Transform LeftShoulder;
    private Transform RightShoulder;
    private Transform HeadHandler;

    /// <summary>
    /// Aiming poses are quaternions whose x component is later overwritten with the computed aim
    /// angle; idle poses are Euler angles converted when used. All four are set in Start.
    /// </summary>
    private Quaternion rightShoulderRotation;
    private Quaternion leftShoulderRotation;
    private Vector3 originRightShoulderRotation;
    private Vector3 originLeftShoulderRotation;

    [Header("Rotation settings")]
    /// <summary>
    /// Time in 0.04 seconds to rotate to player
    /// </summary>
    [SerializeField] private float onTimeLeft;
    /// <summary>
    /// Value that onTimeLeft is reset to. RotateCoroutine counts onTimeLeft down once per 0.04 s
    /// tick, only while the player is unseen, and gives up when it reaches zero; 25 means about one
    /// second.
    /// </summary>
    [SerializeField] private float onTime;
    /// <summary>
    /// Maximum radians per step passed to Vector3.RotateTowards; RotateCoroutine takes one step
    /// every 0.04 s.
    /// </summary>
    [SerializeField] private float RotationSpeed;
    /// <summary>
    /// Angle threshold to directly rotate a zombie to a player
    /// </summary>
    [SerializeField] private float thresholdAngle = 10;
    /// <summary>
    /// One shared 0.04 s wait, reused by both rotation coroutines.
    /// </summary>
    private WaitForSeconds tick = new WaitForSeconds(0.04f);

    /// <summary>
    /// Pushes the value to the animator only when it changes, so repeated sets each tick do not
    /// touch the Animator.
    /// </summary>
    public bool aiming
    {
        get
        {
            return _aiming;
        }
        set
        {
            if (_aiming != value)
            {
                _aiming = value;
                anim.SetBool("aiming", value);
            }
        }
    }

    private bool _aiming;
    /// <summary>
    /// True while the shoulder lerp runs; Shoot refuses to fire and RotateCoroutine leaves the arms
    /// alone while it is set.
    /// </summary>
    public bool aimingInProcess;

    /// <summary>
    /// Last position where CheckPlayer saw the player; Respond walks here rather than to the live
    /// position.
    /// </summary>
    private Vector3 oldPlayerPos;
    private ZombieIdle idleSc;

    [HideInInspector] public Animator anim { get; private set; }

    /// <summary>
    /// Squared distance to player
    /// </summary>
    [SerializeField] private float playerDistance;
    /// <summary>
    /// flag which tells if zombie was able to attack or not.
    /// </summary>
    [SerializeField] private bool wasAbleToAttack;

    /// <summary>
    /// True while RotateCoroutine runs, so LookAtPlayer never starts a second copy.
    /// </summary>
    [SerializeField] private bool looking;
    private enum WeaponType { Shoot, Steel };
    public enum ZombieType { Usual, Infected };

    [Header("Weapon settings")]
    [SerializeField] private ZombieShootWeapon ShootWeapon;
    [SerializeField] private ZombieSteelWeapon SteelWeapon;
    [SerializeField] private Poison PoisonWeapon;
    [SerializeField] private GameObject Weapon;
    WaitForSeconds waitForEndOfKick = new WaitForSeconds(1.5f);
    /// <summary>
    /// While true, Respond ignores calls, so the zombie does not walk off mid-kick; SetKickFalse
    /// clears it 1.5 s later.
    /// </summary>
    [SerializeField] private bool Kicking;
    private WeaponType weaponType;
    private int index;
    /// <summary>
    /// Coroutine factory taken from the chosen weapon; each attack starts a fresh enumerator from
    /// it.
    /// </summary>
    private Func<IEnumerator> AttackDelegate;
    /// <summary>
    /// Index 0 is used for guns, and 1 and 2 for melee weapons on model 0 and model 1.
    /// </summary>
    [SerializeField] private RuntimeAnimatorController[] controllers;


    public GameObject model;
    [SerializeField] private bool checkedplayer;
    /// <summary>
    /// Unsigned yaw to the player from 0 to 180, written by CheckPlayer and read by LookAtPlayer: a
    /// local yaw of 350 becomes 10.
    /// </summary>
    [SerializeField] private float ABSangleToPlayer;

    /// <summary>
    /// Sum of the absolute x and z velocity, so it is zero only when the agent has no horizontal
    /// motion: (3, 0, -4) gives 7.
    /// </summary>
    public float speed;
    private void Start()
    {
        player = PlayerController.singleton.transform;
        playerHealthScript = PlayerHealth.singleton;
        idleSc = GetComponent<ZombieIdle>();
        zombieMesh = GetComponent<ZombieMesh>();
        rightShoulderRotation = Quaternion.Euler(0.0f, 0.837f, -1.002f);
        leftShoulderRotation = Quaternion.Euler(0.0f, 12.369f, -2.074f);
        originRightShoulderRotation = new Vector3(66.229f, 38.539f, 37.243f);
        originLeftShoulderRotation = new Vector3(64.229f, -37.104f, -34.353f);

        Initialize();
    }
    public GameObject ModelsHandler;
    int weaponIndex;
    /// <summary>
    /// Unity calls OnEnable before Start, so Initialize runs on enable and again from Start; each
    /// run rebuilds mesh, model, animator and weapon from scratch.
    /// </summary>
    private void Initialize()
    {
        agent = GetComponent<UnityEngine.AI.NavMeshAgent>();
        hpScript = GetComponent<ZombieHealth>();
        zombieMesh = GetComponent<ZombieMesh>();
        // ZombieMesh gets its back-reference before Init runs.
        zombieMesh.zombie = this;
        zombieMesh.Init();
        ZombieRagdoll ragdoll = GetComponent<ZombieRagdoll>();
        ragdoll.zombieMesh = zombieMesh;
        onTimeLeft = onTime;
        rotated = true;
        isPlayerNere = false;
        ableToSeePlayer = false;
        stopped = true;
        ready = true;
        Kicking = false;
        agent.enabled = true;
        aimingInProcess = false;
        zombieMesh.DisableWeaponsRB();
        zombieMesh.SetRandomMesh();
        zombieMesh.ResetCurrentMesh();
        // Hides every child of ModelsHandler, then re-enables model.
        for (int i = 0; i < ModelsHandler.transform.childCount; i++)
        {
            ModelsHandler.transform.GetChild(i).gameObject.SetActive(false);
        }
        model.SetActive(true);
        // The animator comes from the active model and must be set before hpScript.Init and
        // SetWeapon, which swaps its controller.
        anim = model.GetComponent<Animator>();
        model.transform.localPosition = Vector3.zero;
        hpScript.Init(anim);
        hpScript.model = model;
        hpScript.anim = anim;
        model.transform.localPosition = Vector3.zero;
        model.transform.localRotation = Quaternion.identity;

        // The bone transforms used for aiming come from the current model, so they change whenever
        // the model does.
        WeaponsHandler handler = model.GetComponent<WeaponsHandler>();
        RightShoulder = handler.RightShoulder;
        LeftShoulder = handler.LeftShoulder;
        HeadHandler = handler.HeadHandler;

        ragdoll.ToAnimator(anim);

        // Runs last because it reads anim and zombieMesh.modelID.
        SetWeapon();


        // Logic runs at 5 Hz instead of every frame. OnEnable calls Initialize again, so the last
        // invoke is cancelled first and one runs however often the zombie is enabled.
        CancelInvoke("AIupdate");
        InvokeRepeating("AIupdate", 0f, 0.2f); //ininialize zombie logic AI. Delay possible (optimization);
    }
    /// <summary>
    /// Zombie logic as a state machine. Called one time per 0.2 seconds
    /// </summary>
    private void AIupdate()
    {
        // Dead or disabled zombies skip the whole tick.
        if (hpScript.dead || !enabled)
        {
            return;
        }

        speed = Mathf.Abs(agent.velocity.x) + Mathf.Abs(agent.velocity.z); //calc speed;
        // Stops the walk animation only after two zero-speed ticks in a row, because stopped still
        // holds the previous tick's value here.
        if (speed == 0 && stopped && idleSc.Completed)
        {
            anim.SetBool("walking", false);
        }
        stopped = speed == 0;
        // A squared distance, so no square root is needed: a player 10 units away gives 100, near
        // because 100 < 256.
        playerDistance = (player.position - transform.position).sqrMagnitude;
        isPlayerNere = playerDistance < SquaredDistance;
        // Saved before recomputing, so the edge checks below compare this tick with the last one.
        wasAbleToSeePlayer = ableToSeePlayer;
        if (isPlayerNere) //if player is nere check for player
        {
            // A true result also records oldPlayerPos and interrupts the idle behaviour.
            ableToSeePlayer = CheckPlayer();
        }
        else    //make unable to see player.
        {
            ableToSeePlayer = false;
        }

        if (ableToSeePlayer) //if zombie see player move to him.
        {
            LookAtPlayer();
            if (playerDistance <= SquaredDistanceAttack)
            {
                // wasAbleToAttack holds last tick's result, so arm aiming starts only on the tick
                // the player enters range.
                if (!wasAbleToAttack)
                {
                    OnBecomeAbleToDamage();
                }
                if (!stopped)
                {
                    Stop();
                }
                if (weaponType == WeaponType.Shoot && TypeOfZombie == ZombieType.Usual)  //if shoot
                {
                    aiming = true;
                }
                if (ready)
                {
                    DamagePlayer();
                }
            }
            else
            {
                // Seen but out of range: walk toward the position just recorded by CheckPlayer.
                Respond();
            }
        }
        if (wasAbleToAttack) //if zombie was able to attack
        {
            // Leaving range or losing sight after being in range returns the arms to idle.
            if (playerDistance > SquaredDistanceAttack || !ableToSeePlayer)
            {
                OnBecomeUnAbleToDamage();
            }
        }
        // Only one branch of this chain runs per tick, so Stop on leaving the near zone waits for
        // a tick with no sight change.
        if (wasAbleToSeePlayer && !ableToSeePlayer) //if zombie was able tosee, but now he is not (he lost a player)
        {
            OnBecomeUnAbleToSee();
        }
        else if (!wasAbleToSeePlayer && ableToSeePlayer)  //if zombie became able to see player
        {
            OnBecomeAbleToSee();
        }
        else if (!isPlayerNere && !stopped && idleSc.Completed)   //player now in unweaponed zone, but zombie is still moving
        {
            Stop();
        }
        // Idle starts only when there is no sight, the stopped flag is set, speed is zero and the
        // previous idle has completed.
        if (!ableToSeePlayer && stopped && speed == 0 && !hpScript.dead && idleSc.Completed) //judging by speed if zombie is stoped, start ilde
        {
            EngageIdle();
        }
        checkedplayer = false;
        // Recomputed at the end so the next tick can detect entering or leaving attack range.
        wasAbleToAttack = ableToSeePlayer && playerDistance <= SquaredDistanceAttack;
    }

    /// <summary>
    ///  Zombie action in react to sound
    /// </summary>
    public void Respond()
    {
        // Ignored during a kick or while the object is inactive.
        if (Kicking || !gameObject.activeSelf)
        {
            return;
        }
        agent.SetDestination(oldPlayerPos);
        stopped = false;
        anim.SetBool("walking", true);
        aiming = false;

    }

    /// <summary>
    /// Stops the zombie
    /// </summary>
    public void Stop()
    {
        // Sets the agent's destination to its own position to halt it, and clears model offsets
        // left by attacks.
        agent.SetDestination(agent.transform.position);
        stopped = true;
        anim.SetBool("walking", false);
        model.transform.localRotation = Quaternion.identity;
        zombieMesh.ResetModelTransform();
    }


    /// <summary>
    /// Tells zombie to move somewhere via sound. Called from other scripts.
    /// </summary>
    /// <param name="arg">Position to move tpward</param>
    public void StealthRespond(Vector3 arg)
    {
        // Only turns the zombie at twice RotationSpeed and starts the walk animation; it sets no
        // agent destination.
        if (hpScript.dead)
        {
            return;
        }

        anim.SetBool("walking", true);
        aiming = false;
        LookAtObject(arg, RotationSpeed * 2);
    }
    private void EngageIdle()
    {
        if (hpScript.dead || !enabled)
        {
            return;
        }

        idleSc.Engage();
    }
    /// <summary>
    ///Casts ray and determines if player is visible to zombie or no
    /// </summary>
    /// <returns>Player is visible</returns>
    private bool CheckPlayer()
    {
        // While the lift reports IsInBunker, the player is never visible.
        if (Lift.singleton.IsInBunker)
        {
            return false;
        }
        // After LookAt, local yaw is 0 straight ahead: a player 20 degrees right gives 20, and 20
        // degrees left gives 340.
        rayCaster.transform.LookAt(player.transform.position);
        float angle = rayCaster.transform.localEulerAngles.y;
        ABSangleToPlayer = Mathf.Abs(angle);
        ABSangleToPlayer = ABSangleToPlayer > 180 ? 360 - ABSangleToPlayer : ABSangleToPlayer;
        // Sprinting is checked before crouching, so it wins when both are set.
        float modifiedViewAngle = viewAngle * (PlayerController.singleton.sprinting ? runningViewAngleMod : PlayerController.singleton.crouching ? crouchingViewAngleMod : 1.0f); //modified due to player state
        // With a 150-degree cone, a yaw between 75 and 285 is outside: 80 is rejected, 300 is
        // accepted.
        if (angle > modifiedViewAngle / 2 && angle < 360 - modifiedViewAngle / 2)
        {
            return false;
        }
        // Only layer 12 is hit, so the ray stops on obstacles and never on the player.
        int obstacleMask = 1 << 12; //obstacle
        // Visible when the ray hits nothing or the obstacle lies beyond the player, comparing
        // squared values: player at 10 (100) with an obstacle at 12 (144) is seen; an obstacle at
        // 5 (25) hides them.
        if (!Physics.Raycast(rayCaster.position, rayCaster.forward, out RaycastHit hit, SquaredDistance, obstacleMask)
            || hit.distance * hit.distance > playerDistance * (PlayerController.singleton.sprinting ? runningViewDistanceMod : PlayerController.singleton.crouching ? crouchingViewDistanceMod : 1.0f))
        {
            oldPlayerPos = player.position;
            idleSc.Stop();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Forces zombie to look at player. If angle is too hard, proceed in coroutine. Otherwise rotates immediately.
    /// </summary>
    private void LookAtPlayer()
    {
        if (!enabled || hpScript.dead || !gameObject.activeSelf)
        {
            return;
        }
        // Already facing the player: any running turn is stopped and nothing else is needed.
        if (ABSangleToPlayer < 0.05f)
        {
            OnLoozeGoal();
            return;
        }
        // Small angles snap at once; larger ones start the gradual coroutine unless it is already
        // running.
        if (ABSangleToPlayer < thresholdAngle)
        {
            OnLoozeGoal();
            LookAtPlayerIm();
        }
        else if (!looking)
        {
            onTimeLeft = onTime;
            rotated = false;
            looking = true;
            // Started by name, so that OnLoozeGoal can stop it by name.
            StartCoroutine("RotateCoroutine");
        }
    }

    /// <summary>
    /// Resets the turn state and stops the coroutine started by name; called whenever snapping
    /// takes over.
    /// </summary>
    private void OnLoozeGoal()
    {
        onTimeLeft = onTime;
        rotated = true;
        looking = false;
        StopCoroutine("RotateCoroutine");
    }
    
    private IEnumerator RotateCoroutine()
    {
        // Each pass turns by at most RotationSpeed and keeps only the y and w components of the
        // new rotation.
        if (isPlayerNere && !hpScript.dead && enabled && onTimeLeft != 0)
        {
            Vector3 targetDirection = player.position - transform.position;
            targetDirection.y = player.transform.position.y;
            Quaternion newQ = Quaternion.LookRotation(Vector3.RotateTowards(transform.forward, targetDirection, RotationSpeed, 0f));
           
            transform.rotation = new Quaternion(0, newQ.y, 0, newQ.w);
            // While the zombie has a gun, is in range and is not mid-lerp, shoulders and head
            // follow the player's height every tick.
            if(ableToSeePlayer && !aimingInProcess && weaponType == WeaponType.Shoot && playerDistance <= SquaredDistanceAttack)
            {
                float angle = GlobalMethods.AngleAplha(transform.position, PlayerController.singleton.bottomPosition.position);
                // A player below gives a negative angle and uses 0.75: an angle of 10 gives -10 ×
                // 0.6 × 0.95 = -5.7.
                float Times = 0.95f;
                if(angle < 0f)
                {
                    Times = 0.75f;
                }
                angle = -angle * aimingAngleMod * Times;
                LeftShoulder.transform.localRotation = new Quaternion(angle ,leftShoulderRotation.y, leftShoulderRotation.z, leftShoulderRotation.w);
                RightShoulder.transform.localRotation = new Quaternion(angle, rightShoulderRotation.y, rightShoulderRotation.z, rightShoulderRotation.w);
                HeadHandler.transform.localRotation = new Quaternion(angle, Quaternion.identity.x, Quaternion.identity.y, Quaternion.identity.w);
            }
            // Waits one tick, then yields a nested copy of itself, so turning repeats until the
            // condition above fails.
            yield return tick;
            if (!ableToSeePlayer)
                onTimeLeft--;
            yield return RotateCoroutine();
        }
        else
        {
            // Exit path: resets the flags so LookAtPlayer can start a new turn.
            onTimeLeft = onTime;
            rotated = true;
            looking = false;
            StopCoroutine(RotateCoroutine());
        }
    }

    /// <summary>
    /// Forces zombie to look to some position, not player.
    /// </summary>
    /// <param name="pos">Position, where to look</param>
    /// <param name="rotationSpeed">ANgular speed, how fast zombie will turn</param>
    public void LookAtObject (Vector3 pos, float rotationSpeed)
    {
        Vector3 targetDirection = pos - transform.position;
        targetDirection.y = transform.position.y;
        // Each call starts its own coroutine; an earlier one ends only through its own exit
        // conditions.
        StartCoroutine(RotateToObject());

        IEnumerator RotateToObject()
        {
            Vector3 newDirection = Vector3.RotateTowards(transform.forward, targetDirection, rotationSpeed, 0f);
            Quaternion newQ = Quaternion.LookRotation(newDirection);
            // Keeps turning every tick until it faces the point, the player is seen, the zombie
            // dies or the script is disabled.
            if (!ableToSeePlayer && !hpScript.dead && enabled && Mathf.Abs(Mathf.DeltaAngle(transform.eulerAngles.y, newQ.eulerAngles.y)) > 0.01f)
            {
                transform.rotation = new Quaternion(0, newQ.y, 0, newQ.w);
                yield return tick;
                yield return RotateToObject();
            }
        }
    }
    private void LookAtPlayerIm()
    {
        if (!hpScript.dead)
        {
            // Target height is flattened to the zombie's own, so only yaw changes.
            transform.LookAt(new Vector3(player.position.x, transform.position.y, player.position.z));
        }
    }

    private void DamagePlayer()
    {
        if (!ready || !gameObject.activeSelf)
        {
            return;
        }

        if (weaponType == WeaponType.Shoot && TypeOfZombie == ZombieType.Usual)
        {
            // An empty gun stops the walk animation and a loaded one raises the aim; Shoot is
            // called either way and checks readiness itself.
            if (ShootWeapon.Empty)
            {
                anim.SetBool("walking", false);
            }
            else
            {
                aiming = true;
            }
            Shoot();
        }
        else if (TypeOfZombie == ZombieType.Usual)
        {
            // Melee path: clears ready, tries a kick, and schedules Kicking to be cleared after
            // 1.5 s.
            ready = false;
            if (SteelWeapon.ready)
            {
                anim.SetBool("walking", false); //only when kick
            }
            Kick();
            StartCoroutine(SetKickFalse());
        }
        else if (TypeOfZombie == ZombieType.Infected)
        {
            ready = false;
            if (PoisonWeapon.ready)
            {
                anim.SetBool("walking", false); //only when kick
            }
            Kick();
            StartCoroutine(SetKickFalse());
        }
    }

    private void Shoot()
    {
        // Fires only when the weapon is ready and the arms are not mid-lerp.
        if (ShootWeapon.ready && !aimingInProcess)
        {
            ready = false;
            anim.SetTrigger("shoot");
            StartCoroutine(AttackDelegate());
        }
    }
    private void Kick()
    {
        // Needs the object active, the zombie alive, and the weapon for its type ready.
        if (gameObject.activeSelf &&  (TypeOfZombie == ZombieType.Usual && SteelWeapon.ready && !hpScript.dead || TypeOfZombie == ZombieType.Infected && PoisonWeapon.ready && !hpScript.dead))
        {
            Kicking = true;
            model.transform.localRotation = Quaternion.identity;
            // Zeroes the model's local height and rotation so the kick animation starts from the
            // root.
            model.transform.localPosition = new Vector3(model.transform.localPosition.x, 0.0f, model.transform.localPosition.z);
            anim.SetTrigger("kick");
            StartCoroutine(AttackDelegate());
        }
    }

    private IEnumerator SetKickFalse()
    {
        yield return waitForEndOfKick;
        // A zombie that dies during the wait keeps its kick pose.
        if (hpScript.dead)
            yield break;
        Kicking = false;
        model.transform.localRotation = Quaternion.identity;
        model.transform.localPosition = new Vector3(model.transform.localPosition.x, 0.0f, model.transform.localPosition.z);
    }
    public void SetWeapon()
    {
        // Infected zombies always take weapon 0 as poison and return early, skipping the hide-all
        // loop below.
        if(TypeOfZombie == ZombieType.Infected)
        {
            Weapon = model.GetComponent<WeaponsHandler>().Weapons[0];
            PoisonWeapon = Weapon.GetComponent<Poison>();
            Weapon.SetActive(true);
            weaponType = WeaponType.Steel;
            SquaredDistanceAttack = PoisonWeapon.Distance;
            PoisonWeapon.enemyAI = this;
            AttackDelegate = PoisonWeapon.Kick;
            return;
        }
        weaponIndex = GlobalMethods.GetChance(new int[] { 1, 1, 2, 6 });
        Weapon = model.GetComponent<WeaponsHandler>().Weapons[weaponIndex];
        // Indices 0 and 1 are set up as guns, and 2 and up as melee.
        if (weaponIndex > 1)
        {
            SteelWeapon = Weapon.GetComponent<ZombieSteelWeapon>();
            AttackDelegate = SteelWeapon.Kick;
            SteelWeapon.enemyAI = this;
            weaponType = WeaponType.Steel;
            SquaredDistanceAttack = SteelWeapon.Distance;
            // Melee controllers exist for model 0 and 1; any other modelID keeps the current
            // controller.
            if (zombieMesh.modelID == 0)
            {
                anim.runtimeAnimatorController = controllers[1];
            }
            else if (zombieMesh.modelID == 1)
            {
                anim.runtimeAnimatorController = controllers[2];
            }
        }
        else
        {
            ShootWeapon = Weapon.GetComponent<ZombieShootWeapon>();
            AttackDelegate = ShootWeapon.Shoot;

            ShootWeapon.enemyAI = this;
            weaponType = WeaponType.Shoot;
            SquaredDistanceAttack = ShootWeapon.Distance;
            anim.runtimeAnimatorController = controllers[0];
        }

        // Hides every weapon on the model, then shows only the chosen one.
        foreach (GameObject weapon in model.GetComponent<WeaponsHandler>().Weapons)
        {
            weapon.SetActive(false);
        }
        Weapon.SetActive(true);
    }


    /// <summary>
    /// rotate arms to idle position (for shoot weapons)
    /// </summary>
    private void RotateArms2Idle()
    {
        if (hpScript.dead)
        {
            return;
        }

        aimingInProcess = true;

        // Lerp factor is i/16: at i = 8 the arms are halfway, and at i = 16 they reach the idle
        // pose, starting from the current pose.
        int steps = 16;
        Quaternion fromRight = RightShoulder.transform.localRotation;
        Quaternion targetRight = Quaternion.Euler(originRightShoulderRotation);

        Quaternion fromLeft = LeftShoulder.transform.localRotation;
        Quaternion targetLeft = Quaternion.Euler(originLeftShoulderRotation);

        Quaternion fromHead = HeadHandler.transform.localRotation;
        Quaternion targetHead = Quaternion.identity;

        WaitForSeconds wait = new WaitForSeconds(0.01f);
        int i = 1;
        if (!hpScript.dead && gameObject.activeSelf)
            StartCoroutine(RotateArms2());

        IEnumerator RotateArms2()
        {
            // Stops early if the player is back in range, or if the zombie is dead.
            if (ableToSeePlayer && playerDistance <= SquaredDistanceAttack || hpScript.dead)
            {
                aimingInProcess = true;
                yield break;
            }
            RightShoulder.transform.localRotation = Quaternion.Lerp(fromRight, targetRight, (1.0f / steps) * i);
            LeftShoulder.transform.localRotation = Quaternion.Lerp(fromLeft, targetLeft, (1.0f / steps) * i);
            HeadHandler.transform.localRotation = Quaternion.Lerp(fromHead, targetHead, (1.0f / steps) * i);
            yield return wait;
            i++;
            if (i < steps + 1)
                yield return RotateArms2();
        }

    }
    /// <summary>
    /// Rotate arms to aiming position
    /// </summary>
    private void RotateArms2Aiming()
    {
        if (hpScript.dead)
        {
            return;
        }
        aimingInProcess = true;
        // A player below uses 0.6: an angle of 10 gives -10 × 0.6 × 1.15 = -6.9.
        float angle = GlobalMethods.AngleAplha(transform.position, PlayerController.singleton.bottomPosition.position);
        float Times = 1.15f;
        if (angle < 0f)
        {
            Times = 0.6f;
        }
        angle = -angle * aimingAngleMod * Times;

        int steps = 16;
        // Always lerps from the idle pose rather than the current one.
        Quaternion fromRight = Quaternion.Euler(originRightShoulderRotation);
        Quaternion targetRight = rightShoulderRotation;
        targetRight = new Quaternion(angle,targetRight.y,targetRight.z,targetRight.w);

        Quaternion fromLeft = Quaternion.Euler(originLeftShoulderRotation);
        Quaternion targetLeft = leftShoulderRotation;
        targetLeft = new Quaternion(angle, targetLeft.y, targetLeft.z, targetLeft.w);

        Quaternion fromHead = Quaternion.identity;
        Quaternion targetHead = HeadHandler.transform.localRotation;
        targetHead = new Quaternion(angle, targetHead.y, targetHead.z, targetHead.w);

        WaitForSeconds wait = new WaitForSeconds(0.005f);
        int i = 1;
        if (!hpScript.dead && gameObject.activeSelf)
            StartCoroutine(RotateArms2());

        IEnumerator RotateArms2()
        {
            // Aborts and clears aimingInProcess once the player is lost or leaves range.
            if (!ableToSeePlayer || playerDistance > SquaredDistanceAttack || hpScript.dead)
            {
                aimingInProcess = false;
                yield break;
            }
            RightShoulder.transform.localRotation = Quaternion.Lerp(fromRight, targetRight, (1.0f / steps) * i);
            LeftShoulder.transform.localRotation = Quaternion.Lerp(fromLeft, targetLeft, (1.0f / steps) * i);
            HeadHandler.transform.localRotation = Quaternion.Lerp(fromHead, targetHead, (1.0f / steps) * i);
            yield return wait;
            i++;
            if (i < steps + 1)
                yield return RotateArms2();
            else
                aimingInProcess = false;
        }

    }
    private void OnBecomeAbleToDamage()
    {
        // Only ordinary zombies with guns move their arms.
        if (TypeOfZombie == ZombieType.Usual && weaponType == WeaponType.Shoot)
            RotateArms2Aiming();
    }
    private void OnBecomeUnAbleToDamage()
    {
        if (TypeOfZombie == ZombieType.Usual && weaponType == WeaponType.Shoot)
            RotateArms2Idle();
    }
    private void OnBecomeAbleToSee()
    {

    }
    private void OnBecomeUnAbleToSee()
    {

    }
    private void OnCollisionStay(Collision other)
    {
        // Contact with an object on layer 8 while the player is unseen turns the zombie toward the
        // player.
        if (other.gameObject.layer == 8 && !ableToSeePlayer)
        {
            LookAtPlayer();
        }
    }
    private void OnEnable()
    {
        Initialize();
    }

}
