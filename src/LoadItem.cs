/*
 * Sizes and places one grid piece relative to the local position it had at Awake, according to a
 * direction type.
 */
using UnityEngine;

public class LoadItem : MonoBehaviour
{
	public int row;
	public int col;

	public Vector3 rect;

	private void Awake()
	{
		rect = transform.GetComponent<RectTransform>().localPosition;
	}
	public void Init()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Type 0 or any unknown type gives 14x14 at the stored position. Types 1 and 2 are 14x24
	/// shifted 5 up or down. Types 3 and 4 are 24x14 shifted 5 left or right: type 3 puts it at
	/// rect + (-5,0,0). Hiding moves it to the local origin, not back to rect.
	/// </summary>
	public void SetBg(bool isShow, int type = 0)
	{
		gameObject.SetActive(isShow);

		if (isShow)
		{
			Vector3 vec = Vector3.zero;
			Vector2 size = new Vector2(14,14);

            switch (type)
            {
				case 1:
					size = new Vector2(14, 24);
					vec = new Vector3(0,5,0);
					break;
				case 2:
                    size = new Vector2(14, 24);
                    vec = new Vector3(0, -5, 0);
                    break;
				case 3:
                    size = new Vector2(24, 14);
                    vec = new Vector3(-5, 0, 0);
                    break;
				case 4:
                    size = new Vector2(24, 14);
                    vec = new Vector3(5, 0, 0);
                    break;
			}


			gameObject.transform.GetComponent<RectTransform>().localPosition = rect + vec;
			gameObject.transform.GetComponent<RectTransform>().sizeDelta = size;
		}
		else
		{
			gameObject.transform.GetComponent<RectTransform>().localPosition = Vector3.zero;
			gameObject.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(14,14);
		}
	}
}
