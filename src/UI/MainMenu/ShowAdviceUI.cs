/*
 * Shows an advice message at most once every FrequencyInHours when its UI state is entered,
 * storing the last display time in PlayerPrefs as a DateTime binary value.
 */
namespace UI.MainMenu
{
    using System;
    using System.Globalization;
    using Services;
    using UnityEngine;

    public class ShowAdviceUI : UIStateComponent
    {
        [FromRegistry]
        private ErrorMessageBoxService errorMessageBoxService;

        public int FrequencyInHours = 24;

        private DateTime _lastTimeShow = DateTime.MinValue;

        public DateTime LastTimeShown
        {
            get
            {
                // MinValue marks the cache as unloaded, so PlayerPrefs is read only on the first
                // get.
                if (this._lastTimeShow == DateTime.MinValue)
                {
                    var str = PlayerPrefs.GetString("LastTimeAdvice", string.Empty);
                    // With nothing saved, new DateTime(1970) is 1970 ticks after year 1, so the
                    // advice is due on first entry.
                    this._lastTimeShow = str == string.Empty
                        ? new DateTime(1970):
                        DateTime.FromBinary(long.Parse(str));
                }

                return _lastTimeShow;
            }
            set
            {
                this._lastTimeShow = value;
                try
                {
                    PlayerPrefs.SetString(
                        "LastTimeAdvice",
                        this._lastTimeShow.ToBinary().ToString(CultureInfo.InvariantCulture));
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                }
            }
        }

        public override void OnEnter()
        {
            base.OnEnter();
            var frequencyInHours = TimeSpan.FromHours(this.FrequencyInHours);
            // With 24 hours and a last show at 09:00, the advice shows again on the first entry
            // after 09:00 next day.
            if (this.LastTimeShown + frequencyInHours < DateTime.Now)
            {
                this.errorMessageBoxService.ShowAdvice();
                this.LastTimeShown = DateTime.Now;
            }
        }
    }
}
