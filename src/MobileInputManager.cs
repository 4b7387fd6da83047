/*
 * Routes back-button handling through an IMobileInputFactory. The static factory is the Android
 * client, which runs the action on the frame Escape goes down; the iOS client ignores the action.
 */
using System;
using UnityEngine;

public class AndroidMobileInputClient : IMobileInputFactory
{

	public void OnBackButtonPressed (Action action)
	{
		if (Input.GetKeyDown (KeyCode.Escape)) 
		{
			action();
		}
	}
}

public class IOSMobileInputClient : IMobileInputFactory
{

	public void OnBackButtonPressed (Action action)
	{
	}
}

public class MobileInputManager
{
	static readonly IMobileInputFactory factory = new AndroidMobileInputClient ();

	public static void OnBackPressed (Action action)
	{
		factory.OnBackButtonPressed (action);
	}

}
