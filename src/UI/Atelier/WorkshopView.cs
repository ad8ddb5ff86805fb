/*
 * Drives the atelier workshop screen, which shows the clothes item being edited, one button per
 * non-texture metaslot and a list of atelier clothes for a chosen slot. Show blocks input while
 * the atelier inventory loads and lifts the block whether loading fails or completes.
 * UpdateToNewClothesEntity rebuilds the buttons and the preview for the current ClothesEntity, and
 * for custom items it snapshots the clothes info so Back can restore it. OK hides the view and
 * stores the clothes through the atelier UI. The OK button is hidden while the clothes list is
 * open and shown again when the list hides.
 */
namespace UI.Atelier
{
  using Model;
  using Protocol;
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using UI.General.Buttons;
  using UniRx;
  using UnityEngine;
  using UnityEngine.UI;
  using Utils;

  public class WorkshopView : MonoBehaviour
  {
    [SerializeField]
    private Vector3 _viewScale = new Vector3(1f, 1f, 1f);
    [SerializeField]
    private AtelierUI _atelier;
    [SerializeField]
    private TryOnView _tryOnView;
    [SerializeField]
    private string _atelierCollectionDataId;
    [SerializeField]
    private ButtonWithEvent _buttonOk;
    [SerializeField]
    private ButtonWithEvent _buttonBack;
    [SerializeField]
    private ListView _listView;
    [SerializeField]
    private RectTransform _viewContainer;
    [SerializeField]
    private GameObject _colorPicker;
    [SerializeField]
    private ButtonWithEvent _buttonColor;
    [SerializeField]
    private ButtonMetaslot _buttonTexture;
    [SerializeField]
    private SlotUIStateComponent _slotComponent;
    [SerializeField]
    private ClothesViewItem _clothesViewItemPrefab;
    public RectTransform MetaslotButtonsContainer;
    public ButtonMetaslot MetaslotButtonPrefab;
    [FromRegistry]
    private WardrobeObserver wardrobeObserver;
    [FromRegistry]
    private CurrentClothesInventoryService clothesInventoryService;
    [FromRegistry]
    private CurrentSlotService slotService;
    [FromRegistry]
    private IDataService _dataService;
    [FromRegistry]
    private EnableInputService enableInputService;
    [FromRegistry]
    private Services.CurrentLookService currentLookService;
    [FromRegistry]
    private UnblockCheckService unblockCheckService;
    [FromRegistry]
    private Services.ErrorMessageBoxService errorMessageBoxService;
    [FromRegistry]
    private Services.LocalizationService localizationService;
    private ButtonMetaslot _currentMetaslot;
    /// <summary>
    /// Copy of the clothes info taken when a custom item is loaded. ResetClothes restores from it.
    /// </summary>
    private WardrobeClothesInfo _previousState;

    private void OnEnable()
    {
      _buttonOk.JustClicked += OnButtonOkClick;
      _buttonBack.JustClicked += ResetClothes;
      _buttonColor.JustClicked += OnButtonColorClick;
      _slotComponent.SlotButtonClicked += OnSlotButtonClicked;
      _listView.OnHide += OnHideClothesList;
      // The collection data is loaded only on the first enable and kept afterwards.
      if (CollectionData == null)
        CollectionData = _dataService.GetData<CollectionData>(_atelierCollectionDataId);
    }

    private void OnDisable()
    {
      _buttonOk.JustClicked -= OnButtonOkClick;
      _buttonBack.JustClicked -= ResetClothes;
      _buttonColor.JustClicked -= OnButtonColorClick;
      _slotComponent.SlotButtonClicked -= OnSlotButtonClicked;
      _listView.OnHide -= OnHideClothesList;
    }

    private void Awake()
    {
      // Registry fields are filled early. Show resolves again before it uses them.
      Resolver.Resolve(this);
    }

    public ClothesEntity ClothesEntity
    {
      get
      {
        return _atelier.ClothesEntity;
      }
      set
      {
        _atelier.ClothesEntity = value;
      }
    }

