using System;

namespace RalroRo.Tools.MySQL
{
	/// <summary>
	/// How a field maps to a MySQL column on the server; only read by the server's table tools.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class MySQLFieldAttribute : Attribute
	{
		public bool Ignore { get; set; }
		public bool Skip { get; set; }
		public bool PrimaryKey { get; set; }
		public bool NotNull { get; set; }
		public bool AutoIncrement { get; set; }
		public bool Index { get; set; }
		public string Length { get; set; }
		public string DefaultValue { get; set; }
	}
}
