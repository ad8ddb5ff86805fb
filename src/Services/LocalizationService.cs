/*
 * Turns translation keys into text for the UI through SmartLocalization's LanguageManager. Awake
 * picks a default language, loads it, and then switches either to English or to the device's
 * system language. Most public members are properties that each pass one key field to GetValue.
 * GetValue returns the key itself when the current tables lack it, so a bad key shows up on screen
 * as raw text instead of throwing. CanUnpublishMessage, GetDayMonthDate and GetError build keys or
 * fill templates before returning text.
 */
using System;
using System.Linq;
using UnityEngine;
using SmartLocalization;

namespace Services
{
    [Service(typeof(LocalizationService))]
    public class LocalizationService : Service
    {
		/// <summary>
		/// When ticked in the Inspector, Awake ignores the system language and switches to the
		/// first supported language whose code contains "en", or to the default language if there
		/// is none.
		/// </summary>
		[SerializeField]
		private bool forceEnglish;

        /// <summary>
        /// Each key field is serialized, so a value set on the scene or prefab instance replaces
        /// the initializer shown here. Change the key there as well as in the translation tables,
        /// or GetValue will return the key text itself.
        /// </summary>
        [SerializeField]
        private string ButtonUnpublishKey = "#button.unpublish";

        [SerializeField]
        private string BuyTournamentLookKey = "#Message.BuyTournamentLook";

        [SerializeField]
        private string BuyTournamentLookTitleKey = "#Title.BuyTournamentLook";

        [SerializeField]
        private string BuyWardrobeClothesTitleKey = "#Title.BuyClothes";

        /// <summary>
        /// The BuyWardrobeClothesMessage property reads this field, not BuyWardrobeClothesTitle; it
        /// is a message key despite its name.
        /// </summary>
        [SerializeField]
        private string BuyWardrobeClothesTitleMessage = "#Message.BuyClothes";

        /// <summary>
        /// This is a template for CanUnpublishMessage, which fills its {0} placeholder with the
        /// remaining time.
        /// </summary>
        [SerializeField]
        private string CanUnpublishInKey = "#Message.CanUnpublishIn_0";

        [SerializeField]
        private string DuplicateLookMessageKey = "#Message.DuplicateLookMessage";

        [SerializeField]
        private string DuplicateLookTitleKey = "#Title.DuplicateLookTitle";

        /// <summary>
        /// This key field is public and serialized, so other code can read or replace the key
        /// directly as well as going through ErrorTitle.
        /// </summary>
        [SerializeField]
        public string ErrorTitleKey = "#Title.Error";

        [SerializeField]
        private string PublishLookMessageKey = "#Message.PublishLook";

        [SerializeField]
        private string PublishLookTitleKey = "#Title.PublishLook";

        /// <summary>
        /// This key and SuccessWatchKey lack the "#Section." prefix most keys here use; GetValue
        /// looks them up exactly as written.
        /// </summary>
        [SerializeField]
        private string SuccessFullBuyKey = "SuccessFullBuy";

        [SerializeField]
        private string SuccessWatchKey = "SuccessWatch";

        [SerializeField]
        private string PublishedTextKey = "#Button.Published";
        
        [SerializeField]
        private string RemoveFromAlbumMessageKey = "#Message.RemoveFromAlbumMessageKey";

        [SerializeField]
        private string RemoveFromAlbumTitleKey = "#Title.RemoveFromAlbumTitle";

        [SerializeField]
        private string ReplaceOldestPhotoMessageKey = "#Message.ReplaceOldestPhotoMessageKey";

        [SerializeField]
        private string ReplaceOldestPhotoTitleKey = "#Title.ReplaceOldestPhotoTitleKey";

        [SerializeField]
        private string TournamentIsOverKey = "#Message.TournamentIsOver";

        /// <summary>
        /// The TooManyLooksMessage property reads this field.
        /// </summary>
        [SerializeField]
        private string TooManyLooks = "#Error.ToManyLooks";

        [SerializeField]
        private string NotEnoughCrownsForTicketTitleKey = "#Title.NotEnoughCrownsForTicket";

        [SerializeField]
        private string NotEnoughCrownsForTicketMessageKey = "#Message.NotEnoughCrownsForTicket";

        [SerializeField]
        private string InviteFriendMessageKey = "#Message.InviteFriend";

        [SerializeField]
        private string InviteFriendTitleKey = "#Title.InviteFriend";

        [SerializeField]
        private string AwardForJourneyMessageKey = "#Message.AwardForJourney";

        [SerializeField]
        private string AwardForJourneyTitleKey = "#Title.AwardForJourney";

        [SerializeField]
        private string FacebookLinkNameKey = "#Message.FacebookLinkName";

