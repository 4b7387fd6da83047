/*
 * Keeps three ground segments, each Width (10) apart, and recycles them ahead of the player. Awake
 * loads the "Ground" resource and places three copies at x = 10, 20 and 30, leaving GroundCounter
 * at 4, the next free slot. Starting 0.5 s after Start, InstantiateGround runs every 0.2 s and
 * moves the segment at GroundIndexCounter to that slot. Restart rebuilds the starting layout, and
 * Reactivate only reactivates each segment.
 */
using System.Collections.Generic;
using RalroRo.Extensions;
using UnityEngine;

public class ScriptObject
{
    public GameObject gameObject;
    public Ground ground;
}

public class MapActivator : MonoBehaviour
{
    public const int Width = 10;

    /// <summary>
    /// Set in Awake; the static Reactivate and Restart reach the list only through it.
    /// </summary>
    public static MapActivator Instance;

    public int GroundCounter;
    /// <summary>
    /// Index of the segment to recycle next; it wraps after 2, which matches the three segments
    /// Awake adds.
    /// </summary>
    public int GroundIndexCounter;

    private readonly List<ScriptObject> Grounds = new List<ScriptObject>();

    void Awake()
    {
        Instance = this;
        GroundCounter = 1;

        var groundgroup = (GameObject)Resources.Load("Ground");
        AddGround(groundgroup);
        AddGround(groundgroup);
        AddGround(groundgroup);
    }

    private void AddGround(GameObject groundObject, bool add = true)
    {
        var go = (GameObject)Instantiate(groundObject, groundObject.transform.position.SetX(GroundCounter * Width), Quaternion.identity);
        var ground = go.GetComponent<Ground>();
        ground.Restart();
        if (add) Grounds.Add(new ScriptObject { gameObject = go, ground = ground });
        GroundCounter++;
    }

    void Start()
    {
        InvokeRepeating("InstantiateGround", 0.5f, 0.2f);
    }

    private void InstantiateGround()
    {
        // Example with GroundCounter 4 and player x 25.5: 25.5 % 10 = 5.5 > 5 and floor(2.55) = 2
        // > 1, so Grounds[0] moves to x = 40. At x 35.5 the index 3 > 2 moves Grounds[1] to x =
        // 50.
        if (Player.instance.cachedTransform.position.x % Width > 5)
        {
            if (Mathf.FloorToInt(Player.instance.cachedTransform.position.x / Width) > GroundCounter - 3)
            {
                Grounds[GroundIndexCounter].gameObject.transform.position = Grounds[GroundIndexCounter].gameObject.transform.position.SetX(GroundCounter * Width);
                Grounds[GroundIndexCounter].ground.Restart();
                GroundCounter++;

                if (GroundIndexCounter == 2)
                    GroundIndexCounter = 0;
                else GroundIndexCounter++;
            }
        }
    }

    public static void Reactivate()
    {
        for (int i = 0; i < Instance.Grounds.Count; i++)
        {
            Instance.Grounds[i].ground.Reactivate();
        }
    }

    public static void Restart()
    {
        Instance.GroundCounter = 1;
        Instance.GroundIndexCounter = 0;
        for (int i = 0; i < Instance.Grounds.Count; i++)
        {
            // Same slots as Awake (10, 20, 30), and GroundCounter ends at 4 again.
            Instance.Grounds[i].gameObject.transform.position = Instance.Grounds[i].gameObject.transform.position.SetX((i + 1) * Width);
            Instance.Grounds[i].ground.Restart();
            Instance.GroundCounter++;
        }
    }
}
