/*
 * Runs a generic popup dialog from a PopupData: a heading, a body, an optional input box and up to
 * three action buttons. Initialize stores the data, sets the shared active flag, redraws, plays
 * the intro and a sound. Redraw calls draw to fill the texts and bind the buttons, then sizes the
 * content box and stacks the input box and buttons down from its top. Clicking an action runs
 * Outro and then the stored delegate, with the shared firing flag set during the call. The flags
 * are static, so every PanelPopup and subclass share them.
 */
using UnityEngine;
using System;

public class PanelPopup : RGUIPanel
{
	/* Constants */
    protected const float GAP		= 12.0f;
	protected const float MARGIN	= 24.0f;
	protected const float PADDING	= 40.0f;
	protected const float PADDING2	= 64.0f;
	
	/* Public Vars */
	public RGUIButton	Heading;
	public RGUIButton	Content;
	public RGUIButton   InputText;
	public RGUIButton	Action1;
	public RGUIButton	Action2;
	public RGUIButton	Action3;
	public UISprite		Underlay;
	public UISprite		Overlay;
	public UISprite		OverlayBlack;
	public UISprite		Frame;
	public UISprite		ImageFrame;
	
	/* Local Vars */
	protected static bool       _active;
	/// <summary>
	/// True only while an action delegate is running inside OnClickAction, so code it calls can
	/// check PanelPopup.firing.
	/// </summary>
	protected static bool		_firing;
	
	protected PopupData  		_data;
	/// <summary>
	/// Each delegate is cleared after its click, so it runs at most once per draw.
	/// </summary>
	protected PopupData.Button.Delegate _action1;
	protected PopupData.Button.Delegate _action2;
	protected PopupData.Button.Delegate _action3;
	
	protected Vector2	_screen;
	/// <summary>
	/// The outer width is the screen width less two margins, and the inner width is that less two
	/// paddings. A 640-wide screen gives 592 and 512.
	/// </summary>
	protected float		_outer;
	protected float		_inner;
	
	/* Functions */
	public static bool active
	{
		get { return _active; }
	}
	
	public static bool firing
	{
		get { return _firing; }
	}
	
	public PopupData data
	{
		get { return _data; }
	}
	
	protected override void OnStart()
	{
		base.OnStart();
		FitToScreen();
	}
	
	/// <summary>
	/// Any instance being destroyed clears both shared flags.
	/// </summary>
	private void OnDestroy()
	{
		_active = false;
		_firing = false;
	}
	
	/// <summary>
	/// The instant argument is ignored and the intro always animates. The overlay and underlay
	/// start at alpha 0 and tween to 0.5 over 0.25 s. The input text and the "RedeemCodePref"
	/// preference are both cleared.
	/// </summary>
	public override void Intro(bool instant)
	{
        InputText.text = String.Empty;
        PlayerPrefs.SetString("RedeemCodePref", String.Empty);
        Overlay.alpha = 0.0f;
		Underlay.alpha = 0.0f;		
		
		base.Intro(false);
		
		TweenAlpha.Begin(Overlay.gameObject, 0.250f, 0.5f);
		TweenAlpha.Begin(Underlay.gameObject, 0.250f, 0.5f);
	}
	
	public override void Outro(bool instant)
	{
		base.Outro(false);
		// Clears the shared active flag, which Initialize set.
		_active = false;
	}
	
	/* Virtuals */
	public override void Localize()
	{
		
	}
	
	/// <summary>
	/// _data must be set before Redraw, because draw and the layout math read it.
	/// </summary>
	public virtual void Initialize(PopupData popupData)
	{
		_data = popupData;
		_active = true;
		
		Redraw();
		Intro(false);
        InputText.text = String.Empty;
        PlayerPrefs.SetString("RedeemCodePref", String.Empty);
		AudioManager.Instance.PlayAudio(AudioManager.SourceType.USERINTERFACETRANSITION, "upgrade");
	}
	
