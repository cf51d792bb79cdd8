/*
 * Keeps one instance in the static Instance, set in Awake, together with two AudioSources added
 * there: one for music, one for one-shot sounds. The static methods do nothing until an Instance
 * exists. Play looks up a clip by name in the serialized sounds, skipping null entries, and plays
 * it at SoundsVolume.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// Plays the sounds by name and the music, at the player's volumes.
/// </summary>
public class HH_AudioController : MonoBehaviour
{
	public static HH_AudioController Instance { get; private set; }

	public float MusicVolume = 1f;
	public float SoundsVolume = 1f;

	[SerializeField] private AudioClip[] sounds = new AudioClip[0];

	private AudioSource musicSource;
	private AudioSource soundsSource;

	private void Awake()
	{
		Instance = this;
		musicSource = gameObject.AddComponent<AudioSource>();
		soundsSource = gameObject.AddComponent<AudioSource>();
	}

	public static void Play(string name)
	{
		if (!Instance) return;

		var clip = Instance.sounds.FirstOrDefault(sound => sound && sound.name == name);
		if (clip)
			Instance.soundsSource.PlayOneShot(clip, Instance.SoundsVolume);
	}

	public static void PlayMusic(AudioClip clip, bool loop)
	{
		if (!Instance) return;

		Instance.musicSource.clip = clip;
		Instance.musicSource.loop = loop;
		// MusicVolume is copied to the source only here, when a track starts.
		Instance.musicSource.volume = Instance.MusicVolume;
		Instance.musicSource.Play();
	}

	public static void EnableMenuMusic()
	{
		PlayMusic(HH_UIController.Instance.MenuMusic, true);
	}
}
