using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Hands pointer down and pointer enter on its object to onClickDown and onEnter.
/// </summary>
public class LongPressOrClickEventtrigger : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler
{
    public UnityEvent onClickDown = new UnityEvent();
    public UnityEvent onEnter = new UnityEvent();

    public void OnPointerDown(PointerEventData eventData)
    {
        onClickDown.Invoke();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        onEnter.Invoke();
    }
}