	/// <summary>
	/// Worked example with no input box: a scaled body height of 200 and two 80-high buttons give
	/// 200+40+40 = 280, then +64+80 = 424, then +24+80 = 528. Action1.top then lands at Content.top
	/// − 304. With an input box, the content box also grows by the input height plus one margin.
	/// </summary>
	public virtual void Redraw()
	{
		draw();
		
		// Correct the height of content based on the text size and button heights
		// Calculate the scaled up version of the content text size
		float scale = Content.Label.transform.localScale.y;
		float height = Content.Label.relativeSize.y * scale;
		
        //For Input Text
        float inputTextScale = InputText.Label.transform.localScale.y;
		float inputTextHeight = InputText.Label.relativeSize.y * inputTextScale;

		// Top starts with the height of the content plus the title box plus padding
		float cHeight = height + PADDING + PADDING;
		float inputHeight = 0.0f;
        
        if(_data.inputText)
        {
            inputHeight = inputTextHeight + PADDING + PADDING;
        }
        
		// Finally, add the size of the buttons
		if(_data != null && _data.buttons != null)
		{
			cHeight += PADDING2 + Action1.height;
			
			// Add the size of the rest of the buttons if necessary
			if(_data.buttons.Length > 1)
			{
				cHeight += MARGIN + Action2.height;
			}
			
			if(_data.buttons.Length > 2)
			{
				cHeight += MARGIN + Action3.height;
			}
		}
		
        if (!_data.inputText)
        {
            inputHeight = 0.0f;
            Content.height = cHeight;
        }
        else
        {
            Content.height = cHeight + inputHeight + MARGIN;
        }
            
		// Places the heading's bottom one unit below the content box's top, so the two overlap
		// slightly.
		Heading.bottom = Content.top - 1.0f;

        if (_data.inputText)
        {
            InputText.top = Content.top - PADDING - height - PADDING2;
            InputText.height = inputHeight;
            Action1.top = InputText.bottom - PADDING;
            Action2.top = Action1.bottom - MARGIN;
            Action3.top = Action2.bottom - MARGIN;
        }
        else
        {
            Action1.top = Content.top - PADDING - height - PADDING2;
            Action2.top = Action1.bottom - MARGIN;
            Action3.top = Action2.bottom - MARGIN;
        }
        
		// With three buttons the third goes on top and the first two sit below it, under the input
		// box when there is one.
		if(_data.buttons != null && _data.buttons.Length > 2)
		{
			// Start relative to content, or to the input box
			Action3.top = _data.inputText ? InputText.bottom - PADDING : Content.top - PADDING - height - PADDING2;
			Action1.top = Action3.bottom - MARGIN;
			Action2.top = Action1.bottom - MARGIN;
		}
		
		// Draw the overlay
		Frame.transform.localScale = Content.BaseSprite.transform.localScale - new Vector3(4.0f, 4.0f, 0.0f);
	}
	
	/// <summary>
	/// All three buttons are first hidden and their delegates cleared. Then as many as data.buttons
	/// lists are shown, at most three. A third button also needs a non-null entry. A button with a
	/// null Action still shows, and clicking it just closes the popup.
	/// </summary>
	protected virtual void draw()
	{
		OverlayBlack.gameObject.SetActive(_data.showOverlaybgBlack);
		
		Heading.text = (_data.localized) ? UILoc.Localize(_data.title) : _data.title;
		Content.text = (_data.localized) ? UILoc.Localize(_data.body) : _data.body;
        if (!_data.inputText)
        {
            InputText.text = String.Empty;
            InputText.Hide();
            InputText.gameObject.SetActive(false);
        }
        else
        {
            InputText.gameObject.SetActive(true);
            InputText.Show();
        }
		
		Action1.Hide();
		_action1 = null;

		Action2.Hide();
		_action2 = null;
		
		Action3.Hide();
		_action3 = null;
		
		if(_data.buttons != null)
		{
			int length = _data.buttons.Length;
			Debug.Log(" Length == " + length);
			if(length > 0)
			{
				UIEventListener.Get(Action1.gameObject).onClick = OnClickAction1;
				
				if(_data.buttons[0].Action != null)
				{
					_action1 = _data.buttons[0].Action;
				}
				
				initButton(Action1, _data.buttons[0]);
				Action1.Show();

				if(length > 1)
				{
					UIEventListener.Get(Action2.gameObject).onClick = OnClickAction2;
					if(_data.buttons[1].Action != null)
					{
						_action2 = _data.buttons[1].Action;
					}
					
					initButton(Action2, _data.buttons[1]);
					Action2.Show();
				}
				
				if(length > 2 && _data.buttons[2] != null)
				{
					UIEventListener.Get(Action3.gameObject).onClick = OnClickAction3;
					if(_data.buttons[2].Action != null)
					{
						_action3 = _data.buttons[2].Action;
					}
					
					initButton(Action3, _data.buttons[2]);
					Action3.Show();
				}
			}
		}
	}
	
