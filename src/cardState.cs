/*
 * Holds one card's state component, which starts as unopened.
 */
using UnityEngine;

public class cardState : MonoBehaviour
{
	public CardState state = CardState.unopen;
}
