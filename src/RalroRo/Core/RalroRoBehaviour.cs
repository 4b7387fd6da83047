using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base behaviour with cached transform, game object and components. The cached members are taken
/// on first use, so they work before this object's Awake has run.
/// </summary>
public class RalroRoBehaviour : MonoBehaviour
{
	private Transform _cachedTransform;
	private GameObject _cachedGameObject;
	private readonly Dictionary<Type, Component> cachedComponents = new Dictionary<Type, Component>();

	public Transform cachedTransform
	{
		get { return _cachedTransform ?? (_cachedTransform = transform); }
		set { _cachedTransform = value; }
	}

	public GameObject cachedGameObject
	{
		get { return _cachedGameObject ?? (_cachedGameObject = gameObject); }
		set { _cachedGameObject = value; }
	}

	/// <summary>
	/// The layer the object had at Awake.
	/// </summary>
	public int cachedLayer { get; private set; }

	/// <summary>
	/// Protected rather than private so the engine finds it on every subclass.
	/// </summary>
	protected void Awake()
	{
		AssignCachedComponents();
		RalroRoAwake();
	}

	public virtual void RalroRoAwake()
	{
	}

	public void AssignCachedComponents()
	{
		cachedTransform = transform;
		cachedGameObject = gameObject;
		cachedLayer = gameObject.layer;
	}

	/// <summary>
	/// Looked up once per type; a missing component is looked up again next time.
	/// </summary>
	public T GetCachedComponent<T>() where T : Component
	{
		Component c;
		if (!cachedComponents.TryGetValue(typeof(T), out c) || c == null)
		{
			cachedComponents[typeof(T)] = c = GetComponent<T>();
		}
		return (T)c;
	}
}
