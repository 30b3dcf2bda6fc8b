/*
 * Shows a report of one defence fight taken from a notification: a win or loss heading with a
 * matching background colour, the opponent's name and clan, gold and mana, trophies, stars,
 * percentage, elapsed time and league badge. ShowWindow unpacks the params and passes the
 * notification to ShowWindowInternal. That method first clears and saves the defence alert flag,
 * then fills each label. Closing the popup, through the close action or the OkayButton, opens the
 * notification popup on its defence category and skips the popup queue.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using static Usefull;
using Color = UnityEngine.Color;

public class DefenceRaportPopup : BasePopup
{
    /// <remarks>
    /// Overview:
    /// Main label defining win/loss/draw
    /// Player name
    /// Player clan
    /// Gold lost/gained
    /// Mana lost/gained
    /// Player trophies
    /// Result trophies
    /// Result percentage
    /// League name
    /// Time since the fight
    /// 
    /// Result stars
    /// </remarks>
    public class DefenceRaportPopupParams : BasePopup.PopupParams
    {
        /// <summary>
        /// The notification whose fields fill the labels; ShowWindow reads it each time the popup
        /// is shown.
        /// </summary>
        public NotificationCategoryHelper.SingleNotification LastDefenceNotification;

        public DefenceRaportPopupParams(NotificationCategoryHelper.SingleNotification notif, float fadeTime = 0.2f) : base(fadeTime)
        {
            LastDefenceNotification = notif;
        }
    }

    #region Inspector
    public TextFieldExtension ResultMainLabel;
    public TextFieldExtension PlayerNameLabel;
    public TextFieldExtension PlayerClanLabel;
    public TextFieldExtension LootedGoldLabel;
    public TextFieldExtension LootedManaLabel;
    public TextFieldExtension PlayerTrophiesLabel;
    public TextFieldExtension ResultTrophiesLabel;
    public TextFieldExtension ResultPrcentageLabel;
    public TextFieldExtension TimeSinceLabel;
    public GameObject PagonControl;
    /// <summary>
    /// Gameobject containing the background that can be colored.
    /// </summary>
    public GameObject BackgroundSprite;
    /// <summary>
    /// Must hold at least three star objects, since LightUpStars indexes the first three whatever
    /// the star count.
    /// </summary>
    public List<GameObject> ResultStars;
    /// <summary>
    /// Applied to the background sliced sprite on a win; backgroundLoseColor is applied on a loss.
    /// </summary>
    public Color backgroundWinColor;
    public Color backgroundLoseColor;
    #endregion

    #region MonoBehaviour
    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
    #endregion

    #region Builder
    public override void ShowWindow(PopupParams showParams)
    {
        base.ShowWindow(showParams);
        // The notification and the fade time both come from the same params, so showParams must be
        // a DefenceRaportPopupParams; with any other type the cast yields null and the member
        // access throws.
        ShowWindowInternal((showParams as DefenceRaportPopupParams).LastDefenceNotification, (showParams as DefenceRaportPopupParams).fFadingTime);
    }

    protected void ShowWindowInternal(NotificationCategoryHelper.SingleNotification notification, float fFadeTime)
    {
        base.ShowWindowInternal(fFadeTime);

        // We are showing the popup (again!). From now on, this popup won't be autoshown when the player goes back to the main menu
        Singleton.DataManager.TemporaryManager.Writer.SetDefenceNotificationAlert(false);
        // Saved straight away rather than left in memory, so the cleared flag is stored before the
        // labels are filled.
        Singleton.DataManager.TemporaryManager.SaveImmediatelyTemporaryData();
        // Only WIN and LOSS set the heading and background colour; any other result leaves both as
        // they were from the prefab or an earlier showing.
        switch (notification.ResultType)
        {
            case NotificationPopup.EResult.WIN:
                ResultMainLabel.GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton.TextManager.GetText("DEFENCEKWIN"), true);
                BackgroundSprite.GetComponent<tk2dSlicedSprite>().color = backgroundWinColor;
                break;
            case NotificationPopup.EResult.LOSS:
                ResultMainLabel.GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton.TextManager.GetText("DEFENCELOSE"), true);
                BackgroundSprite.GetComponent<tk2dSlicedSprite>().color = backgroundLoseColor;
                break;
            default:
                break;
        }


        PlayerNameLabel.SetTextOnLabel(notification.PlayerName, true);
        PlayerClanLabel.SetTextOnLabel(notification.PlayerClan, true);
        // The gold and mana labels resize their controls to fit the text with a 5-unit margin, so
        // the parent containers are realigned below to match the new widths.
        LootedGoldLabel.SetTextAndUpdateControlWidth(notification.Gold.ToString(), 5f, LootedGoldLabel.gameObject);
        LootedManaLabel.SetTextAndUpdateControlWidth(notification.Mana.ToString(), 5f, LootedManaLabel.gameObject);
        LootedGoldLabel.transform.parent.GetComponent<BaseControlContainer>().AlignControls();
        LootedManaLabel.transform.parent.GetComponent<BaseControlContainer>().AlignControls();
        PlayerTrophiesLabel.SetTextOnLabel(notification.PlayerTrophies.ToString(), true);
        ResultTrophiesLabel.SetTextOnLabel(notification.TrophiesGet.ToString(), true);
        // Elapsed time is the current real UTC time from TimeMachine minus the notification
        // timestamp; SetTime formats it for display.
        SetTime(Singleton.TimeMachine.GetRealUtcTime().Subtract(notification.Timestamp));

        LightUpStars(notification.StarCount);

        ResultPrcentageLabel.SetTextOnLabel(notification.Percentage.ToString() + "%", true);

        // The league badge is chosen from the opponent's trophy count, the same value shown in
        // PlayerTrophiesLabel.
        PagonControl.GetComponent<PagonControl>().SetPagon(notification.PlayerTrophies);
    }

    protected override void OnUserClosePopup()
    {
        base.OnUserClosePopup();

        // Show NotificationPopup with defence opened
        ShortCalls.ShowPopup(PopupManager.EPopupType.NOTIFICATION_POPUP, new NotificationPopup.NotificationPopupParams(NotificationPopup.ENotificationCategory.NOTIFICATION_DEFENCE), ignoreQueue: true);
    }

    /// <summary>
    /// Fills in the yellow stars signifying the score of the attack
    /// </summary>
    private void LightUpStars(int HowMany)
    {
        // Each of the first three stars is activated, then the first HowMany get star01 and the
        // rest get star02; for example, HowMany 2 gives two star01 and one star02, zero or less
        // gives three star02, and more than 3 gives three star01.
        for (int i = 0; i < 3 /*been using max 3 stars so far*/; i++)
        {
            ResultStars[i].GetComponent<BaseControl>().Activate();
            if (i < HowMany)
                Usefull.Sprite.ChangeSprite(ResultStars[i], "star01");
            else
                Usefull.Sprite.ChangeSprite(ResultStars[i], "star02");
        }
    }

    private void SetTime(TimeSpan timeSinceFight)
    {
        string sTimeSinceFight = string.Empty;

        // Adds days, hours and minutes in turn and skips any part that is zero: 1 day, 0 hours and
        // 5 minutes gives "1d 5m " followed by the NOTIFTIMESTAMP text. Under a minute every part
        // is zero, so the string stays empty, no suffix is added and the label is blanked.
        if (timeSinceFight.Days != 0)
            sTimeSinceFight += timeSinceFight.Days.ToString() + "d ";
        if (timeSinceFight.Hours != 0)
            sTimeSinceFight += timeSinceFight.Hours.ToString() + "h ";
        if (timeSinceFight.Minutes != 0)
            sTimeSinceFight += timeSinceFight.Minutes.ToString() + "m ";

        if (!string.IsNullOrEmpty(sTimeSinceFight))
            sTimeSinceFight += Singleton.TextManager.GetText("NOTIFTIMESTAMP");

        TimeSinceLabel.SetTextOnLabel(sTimeSinceFight, true);
    }
    #endregion

    #region GUI
    protected override void OnWindowButtonClick(GameObject button)
    {
        base.OnWindowButtonClick(button);
        switch (button.name)
        {
            case "OkayButton":
                // Hides with a fixed 0.2 second fade rather than the params fade time, then opens
                // the defence notifications the same way a user close does.
                Hide(0.2f);
                ShortCalls.ShowPopup(PopupManager.EPopupType.NOTIFICATION_POPUP, new NotificationPopup.NotificationPopupParams(NotificationPopup.ENotificationCategory.NOTIFICATION_DEFENCE), ignoreQueue: true);
                break;
            default:
                break;
        }
    }
    #endregion
}
