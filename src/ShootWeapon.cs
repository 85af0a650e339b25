/*
 * Drives a player firearm. Each frame, Update polls the mouse through a delegate picked in Start,
 * either single press or held button, and while ready is true it starts Shoot. Shoot spawns and
 * sets up a bullet, spends one round, then waits through Reload before ready turns back on. The
 * right mouse button toggles aiming, which lerps the weapon toward AimPos, narrows spread and
 * lowers the player's speed factor. Reload stretches LoadingTransform along x as a progress bar
 * and refills an empty magazine. Enabling and disabling set and reset
 * PlayerController.singleton.speedModificator.
 */
using UnityEngine;
using TMPro;
using System.Collections;
using System;

#region Base

public class ShootWeapon : MonoBehaviour
{
    #region Properties

    private bool shoot;
    /// <summary>
    /// Backing field for bultsLeft; write through the property so the counter label stays in sync.
    /// </summary>
    private short left;

    [HideInInspector] public bool ready = true;

    public short Damage, DefaultBultsCount = 8, BultsInTheMagazine = 8;
    public float Spread = 0, currentSpread;
    public Transform ShootStartPoint;
    public GameObject Bult;
    public TextMeshProUGUI BulletCounter;
    public Vector2Int DamageLimit;
    public float MagazineReloadTime = 2, BultReloadTime = 0.5f;
    public ShootingType Type;
    public enum ShootingType
    {
        Default,
        Auto
    }
    public RunningHandleType HandleType;
    public enum RunningHandleType
    {
        BothHands,
        Onehand
    }

    [Header("Bullet")]
    public short BultSpeed = 1400;
    public float AimSpeed = 0.1f, 
    BulletGravity = -1, 
    BulletNerfTime = 0.5f, 
    BulletNerfValue = 1, 
    Mass = 2, 
    SlownessInAim = 2;

    public short AimSpread = 100;

    /// <summary>
    /// Format for the counter label: {0} is rounds left, shown bold and larger, and {1} is the
    /// magazine size.
    /// </summary>
    [HideInInspector] public string template = "<size=30><b>{0}</b></size>/{1}";

    /// <summary>
    /// Chosen once in Start from Type and called every frame by Update, so changing Type after
    /// Start has no effect.
    /// </summary>
    private System.Func<bool> needToShoot;

    #region Aim
    public Transform AimPos;

    [SerializeField] private Vector3 aimV;
    public Vector3 posV;
  
    public bool aim;

    private PlayerController player;

    #endregion

    #region Loading

    public Transform LoadingTransform;

    public float OriginLoadingLength;

    [HideInInspector] public float yLoading;
    #endregion

    public ParticleSystem Shot;

    private Animator anim;

    [SerializeField] private bool bothhandshandle;

    #endregion

    public short bultsLeft
    {
        get
        {
           return left; 
        }
        set
        {
            left = value;
            BulletCounter.text = string.Format(template, bultsLeft, BultsInTheMagazine);
        }
    }

    /// <summary>
    /// Copies this weapon's damage and bullet settings onto the BulletScript of the Bult object
    /// that Shoot clones, so each spawned bullet starts with them. Sets the player speed factor to
    /// 1 / Mass, e.g. 0.5 for Mass 2, but only while this object is active.
    /// </summary>
    public void WeaponInit()
    {
        player = PlayerController.singleton;

        var script = Bult.GetComponent<BulletScript>();
        script.Force = BultSpeed;  
        script.Damage = Damage;
        script.Gravity = BulletGravity;
        script.nerfValue = BulletNerfValue;
        if (gameObject.activeSelf)
            player.speedModificator = 1 / Mass;
        BulletCounter.text = string.Format(template, bultsLeft, BultsInTheMagazine);
    }

    void Start()
    {
        // Assigning through the property also fills the counter label.
        bultsLeft = DefaultBultsCount;
  
        posV = transform.localPosition;
        aimV = AimPos.transform.localPosition;

        currentSpread = Spread;

        if(Type == ShootingType.Default)
            needToShoot = StartShooting;
        else if(Type == ShootingType.Auto)
            needToShoot = StartShootingAuto;

        anim = GetComponent<Animator>();

        WeaponInit();
    }

