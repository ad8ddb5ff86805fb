/*
 * Header panel with a title, an optional subtitle, an icon and a title block that can be shown or
 * hidden. Each property tolerates an unassigned reference: getters return an empty string, null or
 * false, and setters log a warning or do nothing. Setting the subtitle also adjusts the title
 * layout. Showing the panel is handed to a ShowController resolved from the same object.
 */
using UI.General.Buttons;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Room
{
    public class UpperPanel: MonoBehaviour
    {
        [SerializeField]
        private GameObject titleGameObject;

        [FromThis]
        private ShowController showController;

        [SerializeField]
        private Image IconImage;

        [SerializeField]
        private Text SubTitleText;
		
        [SerializeField]
        private Text TitleText;

        public string Title
        {
            get
            {
                // Unity objects convert to false when unassigned or destroyed, and this check
                // relies on that.
                return !TitleText ? string.Empty : TitleText.text;
            }
            set
            {
                if (TitleText)
                {
                    TitleText.text = value;
                }
                else
                {
                    Debug.LogWarning("No title on upper panel");
                }
            }
        }

        public string SubTitle
        {
            get
            {
                return !SubTitleText ? string.Empty : SubTitleText.text;
            }
            set
            {
                if (SubTitleText)
                {
                    SubTitleText.text = value;

                    // An empty subtitle hides its text and moves the title's lower anchor to the
                    // bottom; a non-empty one shows the text and raises that anchor to the
                    // vertical middle.
                    if (string.IsNullOrEmpty(value))
                    {
                        var rt = TitleText.gameObject.GetOrAddRectTransform();
                        rt.anchorMin = Vector2.zero;
                        SubTitleText.gameObject.SetActive(false);
                    }
                    else
                    {
                        var rt = TitleText.gameObject.GetOrAddRectTransform();
                        rt.anchorMin = new Vector2(0, 0.5f);
                        SubTitleText.gameObject.SetActive(true);
                    }
                }
                else
                {
                    Debug.LogWarning("No SubTitle on upper panel");
                }
            }
        }

        public Sprite Icon
        {
            get { return !IconImage ? null : IconImage.sprite; }
            set
            {
                if (IconImage)
                {
                    IconImage.sprite = value;
                }
            }
        }

        public bool ShowTitle
        {
            get { return titleGameObject && titleGameObject.activeSelf; }
            set
            {
                if (titleGameObject)
                {
                    titleGameObject.SetActive(value);
                }
                else
                {
                    Debug.LogWarningFormat("No title gameobject in UpperPanel");
                }
            }
        }

        public void Show(bool state)
        {
            // The injected fields are resolved on every call, so showController is filled even if
            // Show is the first thing to run on this component; it is then asked to show or hide
            // this panel.
            Resolver.Resolve(this);
            showController.Request(this, state);
            
        }
    }
}
