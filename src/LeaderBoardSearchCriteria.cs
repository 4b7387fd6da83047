/*
 * Holds a filter string and result count for a leaderboard query; the two type constants are
 * excluded from MySQL mapping and JSON.
 */
using UnityEngine;

using LitJson;
using RalroRo.Tools.MySQL;

public class LeaderBoardSearchCriteria 
{
    [MySQLField(Ignore = true)]
    [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
    public const int TYPE_FACEBOOK  = 1;
    [MySQLField(Ignore = true)]
    [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
    public const int TYPE_USERID    = 2;

    public string FilterString;
    public int ResultCount;
}
