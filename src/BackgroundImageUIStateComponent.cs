/*
 * Shows the service's current background on an Image while this UI state is active. It re-applies
 * the sprite and aspect ratio on every change of CurrentBackground. The subscription is dropped on
 * exit.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class BackgroundImageUIStateComponent : UIStateComponent
{
    [FromRegistry] private BackgroundImageService backgroundImageService;
    [SerializeField] private Image image;

    private AspectRatioFitter aspectRatioFitter;
    private CompositeDisposable compositeDisposable = new CompositeDisposable();

    private void Start() { }
    
    public override void OnEnter()
    {
        base.OnEnter();
        SetImage(backgroundImageService.CurrentBackground.Value);
        backgroundImageService.CurrentBackground.Subscribe(SetImage).AddTo(compositeDisposable);
    }

    private void SetImage(BackgroundDescription backgroundDescription)
    {
        image.sprite = backgroundDescription.Background;
        // The fitter is looked up on the first call only and set to envelope the parent, so the
        // image fills it and crops any overflow.
        if (!aspectRatioFitter)
        {
            aspectRatioFitter = image.GetComponent<AspectRatioFitter>();
            aspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.EnvelopeParent;
        }
        // For example, a 1920 by 1080 sprite gives a ratio of about 1.78.
        aspectRatioFitter.aspectRatio = image.sprite.textureRect.width / image.sprite.textureRect.height;
    }
    
    public override void OnExit()
    {
        base.OnExit();
        // Clear disposes the subscription but keeps the container usable, so the next OnEnter
        // subscribes exactly once again.
        compositeDisposable.Clear();
    }
}
