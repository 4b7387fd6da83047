/*
 * Posts a message to a natively linked TwitterPostToFeed function, passing the message as an
 * unmanaged ANSI string pointer.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class TwitterHelper : MonoBehaviour {

	[DllImport("__Internal", EntryPoint="TwitterPostToFeed")]
	public static extern void TwitterPostToFeed(System.IntPtr message);

	public static void TwitterPostFeedMessage (string message) {

		TwitterPostToFeed(Marshal.StringToHGlobalAnsi(message));
	}
}
