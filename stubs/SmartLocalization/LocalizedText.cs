// Stand-in for the SmartLocalization library (SmartLocalization.Scripts.uGUI.LocalizedText): sets the object's Text from a key.
using UnityEngine;
using UnityEngine.UI;

namespace SmartLocalization.Scripts.uGUI
{
	public class LocalizedText : MonoBehaviour
	{
		public string localizedKey = "";

		void Start()
		{
			var text = GetComponent<Text>();
			if (text != null && LanguageManager.Instance.HasKey(localizedKey))
				text.text = LanguageManager.Instance.GetTextValue(localizedKey);
		}
	}
}
