using UnityEngine;

/// <summary>
/// Plays the clips in Resources/Sounds by name while the player has sound on.
/// </summary>
public static class AudioManager
{
    public static void PlaySound(string name)
    {
        if (StorageManager.Data<UserData>().Sound)
        {
            AudioSource.PlayClipAtPoint(Resources.Load<AudioClip>("Sounds/" + name), Vector3.zero);
        }
    }
}