        [SerializeField]
        private string FacebookLinkDescriptionKey = "#Facebook.Invite";

        /// <summary>
        /// GetDayMonthDate reads entry Month-1, so these keys must stay in calendar order, twelve
        /// of them. If the array is shortened in the Inspector, later months throw
        /// IndexOutOfRangeException.
        /// </summary>
        [SerializeField]
        private string[] MonthNames = new[]
        {
            "#Month.January",
            "#Month.February",
            "#Month.March",
            "#Month.April",
            "#Month.May",
            "#Month.June",
            "#Month.July",
            "#Month.August",
            "#Month.September",
            "#Month.October",
            "#Month.November",
            "#Month.December"
        };

        [SerializeField]
        private string AdNotFinishedMessageKey = "#Message.AdNotFinishedMessage";

        [SerializeField]
        private string AdNotFinishedTitleKey = "#Title.AdNotFinishedTitle";

        [SerializeField]
        private string MoneyForAdMessageKey = "#Message.MoneyForAd";

        [SerializeField]
        private string MoneyForAdTitleKey = "#Title.MoneyForAd";

        [SerializeField]
        private string ScoreForAdTitleKey = "#Title.ScoreForAd";

        [SerializeField]
        private string NotificationTitleKey = "#Title.Notification";

        [SerializeField]
        private string NotificationTicketsRestoredKey = "#Message.NotificationTicketsRestored";

        [SerializeField]
        private string DeleteAtelierClothesTitleKey = "#Title.DeleteAtelierClothes";

        [SerializeField]
        private string DeleteAtelierClothesMessageKey = "#Message.DeleteAtelierClothes";

        [SerializeField]
        private string BuyAtelierSlotTitleKey = "#Title.BuyAtelierSlot";

        [SerializeField]
        private string BuyAtelierSlotMessageKey = "#Message.BuyAtelierSlot";

        [SerializeField]
        private string JourneyHelpMessageKey = "#Message.JourneyHelp";

        [SerializeField]
        private string HelpTitleKey = "#Title.Help";

        [SerializeField]
        private string ErrorThereIsNoConnectionKey = "#Error.ThereIsNoConnection";

        [SerializeField]
        private string ErrorCouldNotLoadVideoKey = "#Error.CouldNotLoadVideo";

        /// <summary>
        /// These fields have no SerializeField attribute, but Unity still serializes public string
        /// fields, so Inspector values override these initializers too.
        /// </summary>
        public string BuyJourneyDayTitleKey = "#Title.BuyJourneyDay";

        public string BuyJourneyDayTextKey = "#Message.BuyJourneyDay";

        public string NoEnergyTitleKey = "#Title.NoEnergy";

        public string NoEnergyTextKey = "#Message.NoEnergy";

        public string BuyCrownsTitleKey = "#Title.BuyCrowns";

        public string BuyCrownsMessageKey = "#Message.BuyCrowns";

        public string YourLookTitleKey = "#Message.YourBestLook";

        public string WinLookTitleKey = "#Message.CydetorLook";

        public string SuccessKey = "#Title.Success";

        public string BuyEnergyPackTitleKey = "#Title.BuyEnergyPack";

        public string BuyEnergyPackTextKey = "#Message.BuyEnergyPack";

        public string JourneyCompleteAward_0_Key = "#Message.JourneyCompleteAward_0";

		public string ScreenShotTakenKey = "ScreenShotTaken";

        /// <summary>
        /// Each getter looks the key up again on every read, with no caching, so the text follows
        /// whatever language is active at that moment.
        /// </summary>
        public string ErrorCouldNotLoadVideo
        {
            get { return GetValue(ErrorCouldNotLoadVideoKey); }
        }

        public string SuccessWatch
        {
            get { return GetValue(SuccessWatchKey); }
        }

        public string SuccessFullBuy
        {
            get { return GetValue(SuccessFullBuyKey); }
        }

        public string ErrorThereIsNoConnection
        {
            get { return GetValue(ErrorThereIsNoConnectionKey); }
        }

        public string JourneyHelpMessage
        {
            get { return GetValue(JourneyHelpMessageKey); }
        }

        public string HelpTitle
        {
            get { return GetValue(HelpTitleKey); }
        }

        public string NotEnoughCrownsForTicketTitle
        {
            get { return GetValue(NotEnoughCrownsForTicketTitleKey); }
        }

        public string NotEnoughCrownsForTicketMessage
        {
            get { return GetValue(NotEnoughCrownsForTicketMessageKey); }
        }

        public string BuyAtelierSlotTitle
        {
            get { return GetValue(BuyAtelierSlotTitleKey); }
        }

        public string BuyAtelierSlotMessage
        {
            get { return GetValue(BuyAtelierSlotMessageKey); }
        }

