/*
 * Shows a yes/no prompt and raises onClickYes or onClickNo, followed by a click sound.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MessageBox : MonoBehaviour
{
    public event Action onClickYes;
    public event Action onClickNo;

    /// <summary>
    /// Each Show call adds its listeners again, and only disabling the box clears them.
    /// </summary>
    private void OnDisable()
    {
        transform.FindChild("Button Yes").GetComponent<Button>().onClick.RemoveAllListeners();
        transform.FindChild("Button No").GetComponent<Button>().onClick.RemoveAllListeners();
    }

    public void Show(string message)
    {
        transform.Find("Content/Text Message").GetComponent<Text>().text = message;

        // Any listeners added to these buttons elsewhere are also removed in OnDisable.
        transform.FindChild("Button Yes").GetComponent<Button>().onClick.AddListener(OnClickYes);
        transform.FindChild("Button No").GetComponent<Button>().onClick.AddListener(OnClickNo);
    }

    private void OnClickYes()
    {
        if (onClickYes != null)
        {
            onClickYes();
        }

        Audio.PlaySfx("sfx click", false);
    }

    private void OnClickNo()
    {
        if (onClickNo != null)
        {
            onClickNo();
        }

        Audio.PlaySfx("sfx click", false);
    }
}
