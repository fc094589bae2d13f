/*
 * Plays one clip or a clip list at a world position, optionally looping, and returns the
 * AudioSource used.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Valbezo
{
	public interface IAudioManager
	{	
		AudioSource PlaySoundAtPos(List<AudioClip> clipList, Vector3 position);
		AudioSource PlaySoundAtPos(List<AudioClip> clipList, Vector3 position, bool loop);
		AudioSource PlaySoundAtPos(AudioClip clip, Vector3 position, bool loop);
	}
}
