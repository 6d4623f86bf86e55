/*
 * Static cache of user settings persisted through Unity PlayerPrefs: anti-aliasing mode, master,
 * SFX and voice volumes, the chat toggle and the microphone device. Each setting has a read-only
 * property, a setter that updates the property and writes PlayerPrefs under its key, and a private
 * initializer that loads the stored value or a default. InitializeAllValues must run before the
 * properties are read; until then they hold type defaults, such as 0 volumes, false and a null
 * device. Voice settings reach their consumers only when ApplyVoiceChatSettings fires its action.
 */
using Nordetor;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace Nordetor.Management
{
    public static class GamePlayerPrefs
    {
        #region GFX Settings
        private const string ANTIAILIASINGMODEKEY = "AntialiasingMode";
        public static AntialiasingMode CurrentAntialiasingMode { get; private set; }
        public static void SetCurrentAntialiasingMode(AntialiasingMode mode)
        {
            CurrentAntialiasingMode = mode;
            // Stored as the enum's int, so enum numeric values must stay stable for saved settings
            // to read back.
            PlayerPrefs.SetInt(ANTIAILIASINGMODEKEY, (int)CurrentAntialiasingMode);
        }
        private static void InitializeCurrentAntialiasingMode()
        {
            // With nothing stored yet, the mode falls back to SubpixelMorphologicalAntiAliasing.
            CurrentAntialiasingMode = PlayerPrefs.HasKey(ANTIAILIASINGMODEKEY) ? (AntialiasingMode)PlayerPrefs.GetInt(ANTIAILIASINGMODEKEY) : AntialiasingMode.SubpixelMorphologicalAntiAliasing;
        }
        #endregion GFX Settings

        #region Sound Settings
        private const string MASTERVOLUMEKEY = "MasterVolume";
        public static float CurrentMasterVolume { get; private set; }
        public static void SetCurrentMasterVolume(float vol)
        {
            CurrentMasterVolume = vol;
            PlayerPrefs.SetFloat(MASTERVOLUMEKEY, CurrentMasterVolume);
        }
        private static void InitializeCurrentMasterVolume()
        {
            // With no stored value the volume starts at 1. Setters store any value without
            // clamping.
            CurrentMasterVolume = PlayerPrefs.HasKey(MASTERVOLUMEKEY) ? PlayerPrefs.GetFloat(MASTERVOLUMEKEY) : 1.0f;
        }
        private const string SFXVOLUMEKEY = "SFXVolume";
        public static float CurrentSFXVolume { get; private set; }
        public static void SetCurrentSFXVolume(float vol)
        {
            CurrentSFXVolume = vol;
            PlayerPrefs.SetFloat(SFXVOLUMEKEY, CurrentSFXVolume);
        }
        private static void InitializeCurrentSFXVolume()
        {
            CurrentSFXVolume = PlayerPrefs.HasKey(SFXVOLUMEKEY) ? PlayerPrefs.GetFloat(SFXVOLUMEKEY) : 1.0f;
        }

        #endregion Sound Settings

        #region Chat Settings
        private const string CHATTOGGLEKEY = "ChatToggle";
        private const string VOICEVOLUMEKEY = "VoiceVolume";
        /// <summary>
        /// Setters do not invoke this; callers change the voice values, then call
        /// ApplyVoiceChatSettings so subscribers apply them.
        /// </summary>
        public static System.Action ApplyVoiceChatSettingsAction;
        public static float CurrentVoiceVolume { get; private set; }
        public static void SetCurrentVoiceVolume(float vol)
        {
            CurrentVoiceVolume = vol;
            PlayerPrefs.SetFloat(VOICEVOLUMEKEY, CurrentVoiceVolume);
        }
        private static void InitializeCurrentVoiceVolume()
        {
            CurrentVoiceVolume = PlayerPrefs.HasKey(VOICEVOLUMEKEY) ? PlayerPrefs.GetFloat(VOICEVOLUMEKEY) : 1.0f;
        }
        public static void ApplyVoiceChatSettings()
        {
            ApplyVoiceChatSettingsAction?.Invoke();
        }

        public static bool CurrentChatToggle { get; private set; }
        public static void SetCurrentChatToggle(bool toggle)
        {
            CurrentChatToggle = toggle;
            // Stored as 1 or 0; on load only an exact 1 reads as true, and a missing key gives
            // false.
            PlayerPrefs.SetInt(CHATTOGGLEKEY, CurrentChatToggle ? 1 : 0);
        }
        private static void InitializeCurrentChatToggle()
        {
            CurrentChatToggle = PlayerPrefs.HasKey(CHATTOGGLEKEY) && PlayerPrefs.GetInt(CHATTOGGLEKEY) == 1;
        }

        private const string MICINPUTDEVICEKEY = "MicInputDevice";
        public static List<string> ExcludedMicInputDevices = new List<string> { "Oculus" };
        public static string NoneMicName = "NONE";
        public static string CurrentMicInputDevice { get; private set; }
        public static void SetCurrentMicInputDevice(string device)
        {
            CurrentMicInputDevice = device;
            PlayerPrefs.SetString(MICINPUTDEVICEKEY, CurrentMicInputDevice);
        }
        private static void INitializeCurrentInputDevice()
        {
            // A missing key yields an empty string, not NoneMicName.
            CurrentMicInputDevice = PlayerPrefs.HasKey(MICINPUTDEVICEKEY) ? PlayerPrefs.GetString(MICINPUTDEVICEKEY) : "";
        }


        #endregion Chat Settings
        /// <summary>
        /// Each initializer is independent, so their order has no effect.
        /// </summary>
        public static void InitializeAllValues()
        {
            InitializeCurrentAntialiasingMode();

            InitializeCurrentMasterVolume();
            InitializeCurrentSFXVolume();
            InitializeCurrentVoiceVolume();

            InitializeCurrentChatToggle();
            INitializeCurrentInputDevice();
        }
    }
}
