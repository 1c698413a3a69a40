/*
 * Describes a popup as plain data: a title, a body, a localized flag, an icon, an array of
 * buttons, a priority and two display flags. Each Button pairs its text and icons with an optional
 * parameterless Delegate. The static presets are single shared instances built once, and every one
 * uses localization keys, a null icon and no black overlay. Button.OK is one object placed in
 * several presets, so changing its Text or Action changes it in every preset that holds it.
 */
using UnityEngine;

/// <summary>
/// What PanelPopup shows: a title, a body, up to three buttons and an optional text box. With
/// localized set, title, body and button texts are localization keys. The presets below are
/// shared templates; UIManager.RequestPopup copies one when a caller swaps in button actions.
/// </summary>
public class PopupData
{
    /// <summary>
    /// Ordered: a higher priority replaces a lower one on screen.
    /// </summary>
    public enum Priority
    {
        /// <summary>
        /// Members take the values 0 to 3 in declaration order, so a new level must be inserted at
        /// its rank.
        /// </summary>
        LOWEST,
        UI,
        GAMEPLAY,
        HIGHEST
    }

    public class Button
    {
        /// <summary>
        /// Any parameterless void method fits, which is how Application.Quit and loginWithFacebook
        /// are passed straight in as actions.
        /// </summary>
        public delegate void Delegate();

        public static readonly Button OK = new Button("OK", true, null, null, null);

        public string Text { get; set; }
        /// <summary>
        /// Localized and both icons are fixed once constructed, while Text and Action stay
        /// settable.
        /// </summary>
        public bool Localized { get; private set; }
        public string DefaultIcon { get; private set; }
        public string PressedIcon { get; private set; }
        /// <summary>
        /// Run after the popup closes; null only closes it.
        /// </summary>
        public Delegate Action { get; set; }

        public Button(string text, bool localized, string defaultIcon, string pressedIcon, Delegate action)
        {
            Text = text;
            Localized = localized;
            DefaultIcon = defaultIcon;
            PressedIcon = pressedIcon;
            Action = action;
        }
    }

    /// <summary>
    /// Quit runs Application.Quit after the popup closes; Cancel, with a null action, only closes
    /// it.
    /// </summary>
    public static readonly PopupData CONFIRM_QUIT = new PopupData("PopupConfirmQuitTitle", "PopupConfirmQuitBody", true, null,
        new Button[] { new Button("Quit", true, null, null, Application.Quit), new Button("Cancel", true, null, null, null) }, Priority.UI);

    public static readonly PopupData CONNECTION_ERROR = new PopupData("PopupConnectionErrorTitle", "PopupConnectionErrorBody", true, null,
        new Button[] { Button.OK, new Button("Cancel", true, null, null, null) }, Priority.HIGHEST);

    public static readonly PopupData NO_INTERNET = new PopupData("PopupNoInternetTitle", "PopupNoInternetBody", true, null,
        new Button[] { Button.OK }, Priority.HIGHEST);

    public static readonly PopupData SERVER_ERROR = new PopupData("PopupServerErrorTitle", "PopupServerErrorBody", true, null,
        new Button[] { Button.OK }, Priority.HIGHEST);

    /// <summary>
    /// The only preset with inputText set, so it is the one that shows the text box.
    /// </summary>
    public static readonly PopupData REDEEM_CODE = new PopupData("PopupRedeemCodeTitle", "PopupRedeemCodeBody", true, null,
        new Button[] { Button.OK, new Button("Cancel", true, null, null, null) }, Priority.UI, true, false);

    public static readonly PopupData FBLOGIN_FAILED = new PopupData("PopupFBLoginFailedTitle", "PopupFBLoginFailedBody", true, null,
        new Button[] { Button.OK }, Priority.HIGHEST);

    /// <summary>
    /// Delete has a null action here, so it only closes the popup unless the caller swaps in an
    /// action.
    /// </summary>
    public static readonly PopupData CONFIRM_DELETE = new PopupData("PopupConfirmDeleteTitle", "PopupConfirmDeleteBody", true, null,
        new Button[] { new Button("Delete", true, null, null, null), new Button("Cancel", true, null, null, null) }, Priority.UI);

    /// <summary>
    /// CoinStore has no action of its own either, so it only closes the popup.
    /// </summary>
    public static readonly PopupData INSUFFICIENT_COINS = new PopupData("PopupInsufficientCoinsTitle", "PopupInsufficientCoinsBody", true, null,
        new Button[] { new Button("CoinStore", true, null, null, null), new Button("Cancel", true, null, null, null) }, Priority.UI);

    public static readonly PopupData FACEBOOK_LOGIN = new PopupData("PopupFacebookLoginTitle", "PopupFacebookLoginBody", true, null,
        new Button[] { new Button("LoginWithFB", true, null, null, loginWithFacebook), new Button("NotNow", true, null, null, null) }, Priority.UI);

    public static readonly PopupData PURCHASE_COMPLETE = new PopupData("PopupPurchaseCompleteTitle", "PopupPurchaseCompleteBody", true, null,
        new Button[] { Button.OK }, Priority.HIGHEST);

    public static readonly PopupData MAX_GAMES = new PopupData("PopupMaxGamesTitle", "PopupMaxGamesBody", true, null,
        new Button[] { Button.OK }, Priority.UI);

    public static readonly PopupData MAX_GAMES_OPPO = new PopupData("PopupMaxGamesOppoTitle", "PopupMaxGamesOppoBody", true, null,
        new Button[] { Button.OK }, Priority.UI);

    public static readonly PopupData ALREADY_PLAYING = new PopupData("PopupAlreadyPlayingTitle", "PopupAlreadyPlayingBody", true, null,
        new Button[] { Button.OK }, Priority.UI);

    public string title;
    public string body;
    public bool localized;
    public string icon;
    public Button[] buttons;
    public Priority priority;
    public bool inputText;
    public bool showOverlaybgBlack;

    /// <summary>
    /// Leaves every field at its default: null texts and buttons, localized false and priority
    /// LOWEST.
    /// </summary>
    public PopupData() { }

    public PopupData(string title, string body, bool localized, string icon, Button[] buttons, Priority priority, bool inputText = false, bool showOverlaybgBlack = false)
    {
        this.title = title;
        this.body = body;
        this.localized = localized;
        this.icon = icon;
        // Keeps the caller's array itself, so later edits to that array show up in this popup.
        this.buttons = buttons;
        this.priority = priority;
        this.inputText = inputText;
        this.showOverlaybgBlack = showOverlaybgBlack;
    }

    /// <summary>
    /// The callers set GameManager.FBLoginLocation before showing FACEBOOK_LOGIN.
    /// </summary>
    private static void loginWithFacebook()
    {
        GameManager.Instance.CreateFacebookAccountAndLogin();
    }
}
