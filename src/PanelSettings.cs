/*
 * Holds the settings screen: music and sound toggles, achievement access, social links and the
 * version number, inside a clipped drag panel. OnAwake subscribes to the static GPGManager sign-in
 * events and OnDestroy removes them; each handler refreshes the achievement text through Localize.
 * OnStart wires the clicks, then calls FitToScreen before Localize, because Localize positions the
 * audio tab from the bounds that FitToScreen caches. The audio toggles write both an AudioManager
 * volume and a PlayerPrefs mute flag, and UpdateMusic and UpdateSFX restyle the buttons from those
 * two values. SelectLanguage saves the chosen language, reloads the strings and asks UIManager to
 * re-localize.
 */
using UnityEngine;

public class PanelSettings : RGUIPanel {
    /// <summary>
    /// Height of the drag panel's clip window; its width comes from _outer.
    /// </summary>
    private const float CLIP_HEIGHT = 1070f;

    private const float PADDING = 24f;

    public UIDraggablePanel DragPanel;

    public RGUIButton ConnectToFB;

    public RGUIButton ViewAchievements;

    public RGUIButton SNSFacebook;

    public RGUIButton SNSTwitter;

    public RGUIButton SNSYouTube;

    public RGUIButton AudioTab;

    public RGUIButton ToggleMusic;

    public RGUIButton ToggleSFX;

    public RGUIButton VersionTab;

    public UILabel VersionNumber;

    /// <summary>
    /// Relative bounds cached by FitToScreen; only x is read, as the left edge for the audio tab.
    /// </summary>
    private Vector4 _bounds;

    private string _loginFBText;

    private string _connectFBText;

    private string _disconnectFBText;

    private string _onText;

    private string _offText;

    /// <summary>
    /// _outer is the full row width (screen less 48); _inner is 48 narrower and is split between
    /// the two audio toggles.
    /// </summary>
    private float _outer;

    private float _inner;

    /// <summary>
    /// Intro snaps the scrolled content back to this position each time the panel opens.
    /// </summary>
    private readonly Vector3 DRAG_INIT_POSITION = new Vector3(0, - 140f, - 1f);

    protected override void OnAwake() {
        base.OnAwake();
        // These events are reached through the type, so they are static; OnDestroy removes the
        // same handlers so that they no longer point at this destroyed panel.
        GPGManager.authenticationSucceededEvent += OnAchievementLoginSuccess;
        GPGManager.authenticationFailedEvent += OnAchievementLoginFailure;
        GPGManager.userSignedOutEvent += OnAchievementLogout;
    }

    protected override void OnStart() {
        base.OnStart();
        UIEventListener.Get(ViewAchievements.gameObject).onClick = OnViewAchievements;
        UIEventListener.Get(SNSFacebook.gameObject).onClick = OnSNSFacebook;
        UIEventListener.Get(SNSTwitter.gameObject).onClick = OnSNSTwitter;
        UIEventListener.Get(SNSYouTube.gameObject).onClick = OnSNSYouTube;
        UIEventListener.Get(ToggleMusic.gameObject).onClick = OnClickMusic;
        UIEventListener.Get(ToggleSFX.gameObject).onClick = OnClickSFX;
        if (! AchievementManager.IsUserAuthenticated()) {
            ViewAchievements.iconName = "icon_M_playgames";
        } else {
            ViewAchievements.iconName = "icon_M_playgames";
        }

        FitToScreen();
        Localize();
        // The Facebook link is hidden and its object deactivated right after setup, though
        // FitToScreen still sizes it.
        SNSFacebook.Hide();
        SNSFacebook.gameObject.SetActive(false);
    }

    private void OnDestroy() {
        GPGManager.authenticationSucceededEvent -= OnAchievementLoginSuccess;
        GPGManager.authenticationFailedEvent -= OnAchievementLoginFailure;
        GPGManager.userSignedOutEvent -= OnAchievementLogout;
    }

    public override void Intro(bool instant) {
        base.Intro(false);
        DragPanel.panel.transform.localPosition = DRAG_INIT_POSITION;
        // Uses the _outer from the last FitToScreen call, in OnStart or a previous Intro, because
        // this Intro's FitToScreen runs only afterwards.
        DragPanel.panel.clipRange = new Vector4(0, 0, _outer, CLIP_HEIGHT);
        UpdateLanguageOptions();
        FitToScreen();
    }

