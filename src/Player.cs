/*
 * Controls the single player object: flight impulses, tilt, eye blinking, death and respawn.
 * RalroRoAwake stores the instance and the start position, then deactivates the object. Blinking
 * is scheduled by name every 3 s and runs the Blink coroutine, which slides Eye to ClosedEye and
 * back. Dead cancels that schedule, while Respawn and FlyForward start it again. Respawn moves the
 * player to the point Dead recorded and runs a one-second ghost-layer period.
 */
using System;
using System.Collections;
using RalroRo.Extensions;
using UnityEngine;
using Object = System.Object;

public class Player : RalroRoBehaviour
{
    public const string FlyAnim = "Take 001";
    public const string DownAnim = "down";
    public const string BlinkMethodName = "StartBlinking";

    public const float ForwardVelocity = 2f;
    public const float FlyVelocity = 8.8f;
    public const float BlinkSpeed = 45f;
    public const float BlinkInterval = 3f;
    public static Vector3 RespawnPoint;

    public bool IsAlive;
    public bool Blinking;

    public GameObject Eye;
    public GameObject ClosedEye;
    public GameObject OpenEye;

    public Animation AnimController;

    /// <summary>
    /// Set in RalroRoAwake; every static method here acts on it.
    /// </summary>
    public static Player instance;
    public static Vector3 StartPosition;

    public override void RalroRoAwake()
    {
        instance = this;
        IsAlive = true;
        StartPosition = cachedTransform.position;
        // The object starts inactive, so Start and Update run only once it is activated.
        gameObject.SetActive(false);
    }

    void Start()
    {
        InvokeRepeating(BlinkMethodName, BlinkInterval, BlinkInterval);
    }

    void Update()
    {
        if (IsAlive)
        {
            // Tilts 3 degrees about z per unit of vertical speed; rising at 8.8 gives about 26.4
            // degrees, falling gives a negative angle.
            cachedTransform.rotation = Quaternion.Euler(new Vector3(0f, 0f, rigidbody2D.velocity.y * 3f));
        }
    }

    public void StartBlinking()
    {
        // Start, FlyForward and Respawn can each schedule this, and the flag keeps two Blink
        // coroutines from running at once; Blink clears it when the eye is open again.
        if (!Blinking)
        {
            Blinking = true;
            StartCoroutine("Blink");
        }
    }

    IEnumerator Blink()
    {
        do
        {
            // Lerp factor is deltaTime * 45, so at 60 fps it covers 0.75 of the remaining gap each
            // frame; Lerp clamps the factor at 1 on slow frames.
            Eye.transform.position = Vector3.Lerp(Eye.transform.position, ClosedEye.transform.position, Time.deltaTime * BlinkSpeed);
            yield return null;
        } while (Eye.transform.position.y > ClosedEye.transform.position.y);

        do
        {
            Eye.transform.position = Vector3.Lerp(Eye.transform.position, OpenEye.transform.position, Time.deltaTime * BlinkSpeed);
            yield return null;
        } while (Eye.transform.position.y < OpenEye.transform.position.y);

        Blinking = false;
    }

    public static void Fly()
    {
        // Keeps the horizontal speed and sets the vertical speed to 8.8, then queues a crossfade
        // to the down animation after the fly clip.
        instance.rigidbody2D.velocity = instance.rigidbody2D.velocity.SetY(FlyVelocity);
        instance.AnimController.Play(FlyAnim);
        instance.AnimController.CrossFadeQueued(DownAnim);
        AudioManager.PlaySound("flap");
    }

    public static void FlyForward()
    {
        // Sets both components, which adds forward motion of 2 along x.
        instance.rigidbody2D.velocity =  new Vector2(ForwardVelocity,FlyVelocity);
        instance.AnimController.Play(FlyAnim);
        instance.AnimController.CrossFadeQueued(DownAnim);

        // Dead cancels this schedule, so it has to be started again here.
        instance.InvokeRepeating(BlinkMethodName, BlinkInterval, BlinkInterval);
    }

    public static void StopForward()
    {
        instance.rigidbody2D.velocity = instance.rigidbody2D.velocity.SetX(0);
    }

    public void Reset()
    {
        IsAlive = true;
        gameObject.transform.position = StartPosition;
        Eye.transform.position = OpenEye.transform.position;
    }

    public static void Dead()
    {
        instance.IsAlive = false;
        instance.CancelInvoke(BlinkMethodName);
        // Stopping by name works because Blink was started by its string name; clearing Blinking
        // lets StartBlinking run again after respawn.
        instance.StopCoroutine("Blink");
        instance.Blinking = false;
        instance.AnimController.Stop();
        instance.Eye.transform.position = instance.ClosedEye.transform.position;
        // Keeps the current x and z and fixes y at 0.86 for Respawn.
        RespawnPoint = instance.gameObject.transform.position.SetY(0.86f);
    }

    public static void Respawn()
    {
        // Also calls Fly, which plays the flap sound.
        instance.StartCoroutine(instance.GhostMode(1));
        instance.gameObject.transform.position = RespawnPoint;
        instance.Eye.transform.position = instance.OpenEye.transform.position;
        instance.InvokeRepeating(BlinkMethodName, BlinkInterval, BlinkInterval);
        Fly();
        instance.IsAlive = true;
    }

    public IEnumerator GhostMode(float time)
    {
        // The object stays on the "Ghost" layer while Time.deltaTime adds up to time, then goes
        // back to cachedLayer.
        instance.gameObject.layer = LayerHelper.NameToLayer("Ghost");
        var currenttime = 0f;

        while (currenttime < time)
        {
            currenttime += Time.deltaTime;
            yield return null;
        }
        instance.gameObject.layer = instance.cachedLayer;
    }
}
