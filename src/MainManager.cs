/*
 * Holds a shared name-to-panel map and the pause flag that the panels clear when they close. It
 * also keeps the device screen from sleeping.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MainManager : Singleton<MainManager>
{
	public Dictionary<string, GameObject> panelList = new Dictionary<string, GameObject>();

	public bool pause ;
	
	private void Start()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}
}
