using UnityEngine;

/// <summary>
/// One of MapActivator's ground pieces: a row of obstacles, each given a new height on Restart.
/// </summary>
public class Ground : MonoBehaviour
{
    public const float MinHeight = 0.5f;
    public const float MaxHeight = 2.5f;

    public Obstacle[] Obstacles;

    public void Restart()
    {
        for (int i = 0; i < Obstacles.Length; i++)
        {
            Obstacles[i].Restart(Random.Range(MinHeight, MaxHeight));
        }
    }

    /// <summary>
    /// Re-arms the obstacles at their current heights, as after a continue.
    /// </summary>
    public void Reactivate()
    {
        for (int i = 0; i < Obstacles.Length; i++)
        {
            Obstacles[i].Reactivate();
        }
    }
}
