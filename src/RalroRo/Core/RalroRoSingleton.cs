using System;
using RalroRo.Attributes;
using UnityEngine;

/// <summary>
/// One instance per type: the scene's, else one made from the prefab named after T (with
/// [RalroRoSingleton(LoadFromPrefab = true)]), else a new game object holding T.
/// </summary>
public class RalroRoSingleton<T> : RalroRoBehaviour where T : RalroRoBehaviour
{
	public static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<T>();
			}
			if (instance == null)
			{
				// Waking sets instance already; setting it here also covers an inactive copy.
				if (Settings != null && Settings.LoadFromPrefab)
				{
					instance = ((GameObject)Instantiate(Resources.Load(typeof(T).Name))).GetComponent<T>();
				}
				else
				{
					instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
			}
			return instance;
		}
	}

	private static RalroRoSingletonAttribute Settings
	{
		get { return (RalroRoSingletonAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(RalroRoSingletonAttribute)); }
	}

	/// <summary>
	/// Subclasses that override this must call base.RalroRoAwake().
	/// </summary>
	public override void RalroRoAwake()
	{
		if (instance != null && instance != this)
		{
			return;
		}
		instance = this as T;
		if (Settings != null && Settings.DontDestroyOnLoad)
		{
			DontDestroyOnLoad(gameObject);
		}
		OnInitComplete();
	}

	/// <summary>
	/// Runs once, when this object becomes the instance and wakes.
	/// </summary>
	public virtual void OnInitComplete()
	{
	}
}

namespace RalroRo.Attributes
{
	[AttributeUsage(AttributeTargets.Class)]
	public class RalroRoSingletonAttribute : Attribute
	{
		public bool LoadFromPrefab { get; set; }
		public bool DontDestroyOnLoad { get; set; }
	}
}
