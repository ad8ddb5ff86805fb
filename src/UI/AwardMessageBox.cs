/*
 * Popup that announces an award as either score or crystals. It shows the matching layout and
 * text, sets the title and message, and then opens. Both shortcut methods use the same ad reward
 * title.
 */
using System.Globalization;
using Services;
using UI.Tournament;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class AwardMessageBox : UIStateComponent
    {
        [FromThis] public Popup popup;
        public GameObject scoreLayout;
        public GameObject crystalLayout;
        public Text scoreAwardText;
        public Text crystalAwardText;
        public Text title;
        public Text messageText;

        [FromRegistry] private LocalizationService localizationService;

        public void ShowWithScore(int score, string message = "")
        {
            // Invariant formatting keeps the digits the same whatever the device culture.
            Show(localizationService.MoneyForAdTitle, score.ToString(CultureInfo.InvariantCulture), false, message);
        }
        
        public void ShowWithCrystals(int crystals, string message = "")
        {
            Show(localizationService.MoneyForAdTitle, crystals.ToString(CultureInfo.InvariantCulture), true, message);
        }

        public void Show(string titleText, string awardText, bool isCrystal, string message)
        {
            // Exactly one of the two layouts is active after these lines.
            scoreLayout.gameObject.SetActive(!isCrystal);
            crystalLayout.gameObject.SetActive(isCrystal);
            title.text = titleText;
            // Only the visible layout's text is written; the hidden one keeps its previous value.
            if (isCrystal)
                crystalAwardText.text = awardText;
            else
                scoreAwardText.text = awardText;
            
            // The empty default message clears any text left from the last time.
            messageText.text = message;
            popup.Show();            
        }
    }
}
