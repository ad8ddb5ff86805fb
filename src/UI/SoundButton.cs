/*
 * Empty component that only requires a ButtonWithEvent on the same object.
 */
using UnityEngine;

namespace UI
{
    [RequireComponent(typeof(General.Buttons.ButtonWithEvent))]
    public class SoundButton : MonoBehaviour
    {
    }
}
