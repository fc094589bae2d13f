/*
 * Static front for sound playback: one IAudioManager is registered through SetAudioManager, and
 * every PlaySoundAtPos overload forwards to it and passes back its AudioSource. Until a manager is
 * registered, each call logs an error and returns null, so callers must handle a null source.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Valbezo
{
	public class AudioManagerHelper
	{
		//
		// audio manager helper wrappers
		//


		static IAudioManager                     _audioManager = null;

		public static void SetAudioManager(IAudioManager audioManager)
		{
			// A later call replaces the earlier manager, and passing null puts the helper back in
			// the unregistered state.
			_audioManager = audioManager;
		}

		public static AudioSource PlaySoundAtPos(List<AudioClip> clipList, Vector3 position)
		{
			if (_audioManager != null)
			{
				return _audioManager.PlaySoundAtPos(clipList, position);
			}
			else
			{
				Debug.LogError("[AudioManager] PlaySoundAtPos. No audio manager has registered itself! Sound will not be played.");
			}
			// Null comes from this path only; with a manager registered, its own return value is
			// passed back unchanged.
			return null;
		}
        
        public static AudioSource PlaySoundAtPos(List<AudioClip> clipList, Vector3 position, bool loop)
        {
            if (_audioManager != null)
            {
                return _audioManager.PlaySoundAtPos(clipList, position, loop);
            }
            else
            {
                Debug.LogError("[AudioManager] PlaySoundAtPos. No audio manager has registered itself! Sound will not be played.");
            }
            return null;
        }

        public static AudioSource PlaySoundAtPos(AudioClip clip, Vector3 position, bool loop)
        {
            if (_audioManager != null)
            {
                return _audioManager.PlaySoundAtPos(clip, position, loop);
            }
            else
            {
                Debug.LogError("[AudioManager] PlaySoundAtPos. No audio manager has registered itself! Sound will not be played.");
            }
            return null;
        }
	}
}
