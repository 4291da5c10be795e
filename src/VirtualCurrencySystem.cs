/*
 * Requests a currency update whenever the main menu's camera shot reports leaving the menu, and
 * pauses audio while the offerwall is open, resuming it and raising OnOfferwallClosedAction on
 * close.
 */
using UnityEngine;
using galrerel;
using miberen;
using System;

public class VirtualCurrencySystem : MonoBehaviour {

  public Action OnOfferwallClosedAction;
  
  void Start()
  {
    // Subscribing waits for save loading when a SaveGameManager exists; otherwise it happens at
    // once.
    if(GlobalGameObjects.SaveGameManager != null)
      GlobalGameObjects.SaveGameManager.OnFinishedLoading += Init;
    else
      Init();
  }

  void Init()
  {
    GlobalGameObjects.MainMenuController.onCamerashotEnded += OnMainMenuStateChanged;
  }

  void OnMainMenuStateChanged(bool isNowInMainMenu)
  {
    if(!isNowInMainMenu)
      VirtualCurrencyManager.Instance.RequestCurrencyUpdate("VirtualCurrencyManager");
  }

  public void RequestOfferwall()
  {
    Config.PauseSoundAndMusic(true);
    VirtualCurrencyManager.Instance.RequestOffers("VirtualCurrencyManager");
  }

  public void OnOfferwallClosed()
  {
    Config.PauseSoundAndMusic(false);
    if(OnOfferwallClosedAction != null)
      OnOfferwallClosedAction();
  }
}
