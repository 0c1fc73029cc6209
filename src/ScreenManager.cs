using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScreenManager : MonoBehaviour 
{
    #region VARIABLE

        //Enums
        public enum ScreenType
        {
            Loading,
            Menu,
            Ingame,
            Pause,
            Backscreen,
            OutOfFuel,
            BikeSelect,
            ControlSelectAdvanced,
            OutOfHealth,
            UnlockEverything,
            MoreCoins,
            Options,
            Unknown
        }
        //Visual Ref
        public List<GameObject> ScreenObj = new List<GameObject>();
        public GameObject BikeSelectionBikes;
        public GameObject ActiveWeapon;			//What weapon is the player currently using?
        public GameObject WeaponSelection;		//Which weapons should be view while this menu is active?

        //Toggles
        public bool IsWeaponSelectionActive { get; set; }

        //Variables
        public ScreenType LastScreen { get; set; }

        private List<ScreenType> ActiveScreens = new List<ScreenType>();
        private List<ScreenQueue> ScreenQueueList = new List<ScreenQueue>();

        public static ScreenManager Instance;

    #endregion


    /// <summary>
    /// Raises the awake event.
    /// </summary>
    private void Awake()
    {
        // The first ScreenManager to wake becomes Instance; later ones do not replace it.
        Instance = Instance == null ? this : Instance;
    }


    /// <summary>
    /// Shows the weapon selection display.
    /// </summary>
    public void ShowWeaponSelection()
    {
        //Update Police Tutorial Icon
        PoliceMissionManager.Instance.TempHidePrompt();

        ActiveWeapon.SetActive(false);
        WeaponSelection.SetActive(true);

        IsWeaponSelectionActive = true;
        // Showing the panel pauses the game; HideWeaponSelection unpauses it, so the two calls
        // must stay paired.
        GameManager.Instance.SetPausedState(true);
        PoliceMissionManager.Instance.HasViewedWeaponSelection = true;
        PoliceMissionManager.Instance.HideTutorials();

        //If we have plenty of coins and haven't just switched yet, demonstrate how it's done
        if ((PlayerManager.Instance.GetPlayerCash() >= 500) && (PlayerManager.Instance.GetWeaponByRefId(1).IsOwned == false) && (PoliceMissionManager.Instance.HasSwitchedWeapons == false))
        {
            //Tutorial Review
            if(SaveDataManager.Instance.PlayerAnalytics.DoShowInitialTutorial == true)
            {
                if(PoliceMissionManager.Instance.IsTutorialActive(5) == false)
                {
                    PoliceMissionManager.Instance.ShowTutorial(5);
                }
            }
        }
    }


    /// <summary>
    /// Hides the weapon selection display.
    /// </summary>
    public void HideWeaponSelection()
    {
        //Hide Police Tutorial Icon
        PoliceMissionManager.Instance.HasSwitchedWeapons = true;
        PoliceMissionManager.Instance.HideTutorials();

        ActiveWeapon.SetActive(true);
        WeaponSelection.SetActive(false);

        IsWeaponSelectionActive = false;
        GameManager.Instance.SetPausedState(false);
        PoliceMissionManager.Instance.TempUnhidePrompt();
    }

    #region SCREEN REQUEST
    /// <summary>
    /// Sets the screen to one specified by parameter.
    /// </summary>
    /// <param name="RequestedScreen">Requested screen.</param>
    /// <param name="CloseOthers">If set to <c>true</c> close others.</param>
    public void SetScreen(ScreenType RequestedScreen, bool CloseOthers = true)
    {
        ScreenQueueList.Add(new ScreenQueue(RequestedScreen, CloseOthers));

        // Only the first queued request starts processing; later ones wait until the running
        // coroutine reaches them.
        if(ScreenQueueList.Count == 1)
        {
            StartCoroutine(ProcessScreenQueue ());
        }
    }
    /// <summary>
    /// Handles the head of the queue over two frames: applies it, waits a frame, logs it, then
    /// dequeues and restarts itself if more requests wait.
    /// </summary>
    private IEnumerator ProcessScreenQueue()
    {
        if(ScreenQueueList.Count > 0)
        {
            yield return null;

            ScreenType LastScreenTemp = GetTopmostScreen();

            // Overlay-like screens and the empty-stack value are never recorded as LastScreen, so
            // it keeps the last full screen to return to.
            if ((LastScreenTemp != ScreenType.Backscreen) && (LastScreenTemp != ScreenType.ControlSelectAdvanced) &&
                (LastScreenTemp != ScreenType.Options)               && (LastScreenTemp != ScreenType.Unknown) && (LastScreenTemp != ScreenType.Loading))
            {
                LastScreen = LastScreenTemp;
            }

            //Get what screen we want to open and whether we want to close the others
            ScreenType RequestedScreen = ScreenQueueList[0].Type;
            bool CloseOthers = ScreenQueueList[0].CloseOthers;

            //If we are closing a Bike selection screen then toggle the Bikes off
            if(IsScreenActive(ScreenType.BikeSelect) == true)
            {
                // Bikes are hidden only when another screen replaces BikeSelect; opening a screen
                // on top without closing others leaves them visible.
                if((RequestedScreen != ScreenType.BikeSelect) && (CloseOthers == true))
                {
                    NGUITools.SetActive(BikeSelectionBikes, false);
                }
            }
            else
            {
                if(RequestedScreen == ScreenType.BikeSelect)
                {
                    NGUITools.SetActive(BikeSelectionBikes, true);
                    SaveDataManager.Instance.PlayerAnalytics.HasEverOpenedBikeSelect = true;
                    SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
                }
            }

            //Turn on the requested screen
            NGUITools.SetActive(ScreenObj[(int)RequestedScreen], true);

            //If we want to close others, do so AND dont allow the same screen to be closed
            if(CloseOthers == true)
            {
                for (int i = 0; i < ScreenObj.Count; i++)
                {
                    // Skipping the requested index keeps the screen just switched on from being
                    // closed again.
                    if ((i != (int)RequestedScreen) && (ScreenObj[i].activeSelf == true))
                    {
                        NGUITools.SetActive(ScreenObj[i], false);
                    }
                }
            }

            //Wait a frame to process the next screen request
            yield return null;

            //Lastly, log the screen
            LogScreen(RequestedScreen);
            // Screens closed above leave the list, so it holds only what is shown
            if (CloseOthers == true)
            {
                ActiveScreens.RemoveAll(Screen => !ScreenObj[(int)Screen].activeSelf);
            }
            // The request is removed only after it has been shown and logged, so the list stays
            // non-empty meanwhile and SetScreen starts no second coroutine; removing earlier would
            // let two runs overlap.
            ScreenQueueList.RemoveAt(0);
        
            //If there are screens in the Queue then process the next one
            if(ScreenQueueList.Count > 0)
            {
                StartCoroutine(ProcessScreenQueue());
            }
        }
    }
    #endregion

    #region HIDE SCREEN
    /// <summary>
    /// Hides the screen specified by  parameter.
    /// </summary>
    /// <param name="RequestedScreen">Requested screen.</param>
    public void HideScreen(ScreenType RequestedScreen)
    {
        //Hide the requested screen
        if(ScreenObj[(int)RequestedScreen].activeSelf == true)
        {
            ScreenObj[(int)RequestedScreen].SetActive(false);
    
            //Move the Current Screen down and the previous up
            ActiveScreens.Remove(RequestedScreen);

            //And log the focused screen, if one is left
            if (ActiveScreens.Count > 0)
            {
                LogScreen(ActiveScreens[ActiveScreens.Count - 1]);
            }
        }
    }
    #endregion

    #region ADD SCREEN
    /// <summary>
    /// Adds new screen to the active screens list.
    /// </summary>
    /// <param name="RequestedScreen">Requested screen.</param>
    public void AddScreenToActiveOrBringToFront(ScreenType RequestedScreen)
    {
        //Remove the requested screen from its current position (if any)
        if(ActiveScreens.Contains(RequestedScreen) == true)
        {
            // Removing inside a forward loop skips the element after each removal; since the list
            // is kept free of duplicates by this method, at most one match is expected.
            for (int i = 0; i < ActiveScreens.Count; i++)
            {
                if (ActiveScreens[i] == RequestedScreen)
                {
                    ActiveScreens.RemoveAt (i);
                }
            }
        }
        
        //Then add it to the end of the queue
        ActiveScreens.Add (RequestedScreen);
    }
    #endregion

    #region BOOLEANS
    /// <summary>
    /// Determines whether this instance is ingame.
    /// </summary>
    /// <returns><c>true</c> if this instance is ingame; otherwise, <c>false</c>.</returns>
    public bool IsIngame()
    {
        return IsScreenTopmost(ScreenType.Ingame);
    }

    /// <summary>
    /// Determines whether the screen specified by parameter is active.
    /// </summary>
    /// <returns><c>true</c> if this instance is screen active the specified RequestedScreen; otherwise, <c>false</c>.</returns>
    /// <param name="RequestedScreen">Requested screen.</param>
    public bool IsScreenActive(ScreenType RequestedScreen)
    {
        // Equivalent to indexing ScreenObj directly, but returns false instead of throwing when
        // the enum value lies past the list's end.
        for (int i = 0; i < ScreenObj.Count; i++)
        {
            if (i == (int)RequestedScreen)
            {
                return ScreenObj[i].activeSelf;
            }
        }
        
        return false;
    }

    /// <summary>
    /// Determines whether the screen specified by parameter is topmost.
    /// </summary>
    /// <returns><c>true</c> if this instance is screen topmost the specified RequestedScreen; otherwise, <c>false</c>.</returns>
    /// <param name="RequestedScreen">Requested screen.</param>
    public bool IsScreenTopmost(ScreenType RequestedScreen)
    {
        //Are there any screens enqueued?
        if(ActiveScreens.Count > 0)
        {
            //Is the specified screen topmost?
            return RequestedScreen == ActiveScreens[ActiveScreens.Count - 1];
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Gets the topmost screen.
    /// </summary>
    /// <returns>The topmost screen.</returns>
    public ScreenType GetTopmostScreen()
    {
        if(ActiveScreens.Count > 0)
        {
            return ActiveScreens[ActiveScreens.Count - 1];
        }
        else
        {
            // Unknown stands for an empty stack; ProcessScreenQueue treats it like an overlay and
            // leaves LastScreen unchanged.
            return ScreenType.Unknown;
        }
    }
    #endregion

    #region ANALYTICS LOGGING

    /// <summary>
    /// Logs the screen.
    /// </summary>
    /// <param name="RequestedScreen">Requested screen.</param>
    private void LogScreen(ScreenType RequestedScreen)
    {
        //First, check to see if we should order this screen
        AddScreenToActiveOrBringToFront(RequestedScreen);

        switch(RequestedScreen)
        {
            case ScreenType.Loading:
                GoogleAnalytics.Instance.LogScreen("Loading");
                    SetShowSmartBanner (true);
                    break;
            case ScreenType.Menu:
                GoogleAnalytics.Instance.LogScreen("Main Menu");
                    SetShowSmartBanner (true);
                    break;
            case ScreenType.Ingame:
                GoogleAnalytics.Instance.LogScreen("Ingame");
                    // In-game and unlock screens put the banner at the top instead of the default
                    // bottom.
                    SetShowSmartBanner (true, false, GoogleMobileAds.Api.AdPosition.Top);
                    break;
            case ScreenType.Pause:
                GoogleAnalytics.Instance.LogScreen("Pause");
                    SetShowSmartBanner (true, true);
                    break;
            case ScreenType.Options:
                GoogleAnalytics.Instance.LogScreen("Options");
                    SetShowSmartBanner (true, true);
                    break;
            case ScreenType.Backscreen:
                GoogleAnalytics.Instance.LogScreen("Backscreen");
                    SetShowSmartBanner (false, true);
                    break;
            // Out of fuel and death leave the banner as the previous screen set it.
            case ScreenType.OutOfFuel:
                GoogleAnalytics.Instance.LogScreen("Out of Fuel");
                    break;
            case ScreenType.OutOfHealth:
                GoogleAnalytics.Instance.LogScreen("Death");
                    break;
            case ScreenType.UnlockEverything:
                GoogleAnalytics.Instance.LogScreen("Unlock Everything");
                    SetShowSmartBanner (true, false, GoogleMobileAds.Api.AdPosition.Top);
                    break;
            case ScreenType.MoreCoins:
                GoogleAnalytics.Instance.LogScreen("More Coins");
                    SetShowSmartBanner (false, true);
                    break;
            case ScreenType.ControlSelectAdvanced:
                GoogleAnalytics.Instance.LogScreen("Control Select Advanced");
                    SetShowSmartBanner (false, true);
                    break;
            case ScreenType.BikeSelect:
                GoogleAnalytics.Instance.LogScreen("Vehicle Selection");
                    SetShowSmartBanner (false, true);
                    break;
            default:
                GoogleAnalytics.Instance.LogScreen("Unknown Screen");
                    SetShowSmartBanner (false);
                    break;
        }
    }

    /// <summary>
    /// Sets whether to show smart banner, and where to put it
    /// </summary>
    /// <param name="DoShow">If set to <c>true</c> do show.</param>
    /// <param name="IsOverlay">Is overlay.</param>
    /// <param name="AdPosition">Ad position.</param>
    public void SetShowSmartBanner(bool DoShow, bool IsOverlay = false, GoogleMobileAds.Api.AdPosition AdPosition = GoogleMobileAds.Api.AdPosition.Bottom)
    {
        // IsOverlay matters only when hiding, and AdPosition only when showing.
        if (DoShow == true)
        {
            AdMob_Manager.Instance.LoadBanner(GoogleMobileAds.Api.AdSize.SmartBanner, AdPosition, true);
        }
        else
        {
            AdMob_Manager.Instance.HideBanner(IsOverlay);
        }
    }
    #endregion
}

[System.Serializable]
public class PlaySoundAudioData
{
    public GameObject Obj;
    public AudioSource Source;
    public bool IsPlaying { get; set; }
    public bool IsPaused { get; set; }
    public SoundManager.SoundList SoundRef;
}
