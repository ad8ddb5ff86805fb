/*
 * On click, shows the localized title and message named by TitleKey and MessageKey through the
 * error message box service.
 */
using Services;
using UI.General.Buttons;
using UnityEngine;

namespace UI.General.Buttons
{
    [RequireComponent(typeof(ButtonWithEvent))]
    public class ShowMessageButton : MonoBehaviour
    {
        public string MessageKey;
        public string TitleKey;
        [FromRegistry] private ErrorMessageBoxService errorMessageBoxService;
        [FromRegistry] private LocalizationService localizationService;

        private void OnEnable()
        {
            // RequireComponent ensures the ButtonWithEvent exists; it is looked up on each enable
            // and disable.
            ButtonWithEvent button = GetComponent<ButtonWithEvent>();
            button.JustClicked += OnClicked;
        }

        private void OnClicked() { errorMessageBoxService.Show(localizationService.GetValue(TitleKey), localizationService.GetValue(MessageKey), false); }

        private void OnDisable()
        {
            ButtonWithEvent button = GetComponent<ButtonWithEvent>();
            button.JustClicked -= OnClicked;
        }

        private void Awake()
        {
            // Awake runs before OnEnable, so the services are resolved before the first click can
            // arrive.
            Resolver.Resolve(this);
        }
    }
}