	/// <summary>
	/// With an icon, the icon gets 64 padding on each side. The text is pushed right by the icon
	/// width plus 104: a 48-wide icon gives a text padding of (152, 12, 64, 12). If the atlas has
	/// no such sprite, the paddings keep their earlier values. With no icon, the text padding is
	/// (40, 12, 40, 12).
	/// </summary>
	protected virtual void initButton(RGUIButton button, PopupData.Button buttonData)
	{
		button.text = (buttonData.Localized) ? UILoc.Localize(buttonData.Text) : buttonData.Text;
		
		if(!string.IsNullOrEmpty(buttonData.DefaultIcon))
		{
			button.Icon.gameObject.SetActive(true);
			
			button.DefaultIconSprite = buttonData.DefaultIcon;
			button.PressedIconSprite = buttonData.PressedIcon;
			
			button.Icon.spriteName = buttonData.DefaultIcon;
			
			UIAtlas.Sprite iconSprite = button.Icon.GetAtlasSprite();
			
			if(iconSprite != null)
			{
				float iconWidth = iconSprite.outer.width;
				
				button.iconPadding = new Vector4(PADDING2, 0.0f, PADDING2, 0.0f);
				button.textPadding = new Vector4(iconWidth + PADDING2 + PADDING, GAP, PADDING2, GAP);
			}
		}
		else
		{
			button.Icon.gameObject.SetActive(false);
			button.textPadding = new Vector4(PADDING, GAP, PADDING, GAP);
		}
		
		button.Redraw(true);
	}
	
	protected override void FitToScreen()
	{
		_screen = UIManager.RelativeSize;
		_outer = _screen.x - (2.0f * MARGIN);
		_inner = _outer - (2.0f * PADDING);
		
		Content.width = _outer;
		
		Heading.width = _outer - PADDING2;
		Action1.width = _inner;
		Action2.width = _inner;
		Action3.width = _inner;
		
		// The underlay and overlay are sized 4 units beyond the screen in both directions.
		Underlay.transform.localScale = new Vector3(_screen.x + 4.0f, _screen.y + 4.0f, 1.0f);
		Overlay.transform.localScale = new Vector3(_screen.x + 4.0f, _screen.y + 4.0f, 1.0f);
		
		Vector3 imageFramePos = ImageFrame.transform.localPosition;
		// The image frame's x is half its own width minus half the heading width. For a 100-wide
		// frame and a 528-wide heading, x is 50 − 264 = −214.
		imageFramePos.x = ImageFrame.transform.localScale.x / 2 - Heading.width / 2;
		ImageFrame.transform.localPosition = imageFramePos;
	}
	
	/* Delegate Functions */
	protected virtual void OnClickAction1(GameObject g)
	{
		// Only the first action removes the floating ad before running.
		AdManager.RemoveFloatAd();
		OnClickAction(_action1);
		_action1 = null;
	}
	
	protected virtual void OnClickAction2(GameObject g)
	{
		OnClickAction(_action2);
		_action2 = null;
	}
	
	protected virtual void OnClickAction3(GameObject g)
	{
		Debug.Log("in OnClickAction3");
		OnClickAction(_action3);
		_action3 = null;
	}
	
	/// <summary>
	/// Outro runs before the delegate, so a delegate that opens another popup calls Initialize
	/// after this one has cleared _active. _firing is reset after the call, including when fn is
	/// null.
	/// </summary>
	protected virtual void OnClickAction(PopupData.Button.Delegate fn = null)
	{
		Outro(false);
		
		if(fn != null)
		{
			_firing = true;
			fn();
		}
		
		_firing = false;		
	}
	
	public void triggerAndroidBackButton()
    {
        // The back button counts as the second action when there is one, otherwise the first.
        if (_data.buttons != null && _data.buttons.Length > 1)
        {
            OnClickAction(_action2);
			_action2 = null;
        }
        else
        {
            OnClickAction(_action1);
			_action1 = null;
        }
	}
}
