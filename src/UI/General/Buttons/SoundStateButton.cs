/*
 * Sound toggle that moves the sound service to its next state on each click and shows one of three
 * sprites for off, sound only, and sound plus music. It uses the soundService resolved by the base
 * class.
 */
using System;
using Services;
using UnityEngine;
using UnityEngine.UI;

namespace UI.General.Buttons
{
    public class SoundStateButton : ButtonWithEvent
    {
        [SerializeField] private Sprite AllOff;
        [SerializeField] private Sprite OnlySoundOn;
        [SerializeField] private Sprite SoundAndMusicOn;
        [SerializeField] private Image image;

        /// <summary>
        /// The service decides which state comes next.
        /// </summary>
        private void OnClicked() { ChangeState(soundService.GetNextSoundState()); }

        private void ChangeState(SoundService.SoundState newState)
        {
            soundService.UpdateSoundState(newState);
            UpdateButtonSprite();
        }

        private void UpdateButtonSprite()
        {
            switch (soundService.CurrentState)
            {
                case SoundService.SoundState.Off:
                    image.sprite = AllOff;
                    break;
                case SoundService.SoundState.SoundOnly:
                    image.sprite = OnlySoundOn;
                    break;
                case SoundService.SoundState.SoundAndMusic:
                    image.sprite = SoundAndMusicOn;
                    break;
                default:
                    // Any other state throws, so every new SoundState value needs a sprite case
                    // here.
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // Subscribed after base.Awake, so soundService is already resolved by then.
            JustClicked += OnClicked;
        }

        private void Start()
        {
            // Start brings the sprite in line with the state the service already holds.
            UpdateButtonSprite();
        }
    }
}
