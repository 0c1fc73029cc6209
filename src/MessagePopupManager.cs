/*
 * Shows one modal pop-up with a title, a body and either a single confirm button or a yes/no pair,
 * and stores the callbacks to run when a button is clicked. Every public ShowMessage overload
 * passes its work to ShowStandardMessage or ShowQuestionMessage, which fill the labels, switch the
 * button containers and hide the ad banner. An optional click-block time keeps a blocking widget
 * up: Update counts it down, then plays a fade tween whose finish handler hides the widget.
 * OnYesClick and OnNoClick run the stored callback and close the pop-up, unless that callback
 * opened a new one.
 */
using UnityEngine;

public class MessagePopupManager : MonoBehaviour
{
    // Public member data
    public static MessagePopupManager Instance;

    public GameObject Container;
    public UILabel TitleLabel;
    public UILabel BodyLabel;

    public GameObject YesContainer;
    public GameObject NoContainer;
    public GameObject OkContainer;

    public UILabel YesLabel;
    public UILabel NoLabel;
    public UILabel OkLabel;

    /// <summary>
    /// Standard pop-ups also store their confirm callback in StoredYesFunction, so the yes and OK
    /// paths share it.
    /// </summary>
    private CallbackFunction StoredYesFunction;
    private CallbackFunction StoredNoFunction;

    public delegate void CallbackFunction();

    public UIWidget ClickBlockWidget;
    public UITweener ClickBlockTween;
    /// <summary>
    /// Built once in Awake and reused, so the same delegate object can be added to the tween's
    /// finish list and later removed from it.
    /// </summary>
    EventDelegate ClickblockTweenFinishedFunction;

    /// <summary>
    /// Seconds left before the click blocker starts fading. Zero or below means no countdown is
    /// running.
    /// </summary>
    private float ClickBlockTimeRemaining;

    /// <summary>
    /// Both Show methods clear this, and both click handlers set it before running a callback, so a
    /// callback that opens another pop-up can be detected afterwards.
    /// </summary>
    private bool ShouldRunCleanup;

    void Awake()
    {
        // The first instance to wake becomes the shared one. Later instances leave Instance
        // pointing at it.
        Instance = (Instance == null) ? this : Instance;

        // Binds to the handler by method name, so renaming OnClickBlockTweenFinish breaks the
        // fade's finish callback without a compile error.
        ClickblockTweenFinishedFunction = new EventDelegate(this, "OnClickBlockTweenFinish");
    }

    #region Show message

    public void ShowMessage(string Title, string Body)
    {
        ShowStandardMessage(Title, Body);
    }

    /// <summary>
    /// Overloads that take a click-block time pass the default button text explicitly, because the
    /// time is the last optional parameter.
    /// </summary>
    public void ShowMessage(string Title, string Body, float ClickBlockTime)
    {
        ShowStandardMessage(Title, Body, null, "Ok", ClickBlockTime);
    }

    public void ShowMessage(string Title, string Body, CallbackFunction Y)
    {
        ShowStandardMessage(Title, Body, Y);
    }

    public void ShowMessage(string Title, string Body, CallbackFunction Y, float ClickBlockTime)
    {
        ShowStandardMessage(Title, Body, Y, "Ok", ClickBlockTime);
    }


    public void ShowMessage(string Title, string Body, CallbackFunction Y, string ConfirmString)
    {
        ShowStandardMessage(Title, Body, Y, ConfirmString);
    }

    public void ShowMessage(string Title, string Body, CallbackFunction Y, string ConfirmString, float ClickBlockTime)
    {
        ShowStandardMessage(Title, Body, Y, ConfirmString, ClickBlockTime);
    }


    public void ShowMessage(string Title, string Body, CallbackFunction Y, CallbackFunction N)
    {
        ShowQuestionMessage(Title, Body, Y, N);
    }

    public void ShowMessage(string Title, string Body, CallbackFunction Y, CallbackFunction N, float ClickBlockTime)
    {
        ShowQuestionMessage(Title, Body, Y, N, "Yes", "No", ClickBlockTime);
    }

    public void ShowMessage(string Title, string Body, CallbackFunction Y, CallbackFunction N, string YesString, string NoString)
    {
        ShowQuestionMessage(Title, Body, Y, N, YesString, NoString);
    }

    public void ShowMessage(string Title, string Body, CallbackFunction Y, CallbackFunction N, string YesString, string NoString, float ClickBlockTime)
    {
        ShowQuestionMessage(Title, Body, Y, N, YesString, NoString, ClickBlockTime);
    }