    public void UpdateToNewClothesEntity()
    {
      // Clearing the metaslot makes UpdateMetaslotColor do nothing until a metaslot button selects
      // itself again.
      _currentMetaslot = null;
      UpdateActiveOkButton();
      UpdateButtons();
      HideClothesList();
      UpdateView();
    }

    private void UpdateButtons()
    {
      // The color button starts hidden on every rebuild, and old metaslot buttons are removed
      // before the entity is checked, so a null entity leaves no stale buttons.
      SetActiveButtonColor(false);
      MetaslotButtonsContainer.RemoveChildren();
      if (ClothesEntity == null)
        return;
      IsEditMode = ClothesEntity.IsCustom;
      if (IsEditMode)
        _previousState = (ClothesEntity.ClothesInfo as WardrobeClothesInfo).Copy();
      foreach (ClothesMetaslotData current in ClothesEntity.Data.Metaslots.OrderBy(x => x.SortIndex))
      {
        if (current == null)
          continue;
        // Texture metaslots share the one texture button, shown only when there is more than one
        // metastyle to choose from. Every other metaslot gets its own button, in SortIndex order.
        if (current.IsTexture)
        {
          SetActiveButtonTexture(current.Metastyles.Length > 1);
          InitButtonTexture(current);
        }
        else
        {
          GameObject gameObject = UnityEngine.Object.Instantiate(MetaslotButtonPrefab.gameObject);
          ButtonMetaslot component = gameObject.GetComponent<ButtonMetaslot>();
          component.Init(this, current);
          // The first Image found on the button or its children becomes the button's target
          // graphic for press feedback.
          gameObject.GetComponent<Button>().targetGraphic = gameObject.GetComponentInChildren<Image>();
          gameObject.transform.SetParent(MetaslotButtonsContainer, false);
        }
      }
    }

    private void UpdateActiveOkButton()
    {
      _buttonOk.Interactable = ClothesEntity != null;
    }

    public CollectionData CollectionData { get; private set; }

    public bool IsEditMode { get; set; }

    private void InitClothesListView()
    {
      clothesInventoryService.Current = wardrobeObserver.Entity.AtelierClothesInventory.ToClothesEntityInventory();
    }

    private void OnSlotButtonClicked(SlotData slotData)
    {
      _listView.Clear();
      ShowClothesList();
      // For the chosen slot, items are grouped by clothes data id and one item per group is kept,
      // the one with the smallest wardrobe info id. For example, data A with ids 5 and 3 and data
      // B with id 7 give A's item 3 and B's item 7.
      using (IEnumerator<ClothesEntity> enumerator = wardrobeObserver.Entity.AtelierClothesInventory.Items.Where(x => x.Data.UseSlot == slotData).ToList().GroupBy(x => x.Data.Id).Select(x => x.FirstOrDefault(y => y.WardrobeClothesInfo.Id == x.Min(t => t.WardrobeClothesInfo.Id))).Select(x => x.GetComponent<ClothesEntity>()).GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          ClothesEntity current = enumerator.Current;
          ClothesViewItem clothesViewItem = UnityEngine.Object.Instantiate(_clothesViewItemPrefab);
          clothesViewItem.transform.SetParent(_listView.ViewItemParent, false);
          clothesViewItem.InitDefault(this, current);
        }
      }
      // The selected slot entity is cleared once the list is filled.
      slotService.SlotEntity = null;
    }

    private IObservable<Unit> LoadClothes()
    {
      // If the current inventory already holds atelier items, a single Unit is emitted at once and
      // no load takes place.
      if (clothesInventoryService.Current != null && clothesInventoryService.Current.Items.Any(x => x.IsAtelier()))
        return Observable.Return(new Unit());
      // Otherwise the wardrobe model is loaded and the current inventory is rebuilt from its
      // atelier inventory.
      return wardrobeObserver.Entity.LoadModel().Do(_ => clothesInventoryService.Current = wardrobeObserver.Entity.AtelierClothesInventory.ToClothesEntityInventory());
    }

