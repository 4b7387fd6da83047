using System;

namespace LitJson
{
    /// <summary>
    /// Keeps a field or property out of JSON in the directions its flags name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class JsonIgnoreAttribute : Attribute
    {
        public JsonIgnoreWhen Usage { get; private set; }

        public JsonIgnoreAttribute(JsonIgnoreWhen usage)
        {
            Usage = usage;
        }
    }
}
