using UnityEngine;

public class Feed : MonoBehaviour
{
    public int feed;
    public int ticksLeft = 100;
    public float time = 0.25f;
    
    void Start()
    {
        // Starts after one interval and then repeats every `time` seconds. With 0.25 s that is 4
        // ticks a second.
        InvokeRepeating("GetHunger", time, time);
    }
    void GetHunger()
    {
        // ticksLeft counts down from 100, so feed drops by one every 100 ticks, or every 25 s at
        // the default interval.
        ticksLeft--;
        if(ticksLeft <= 0){
        ticksLeft = 100;
        feed--;
    }
    }
    
}
