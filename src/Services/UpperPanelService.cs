/*
 * Fills and toggles the upper panel's title, subtitle and icon from localization keys. The title
 * and subtitle are padded with spaces to a shared width.
 */
using UI.Room;
using UnityEngine;

namespace Services
{
    [Service(typeof(UpperPanelService))]
    public class UpperPanelService : Service
    {
        /// <summary>
        /// The minimum width, in characters, that the title and subtitle are padded to.
        /// </summary>
        private const int MIN_WIDTH_TITLE_SUBTITLE = 20;

        public UpperPanelService()
        {
        }

        /// <summary>
        /// With show false the text is left unchanged and the panel is only hidden. With showTitle
        /// false the text is left unchanged too.
        /// </summary>
        public void Show(string titleKey, string subTitleKey, Sprite icon, bool show, bool showTitle = true)
        {
            if (show)
            {
                _upperPanel.ShowTitle = showTitle;
                if (showTitle)
                {
                    var title = string.IsNullOrEmpty(titleKey) ? string.Empty : localizationService.GetValue(titleKey);
                    var subTitle =
                        string.IsNullOrEmpty(subTitleKey) ? string.Empty : localizationService.GetValue(subTitleKey);

                    // The width is the longest of the two strings or 20. For example, title "Shop"
                    // and no subtitle give width 20, so the title gets 16 trailing spaces and the
                    // subtitle stays empty.
                    var widthLength = Mathf.Max(subTitle.Length, title.Length, MIN_WIDTH_TITLE_SUBTITLE);
                    _upperPanel.Title = title + (widthLength <= title.Length ? string.Empty : new string(' ', widthLength - title.Length));

                    if (!string.IsNullOrEmpty(subTitle))
                    {
                        _upperPanel.SubTitle = subTitle + (widthLength <= subTitle.Length ? string.Empty : new string(' ', widthLength - subTitle.Length));
                    }
                    else
                    {
                        _upperPanel.SubTitle = string.Empty;
                    }
                    _upperPanel.Icon = icon;
                }
            }

            Show(show);
        }
        
        public void Show(bool show)
        {
            _upperPanel.Show(show);
        }
        
        [SerializeField]
        private UpperPanel _upperPanel;

        [FromRegistry]
        private LocalizationService localizationService;
    }
}
