/*
 * Runs the login initialization step. On entering the state it creates the local user and loads
 * the wardrobe model. Once loading completes, it publishes the loaded clothes inventory and
 * current look to shared services and switches to the configured next state. RequestErrorException
 * wraps a protocol request error and builds its message through localization when the message is
 * read.
 */
using System;
using Services;
using UnityEngine;
using UniRx;

namespace UI.Login
{
    [DisallowMultipleComponent]
    public class InitializationUI : UIStateComponent
    {
        [FromRegistry]
        private UIService ui;

        [FromRegistry]
        private ErrorMessageBoxService errorMessageBoxService;

        [SerializeField]
        private UIState nextState;

        [FromRegistry]
        private WardrobeObserver wardrobeObserver;

        [FromRegistry]
        private CurrentClothesInventoryService currentClothesInventoryService;

        [FromRegistry]
        private CurrentLookService currentLookService;

        public override void OnEnter()
        {
            base.OnEnter();
            ModelUtility.CreateOwnUser();
            // Only completion moves on to the next state. An error, also one thrown while loading,
            // shows a message and stays in this state.
            Observable.Return(Unit.Default).SelectMany(_ => wardrobeObserver.Entity.LoadModel(), (_, x) => x).Subscribe(
                        _ =>
                        {
                        },
                        e =>
                        {
                            errorMessageBoxService.Show(e);
                        },
                        () =>
                        {
                            // The inventory is published before the look is set, because slot
                            // views built for a look search the current inventory service for
                            // clothes and log an error while it is still null.
                            currentClothesInventoryService.Current = wardrobeObserver.Entity.ClothesInventory;
                            currentLookService.SetLook(wardrobeObserver.Entity.WardrobeLookInventoryEntity.CurrentWardrobeLook.GetComponent<Model.LookEntity>());
                            ui.GoToState(nextState);
                        });
        }
    }

    public class RequestErrorException : Exception
    {
        public Protocol.RequestError RequestError;

        public RequestErrorException(Protocol.RequestError error)
        {
            this.RequestError = error;
        }

        public override string Message
        {
            get
            {
                // The text is localized on every read, so it follows whatever the registry's
                // localization service returns at that moment.
                var localizationService = Registry.GetService<LocalizationService>();
                return localizationService.GetError(RequestError);
            }
        }
    }
}