        public string DeleteAtelierClothesTitle
        {
            get { return GetValue(DeleteAtelierClothesTitleKey); }
        }

        public string DeleteAtelierClothesMessage
        {
            get { return GetValue(DeleteAtelierClothesMessageKey); }
        }

        public string RemoveFromAlbumTitle
        {
            get { return GetValue(RemoveFromAlbumTitleKey); }
        }

        public string PublishLookMessage
        {
            get { return GetValue(PublishLookMessageKey); }
        }

        public string UnpublishText
        {
            get { return GetValue(ButtonUnpublishKey); }
        }

        public string BuyTournamentLookTitle
        {
            get { return GetValue(BuyTournamentLookTitleKey); }
        }

        public string BuyTournamentLookText
        {
            get { return GetValue(BuyTournamentLookKey); }
        }

        public string BuyWardrobeClothesTitle
        {
            get { return GetValue(BuyWardrobeClothesTitleKey); }
        }

        public string BuyWardrobeClothesMessage
        {
            get { return GetValue(BuyWardrobeClothesTitleMessage); }
        }

        public string PublishLookTitle
        {
            get { return GetValue(PublishLookTitleKey); }
        }

        public string TournamentIsOverMessage
        {
            get { return GetValue(TournamentIsOverKey); }
        }

        public string PublishedText
        {
            get { return GetValue(PublishedTextKey); }
        }

        public string ReplaceOldestPhotoTitle
        {
            get { return GetValue(ReplaceOldestPhotoTitleKey); }
        }

        public string ReplaceOldestPhotoMessage
        {
            get { return GetValue(ReplaceOldestPhotoMessageKey); }
        }

        public string RemoveFromAlbumMessage
        {
            get { return GetValue(RemoveFromAlbumMessageKey); }
        }

        public string DuplicateLookTitle
        {
            get { return GetValue(DuplicateLookTitleKey); }
        }

        public string DuplicateLookMessage
        {
            get { return GetValue(DuplicateLookMessageKey); }
        }

        public string ErrorTitle
        {
            get { return GetValue(ErrorTitleKey); }
        }

        public string TooManyLooksMessage
        {
            get { return GetValue(TooManyLooks); }
        }

        public string InviteFriendMessage
        {
            get { return GetValue(InviteFriendMessageKey); }
        }

        public string InviteFriendTitle
        {
            get { return GetValue(InviteFriendTitleKey); }
        }

        public string AwardForJourneyMessage
        {
            get { return GetValue(AwardForJourneyMessageKey); }
        }

        public string AwardForJourneyTitle
        {
            get { return GetValue(AwardForJourneyTitleKey); }
        }

        public string FacebookLinkName
        {
            get { return GetValue(FacebookLinkNameKey); }
        }

        public string FacebookLinkDescription
        {
            get { return GetValue(FacebookLinkDescriptionKey); }
        }

        public string AdNotFinishedTitle
        {
            get { return GetValue(AdNotFinishedTitleKey); }
        }

        public string AdNotFinishedMessage
        {
            get { return GetValue(AdNotFinishedMessageKey); }
        }

        public string MoneyForAdTitle
        {
            get { return GetValue(MoneyForAdTitleKey); }
        }

        public string MoneyForAdMessage
        {
            get { return GetValue(MoneyForAdMessageKey); }
        }

        public string ScoreForAdTitle
        {
            get { return GetValue(ScoreForAdTitleKey); }
        }

        public string NotificationTitle
        {
            get { return GetValue(NotificationTitleKey); }
        }

        public string NotificationTicketsRestored
        {
            get { return GetValue(NotificationTicketsRestoredKey); }
        }

        public string WinLookTitle
        {
            get { return GetValue(WinLookTitleKey); }
        }

        public string Success
        {
            get { return GetValue(SuccessKey); }
        }

        public string YourLookTitle
        {
            get { return GetValue(YourLookTitleKey); }
        }

        public string BuyJourneyDayTitle
        {
            get { return GetValue(BuyJourneyDayTitleKey); }
        }

        public string BuyJourneyDayText
        {
            get { return GetValue(BuyJourneyDayTextKey); }
        }

        public string BuyEnergyPackTitle
        {
            get { return GetValue(BuyEnergyPackTitleKey); }
        }

        public string BuyEnergyPackText
        {
            get { return GetValue(BuyEnergyPackTextKey); }
        }

        public string BuyCrownsTitle
        {
            get { return GetValue(BuyCrownsTitleKey); }
        }

        public string BuyCrownsMessage
        {
            get { return GetValue(BuyCrownsMessageKey); }
        }

        public string NoEnergyTitle {
            get { return GetValue(NoEnergyTitleKey); }
        }

        public string NoEnergyText {
            get { return GetValue(NoEnergyTextKey); }
        }

