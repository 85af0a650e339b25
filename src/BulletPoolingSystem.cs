/*
 * Keeps bullets in two parallel 200-slot arrays, and a bullet that moves between active and
 * sleeping keeps its index. WakeUp reuses the first sleeping bullet, SetSleep parks an active one,
 * and AddAwake registers a newly made bullet.
 */
using UnityEngine;

public class BulletPoolingSystem : MonoBehaviour
{
    private const byte CAPACITY = 200;
    [SerializeField]
    private GameObject[] ActiveBullets;
    [SerializeField]
    private GameObject[] SleepingBullets;
    public static BulletPoolingSystem singleton { get; private set; }
    private void Awake()
    {
        singleton = this;
    }

    private void Start()
    {
        // Created in Start, which replaces any arrays set in the Inspector.
        ActiveBullets = new GameObject[CAPACITY];
        SleepingBullets = new GameObject[CAPACITY];
    }

    public GameObject WakeUp()
    {
        for (int i = 0; i < CAPACITY; i++)
        {
            if (SleepingBullets[i] != null)
            {
                GameObject buffer = SleepingBullets[i];
                SleepingBullets[i] = null;
                ActiveBullets[i] = buffer;
                return buffer;
            }
        }
        // Null when every sleeping slot is empty.
        return null;
    }

    public void SetSleep(GameObject NewObject)
    {
        for (int i = 0; i < CAPACITY; i++)
        {
            if (ActiveBullets[i] == NewObject)
            {
                ActiveBullets[i] = null;
                SleepingBullets[i] = NewObject;
                return;
            }   
        }
        // An object not found among the active bullets, such as one AddAwake could not fit, is
        // destroyed instead of pooled.
        Destroy(NewObject);
    }
    public void AddAwake(GameObject Bullet)
    {
        for (int i = 0; i < CAPACITY; i++)
        {
            if(ActiveBullets[i] == null)
            {
                ActiveBullets[i] = Bullet;
                return;
            }
        }
    }

}
