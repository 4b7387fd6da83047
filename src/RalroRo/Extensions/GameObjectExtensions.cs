using System;
using UnityEngine;

namespace RalroRo.Extensions
{
	public static class GameObjectExtensions
	{
		/// <summary>
		/// The number of ancestors: 0 for a root object.
		/// </summary>
		public static int Depth(this GameObject go)
		{
			int depth = 0;
			for (Transform t = go.transform.parent; t != null; t = t.parent)
			{
				depth++;
			}
			return depth;
		}

		/// <summary>
		/// The nearest ancestor (from the parent up) holding a component of the type; null if none.
		/// </summary>
		public static GameObject FindParentOfType(this GameObject go, Type type)
		{
			for (Transform t = go.transform.parent; t != null; t = t.parent)
			{
				if (t.GetComponent(type) != null)
				{
					return t.gameObject;
				}
			}
			return null;
		}
	}
}
