// Stand-in for the Unity engine (UnityEngine.dll): Time, Input, Debug, Application, Screen, SystemInfo,
// PlayerPrefs, Gizmos, stored-value components (Camera, Animation, Rigidbody2D, ...) and enums.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		/// <summary>
		/// Advances only by the step passed to each RunFrame, not by the machine's clock as in
		/// Unity.
		/// </summary>
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeScale { get; set; } = 1f;
	}

	public enum KeyCode
	{
		Escape = 27
	}

	public static class Input
	{
		internal static Vector3 hostMouse;
		internal static bool hostHeld;
		internal static readonly List<KeyCode> pendingKeys = new List<KeyCode>();
		static readonly List<KeyCode> keysDown = new List<KeyCode>();
		static bool held, wasHeld, down;
		static Vector3 mouse;

		internal static void BeginFrame()
		{
			mouse = hostMouse;
			held = hostHeld;
			down = held && !wasHeld;
			wasHeld = held;
			keysDown.AddRange(pendingKeys);
			pendingKeys.Clear();
		}

		internal static void EndFrame()
		{
			down = false;
			keysDown.Clear();
		}

		internal static void Clear()
		{
			hostMouse = mouse = Vector3.zero;
			hostHeld = held = wasHeld = down = false;
			pendingKeys.Clear();
			keysDown.Clear();
		}

		public static Vector3 mousePosition { get { return mouse; } }
		/// <summary>
		/// Any button other than 0 always reads as up, whereas Unity reports the other mouse
		/// buttons too.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Out.WriteLine(message); }
		public static void LogError(object message) { Console.Out.WriteLine("Error: " + message); }
		public static bool isDebugBuild { get { return EngineHost.DebugBuild; } }
	}

	public static class Application
	{
		public static string persistentDataPath { get { return EngineHost.PersistentDataPath; } }
		public static SystemLanguage systemLanguage { get { return EngineHost.Language; } }
		public static NetworkReachability internetReachability { get { return EngineHost.Reachability; } }
		/// <summary>
		/// Fixed at true, whereas in Unity it is false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// Only records the name for the host, whereas Unity loads the named scene and replaces the
		/// current one.
		/// </summary>
		public static void LoadLevel(string name) { EngineHost.LoadedLevel = name; }
		public static void OpenURL(string url) { EngineHost.OpenedURL = url; }
	}

	public static class Screen
	{
		public static int width { get { return EngineHost.screenWidth; } }
		public static int height { get { return EngineHost.screenHeight; } }
	}

	public static class SystemInfo
	{
		public static string deviceName { get { return Environment.MachineName; } }
		public static string deviceModel { get { return "Headless " + RuntimeInformation.OSArchitecture; } }
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }

		// Stable for this machine and user.
		public static string deviceUniqueIdentifier
		{
			get
			{
				byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
				return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
			}
		}
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Does nothing, whereas Unity writes the preferences to storage.
		/// </summary>
		public static void Save() { }
	}

	public static class Gizmos
	{
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}

	public enum CameraClearFlags
	{
		Depth
	}

	public class Camera : Component
	{
		public bool isOrthoGraphic;
		public float orthographicSize = 5f;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags;
	}

	// Keeps the clip asked for; nothing is animated.
	public class Animation : Component
	{
		public string clip;

		public bool Play(string animation)
		{
			clip = animation;
			return true;
		}

		public void CrossFadeQueued(string animation) { }

		public void Stop() { }
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity;
		public float torque;

		public void AddTorque(float torque) { this.torque += torque; }
	}

	public class Collider2D : Component
	{
	}

	public class HingeJoint2D : Component
	{
		public Vector2 anchor;
		public Vector2 connectedAnchor;
	}

	public class GUITexture : Component
	{
	}

	public enum TextureFormat
	{
		RGB24
	}

	// Headless: there is no screen to read, so a texture holds nothing to encode.
	public class Texture2D : Object
	{
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { }

		public void ReadPixels(Rect source, int destX, int destY) { }

		public void Apply() { }

		public byte[] EncodeToPNG()
		{
			return new byte[0];
		}
	}

	public enum SystemLanguage
	{
		English, German
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaLocalAreaNetwork
	}

	public enum TextAlignment
	{
		Left,
		Center,
		Right
	}

	public enum SpriteAlignment
	{
		BottomCenter
	}
}
