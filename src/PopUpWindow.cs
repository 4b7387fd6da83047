/*
 * Shows modal popups with a title, a message and optional OK and Cancel buttons on one shared
 * panel loaded from a prefab. Windows are kept in a static list used as a stack: Show pushes a
 * window and fills the panel from it, and InputManager routes clicks to OnClick. A button press
 * pops the newest window, deactivates the panel, and then calls that window's callback with true
 * for OK or false for Cancel.
 */
using UnityEngine;
using RalroRo.Attributes;
using RalroRo;
using RalroRo.Extensions;
using System.Collections.Generic;

[RalroRoSingleton(LoadFromPrefab = true)]
public class PopUpWindow : RalroRoSingleton<PopUpWindow> 
{
	/// <summary>
	/// The last entry is the window the panel currently shows.
	/// </summary>
	private static List<Window> Windows = new List<Window>();
	public CyriTiaGUIPanel panel;

	public delegate void CallBackHandler(bool ok);

	public class Window
	{
		public string Title;
		public string Message;
		public bool okButton;
		public bool cancelButton;

		public CallBackHandler callback;

		public Window(string title, string message, bool ok, bool cancel, CallBackHandler handler = null)
		{
			Title = title;
			Message = message;
			okButton = ok;
			cancelButton = cancel;
			callback = handler;
		}

	}
	
	public static Window Show(Window window)
	{
		Windows.Add(window);
		
		ShowWindow (Windows.Last());

		RalroRoSingleton<PopUpWindow>.instance.gameObject.SetActive (true);

		return Windows.Last();
	}

	static void ShowWindow(Window window)
	{
		// Registers the panel as the topmost input receiver, so clicks go to OnClick while the
		// popup is up.
		InputManager.AddToTop (RalroRoSingleton<PopUpWindow>.Instance.panel,
		                       RalroRoSingleton<PopUpWindow>.Instance.OnClick);

		RalroRoSingleton<PopUpWindow>.Instance.panel["Background"]["Title"].SetText(window.Title);
		RalroRoSingleton<PopUpWindow>.Instance.panel["Background"]["Message"].SetText(window.Message);
		RalroRoSingleton<PopUpWindow>.Instance.panel["Background"]["Cancel"].SetVisible(window.cancelButton, false);
		RalroRoSingleton<PopUpWindow>.Instance.panel["Background"]["OK"].SetVisible(window.okButton, false);
	}

	/// <summary>
	/// Does nothing when no window is open.
	/// </summary>
	public static void Hide()
	{
		if (Windows.Count > 0) {
			Hide(Windows.Last());
		}
	}

	/// <summary>
	/// Removes the panel from input and deactivates it outright; older windows left in the list are
	/// not redrawn here.
	/// </summary>
	public static void Hide(Window window)
	{
		InputManager.Remove(RalroRoSingleton<PopUpWindow>.Instance.panel);
		Windows.Remove(window);
		RalroRoSingleton<PopUpWindow>.instance.gameObject.SetActive(false);
	}

	void OnButtonOK(string name)
	{
		Window window = Windows.Last();
		// Hidden before the callback runs, so a window shown from it stays shown.
		Hide(window);
		if (window.callback != null) 
		{
			window.callback (true);
		}
	}

	void OnButtonCancel(string name)
	{
		Debug.Log ("click");

		Window window = Windows.Last();
		Hide(window);
		if (window.callback != null) 
		{
			window.callback (false);
		}
	}

	void OnClick(CyriTiaGUIPanel p, Vector2 mousePos)
	{
		// Both buttons are tested on every click; a hidden button's own hit test finds nothing.
		panel["Background"]["OK"].HitTest(mousePos, OnButtonOK);
		panel["Background"]["Cancel"].HitTest(mousePos, OnButtonCancel);
	}
}
