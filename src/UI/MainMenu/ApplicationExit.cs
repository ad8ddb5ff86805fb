/*
 * Quits the application on the frame the Escape key is pressed, checked once per frame.
 */
using UnityEngine;

namespace UI.MainMenu
{
    public class ApplicationExit : MonoBehaviour
    {
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Application.Quit();
            }
        }
    }
}