    public void UpdateAudioOptions() {
        // UpdateMusic and UpdateSFX use AudioManager.Instance without a check, so this guard
        // covers both.
        if (AudioManager.Instance == null) {
            return;
        }

        UpdateMusic();
        UpdateSFX();
    }

    private void OnClickMusic(GameObject g) {
        if (AudioManager.Instance != null) {
            // Any volume above 0 mutes to 0 and sets the flag to 1; otherwise the volume goes back
            // to 0.5 and the flag is cleared, and UpdateMusic then restyles the button from the
            // new state.
            if (AudioManager.Instance.VolumeMusic > 0f) {
                AudioManager.Instance.VolumeMusic = 0f;
                PlayerPrefs.SetInt("musicMuted", 1);
            } else {
                AudioManager.Instance.VolumeMusic = 0.5f;
                PlayerPrefs.SetInt("musicMuted", 0);
            }

            UIManager.PlayAudio(UIManager.Audio.CONFIRM);
            UpdateMusic();
        }

        UIManager.PlayAudio(UIManager.Audio.MENU);
    }

    private void OnClickSFX(GameObject g) {
        if (AudioManager.Instance != null) {
            if (AudioManager.Instance.VolumeSFX > 0f) {
                AudioManager.Instance.VolumeSFX = 0f;
                PlayerPrefs.SetInt("SFXMuted", 1);
            } else {
                AudioManager.Instance.VolumeSFX = 0.5f;
                PlayerPrefs.SetInt("SFXMuted", 0);
            }

            UIManager.PlayAudio(UIManager.Audio.CONFIRM);
            UpdateSFX();
        }

        UIManager.PlayAudio(UIManager.Audio.MENU);
    }

    private void UpdateMusic() {
        // Shows ON if the volume is above 0 or the flag is 0, and writes the volume back: 0.5 for
        // ON, 0 for OFF, so any other positive volume becomes 0.5. After a mute click (volume 0,
        // flag 1) this takes the OFF branch; after an unmute (0.5, flag 0) it takes ON.
        if (AudioManager.Instance.VolumeMusic > 0f || PlayerPrefs.GetInt("musicMuted", 0) == 0) {
            ToggleMusic.DefaultBaseSprite = "button_small_pressed2";
            ToggleMusic.PressedBaseSprite = "button_small_pressed2";
            ToggleMusic.iconName = "icon_XS_music_default";
            ToggleMusic.Label.color = Palette.WHITE;
            ToggleMusic.Icon.color = Palette.WHITE;
            ToggleMusic.text = UILoc.Localize("ON");
            ToggleMusic.pressed = false;
            AudioManager.Instance.VolumeMusic = 0.5f;
        } else {
            ToggleMusic.DefaultBaseSprite = "button_small_default";
            ToggleMusic.PressedBaseSprite = "button_small_default";
            ToggleMusic.iconName = "icon_XS_music_disabled";
            ToggleMusic.Label.color = Palette.RG1;
            ToggleMusic.Icon.color = Palette.RG1;
            ToggleMusic.text = UILoc.Localize("OFF");
            ToggleMusic.pressed = false;
            AudioManager.Instance.VolumeMusic = 0f;
        }
    }

    private void UpdateSFX() {
        // Same rule as UpdateMusic, using the SFX volume and the "SFXMuted" flag.
        if (AudioManager.Instance.VolumeSFX > 0f || PlayerPrefs.GetInt("SFXMuted", 0) == 0) {
            ToggleSFX.DefaultBaseSprite = "button_small_pressed2";
            ToggleSFX.PressedBaseSprite = "button_small_pressed2";
            ToggleSFX.iconName = "icon_XS_sfx_default";
            ToggleSFX.Label.color = Palette.WHITE;
            ToggleSFX.Icon.color = Palette.WHITE;
            ToggleSFX.text = UILoc.Localize("ON");
            ToggleSFX.pressed = false;
            AudioManager.Instance.VolumeSFX = 0.5f;
        } else {
            ToggleSFX.DefaultBaseSprite = "button_small_default";
            ToggleSFX.PressedBaseSprite = "button_small_default";
            ToggleSFX.iconName = "icon_XS_sfx_disabled";
            ToggleSFX.Label.color = Palette.RG1;
            ToggleSFX.Icon.color = Palette.RG1;
            ToggleSFX.text = UILoc.Localize("OFF");
            ToggleSFX.pressed = false;
            AudioManager.Instance.VolumeSFX = 0f;
        }
    }

