/*
 * Hide and Show switch this component's GameObject off and on.
 */
using UnityEngine;

namespace UI.Wardrobe
{
    public class GameObjectState : MonoBehaviour
    {
        public void Hide() { gameObject.SetActive(false); }

        public void Show() { gameObject.SetActive(true); }
    }
}
