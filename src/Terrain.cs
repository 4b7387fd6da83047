/*
 * A hinged trigger piece. The first trigger entry while Active closes the player's eye, stops
 * blinking, calls GameControl.DeadByFall, spins the body and spawns a "Feathers" effect that is
 * destroyed after 5 s. Restart rearms it, moves the hinge anchors by position when asked, and
 * zeroes the motion of both itself and Root.
 */
using System;
using UnityEngine;
using RalroRo.Extensions;
using Random = UnityEngine.Random;

public class Terrain : MonoBehaviour
{
    public const float InitPosition = 7;
    public const float GravityThreshold = 2.3f;

    public Rigidbody2D Root;
    public bool Active = true;
    public float TorqueDirection = 1f;

    private HingeJoint2D hingeJoint2D;
    private Quaternion rotation;
    private bool AdjustGravity;
    private float Position;

    void Awake()
    {
        rotation = transform.rotation;
        hingeJoint2D = GetComponent<HingeJoint2D>();
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        if (Active)
        {
            Active = false;
            Player.instance.CancelInvoke(Player.BlinkMethodName);
            Player.instance.Eye.transform.position = Player.instance.ClosedEye.transform.position;
            GameControl.DeadByFall();
            // Without AdjustGravity the torque is 100 * TorqueDirection. With it, Position 1 gives
            // -(1 + ln 2.8), about -2.03, so roughly -203 * TorqueDirection.
            gameObject.rigidbody2D.AddTorque((100f * TorqueDirection) * (AdjustGravity ? (1f + Mathf.Log(Mathf.Abs(Position - 2.8f - 1))) * -1f : 1f));
            Destroy(Instantiate(Resources.Load("Feathers"), collider.gameObject.transform.position, Quaternion.identity), 5f);
        }
    }

    void Update()
    {

    }

    public void Restart(float position, bool adjustgravity)
    {
        Active = true;
        AdjustGravity = adjustgravity;
        Position = position;
        if (adjustgravity)
        {
            // Example: position 1.3 gives 7 - 2 + 0.2 = 5.2, and the same value becomes
            // connectedAnchor.y.
            hingeJoint2D.anchor = hingeJoint2D.anchor.SetX(InitPosition - (position / 0.65f) + 0.2f);
            hingeJoint2D.connectedAnchor = hingeJoint2D.connectedAnchor.SetY(InitPosition - (position / 0.65f) + 0.2f);
        }

        gameObject.rigidbody2D.velocity = Vector2.zero;
        gameObject.rigidbody2D.angularVelocity = 0f;
        gameObject.transform.rotation = rotation;
        Root.velocity = Vector2.zero;
        Root.angularVelocity = 0f;
    }

    public void Reactivate()
    {
        Active = true;
    }
}