    /// <summary>
    /// Awake runs before OnEnable and Start, so the bar's full length and height are recorded
    /// before Reload rescales it.
    /// </summary>
    private void Awake()
    {
        OriginLoadingLength = LoadingTransform.localScale.x;
        yLoading = LoadingTransform.localScale.y;
    }

    void Update()
    {
        // While both-hands handling is on, the weapon neither fires nor changes aim.
        if(bothhandshandle)
            return;

        if (needToShoot())
        {
            shoot = true;
            // A new shot starts only when ready is true, and a running Shoot/Reload cycle keeps it
            // false.
            if(ready)
                StartCoroutine(Shoot());
        }
        else shoot = false;

        // Aiming starts only while the game is not paused (timeScale above zero), but releasing is
        // accepted at any time.
        if (Input.GetMouseButtonDown(1) && Time.timeScale > 0)
        {
            aim = true;
            currentSpread = Spread / AimSpread;
            // Aiming divides the speed factor by SlownessInAim: with Mass 2 and SlownessInAim 2 it
            // is 0.25.
            player.speedModificator = 1 / Mass / SlownessInAim;
            StartCoroutine("TakeAim");
        }
        else if (Input.GetMouseButtonUp(1))
        {
            aim = false;
            currentSpread = Spread;
            player.speedModificator = 1 / Mass;
            StartCoroutine("PutAim");
        }
    }

    /// <summary>
    /// Also called from OnEnable, which can run before Start, so the player is fetched here if
    /// WeaponInit has not yet set it. If the weapon was left aimed, it snaps back to the hip
    /// position and aim is cleared.
    /// </summary>
    public void Enable()
    {
        if(player == null)
            player = PlayerController.singleton;

        player.speedModificator = 1 / Mass;

        WeaponInit();
        if(aim)
        {
            transform.localPosition = posV; 
            aim = false;
            Shot.transform.position = ShootStartPoint.position;
        }
        Shot.gameObject.SetActive(true);
    }

    private void OnEnable()
    {
       Enable();  
    }

    private void OnDisable()
    {
        // Restores normal player speed when the weapon is put away.
        player.speedModificator = 1;
        Shot.gameObject.SetActive(false);
    }

    /// <summary>
    /// One wait object reused by every step of both aim coroutines.
    /// </summary>
    WaitForSeconds aimWait = new WaitForSeconds(0.01f);
    int aimStep;
    int aimSteps = 10;
    /// <summary>
    /// Moves AimSpeed of the remaining distance every 0.01 s and restarts itself. It stops after
    /// aimSteps steps or once aim is released. With 0.1 per step, 10 steps cover about 65% of the
    /// way.
    /// </summary>
    IEnumerator TakeAim()
    {
        transform.localPosition = Vector3.Lerp(transform.localPosition, aimV, AimSpeed);
        Shot.transform.position = ShootStartPoint.position;
        yield return aimWait;
        aimStep++;
        // The counter aimStep is shared across runs, so a fresh aim continues any unfinished count.
        if (aimStep < aimSteps && aim)
            StartCoroutine("TakeAim");
        else
        {
            aimStep = 0;
            anim.enabled = true;
        }
    }

    int putAimStep;
    int putAimSteps = 10;
    /// <summary>
    /// Mirrors TakeAim toward the hip position posV and continues while aim is off. putAimStep is
    /// likewise kept between runs.
    /// </summary>
    public IEnumerator PutAim()
    {
        transform.localPosition = Vector3.Lerp(transform.localPosition, posV, AimSpeed);
        Shot.transform.position = ShootStartPoint.position;
        yield return aimWait;
        putAimStep++;
        if (putAimStep < putAimSteps && !aim)
            StartCoroutine("PutAim");
        else
        {
            putAimStep = 0;
            anim.enabled = true;
        }
    }

    /// <summary>
    /// Onehand weapons ignore this. For others it sets the animator flag and the bothhandshandle
    /// field that Update checks, and snaps the muzzle effect back to the shoot point.
    /// </summary>
    public void SetHandling(bool state)
    {
        if(HandleType == RunningHandleType.Onehand)
            return;

        anim.SetBool("bothhandshandle", state);
        Shot.transform.position = ShootStartPoint.position;
        bothhandshandle = state;
    }

