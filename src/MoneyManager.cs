/*
 * Keeps the player's money as a short balance shown on a TextMeshPro label, which other code
 * reaches through the static singleton set in Awake. Push adds and Pull subtracts, and each
 * flashes the label green or red. A real-time coroutine then resets the color after Time seconds.
 */
using TMPro;
using UnityEngine;

public class MoneyManager : MonoBehaviour
{
    [SerializeField] private short Balance;
    [SerializeField] private TextMeshProUGUI text;
    [SerializeField] private Color DefaultColor, GreenColor, RedColor;
    [SerializeField] private float Time;

    private Coroutine colorBack;

    public static MoneyManager singleton {get; private set;}

    private void Awake()
    {
        singleton = this;
    }

    private void Start()
    {
        UpdateSign(DefaultColor);
    }

    public void Push(short a, bool autoUpdate = true)
    {
        Balance += a;

        if(autoUpdate)
            UpdateSign(GreenColor);
    }

    public bool Pull(short a, bool autoUpdate = true)
    {
        // Refuses any withdrawal that would take the balance below zero: with Balance 5 and a 7,
        // it returns false and nothing changes.
        if((Balance - a) < 0) return false;
        
         Balance -= a;

        if(autoUpdate)
          UpdateSign(RedColor);

        return true;
    }

    private void UpdateSign(Color color)
    {
        text.text = Balance.ToString();

        text.color = color;

        if(!DefaultColor.Equals(color))
        {
            // Stopping the previous fade-back keeps an older timer from resetting the color early
            // during a newer flash.
            if(colorBack != null)
                StopCoroutine(colorBack);
            colorBack = StartCoroutine(SetColorBack());
        }
    }
    System.Collections.IEnumerator SetColorBack()
    {
        yield return new WaitForSecondsRealtime(Time);
        text.color = DefaultColor;
    }
}
