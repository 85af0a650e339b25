/*
 * Moves the bunker lift and loops its music. Change flips IsInBunker and carries the player along:
 * the player is parented to LiftObject, put on layer 18 and barred from jumping. A coroutine then
 * steps the lift fifty times toward its start position or toward 6.4 units above it. The last step
 * restores layer 8, unparents the player, allows jumping and clears moving, which LiftTrigger
 * reads to ignore contacts during a ride.
 */
using System.Collections;
using UnityEngine;

public class Lift : MonoBehaviour
{
    public bool IsInBunker;
    [SerializeField]
    AudioSource MusicPlayer;
    #region Singlton
    public static Lift singleton { get; private set; }
    void Awake() => singleton = this;
    #endregion

    public Transform LiftObject;
    public Vector3 originLiftPos;
    public int step;

    public bool moving;

    void Start()
    {

        originLiftPos = LiftObject.localPosition;
        StartCoroutine("WaitForEndOfMusic");
    }
    IEnumerator WaitForEndOfMusic()
    {
        MusicPlayer.Play();
        // Replays the track every 140 real seconds, unaffected by time scale, without end.
        yield return new WaitForSecondsRealtime(140f);
        yield return WaitForEndOfMusic();
    }
    public void Change()
    {
        IsInBunker = !IsInBunker;
        Move(IsInBunker);
    }
    void Move(bool condition)
    {


        PlayerController.singleton.transform.SetParent(LiftObject);
        PlayerController.singleton.gameObject.layer = 18;
        step = 0;
        moving = true;
        if (condition)
        {
            PlayerController.singleton.ableToJump = false;
            StartCoroutine(MoveDown());

        }
        else
        {
            PlayerController.singleton.ableToJump = false;
            StartCoroutine(MoveUp());
        }
    }
    IEnumerator MoveDown()
    {
        if (step == 50)
        {
            step = 0;

            PlayerController.singleton.gameObject.layer = 8;
            PlayerController.singleton.transform.SetParent(null);
            moving = false;
            PlayerController.singleton.ableToJump = true;
            yield break;
        }
        // Each step closes 12% of the remaining gap, so after fifty steps about 0.2% remains,
        // roughly 0.01 units of a full 6.4 unit ride.
        LiftObject.localPosition = Vector3.Lerp(LiftObject.localPosition, originLiftPos, 0.12f);
        yield return new WaitForSeconds(0.02f);
        step++;
        // Each step starts a fresh coroutine that reads the shared step counter, which Move resets
        // before the first one.
        StartCoroutine(MoveDown());
    }
    IEnumerator MoveUp()
    {
        if (step == 50)
        {
            step = 0;

            PlayerController.singleton.gameObject.layer = 8;
            PlayerController.singleton.transform.SetParent(null);
            PlayerController.singleton.ableToJump = true;
            moving = false;
            yield break;
        }
        LiftObject.localPosition = Vector3.Lerp(LiftObject.localPosition, originLiftPos + Vector3.up * 6.4f, 0.12f);
        yield return new WaitForSeconds(0.02f);
        step++;
        StartCoroutine(MoveUp());
    }
}
