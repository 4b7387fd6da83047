/*
 * Unity obstacle that awards one score point when a 2D trigger enters it, then stays inactive
 * until Restart or Reactivate re-arms it and its terrains. Restart also repositions it vertically,
 * while Reactivate leaves it in place.
 */
using UnityEngine;
using RalroRo.Extensions;

public class Obstacle : MonoBehaviour {
    public Terrain[]                    Terrains;
    public bool                         Active = true;
    public void                         Restart( float offset ) {
                                            Active = true;
                                            transform.position = transform.position.SetY( offset );
                                            for (int i = 0; i < Terrains.Length; i++) {
                                                // Only the terrain at index 1 gets true as its
                                                // second argument, and none does if there are fewer
                                                // than two terrains.
                                                Terrains[i].Restart( offset, i == 1 );
                                            }
                                        }
    /// <summary>
    /// Re-arms scoring and every terrain without moving the obstacle.
    /// </summary>
    public void                         Reactivate() {
                                            Active = true;
                                            for (int i = 0; i < Terrains.Length; i++) {
                                                Terrains[i].Reactivate();
                                            }
                                        }
                                        
    void                                OnTriggerEnter2D() {
                                            // The flag limits scoring to one point per activation,
                                            // even when several trigger entries arrive before the
                                            // next re-arm.
                                            if (Active) {
                                                GameControl.UpdateScore();
                                                Active = false;
                                            }
                                        }

}
