/*
 * Maps one LeaderBoard table row: a required primary-key ID and a required score.
 */
using UnityEngine;

using RalroRo.Extensions;
using RalroRo.Tools.MySQL;

[TableName("LeaderBoard")]
public class LeaderBoardTableEntry
{
    [MySQLField(PrimaryKey = true, NotNull = true)]
    public int ID;

    [MySQLField(NotNull = true)]
    public int Score;
}
