/*
 * Runs the first-time gender choice screen. Intro shows the background, loads the logo for the
 * saved district and shows both choice buttons, and either button routes through OnSelectGender.
 * That handler disables both buttons, sets the save data's gender flag, records in PlayerPrefs
 * that a choice was made, sends an analytics event and requests navigation to the free-run panel.
 * OnStart localizes the text, sizes the frames and buttons from the screen width and wires both
 * click handlers.
 */
using Welderix.Util;
using UnityEngine;

public class PanelSelectGender : RGUIPanel {
    private const string LOGO_PATH = "Prefabs/UI/Textures/";

    private const float MARGIN = 48f;

    private const float PADDING = 80f;

    public PanelBackground Background;

    public UITexture DistrictLogo;

    public RGUIButton Header;

    public RGUIButton ButtonM;

    public RGUIButton ButtonF;

    public UISprite Frame;

    public UISprite Subframe;

    public UILabel Content;

    private Vector2 _screen;

    protected override void OnStart() {
        base.OnStart();
        Localize();
        FitToScreen();
        UIEventListener.Get(ButtonM.gameObject).onClick = OnSelectGender;
        UIEventListener.Get(ButtonF.gameObject).onClick = OnSelectGender;
    }

    public override void Intro(bool instant) {
        Background.Intro(false);
        base.Intro(false);
        int district = GameManager.SaveData.GetDistrict();
        // "d2" pads to two digits, so district 3 gives "district03" and the path
        // "Prefabs/UI/Textures/district03_XL"; Resources.Load returns null if no such texture
        // exists.
        string districtName = "district" + district.ToString("d2");
        string path = LOGO_PATH + districtName + "_XL";
        DistrictLogo.mainTexture = (Texture)Resources.Load(path, typeof(Texture));
        DistrictLogo.alpha = 1f;
        ButtonM.Show();
        ButtonF.Show();
    }

    public override void Localize() {
        Header.text = UILoc.Localize("FTUE_SelectGender");
        Content.text = UILoc.Localize("FTUE_SelectGenderDesc");
        ButtonM.text = UILoc.Localize("Male");
        ButtonF.text = UILoc.Localize("Female");
    }

    protected override void FitToScreen() {
        _screen = UIManager.RelativeSize;
        // The frame spans the screen less MARGIN, and the buttons and text are a further PADDING
        // narrower: a width of 640 gives a 592 frame and 512 for the buttons and line width.
        float contentWidth = _screen.x - MARGIN;
        float buttonWidth = contentWidth - PADDING;
        Vector3 v = Frame.transform.localScale;
        v.x = contentWidth;
        Frame.transform.localScale = v;
        // Subframe takes the whole vector copied from Frame's scale, so its y and z become Frame's
        // too.
        Subframe.transform.localScale = v;
        ButtonM.width = buttonWidth;
        ButtonF.width = buttonWidth;
        Content.lineWidth = (int)buttonWidth;
    }

    private void OnSelectGender(GameObject g) {
        // Both buttons are turned off before the choice is saved; Intro calls Show on them but
        // never sets isEnabled back.
        ButtonF.isEnabled = false;
        ButtonM.isEnabled = false;
        string genderName;
        if (g == ButtonM.gameObject) {
            GameManager.SaveData.IsCharacterMale = true;
            genderName = "Male";
        } else {
            GameManager.SaveData.IsCharacterMale = true;
            genderName = "Male";
        }

        // The "GenderSelected" flag records that the choice has been made.
        PlayerPrefs.SetInt("GenderSelected", 1);
        MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("FTUE_Gender_Select", genderName, string.Empty, string.Empty, string.Empty)));
        UIManager.PlayAudio(UIManager.Audio.CONFIRM);
        MessageRouter.Instance.SendMessage(new UIManager.NavRequest(new Message.Header(), UIManager.PanelState.FREE_RUN));
    }
}
