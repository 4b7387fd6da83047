/*
 * Stores reflection metadata for one member and the flags deciding when it is ignored.
 */
using System;
using System.Reflection;
using LitJson;

namespace LitJson {
	internal struct PropertyMetadata {
		public MemberInfo Info;
		public bool       IsField;
		public Type       Type;
		public Boolean IsLiteral;

        public JsonIgnoreWhen Ignore;
	}

    /// <summary>
    /// Values combine, so Serializing | Deserializing equals 3.
    /// </summary>
    [Flags]
    public enum JsonIgnoreWhen
    {
        Serializing = 0x01,
        Deserializing = 0x02,
        Never = 0x00,
    }

}
