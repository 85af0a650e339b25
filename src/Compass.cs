/*
 * Shows one of sixteen direction arrows under ArrowsHandler. Each physics step Pointer turns
 * toward Pole's local position, and its yaw picks the arrow that stays visible while all others
 * are hidden.
 */
using UnityEngine;

public class Compass : MonoBehaviour
{
    [SerializeField]
    GameObject[] arrows;
    [SerializeField]
    GameObject ArrowsHandler;
    short north;
    void Start()
    {
        arrows = new GameObject[16];
        for (short i = 0; i < ArrowsHandler.transform.childCount; i++)
        {
            arrows[i] = ArrowsHandler.transform.GetChild(i).gameObject;
        }
    }

    [SerializeField]
    float sector;
    [SerializeField]
    int arrowIndex;
    [SerializeField]
    Transform Pointer;
    [SerializeField]
    Transform Pole;

    void FixedUpdate()
    {
        if (!gameObject.activeSelf) return;
        Pointer.LookAt(Pole.localPosition);
        sector = Pointer.localEulerAngles.y / 22.5f;
        // Each sector spans 22.5 degrees. A yaw of 100 gives 4.44, so arrow 4; a yaw of 355 rounds
        // to 16, which the modulo wraps to arrow 0.
        arrowIndex = Mathf.RoundToInt(sector) % 16;
        foreach (GameObject arrow in arrows)
        {
            arrow.SetActive(false);
        }
        arrows[arrowIndex].SetActive(true);

    }
}
