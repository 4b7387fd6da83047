/*
 * Forwards in-app purchase and restore requests to the Android side by method name. It keeps one
 * persistent IAPHelper component, reusing one already in the scene or creating it on demand.
 */
using UnityEngine;

public class IAPHelper : MonoBehaviour
{
	
	//##################BUY##################
	
	public delegate void OnResult(string id);
	public delegate void OnDetailsResult(string id, string price);
	
	public const string IAPBuyMethodName = "IAPBuy";
	
	public const string IAPRestoreMethodName = "IAPRestore";
	
	public static IAPHelper instance;
	
	public static IAPHelper.OnResult CallbackHandler;
	public static IAPHelper.OnDetailsResult SpoofCallbackHandler;
	public static IAPHelper.OnResult RestoreCallbackHandler;
	
	/// <summary>
	/// Reuses an existing IAPHelper in the scene before creating a new GameObject, then renames
	/// that object to IAPHelper in either case.
	/// </summary>
	public static void GetInstance ()
	{
		if (instance == null) {
			if (FindObjectOfType<IAPHelper>()) {
				instance = FindObjectOfType<IAPHelper>().GetComponent<IAPHelper>();
			} else {
				GameObject o = new GameObject("IAPHelper");
				o.AddComponent<IAPHelper>();
				instance = o.GetComponent<IAPHelper>();
			}
			instance.name = "IAPHelper";
		}
	}
	
	void Awake ()
	{
		DontDestroyOnLoad (gameObject);
	}
	
	///*-----------in-app purchours fun----------*///
	
	public static void IAPBuy (string iApID)
	{
		RalroRo.Helpers.AndroidHelper.Instance.JavaCall (IAPBuyMethodName, iApID);
	}
	
	public static void IAPRestore()
	{
		RalroRo.Helpers.AndroidHelper.Instance.JavaCall (IAPRestoreMethodName);
	}
}