    private void ShowStandardMessage(string Title, string Body, CallbackFunction Y = null, string ConfirmString = "Ok", float ClickBlockTime = 0.0f)
    {
        ShouldRunCleanup = false;

        Container.SetActive(true);
        TitleLabel.text = Title;
        BodyLabel.text = Body;

        YesContainer.SetActive(false);
        NoContainer.SetActive(false);
        OkContainer.SetActive(true);

        OkLabel.text = ConfirmString;

        StoredYesFunction = Y;

        // A positive time shows the blocker fully opaque with its tween stopped, so the fade waits
        // for Update. Zero or a negative time hides the blocker at once.
        ClickBlockTimeRemaining = ClickBlockTime;

        if (ClickBlockTimeRemaining > 0.0f)
        {
            ClickBlockWidget.cachedGameObject.SetActive(true);
            ClickBlockWidget.alpha = 1.0f;
            ClickBlockTween.enabled = false;
        }
        else
        {
            ClickBlockWidget.cachedGameObject.SetActive(false);
        }

        // The banner stays hidden while a pop-up is up. Only CleanupStoredFunctions shows it
        // again.
        AdMob_Manager.Instance.HideBanner(true);
    }

    private void ShowQuestionMessage(string Title, string Body, CallbackFunction Y, CallbackFunction N,
                                     string YesString = "Yes", string NoString = "No", float ClickBlockTime = 0.0f)
    {
        ShouldRunCleanup = false;

        Container.SetActive(true);
        TitleLabel.text = Title;
        BodyLabel.text = Body;

        YesContainer.SetActive(true);
        NoContainer.SetActive(true);
        OkContainer.SetActive(false);

        YesLabel.text = YesString;
        NoLabel.text = NoString;

        StoredYesFunction = Y;
        StoredNoFunction = N;


        ClickBlockTimeRemaining = ClickBlockTime;

        if (ClickBlockTimeRemaining > 0.0f)
        {
            ClickBlockWidget.cachedGameObject.SetActive(true);
            ClickBlockWidget.alpha = 1.0f;
            ClickBlockTween.enabled = false;
        }
        else
        {
            ClickBlockWidget.cachedGameObject.SetActive(false);
        }

        AdMob_Manager.Instance.HideBanner(true);
    }

    #endregion

    // Update is called once per frame
    void Update()
    {
        if (ClickBlockTimeRemaining > 0.0f)
        {
            // Counts down in unscaled time, so the block still runs out while Time.timeScale is
            // zero, and the value clamps at zero. For example, 0.01 left with a 0.0167 frame
            // becomes 0 rather than -0.0067, and the fade starts that same frame.
            ClickBlockTimeRemaining = ((ClickBlockTimeRemaining - Time.unscaledDeltaTime) <= 0.0f) ? (0.0f) : (ClickBlockTimeRemaining - Time.unscaledDeltaTime);
            if(ClickBlockTimeRemaining <= 0.0f)
            {
                // Starts the tween, rewinds it to its beginning, then registers the finish
                // handler. This runs once per countdown, because the countdown only reaches zero
                // once.
                ClickBlockTween.PlayForward();
                ClickBlockTween.ResetToBeginning();
                ClickBlockTween.SetOnFinished(ClickblockTweenFinishedFunction);
            }
        }
    }

    void OnClickBlockTweenFinish()
    {
        // Removes the delegate it was registered with, then hides the blocking widget.
        ClickBlockTween.RemoveOnFinished(ClickblockTweenFinishedFunction);
        ClickBlockWidget.cachedGameObject.SetActive(false);
    }

    public void OnYesClick()
    {
        // Set before the callback runs. If the callback calls ShowMessage, this flips back to
        // false and the new pop-up stays open with its own callbacks.
        ShouldRunCleanup = true;

        if (StoredYesFunction != null)
        {
            StoredYesFunction.Invoke();
        }

        if(ShouldRunCleanup)
        {
            CleanupStoredFunctions();
        }
        else
        {
            // The callback opened another pop-up, so the banner stays hidden under it.
            AdMob_Manager.Instance.HideBanner(true);
        }
    }

    public void OnNoClick()
    {
        // Same scheme as OnYesClick, using the stored no callback.
        ShouldRunCleanup = true;

        if (StoredNoFunction != null)
        {
            StoredNoFunction.Invoke();
        }

        if(ShouldRunCleanup)
        {
            CleanupStoredFunctions();
        }
        else
        {
            // The callback opened another pop-up, so the banner stays hidden under it.
            AdMob_Manager.Instance.HideBanner(true);
        }
    }

    /// <summary>
    /// Drops both callbacks so an old one cannot fire on a later pop-up, closes the pop-up and
    /// brings the banner back.
    /// </summary>
    private void CleanupStoredFunctions()
    {
        StoredYesFunction = null;
        StoredNoFunction = null;

        Container.SetActive(false);

        AdMob_Manager.Instance.ShowBanner(false);
    }
}
