/*
 * Calls the in-app service's purchase restore when the object is clicked, after resolving that
 * service in Awake so it is ready before any click.
 */
using UI.General.Buttons;
using UnityEngine;
using UnityEngine.EventSystems;
using Protocol;

[RequireComponent(typeof(ButtonWithEvent))]
public class RestorePurchasesButton : MonoBehaviour, IPointerClickHandler
{
    [FromRegistry] private Services.InAppService inAppService;

    void Awake()
    {
        Resolver.Resolve(this);
    }

    private void OnEnable()
    {
        
    }

	public void OnPointerClick (PointerEventData eventData)
	{
		Debug.Log ("Restore button clicked");
        inAppService.RestoreInApps();
	}
}
