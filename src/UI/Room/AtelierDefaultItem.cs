/*
 * Shows one of two localized texts, depending on whether custom clothes exist, and hides the
 * other.
 */
using SmartLocalization.Scripts.uGUI;
using UnityEngine;

namespace UI.Room
{
	public class AtelierDefaultItem : MonoBehaviour
	{
		[SerializeField]
		LocalizedText _thereIsCustomClothes;
		[SerializeField]
		LocalizedText _thereIsNoCustomClothes;
		[FromRegistry]
		UIService ui;

		public void ShowText(bool isThereCustomClothes)
		{
			_thereIsCustomClothes.gameObject.SetActive(isThereCustomClothes);
			_thereIsNoCustomClothes.gameObject.SetActive(!isThereCustomClothes);
		}
	}

}
