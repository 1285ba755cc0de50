/*
 * Plays the player's sound effects from audio sources set in the editor; other code reaches it
 * through Singleton, which Awake sets.
 */
using UnityEngine;

public class SoundSystem : MonoBehaviour
{
	public static SoundSystem Singleton;

	public AudioSource AudioSource_Breath;
	public AudioSource AudioSource_Collect;
	public AudioSource AudioSource_Hurt;
	public AudioSource AudioSource_Footsteps;
	public AudioSource AudioSource_Landing;

	void Awake ()
	{
		Singleton = this;
	}

	/// <summary>
	/// AudioSource.Play restarts a clip still playing, so quick pickups cut the previous sound off.
	/// </summary>
	public void CollectPointSound ()
	{
		AudioSource_Collect.Play ();
	}

	public void OnHurtFromShark ()
	{
		AudioSource_Hurt.Play ();
	}

	// Steps are not restarted while the last one still plays
	public void OnPlayerWalking (GroundType ground, float speed)
	{
		if (!AudioSource_Footsteps.isPlaying)
			AudioSource_Footsteps.Play ();
	}

	public void OnPlayerLanded (GroundType ground)
	{
		AudioSource_Landing.Play ();
	}
}
