/*
 * Persisted user settings and progress. BestScore and PotionCount carry MySQL NotNull field
 * attributes, and the constructor fills in three potion price strings.
 */
using System.Collections.Generic;
using RalroRo.Tools.MySQL;

public class UserData : NotSyncableObject
{
    public bool AdFree;
    public bool Pro;
    public bool FacebookCancelled;

    public bool Sound = true;

    [MySQLField(NotNull = true)]
    public int BestScore;

    [MySQLField(NotNull = true)]
    public int PotionCount = 1;

    public bool Cloud;
    public bool Post;

    public Dictionary<string, string> Prices = new Dictionary<string, string>();

    public UserData()
    {
        AdFree = false;
        // Dictionary.Add throws on a duplicate key, so each price key is set once per instance.
        Prices.Add("potion1", "$1.99");
        Prices.Add("potion2", "$4.99");
        Prices.Add("potion3", "$9.99");
    }
}
