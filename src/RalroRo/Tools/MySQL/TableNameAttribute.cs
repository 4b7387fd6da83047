using System;

namespace RalroRo.Tools.MySQL
{
	/// <summary>
	/// The MySQL table a class maps to, when not the class name.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class TableNameAttribute : Attribute
	{
		public string Name { get; private set; }

		public TableNameAttribute(string name)
		{
			Name = name;
		}
	}
}
