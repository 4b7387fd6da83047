using System.Collections.Generic;

namespace RalroRo.Extensions
{
	/// <summary>
	/// Taking List rather than IEnumerable, these win over System.Linq's Last where both are
	/// imported.
	/// </summary>
	public static class ListExtensions
	{
		/// <summary>
		/// Throws on an empty list.
		/// </summary>
		public static T Last<T>(this List<T> list)
		{
			return list[list.Count - 1];
		}

		/// <summary>
		/// Throws on an empty list.
		/// </summary>
		public static void RemoveLast<T>(this List<T> list)
		{
			list.RemoveAt(list.Count - 1);
		}
	}
}
