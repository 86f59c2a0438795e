/*
 * When the static PlayTrack changes, plays only the track at that index and stops the rest; an
 * index out of range stops all tracks.
 */
using UnityEngine;

public class Music : MonoBehaviour
{
	public static int PlayTrack = 0;
	public AudioSource[] Tracks;
	int CurrentTrack = -1;

	void Update()
	{
		if (PlayTrack != CurrentTrack)
		{
			CurrentTrack = PlayTrack;
			for (int i = 0; i < Tracks.Length; i++)
			{
				if (i == CurrentTrack)
				{
					Tracks[i].Play();
				}
				else
				{
					Tracks[i].Stop();
				}
			}
		}
	}
}