    /// <summary>
    /// true starts Reload by name, and false stops runs that were started by that name.
    /// </summary>
    public void SetReloadState(bool reload)
    {
         if (reload) StartCoroutine("Reload");
          else if(!reload)StopCoroutine("Reload");
    }
    #region Shooting
    public IEnumerator Shoot()
    {
        // ready stays false until the Reload awaited at the end of this coroutine finishes.
        ready = false;
        
        bultsLeft--;

        Shot.Play();
        anim.SetTrigger("shot");
        var bulet = Instantiate(Bult, ShootStartPoint.position, ShootStartPoint.rotation);

        // Scales the new bullet by the shoot point's local scale through GlobalMethods.Multiply.
        bulet.transform.localScale = GlobalMethods.Multiply(bulet.transform.localScale, ShootStartPoint.localScale);

        var bulletScript = bulet.GetComponent<BulletScript>();  
        bulletScript.Sender = gameObject;
        bulletScript.nerfTime = BulletNerfTime;
        bulletScript.nerfValue = BulletNerfValue;
        bulletScript.LimitDamage = DamageLimit;
        bulletScript.senderType = BulletScript.SenderType.Player;

        HotBar.singleton.SincWeapon();
        // Spread is recomputed on each shot, and sprinting takes precedence over aiming. Sprinting
        // gives 1.5 times Spread, aiming gives Spread / AimSpread and otherwise it is Spread. With
        // Spread 4 and AimSpread 100, an aimed shot gets 0.04.
        if(PlayerController.singleton.sprinting)
            currentSpread = Spread * 1.5f;
        else if(!aim)
            currentSpread = Spread;  
        else currentSpread = Spread / AimSpread;  

        // Random.value in [0, 1] times a random sign gives a yaw offset in degrees within plus or
        // minus currentSpread, e.g. 0.3 * -1 * 4 = -1.2.
        var val = UnityEngine.Random.value * (UnityEngine.Random.Range(0, 2) == 0 ? 1 : -1) * currentSpread;
        if(currentSpread > 0)
            bulet.transform.Rotate(new Vector3(0, val, 0));

        // Awaiting Reload here keeps the whole shot-and-reload cycle in one coroutine.
        yield return Reload();
    }
    #endregion

    public IEnumerator Reload()
    {
        // Locks the hotbar's active ItemWeapon for the whole reload as well.
        var weap = HotBar.singleton.activeItem.GetComponent<ItemWeapon>();
        weap.ready = false;
       
        float reload = 0;

        // After a normal shot the bar fills in 5 ticks over BultReloadTime. With an empty magazine
        // it uses BultsInTheMagazine * 5 ticks over BultReloadTime + MagazineReloadTime. For 8
        // rounds, 0.5 and 2, that is 40 ticks of 2.5 / 40 = 0.0625 s.
        int step = 5;

        if(bultsLeft <= 0)
        {
           reload = MagazineReloadTime;
           step = BultsInTheMagazine * step;
        }

        float time = (BultReloadTime + reload) / step;
        
        // Resets the bar to zero width while keeping its height.
        LoadingTransform.localScale = Vector3.zero + new Vector3(0, yLoading, 0);
        WaitForSeconds wait = new WaitForSeconds(time);
        // Runs step + 1 iterations so the last tick sets the full OriginLoadingLength. With 5
        // ticks of 0.1 s, that makes six waits, or 0.6 s in total.
        for (int tick = 0; tick < step + 1; tick++)
        {
            yield return wait;
            LoadingTransform.localScale = new Vector3(OriginLoadingLength / step * tick, yLoading, 0);
        }

        if(bultsLeft <= 0)
             bultsLeft = BultsInTheMagazine;

        ready = true;  
        weap.ready = true;
        HotBar.singleton.SincWeapon();

    }

    /// <summary>
    /// Auto fires every frame the left button is held, and Default only on the frame it is pressed.
    /// Neither fires while paused.
    /// </summary>
    bool StartShootingAuto() { return (Input.GetMouseButton(0) && Time.timeScale > 0); }

    bool StartShooting() { return (Input.GetMouseButtonDown(0) && Time.timeScale > 0); }

}

#endregion