    public void UpdateView(ButtonMetaslot metaslot)
    {
      _currentMetaslot = metaslot;
      UpdateView();
    }

    private void UpdateView()
    {
      // The old preview is always removed. OK is interactable only while an entity is shown.
      _viewContainer.RemoveChildren();
      if (ClothesEntity != null)
      {
        GameObject gameObject = ClothesEntity.CreateGameObject(false, true);
        gameObject.transform.SetParent(_viewContainer, false);
        // The preview is scaled by the configured view scale, which is 1 on every axis unless set.
        gameObject.transform.localScale = _viewScale;
        _buttonOk.Interactable = true;
      }
      else
        _buttonOk.Interactable = false;
    }

    public void UpdateMetaslotColor(Color color)
    {
      if (_currentMetaslot == null)
        return;
      _currentMetaslot.UpdateColor(color);
    }

    public void Show()
    {
      Resolver.Resolve(this);
      // The blocker added here is removed in both the error and the completion handler, so input
      // comes back whichever way the load ends.
      enableInputService.AddBlocker(this);
      if (ClothesEntity == null)
      {
        SetActiveButtonColor(false);
        SetActiveButtonTexture(false);
      }
      _tryOnView.Hide();
      this.gameObject.SetActive(true);
      // Items are ignored. The list source is set up only when loading has finished or failed.
      LoadClothes().Subscribe(_ => {}, e =>
      {
        InitClothesListView();
        enableInputService.RemoveBlocker(this);
      }, () =>
      {
        InitClothesListView();
        enableInputService.RemoveBlocker(this);
      });
    }

    public void Hide()
    {
      this.gameObject.SetActive(false);
      // Hiding also clears the selected slot entity.
      slotService.SlotEntity = null;
    }

    public void ShowClothesList()
    {
      _listView.gameObject.SetActive(true);
      _buttonOk.gameObject.SetActive(false);
    }

    public void HideClothesList()
    {
      _listView.gameObject.SetActive(false);
      // The OK button is restored here too, not only through the list view's OnHide event.
      OnHideClothesList();
    }

    public void HideColorPicker()
    {
      _colorPicker.gameObject.SetActive(false);
    }

    public void SetActiveButtonColor(bool isActive)
    {
      _buttonColor.gameObject.SetActive(isActive);
    }

    public void SetActiveButtonTexture(bool isActive)
    {
      _buttonTexture.gameObject.SetActive(isActive);
    }

    public void SetActiveMetaslotPanel(bool isActive)
    {
      _slotComponent.SetActive(isActive);
    }

    public void InitButtonTexture(ClothesMetaslotData metaslot)
    {
      _buttonTexture.Init(this, metaslot);
    }

    public void ResetClothes()
    {
      // Without a snapshot, which exists only in edit mode, there is nothing to restore. A copy goes
      // back, so the snapshot stays as it was for the next cancel.
      if (ClothesEntity == null || !IsEditMode)
        return;
      ClothesEntity.ClothesInfo = _previousState.Copy();
    }

    private void OnHideClothesList()
    {
      _buttonOk.gameObject.SetActive(true);
    }

    private void OnButtonOkClick()
    {
      // The view is hidden before the clothes are stored.
      Hide();
      _atelier.StoreClothes();
    }

    private void OnButtonColorClick()
    {
      // When locked, an unlock is tried. Once it completes the picker opens if it is unlocked now;
      // still locked, the popup stays closed (asking again would reopen it without end).
      if (unblockCheckService.IsUnlocked)
        _colorPicker.gameObject.SetActive(true);
      else
        unblockCheckService.TryUnblock(true).Subscribe<UnblockState>((Action<UnblockState>) (_ => {}), (Action<Exception>) (e => errorMessageBoxService.Show(e)), (Action) (() => _colorPicker.gameObject.SetActive(unblockCheckService.IsUnlocked)));
    }
  }
}
