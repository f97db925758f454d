/*
 * Groups static methods that callers use without creating a NativeHelper instance.
 */
using UnityEngine;
using LitJson;
using DG.Tweening;

public class NativeHelper{
	public static void openWeiXinLogin(){
	}

	public static void showVideo(string show_type, string video_type){
	}
}
