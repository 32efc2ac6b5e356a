/*
 * Plays the game's sounds as one-shots on the AudioSource in audioSource, one method per clip, for
 * scripts that reach it through the static Instance. Both the source and the clip must be assigned
 * before a call, since nothing here checks them.
 */
using UnityEngine;

/// <summary>
/// Plays each of the game's sounds once through one AudioSource. Scripts reach it through
/// Instance, which Awake sets.
/// </summary>
public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance { get; private set; }

    [Header("Source")]
    public AudioSource audioSource;

    [Header("Player sounds")]
    public AudioClip jumpClip;
    public AudioClip attackClip;
    public AudioClip coinClip;
    public AudioClip deathClip;
    public AudioClip gameOverClip;

    [Header("Skeleton sounds")]
    public AudioClip skeletonAttackClip;
    public AudioClip skeletonDeathClip;

    void Awake()
    {
        // Each Awake overwrites Instance, so after a reload it points at the newest manager.
        Instance = this;
    }

    public void PlayPlayerJump()
    {
        audioSource.PlayOneShot(jumpClip);
    }

    public void PlayPlayerAttack()
    {
        audioSource.PlayOneShot(attackClip);
    }

    public void PlayCoin()
    {
        audioSource.PlayOneShot(coinClip);
    }

    public void PlayPlayerDeath()
    {
        audioSource.PlayOneShot(deathClip);
    }

    public void PlayGameOver()
    {
        audioSource.PlayOneShot(gameOverClip);
    }

    public void PlaySkeletonAttack()
    {
        audioSource.PlayOneShot(skeletonAttackClip);
    }

    public void PlaySkeletonDeath()
    {
        audioSource.PlayOneShot(skeletonDeathClip);
    }
}
