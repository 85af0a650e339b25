/*
 * Makes a zombie wander at random. Engage, when no wander is running and the zombie is alive,
 * picks a delay and a heading offset. Move waits out the delay, ValidatePath tries random points
 * along that heading until the navmesh gives a complete path, and CheckAgent polls the agent until
 * the walk ends. Completed stays false for the whole wander so that a second one cannot overlap.
 * It is set again when the walk ends, on Stop and on disable.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class ZombieIdle : MonoBehaviour
{

    [SerializeField]
    float Time;

    [SerializeField]
    float Angle;

    bool stopped;


    [SerializeField]
    Vector2 TimeRange, AngleRange, RadiusRange;

    public bool Completed = true;
    [SerializeField]
    bool Rotated = true;

    ZombieHealth zombieHealth;

    NavMeshAgent agent;
    ZombieAI zombie;
    Vector3 destination;
    WaitForSeconds tick;
    WaitForEndOfFrame waitForEndOfFrame;
    private void Start()
    {
        zombieHealth = GetComponent<ZombieHealth>();
        agent = GetComponent<NavMeshAgent>();
        zombie = GetComponent<ZombieAI>();
        tick = new WaitForSeconds(0.15f);
        waitForEndOfFrame = new WaitForEndOfFrame();
        Init();
        Engage();
    }
    void Init()
    {
        Completed = true;
    }
    public void Engage()
    {
        if (Completed && !zombieHealth.dead)
        {
            // Sprinting wins over crouching. With a TimeRange of (2, 6) and a mode of 0.5, the
            // delay falls between 1 and 3 seconds.
            float mod = PlayerController.singleton.sprinting ? zombie.runningIdleFreqMode :
                PlayerController.singleton.crouching ? zombie.crouchingIdleFreqMode : 1f;
            Time = UnityEngine.Random.Range(TimeRange.x, TimeRange.y) * mod;
            Angle = UnityEngine.Random.Range(AngleRange.x, AngleRange.y);
            if (gameObject.activeSelf) StartCoroutine(Move());
        }
    }
    public void Stop()
    {
        stopped = true;
        Completed = true;
    }
    bool CreatePath()
    {
        float X;
        float Z;
        float radius;
        // Mathf.Sin takes radians while Angle and localEulerAngles are in degrees.
        X = Mathf.Sin((Angle + transform.localEulerAngles.y) * Mathf.Deg2Rad);
        Z = Mathf.Cos((Angle + transform.localEulerAngles.y) * Mathf.Deg2Rad);
        radius = UnityEngine.Random.Range(RadiusRange.x, RadiusRange.y);
        // With an Angle of 90 and a yaw of 0, X is 1 and Z is 0, so the point lies radius units
        // along world x.
        destination = transform.position + new Vector3(X * radius, 0f, Z * radius);
        NavMeshPath path = new NavMeshPath();
        agent.CalculatePath(destination, path);
        // Only a complete path is accepted; partial and invalid ones are retried.
        return (path.status == NavMeshPathStatus.PathComplete);
    }
    IEnumerator Move()
    {
        if (!Completed) yield break;
        Completed = false;
        yield return new WaitForSeconds(Time);
        if (zombieHealth.dead || !gameObject.activeSelf) yield break;
        StartCoroutine(ValidatePath());
    }

    void SetDestination()
    {
        agent.SetDestination(destination);
        zombie.anim.SetBool("walking", true);
        StartCoroutine(CheckAgent());
    }

    IEnumerator ValidatePath()
    {
        // Retries once per frame, keeping the heading but rolling a new radius each time.
        if (CreatePath()) { SetDestination(); yield break; }
        yield return waitForEndOfFrame;
        yield return ValidatePath();
    }



    IEnumerator CheckAgent()
    {
        // stopped is cleared when it is read, so one Stop ends a single walk.
        if (zombieHealth.dead || !agent.enabled || stopped)
        {
            stopped = false;
            Completed = true;
            zombie.Stop();
            yield break;
        }
        // remainingDistance is only meaningful once the path has been computed. A squared speed
        // within the -0.2 to 0.2 bounds also ends the walk.
        if (!agent.pathPending)
        {
            if (((agent.remainingDistance <= agent.stoppingDistance) || GlobalMethods.InBounds(agent.velocity.sqrMagnitude, -0.2f, 0.2f)))
            {
                Completed = true;
                zombie.Stop();
                yield break;
            }
        }
        yield return tick;
        yield return CheckAgent();
    }

    private void OnDisable()
    {
        // Resets Completed so that Engage can start a new wander once the zombie is enabled again,
        // even if the last wander was cut short.
        Init();
    }
}
