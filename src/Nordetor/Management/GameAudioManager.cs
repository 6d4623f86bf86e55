using Nordetor.Interfaces;
using UnityEngine;

namespace Nordetor.Management
{
    /// <summary>
    /// Plays sounds through pooled audio sources, scaled by the stored master and SFX volumes.
    /// </summary>
    public class GameAudioManager : GenericMonoBehaviourSingleton<GameAudioManager>
    {
        [Header("Pooled Objects")]
        [SerializeField] private GameObject _audioObject;

        /// <summary>
        /// Nothing plays when the SFX pool yields no object at the sound's priority.
        /// </summary>
        public void PlaySound(AudioParams audioParams, Vector3 pos)
        {
            var obj = GenericMonoBehaviourSingleton<GamePoolingManager>.Instance.SpawnObject<AudioPooledObject>(_audioObject, audioParams.PoolPriority, pos, Quaternion.identity, 60.0f, PoolTpe.SFX);

            if (obj != null)
            {
                obj.SetAudio(audioParams, null);
            }
        }

        public void SetSoundSource(AudioParams audioParams, AudioSource source)
        {
            source.clip = audioParams.AudioClip;
            source.pitch = audioParams.Pitch;
            source.volume = audioParams.Volume * GamePlayerPrefs.CurrentMasterVolume * GamePlayerPrefs.CurrentSFXVolume;
            source.Play();
        }
    }
}
