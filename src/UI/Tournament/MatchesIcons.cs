/*
 * Fills a container with one icon per matched slot, after clearing the previous icons. Each icon
 * uses the sprite configured for the slot's tag, or a sprite built from the slot's button icon
 * when no pair is configured.
 */
using UI.Room;
using UnityEngine;
using UnityEngine.UI;
using Utils;

namespace UI.Tournament
{
    /// <summary>
    /// Пиктограммы в турнире - положенные в карточки
    /// </summary>
    class MatchesIcons : MonoBehaviour
    {
      [SerializeField]
        private Image MatchPrefab;

	[SerializeField]
        public Transform root;

	[SerializeField]
        private SlotSpritePair[] slotSpritePair;

        public void Init(SlotData[] matches)
        {
            Reset();
            // A null array leaves the container empty after the reset; null entries inside the
            // array are skipped.
            if (matches == null)
                return;
            foreach (var match in matches)
            {
                if (match != null)
                {
                    var image = Instantiate(MatchPrefab);
                    // Tags are compared as exact strings, and the first configured pair with the
                    // same tag wins.
                    var pair = System.Linq.Enumerable.FirstOrDefault(slotSpritePair, x => x.Tag == match.Tag);
                    if (pair != null)
                    {
                        image.sprite = pair.Sprite;
                    }
                    else
                    {
                        image.sprite = match.ButtonIcon.CreateSprite();
                    }

                    image.transform.SetParent(root, false);
                }
            }
        }

        public void Reset()
        {
            Helper.RemoveChildren(root);
        }
    }

    [System.Serializable]
    class SlotSpritePair
    {
        public string Tag;
        public Sprite Sprite;
    }
}
