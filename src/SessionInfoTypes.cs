/*
 * Type codes for SessionInfo entries, marked so that JSON and the database mapping skip them.
 */
using LitJson;
using RalroRo.Tools.MySQL;

public class SessionInfoTypes {
    [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing), MySQLField(Ignore=true)]
    public const int TYPE_LOG = 0;
    
    [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing), MySQLField(Ignore=true)]
    public const int TYPE_ERROR = 1;
}
