/*
 * Shows a popup with one advice entry at a time, each a localized message and an icon, and lets
 * the player step through the entries or close the popup. Show picks a random starting entry,
 * wires the Next, Prev and Yes buttons, and opens the popup. Every change to Index goes through
 * the clamping setter, which redraws the entry and shows or hides the arrow buttons.
 */
using Services;
using System;
using System.Collections.Generic;
using UI;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AdviceMessageBox : UIStateComponent
{
  public List<AdviceInfo> AdviceInfos = new List<AdviceInfo>();
  [FromThisAttribute]
  private Popup popup;
  [FromRegistry]
  private LocalizationService localizationService;
  public UIBehaviour NextButton;
  public UIBehaviour PrevButton;
  public UIBehaviour YesButton;
  public Image icon;
  public Text message;
  private CompositeDisposable compositeDisposable;
  private int _index;

  public void Show()
  {
    // The start is random within the list. Setting the property, not the field, draws the first
    // entry right away.
    this.Index = UnityEngine.Random.Range(0, this.AdviceInfos.Count);
    // Any earlier subscriptions are dropped first, so calling Show again does not give one click
    // several handlers.
    if (this.compositeDisposable != null)
      this.compositeDisposable.Dispose();
    CompositeDisposable disposable = new CompositeDisposable();
    disposable.Add(this.YesButton.OnPointerClickAsObservable().Subscribe(_ => this.popup.Close()));
    disposable.Add(this.NextButton.OnPointerClickAsObservable().Subscribe(_ => ++this.Index));
    disposable.Add(this.PrevButton.OnPointerClickAsObservable().Subscribe(_ => --this.Index));
    this.compositeDisposable = disposable;
    this.popup.Show();
  }

  public int Index
  {
    get
    {
      return this._index;
    }
    set
    {
      // Kept within the list, so Next past the last tip stays on it.
      this._index = Mathf.Clamp(value, 0, this.AdviceInfos.Count - 1);
      this.InitAdvice(this._index);
    }
  }

  public override void OnExit()
  {
    base.OnExit();
    // The field stays null until Show has run, hence the null-conditional call.
    this.compositeDisposable?.Dispose();
  }

  private void InitAdvice(int index)
  {
    AdviceInfo adviceInfo = this.AdviceInfos[index];
    // The arrows hide at the ends. With 3 entries, index 2 hides Next and index 0 hides Prev.
    this.NextButton.gameObject.SetActive(index != this.AdviceInfos.Count - 1);
    this.PrevButton.gameObject.SetActive(index != 0);
    this.message.text = this.localizationService.GetValue(adviceInfo.LocalizationKey);
    this.icon.sprite = adviceInfo.Icon;
  }

  [Serializable]
  public class AdviceInfo
  {
    public string LocalizationKey;
    public Sprite Icon;
  }
}