        public string JourneyCompleteAward_0
        {
            get { return GetValue(JourneyCompleteAward_0_Key); }
        }

		public string ScreenShotTaken {
			get {
				return GetValue (ScreenShotTakenKey);
			}
		}

        /// <summary>
        /// The order of steps matters: the default language is chosen first, then loaded, then a
        /// language is picked on top of it. The system or forced choice then still has the default
        /// as a fallback.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
           
            // Keeps the LanguageManager object alive across scene loads so that the language
            // chosen here persists.
            LanguageManager.SetDontDestroyOnLoad();

            // Matches any language code that contains "en" after lowercasing, for example "en" or
            // "en-GB". The first match in supported-language order wins.
            var firstEnglish = LanguageManager.Instance.GetSupportedLanguages()
            	.FirstOrDefault(o => o.languageCode.ToLower().Contains("en"));
            if (firstEnglish != null)
            {
                LanguageManager.Instance.defaultLanguage = firstEnglish.languageCode;
            }
            else
            {
                // With no supported languages at all, First() throws InvalidOperationException.
                // The catch logs it and leaves defaultLanguage as it was.
                try
                {
                    var code = LanguageManager.Instance.GetSupportedLanguages().First().languageCode;
                    Debug.LogWarningFormat("No english localization here! Try to use {0} localization", code);
                    LanguageManager.Instance.defaultLanguage = code;
                }
                catch (Exception error)
                {
                    Debug.LogException(error);
                }
            }
            // Loads whatever defaultLanguage holds after the choice above, including the unchanged
            // value if the catch ran.
            LanguageManager.Instance.LoadDefaultLanguage();

			// When forcing English, the language found above is used, or the default without one.
			if (forceEnglish) {
				LanguageManager.Instance.ChangeLanguage (firstEnglish != null ? firstEnglish.languageCode : LanguageManager.Instance.defaultLanguage);
			} else {
	            // The call returns null when the device language is not among the supported ones;
	            // in that case the default language stays active.
	            SmartCultureInfo languageForSystem = LanguageManager.Instance.GetSupportedSystemLanguage();
	            if (languageForSystem != null)
	            {
	                LanguageManager.Instance.ChangeLanguage(languageForSystem);
	            }
	            else
	            {
	                LanguageManager.Instance.ChangeLanguage(LanguageManager.Instance.defaultLanguage);
	            }
			}
        }

        /// <summary>
        /// The whole hours (days included), minutes and seconds of the span, each padded to two
        /// digits, so 1 day 2:03:04 becomes "26:03:04". The translated template must hold a {0}
        /// placeholder for this text.
        /// </summary>
        public string CanUnpublishMessage(TimeSpan timeSpan)
        {
            var localeTemplate = GetValue(CanUnpublishInKey);
            var timeAsLocale = string.Format("{0:00}:{1:00}:{2:00}", (int)timeSpan.TotalHours, timeSpan.Minutes, timeSpan.Seconds);
            // The output is the template with {0} replaced. If the key is missing, GetValue
            // returns the key, so the key text is shown. A template containing a placeholder above
            // {0}, such as {1}, makes string.Format throw FormatException.
            return string.Format(localeTemplate, timeAsLocale);
        }

        /// <summary>
        /// Handles three cases in order. A null or empty key returns the fixed text "no local key".
        /// A key missing from the current language logs a warning and returns the key itself.
        /// Otherwise it returns the translation.
        /// </summary>
        public string GetValue(string key)
        {
            if(string.IsNullOrEmpty(key))
                return "no local key";
            if (!LanguageManager.Instance.HasKey(key))
            {
                Debug.LogWarning("No value for key: " + key);
                return key;
            }

            return LanguageManager.Instance.GetTextValue(key);
        }

        /// <summary>
        /// Builds the day number, a newline, then the translated month name, so 5 March gives "5\n"
        /// plus the text for "#Month.March". The day is not zero-padded.
        /// </summary>
        public string GetDayMonthDate( DateTime dateTime){
            return String.Format("{0}\n{1}", dateTime.Day, GetValue(MonthNames[dateTime.Month-1]));
        }

        /// <summary>
        /// The key is "#Error." plus the enum's ToString result. A member named X gives "#Error.X";
        /// an undefined numeric value gives its digits instead.
        /// </summary>
        public string GetError(Protocol.RequestError requestError)
        {
            return GetDescriptionById("#Error." + requestError);
        }

        private string GetDescriptionById(string errorId)
        {
            // GetValue already returns the key when it is missing, so this fallback changes the
            // result only when the stored translation is itself empty.
            string localeTemplate = GetValue(errorId);
            return string.IsNullOrEmpty(localeTemplate) ? errorId : localeTemplate  ;
        }
    }
}
