/*
 * Keeps the background catalogue, the backgrounds the player has unlocked, and the chosen
 * background as a reactive value that views subscribe to. Start picks the default background, and
 * IsUnlocked also lets through default backgrounds and every background once the in-app purchase
 * flag is set.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;

[Service(typeof(BackgroundImageService))]
public class BackgroundImageService : Service
{
    public List<BackgroundDescription> Backgrounds;
    [FromRegistry] private UnblockCheckService unblockCheckService;
    public List<BackgroundDescription> Unlocked;

    public ReactiveProperty<BackgroundDescription> CurrentBackground
        = new ReactiveProperty<BackgroundDescription>();

    private void Start()
    {
        Backgrounds.ForEach(x => {});
        // First throws if no background in the list has IsDefault set.
        CurrentBackground.Value = Backgrounds.First(x => x.IsDefault);
    }

    public bool IsUnlocked(BackgroundDescription backgroundDescription)
    {
        return Unlocked.Contains(backgroundDescription) || unblockCheckService.InAppBought || backgroundDescription.IsDefault;
    }

    public void Unlock(BackgroundDescription backgroundDescription)
    {
        // The Contains check stops the same background from being added twice.
        if (!Unlocked.Contains(backgroundDescription)) Unlocked.Add(backgroundDescription);
    }
}
