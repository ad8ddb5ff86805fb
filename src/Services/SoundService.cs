/*
 * Plays music and one-shot sound effects according to a three-level sound setting that persists in
 * PlayerPrefs. Start restores the saved SoundState and passes it to UpdateSoundState, which stores
 * it, starts or stops the looping music and reports it to analytics. Effects go through PlayClip
 * on a separate AudioSource and are skipped when the state is Off. Music plays only in
 * SoundAndMusic. The named Play* methods each map to a clip assigned in the inspector.
 */
using System;
using System.Collections;
using UI;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Services
{
    /// <summary>
    /// A clip plus a flag saying it is a spoken phrase. A phrase is cut off by whatever clip plays
    /// next.
    /// </summary>
    [Serializable]
    public class GameSound
    {
        public AudioClip Clip;
        public bool IsPhrase;
    }

    [Service(typeof(SoundService))]
    public class SoundService : Service
    {
        /// <summary>
        /// GetNextSoundState cycles Off → SoundOnly → SoundAndMusic → Off. The names are stored in
        /// PlayerPrefs and parsed back, so renaming a member breaks restoring that value.
        /// </summary>
        public enum SoundState
        {
            Off = 0,
            SoundOnly,
            SoundAndMusic
        }

        public SoundState CurrentState
        {
            get { return _currentState; }
        }

        private SoundState _currentState = SoundState.SoundAndMusic;
        public bool IsPlaying => musicAudioSource.isPlaying;
        
        public void PlayButtonClick()
        {
            PlayClip(buttonClick);
        }

        public void PlayMusic(bool state, AudioClip music = null)
        {
            if (state)
            {
                if (music == null)
                {
                    music = backgroundMusic;
                }

                // Clips are compared by name, so asking for the music that is already playing does
                // not restart it.
                if (_currentMusicClip != null && _currentMusicClip.name == music.name && IsPlaying)
                {
                    return;
                }

                _currentMusicClip = music;
                if (music != null)
                {
                    musicAudioSource.clip = music;
                    musicAudioSource.loop = true;
                    musicAudioSource.Play();
                }
            }
            else
            {
                musicAudioSource.Stop();
            }
        }

        /// <summary>
        /// Any focus change, gained or lost, flushes PlayerPrefs so the saved sound state is
        /// written even if the app is killed in the background.
        /// </summary>
        void OnApplicationFocus(bool state)
        {
            OnApplicationQuit();
        }

        void OnApplicationQuit()
        {
            PlayerPrefs.Save();
        }

        void Start()
        {
            // If no value was saved, the field's default SoundAndMusic is used.
            var playingState = PlayerPrefs.HasKey(CURRENT_SOUND_STATE_PREFS_KEY) ? 
                (SoundState) Enum.Parse(typeof(SoundState), PlayerPrefs.GetString(CURRENT_SOUND_STATE_PREFS_KEY)) : 
                _currentState;
            
            UpdateSoundState(playingState);
        }

        /// <summary>
        /// Wraps a raw clip with IsPhrase false, so the next clip will not stop this one.
        /// </summary>
        public void PlayClip(AudioClip clip)
        {
            var gameSound = new GameSound();
            gameSound.Clip = clip;
            PlayClip(gameSound);
        }
        
        public void PlayClip(GameSound gameSound)
        {
            if (gameSound == null)
            {
                Debug.LogWarning("Clip is null. Can't play");
                return;
            }
            
            if (_currentState == SoundState.Off)
            {
                return;
            }
            
            // Only a phrase is stopped before the new clip. Ordinary effects overlap because
            // PlayOneShot layers clips on the same source.
            if (_currentGameSound != null && _currentGameSound.IsPhrase)
            {
                clipAudioSource.Stop();
            }

            clipAudioSource.PlayOneShot(gameSound.Clip);
            _currentGameSound = gameSound;
        }

        /// <summary>
        /// The studio track replaces the current music. In Off or SoundOnly this stops the music
        /// instead.
        /// </summary>
        public void PlayStudioMusic()
        {
            PlayMusic(_currentState == SoundState.SoundAndMusic, studioMusic);
        }

        public void PlayPhotoshot()
        {
            StartCoroutine(PlayPhotoshotCoroutine());
        }

        public void PlayNotAllClothes()
        {
            PlayClip(notAllClothes);
        }
        
        [SerializeField]
        private GameSound cancelSound;

        [SerializeField]
        private GameSound okSound;

        [SerializeField]
        private GameSound photoshotClip;

        [SerializeField]
        private GameSound notAllClothes;
        
        [SerializeField]
        private GameSound photoshotClip2;

        [SerializeField]
        private GameSound flightIsOver;

        [SerializeField]
        private GameSound buttonClick;
        
        [SerializeField]
        [Range(0, 1)]
        private float SuitUpSoundProbability = 0.3f;

        [SerializeField]
        private GameSound MainMenuBack;

        [SerializeField]
        private AudioSource musicAudioSource;
        
        private AudioSource tournamentBackgroundAudioSource;

        [SerializeField]
        private AudioSource clipAudioSource;

        [SerializeField]
        private AudioClip studioMusic;

        [SerializeField]
        private AudioClip backgroundMusic;
        
        private AudioClip _currentMusicClip;
        
        private GameSound _currentGameSound;
        
        private readonly string CURRENT_SOUND_STATE_PREFS_KEY = "CURRENT_SOUND_STATE_PREFS";

        [FromRegistry]
        private AnalyticsService analytics;

        public void PlayStarFlightIsOver()
        {
            PlayClip(flightIsOver);
        }

        /// <summary>
        /// The enter count is not used. Only tutorial runs skip the welcome clip.
        /// </summary>
        public void PlayMainMenuWelcome(int enterCount, bool isTutorial)
        {
            if (isTutorial)
            {
                return;
            }
            
            PlayClip(MainMenuBack);
        }

        IEnumerator PlayPhotoshotCoroutine()
        {
            PlayClip(photoshotClip);
            // The second shutter sound starts 0.3 s after the first.
            yield return new WaitForSeconds(0.3f);
            PlayClip(photoshotClip2);
        }

        public void PlayApprove()
        {
            PlayClip(okSound);
        }

        public void PlayCancel()
        {
            PlayClip(cancelSound);
        }

        /// <summary>
        /// Advances and stores the state but does not persist it or change the music. The caller
        /// must pass the result to UpdateSoundState for it to take effect.
        /// </summary>
        public SoundState GetNextSoundState()
        {
            switch (_currentState)
            {
                case SoundState.Off:
                    _currentState = SoundState.SoundOnly;
                    break;
                case SoundState.SoundOnly:
                    _currentState = SoundState.SoundAndMusic;
                    break;
                case SoundState.SoundAndMusic:
                    _currentState = SoundState.Off;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return _currentState;
        }

        public void UpdateSoundState(SoundState soundState)
        {
            _currentState = soundState;
            PlayerPrefs.SetString(CURRENT_SOUND_STATE_PREFS_KEY, CurrentState.ToString());

            // Passing null selects backgroundMusic. Any state other than SoundAndMusic stops the
            // music.
            PlayMusic(_currentState == SoundState.SoundAndMusic, null);
            analytics.TrackSoundState(_currentState.ToString());
        }
        
        public void PlayMenuMusic()
        {
            PlayMusic(_currentState == SoundState.SoundAndMusic, null);
        }
    }
}
