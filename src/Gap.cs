using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Gap : MonoBehaviour
{
    public float Distance;
    public bool Active = true;
    public static Gap singleton { get; private set; }
    private void Awake()
    {
        singleton = this;
    }
    public void Check (int itemID, Vector3 pos)
    {
        float distance = GetDistance(pos);
        print(distance);
        // GetDistance returns the squared horizontal distance, so it is compared with Distance
        // squared.
        if (distance > Distance * Distance) return;
        StartCoroutine("Break");
    }
    public float GetDistance(Vector3 pos)
    {

        return (new Vector2(transform.position.x, transform.position.z) - new Vector2(pos.x, pos.z)). sqrMagnitude;
    }

    IEnumerator Break()
    {
        yield return new WaitForSeconds(3f);
        WaitForSeconds tick = new WaitForSeconds(1f);
        // Halves the spawner's time factor, and with it the wait between spawns, ten times, a second
        // apart, to about 1/1024, then sets it to zero, which ends spawning.
        for (int i = 0; i < 10; i++)
        {
            Spawner.singleton.timeFactor /= 2f;
            yield return tick;
        }
        Spawner.singleton.timeFactor = 0f;
        Active = false;

    }
}
