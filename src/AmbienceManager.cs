/*
 * Plays random clips on randomly chosen audio sources at random intervals between delay.x and
 * delay.y, with PlaySound rescheduling itself after each try.
 */
using UnityEngine;

public class AmbienceManager : MonoBehaviour {
    public AudioSource[] sources;
    public AudioClip[] clips;
    public Vector2 delay;

    private void Start() {
        Invoke("PlaySound", Random.Range(delay.x, delay.y));
    }

    public void PlaySound() {
        int r = Random.Range(0, sources.Length);

        if (!sources[r].isPlaying) {
            sources[r].PlayOneShot(clips[Random.Range(0, clips.Length)]);
        }

        Invoke("PlaySound", Random.Range(delay.x, delay.y));
    }
}
