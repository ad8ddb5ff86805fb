/*
 * Sets up a confirm-purchase popup's title, description, optional icon and optional price, and
 * reports the player's answer. Finish merges every accept button as true and every decline button
 * as false and keeps only the first click.
 */
namespace UI.ConfirmBuyPopup
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using UI.General.Buttons;
  using UI.Tournament;
  using UniRx;
  using UnityEngine;
  using UnityEngine.UI;
  using Utils;

  public class ConfirmBuyPopup : UIStateComponent
  {
    public List<ButtonWithEvent> AcceptButtons;
    public List<ButtonWithEvent> DeclineButtons;
    public Text Description;
    public Transform IconParent;
    public Text Title;
    [SerializeField]
    private CounterText counterText;
    [FromRegistry]
    private Services.SoundService soundService;

    public IObservable<bool> Finish
    {
      get
      {
        // Each accept click is mapped to true. Merging the buttons means any one of them can
        // answer.
        IObservable<bool> observable1 = Observable.Merge<bool>(this.AcceptButtons.Select<ButtonWithEvent, IObservable<bool>>( (Func<ButtonWithEvent, IObservable<bool>>) (x => Observable.Select<Unit, bool>( x.Button.OnClickAsObservable(), (Func<Unit, bool>) (b => true)))));
        IObservable<bool> observable2 = Observable.Merge<bool>(this.DeclineButtons.Select<ButtonWithEvent, IObservable<bool>>( (Func<ButtonWithEvent, IObservable<bool>>) (x => Observable.Select<Unit, bool>( x.Button.OnClickAsObservable(), (Func<Unit, bool>) (b => false)))));

        // First takes the first click from any button and then completes. Every read of Finish
        // builds a new observable.
        return Observable.First<bool>(Observable.Merge<bool>(observable1, observable2));
      }
    }

    public void Init(string title, string description, GameObject icon = null, Price price = null)
    {
      Title.text = title;
      Description.text = description;
      // The old icon is removed before a new one is attached.
      IconParent.RemoveChildren();
      // The Unity object bool check is false for null and for destroyed objects, so neither is
      // attached.
      if ((bool) icon)
        icon.transform.SetParent(IconParent, false);
      // With no price the counter is hidden. With a price the counter is shown and given that
      // price.
      if (price == null)
      {
        counterText.gameObject.SetActive(false);
      }
      else
      {
        counterText.gameObject.SetActive(true);
        counterText.Amount = price;
      }
    }
  }
}