    private void OnClickLanguage(GameObject g) {
        UIManager.PlayAudio(UIManager.Audio.MENU);
        // The clicked object's name is passed on as the language file.
        SelectLanguage(g.name);
    }

    private void OnViewAchievements(GameObject g) {
        UIManager.PlayAudio(UIManager.Audio.MENU);
        // If the achievement UI can't be shown, a signed-out user is sent to authenticate, while a
        // signed-in user gets the server error popup.
        if (! AchievementManager.ShowAchievementUI()) {
            if (! AchievementManager.IsUserAuthenticated()) {
                AchievementManager.Instance.AuthenticateUser();
            } else {
                UIManager.Instance.RequestPopup(PopupData.SERVER_ERROR);
            }
        }
    }

    private void OnAchievementLoginSuccess(string str) {
        ViewAchievements.iconName = "icon_M_playgames";
        Localize();
    }

    private void OnGameCenterLogin(bool success) {
        ViewAchievements.iconName = "icon_M_playgames";
        Localize();
    }

    private void OnAchievementLoginFailure(string str) {
        ViewAchievements.iconName = "icon_M_playgames";
        Localize();
    }

    private void OnAchievementLogout() {
        ViewAchievements.iconName = "icon_M_playgames";
        Localize();
    }

    private void OnSNSFacebook(GameObject g) {
        Application.OpenURL("https://www.facebook.com");
    }

    private void OnSNSTwitter(GameObject g) {
        Application.OpenURL("https://twitter.com/examplestudio");
    }

    private void OnSNSYouTube(GameObject g) {
        Application.OpenURL("https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID");
    }

    private void SelectLanguage(string file) {
        // The choice is stored under "Language" before the strings are loaded and UIManager
        // re-localizes.
        PlayerPrefs.SetString("Language", file);
        UILoc.Load(file);
        UIManager.Instance.Localize();
        UpdateLanguageOptions();
    }

    private void UpdateLanguageOptions() {}

    public override void Localize() {
        AudioTab.text = UILoc.Localize("Audio");
        // The left edge comes from the cached bounds plus PADDING, so FitToScreen must have run
        // first.
        AudioTab.left = _bounds.x + PADDING;
        // The text follows the sign-in state; the GPGManager handlers call Localize to refresh it.
        if (! AchievementManager.IsUserAuthenticated()) {
            ViewAchievements.text = UILoc.Localize("ViewAchievementsOff_Android");
        } else {
            ViewAchievements.text = UILoc.Localize("ViewAchievementsOn");
        }

        VersionTab.text = UILoc.Localize("Version");
        VersionNumber.text = GameManager.Version;
        // Each re-localize also re-applies the audio toggles' ON/OFF styles and volumes.
        UpdateAudioOptions();
    }

    protected override void FitToScreen() {
        float margin = 48f;
        _bounds = UIManager.RelativeBounds;
        _outer = UIManager.RelativeSize.x - margin;
        _inner = _outer - margin;
        ViewAchievements.width = _outer;
        SNSFacebook.width = _outer;
        SNSTwitter.width = _outer;
        SNSYouTube.width = _outer;
        // A screen 640 wide gives _outer 592 and _inner 544, so each toggle is (544 - 24) / 2 =
        // 260 wide, inset 12 from its side.
        float half = (_inner - PADDING) * 0.5f;
        ToggleMusic.width = half;
        ToggleMusic.left = 12f;
        ToggleSFX.width = half;
        ToggleSFX.right = - 12f;
        // After the resize, the drag panel is reset and held within its bounds.
        DragPanel.ResetPosition();
        DragPanel.RestrictWithinBounds(true);
    }
}
