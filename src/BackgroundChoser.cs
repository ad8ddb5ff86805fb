/*
 * Builds one button per background known to the background service and applies the one the player
 * clicks. Buttons are made once and kept, but their click subscriptions and unlocked flags are
 * renewed on each OnEnter. A locked background starts an unlock attempt through the unblock
 * service. A successful attempt unlocks the background, applies it and closes every popup, and the
 * next attempt cancels the one before it.
 */
using Services;
using System;
using System.Collections.Generic;
using System.Linq;
using UI;
using UI.Atelier;
using UniRx;
using UnityEngine;
using Utils;

public class BackgroundChoser : UI.UIStateComponent
{
  public Transform parent;
  public BackgroundItemButton prefab;
  [FromRegistry]
  private BackgroundImageService BackgroundImageService;
  [FromRegistry]
  private UnblockCheckService unblockCheckService;
  [FromRegistry]
  private ErrorMessageBoxService errorMessageBoxService;
  [FromRegistry]
  private PopupManager popupManager;
  /// <summary>
  /// Holds the button click subscriptions. It is cleared on each enter and exit.
  /// </summary>
  private CompositeDisposable compositeDisposable = new CompositeDisposable();
  private List<BackgroundItemButton> buttons = new List<BackgroundItemButton>();
  /// <summary>
  /// Holds at most the pending unlock attempt.
  /// </summary>
  private CompositeDisposable tryUnlock = new CompositeDisposable();

  private void Start()
  {
  }

  public override void OnEnter()
  {
    base.OnEnter();
    // Clearing first keeps re-entering from adding a second click subscription to each kept
    // button.
    this.compositeDisposable.Clear();
    this.CreateButtons();
    using (List<BackgroundItemButton>.Enumerator enumerator = this.buttons.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        BackgroundItemButton current = enumerator.Current;
        current.Clicked.Subscribe(this.OnItemClick).AddTo(this.compositeDisposable);
        // The unlock state is read again because a background may have been unlocked since the
        // buttons were made.
        current.IsUnlocked = this.BackgroundImageService.IsUnlocked(current.BackgroundDescription);
      }
    }
  }

  private void CreateButtons()
  {
    // Buttons are built only once, on the first enter, so later entries reuse them.
    if (this.buttons.Any())
      return;
    this.parent.RemoveChildren();
    this.buttons.Clear();
    this.compositeDisposable.Clear();
    using (List<BackgroundDescription>.Enumerator enumerator = this.BackgroundImageService.Backgrounds.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        BackgroundDescription current = enumerator.Current;
        // Buttons are created in the same order as the service's background list.
        BackgroundItemButton itemButton = UnityEngine.Object.Instantiate(this.prefab);
        itemButton.Init(current, this.BackgroundImageService.IsUnlocked(current));
        itemButton.transform.SetParent(this.parent, false);
        this.buttons.Add(itemButton);
      }
    }
  }

  private void OnItemClick(BackgroundItemButton backgroundItem)
  {
    BackgroundDescription backgroundDescription = backgroundItem.BackgroundDescription;
    if (!this.BackgroundImageService.IsUnlocked(backgroundDescription))
    {
      this.TryUnlock(backgroundItem);
    }
    else
    {
      // An unlocked background is applied at once and every popup is closed.
      this.BackgroundImageService.CurrentBackground.Value = backgroundDescription;
      this.popupManager.CloseAll();
    }
  }

  private void TryUnlock(BackgroundItemButton backgroundItem)
  {
    // Clearing ends any earlier attempt, so a slow result from a previous click cannot apply a
    // different background.
    this.tryUnlock.Clear();
    BackgroundDescription backgroundDescription = backgroundItem.BackgroundDescription;
    ObservableExtensions.Subscribe<UnblockState>(this.unblockCheckService.TryUnblock(false), (Action<UnblockState>) (state =>
    {
      // Only Buy or Watch results unlock and apply the background. Any other state does
      // nothing.
      if (state != UnblockState.Buy)
      {
        if (state != UnblockState.Watch)
          return;
      }
      backgroundItem.IsUnlocked = true;
      this.BackgroundImageService.Unlock(backgroundDescription);
      this.BackgroundImageService.CurrentBackground.Value = backgroundDescription;
      this.popupManager.CloseAll();
    }), (Action<Exception>) (e => this.errorMessageBoxService.Show(e)), (Action) (() => {})).AddTo((ICollection<IDisposable>) this.tryUnlock);
  }

  public override void OnExit()
  {
    base.OnExit();
    this.compositeDisposable.Clear();
    // Leaving the state drops a pending unlock attempt, so its result is never applied.
    this.tryUnlock.Clear();
  }
}
