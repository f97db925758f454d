/*
 * Shows a short message on an overlay whose Image and child Text appear at once and then fade out
 * over one second after a one-second delay.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class DialogPanel : MonoSingleton<DialogPanel>
{
    public void showDialog(string str)
    {
        // A nonzero alpha means an earlier message has not fully faded, and the new message is
        // dropped.
        if (transform.GetComponent<Image>().color.a != 0)
        {
            return;
        }
        // Moves the overlay to the end of its siblings so it draws above the other panels.
        transform.SetAsLastSibling();
        transform.GetChild(0).GetComponent<Text>().text = str;

        transform.GetComponent<Image>().DOFade(1, 0).onComplete = delegate ()
        {
            transform.GetComponent<Image>().DOFade(0, 1).SetDelay(1);
        };
        transform.GetChild(0).GetComponent<Text>().DOFade(1, 0).onComplete = delegate ()
        {
            transform.GetChild(0).GetComponent<Text>().DOFade(0, 1).SetDelay(1);
        };
    }
}
