/*
 * One entry in a background picker. It shows the background's preview fitted inside its slot and a
 * blocked sign while locked. Clicks are exposed as a stream that carries this button, so a
 * listener knows which background was picked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class BackgroundItemButton : MonoBehaviour
{
    [SerializeField] private Image preview;
    [SerializeField] private Button button;
    [SerializeField] private GameObject blockedSign;

    /// <summary>
    /// Each read builds a new stream over the button's click events.
    /// </summary>
    public IObservable<BackgroundItemButton> Clicked => button.OnClickAsObservable().Select(_ => this);
    public BackgroundDescription BackgroundDescription { get; private set; }

    public void Init(BackgroundDescription backgroundDescription, bool unlocked)
    {
        BackgroundDescription = backgroundDescription;
        preview.sprite = BackgroundDescription.Preview;
        // GetOrAddComponent means a preview without a fitter gets one added here.
        AspectRatioFitter aspectRatioFitter = preview.gameObject.GetOrAddComponent<AspectRatioFitter>();
        if (aspectRatioFitter)
        {
            aspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.FitInParent;
            // FitInParent keeps the whole preview visible. A 200 by 100 preview gets ratio 2.
            aspectRatioFitter.aspectRatio = BackgroundDescription.Preview.textureRect.width / BackgroundDescription.Preview.textureRect.height;
        }

        // Goes through the property so the blocked sign matches the state from the start.
        IsUnlocked = unlocked;
    }

    private bool _isUnlocked;
    public bool IsUnlocked
    {
        get { return _isUnlocked; }
        set
        {
            _isUnlocked = value;
            // The sign is shown only while the background is locked.
            blockedSign.gameObject.SetActive(!value);
        }
    }
}
