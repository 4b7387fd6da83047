/*
 * Type codes for Session records; the JSON and database attributes mark them to be skipped.
 */
using LitJson;
using RalroRo.Tools.MySQL;

public class SessionTypes {
    [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing), MySQLField(Ignore=true)]
    public const int TYPE_START = 0;
    
    [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing), MySQLField(Ignore=true)]
    public const int TYPE_END = 1;
}
