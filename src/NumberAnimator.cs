/*
 * Counts a Text label from one integer to another in 0.02 s ticks over the given time, showing
 * each value in currency format. It can also play a repeating gold sound that stops when the count
 * finishes.
 */
using UnityEngine;
using UnityEngine.UI;

public class NumberAnimator : MonoBehaviour
{
    private const float interval = 0.02f;

    private Text text;
    private float currentValue;
    private float valueUpdate;
    private int finalValue;

    public void StartAnimate(int currentValue, int finalValue, float time = 1, bool playAudio = false)
    {
        text = GetComponent<Text>();

        this.currentValue = currentValue;
        this.finalValue = finalValue;
        // For example, 0 to 100 over 1 s gives 50 ticks of +2.
        valueUpdate = (finalValue - currentValue) / (time / interval);

        // Cancelling first keeps a restart from running two counters on the same label.
        CancelInvoke("UpdateText");
        InvokeRepeating("UpdateText", 0.0f, interval);

        if (playAudio == true)
        {
            InvokeRepeating("PlaySfx", 0.0f, 0.03f);
        }
    }

    private void UpdateText()
    {
        currentValue += valueUpdate;

        // The two checks cover counting down and counting up. Equal start and end values stop on
        // the first tick.
        if ((valueUpdate <= 0.0f && currentValue <= finalValue) || (valueUpdate > 0.0f && currentValue >= finalValue))
        {
            currentValue = finalValue;
            CancelInvoke("UpdateText");
            CancelInvoke("PlaySfx");
        }

        // The cast drops the fractional part of intermediate values.
        text.text = GlobalServices.ToCurrencyFormat((int)currentValue);
    }

    private void PlaySfx()
    {
        Audio.PlaySfx("sfx gold", false);
    }
}
