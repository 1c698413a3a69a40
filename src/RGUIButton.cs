/*
 * An NGUI button that lays out an optional base sprite, icon and label inside a width and height,
 * sizes a box collider to match, and tracks pressed, enabled and hidden state. Layout runs through
 * redrawButton, which refreshes the collider, calls drawContent to size and place the label and
 * icon via AlignedPosition, and then scales the base sprite. Start and most visibility changes
 * reach it through the multiPassRedraw coroutine, which redraws and then yields one frame. Hide
 * saves each child's alpha before zeroing it so Show can restore it. The size setters keep width
 * and height rounded, no smaller than their minimums, and even.
 */
using System.Collections;
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("RGUI/RGUIButton")]
public class RGUIButton : MonoBehaviour
{	
	// Refers to ui sprite overlays:
	public UISprite BaseSprite;
	public UISprite Icon;
	public UILabel Label;
	
	// Sprite name constants:
	public string DefaultBaseSprite;
	public string PressedBaseSprite;
	public string DefaultIconSprite;
	public string PressedIconSprite;
		
	// Updates collider based on bounds, and makes the button clickable:
	public BoxCollider ButtonCollider;
	
	// Button padding and alignment:
	public Vector4 ButtonTextPadding, ButtonIconPadding;
	public bool MultiLine = true;
	public UIWidget.Pivot ButtonTextPivot, ButtonIconPivot;
	public string ButtonText;
	public float ButtonWidth, ButtonHeight;
	public float ButtonMinWidth, ButtonMinHeight;
	
	// Button Internal:	
	public bool StaticMode; 
	public bool AutoSize; 
	private TweenScale _tweenScale;
	/// <summary>
	/// These are the alphas Hide captures and Show or ForceShow write back.
	/// </summary>
	private float _buttonTextAlpha = 1f, _buttonIconAlpha = 1f, _buttonBaseAlpha = 1f;
	private bool _pressed, _hidden, _enabled = true;
	private bool _redrawing;
	
	// Use this for initialization
	void Start ()
	{
		onStart();
	}
	
	// Pressed event:
	void OnPress (bool isPressed)
	{
		// Disabled buttons ignore presses, leaving _pressed and the sprites unchanged; the pressed
		// setter also goes through here.
		if(_enabled)
		{
			_pressed = isPressed;
			if(_pressed)
			{
				if(BaseSprite != null)
					BaseSprite.spriteName = PressedBaseSprite;
				if(Icon != null)
					Icon.spriteName = PressedIconSprite;
			}
			else
			{
				if(BaseSprite != null)
					BaseSprite.spriteName = DefaultBaseSprite;
				if(Icon != null)
					Icon.spriteName = DefaultIconSprite;
			}
		}
	}
	
	// Accessor - Is this button enabled?
	public bool isEnabled{
		// Toggle flips the state rather than setting it, so it is called only when the value
		// differs.
		set{if(value != _enabled) Toggle();}
		get{ return _enabled; }
	}
	
	// Accessor - Has this button been pressed?
	public bool pressed{
		set{OnPress(value);}
		get{ return _pressed; }
	}
	
	// Accessor - Is this object visible?
	public bool visible{
		set{
			if (value) Show();
			else Hide();
		}
		// visible and hidden both read _hidden; setting either calls Show or Hide, which return
		// early when the button is already in that state.
		get{ return _hidden == false; }
	}
	public bool hidden{
		set{
			if (value) Hide();
			else Show();
		}
		get{ return _hidden == true; }
	}
	
	public bool redrawQueued {
		set{
			// Changing the value cancels every running coroutine on this component; true then
			// starts one multiPassRedraw, which clears the flag itself a frame later.
			if(value != _redrawing)
			{
				StopAllCoroutines();
				_redrawing = value;
				if(_redrawing)
					StartCoroutine("multiPassRedraw");
			}
		}
		get{ return _redrawing; }
	}
	
	// Relative objects:	
	public float width{
		set{
			// Example: 101.3 with a minimum of 80 rounds to 101, which is odd, so the width
			// becomes 102; 40 with the same minimum becomes 80. The height setter follows the same
			// rule.
			ButtonWidth = Mathf.Round( Mathf.Max(value, ButtonMinWidth) );
			if(ButtonWidth % 2 != 0) ButtonWidth = ButtonWidth + 1.0f;
			redrawButton();
		}
		get{ return ButtonWidth; }
	}
	public float height{
		set{
			ButtonHeight = Mathf.Round( Mathf.Max(value, ButtonMinHeight));
			if(ButtonHeight % 2 != 0) ButtonHeight = ButtonHeight + 1.0f;
			redrawButton();
		}
		get{ return ButtonHeight; }
	}
	public Vector4 textPadding {
		set{
			ButtonTextPadding = value;
			// The padding and pivot setters redraw only when the matching child exists; otherwise
			// they store the value for the next redraw.
			if(Label != null) redrawButton();
		}
		get{ return ButtonTextPadding; }
	}
	public UIWidget.Pivot textAlign{
		set{
			ButtonTextPivot = value;
			if(Label != null) redrawButton();
		}
		get{ return ButtonTextPivot; }
	}
	public Vector4 iconPadding {
		set{
			ButtonIconPadding = value;
			if(Icon != null) redrawButton();
		}
		get{ return ButtonIconPadding; }
	}
	public UIWidget.Pivot iconAlign{
		set{
			ButtonIconPivot = value;
			if(Icon != null) redrawButton();
		}
		get{ return ButtonIconPivot; }
	}
	public string text{
		set{
			ButtonText = value;
			// Pending redraws are cancelled. A new one starts only when AutoSize is on and the
			// component is enabled, so a fixed-size button gets the new text without a relayout.
			StopAllCoroutines();
			if(Label != null) {
				Label.text = ButtonText;
				if(AutoSize && enabled) StartCoroutine("multiPassRedraw");
			}
		}
		get{ return ButtonText; }
	}	
	public Vector2 textSize {
		get{
			if(Label != null) {
				// Both components are scaled by the label's y scale.
				return Label.relativeSize * Label.transform.localScale.y;
			}
			return Vector2.zero;
		}
	}	
	public string iconName{
		get{ 
			return DefaultIconSprite; 
		}set{			
			// The pressed icon is set to the same name, so pressing the button keeps this icon.
			DefaultIconSprite = PressedIconSprite = value;
			if(Icon != null) Icon.spriteName = value;
		}		
	}
	
	// Rounded position setters:
	public float x{
		get{return transform.localPosition.x;}
		set{
			Vector3 temp = transform.localPosition;
			// x and y are rounded to whole units; z is stored as given.
			temp.x = Mathf.Round(value);
			transform.localPosition = temp;
		}
	}
	public float y{
		get{return transform.localPosition.y;}
		set{
			Vector3 temp = transform.localPosition;
			temp.y = Mathf.Round(value);
			transform.localPosition = temp;
		}
	}
	public float z{
		get{return transform.localPosition.z;}
		set{
			Vector3 temp = transform.localPosition;
			temp.z = value;
			transform.localPosition = temp;
		}
	}
	
	// Rounded side flag property:
	public float left{
		get{ return transform.localPosition.x - ButtonWidth * 0.5f; }
		// Edges are measured from the centre using ButtonWidth and ButtonHeight, and the setters
		// go through x and y, so the centre is rounded; for example, width 102 with right set to
		// 300 puts x at 249.
		set{ x = value + ButtonWidth * 0.5f; }
	}
	public float right{
		get{ return transform.localPosition.x + ButtonWidth * 0.5f; }
		set{ x = value - ButtonWidth * 0.5f; }
	}
	public float top{
		get{ return transform.localPosition.y + ButtonHeight * 0.5f; }
		set{ y = value - ButtonHeight * 0.5f; }
	}
	public float bottom{
		get{ return transform.localPosition.y - ButtonHeight * 0.5f ;}
		set{ y = value + ButtonHeight * 0.5f; }
	}
	
	// Use this to enable/disable the button:
	public virtual void Toggle()
	{		
		// ButtonCollider must already be set, which redrawButton does.
		_enabled = !_enabled;
		ButtonCollider.enabled = _enabled;
	}
	public virtual void Pulse(float scaleMax,float period)
	{		
		Vector3 target = new Vector3(scaleMax,scaleMax,1);		
		// Scales x and y toward scaleMax over period and back, ping-ponging until Unpulse disables
		// the tween.
		_tweenScale = TweenScale.Begin(gameObject, period, target);
		_tweenScale.method = UITweener.Method.EaseIn;
		_tweenScale.style = UITweener.Style.PingPong;
	}
	public virtual void Unpulse()
	{
		if(_tweenScale != null)
			_tweenScale.enabled = false;
	}
	public virtual void Redraw(bool forceMultiPass = false)
	{
		// The forced path starts multiPassRedraw without stopping other coroutines or changing
		// redrawQueued first.
		if(forceMultiPass)
		{
			StartCoroutine("multiPassRedraw");
		}
		else	
			redrawButton();
	}
	public virtual void Show()
	{
		// Skip if the button is already visible
		if(!_hidden) return;
		
		// Show the sprite bases, if any:
		if(BaseSprite != null) {
			// Hide's saved alphas come back first; the collider is then re-enabled and the pressed
			// and disabled flags cleared before a relayout is queued.
			BaseSprite.alpha = _buttonBaseAlpha;
		}
		if(Label != null) {		
			Label.alpha = _buttonTextAlpha;
		}
		if(Icon != null) {
			Icon.alpha = _buttonIconAlpha;			
		}
		
		// Re-enable the button: 
		if(ButtonCollider != null) {
			ButtonCollider.enabled = true;
		}
		
		_pressed = false;		
		_enabled = true;
		_hidden = false;
		
		// Refresh this button...
		StopAllCoroutines();
		if(enabled)	StartCoroutine("multiPassRedraw");
	}
	public virtual void ForceShow(bool bBase, bool bText, bool bIcon)
	{
		// Skip if the button is already visible
		if(!_hidden) return;
		
		// Set Static Alpha If Provided:
		if(bBase) 
			_buttonBaseAlpha = 1f;
		// A true flag raises that saved alpha to 1 before it is restored, for a child that was
		// already transparent when Hide ran.
		if(bText)
			_buttonTextAlpha = 1f;
		if(bIcon)
			_buttonIconAlpha = 1f;
			
		
		// Show the sprite bases, if any:
		if(BaseSprite != null) {
			BaseSprite.alpha = _buttonBaseAlpha;
		}
		if(Label != null) {		
			Label.alpha = _buttonTextAlpha;
		}
		if(Icon != null) {
			Icon.alpha = _buttonIconAlpha;			
		}
		
		// Re-enable the button: 
		if(ButtonCollider != null) {
			ButtonCollider.enabled = true;
		}
		
		_pressed = false;		
		_enabled = true;
		_hidden = false;
		
		// Refresh this button...
		StopAllCoroutines();
		if(enabled)	StartCoroutine("multiPassRedraw");
	}
	public virtual void Hide()
	{
		// This runs before the hidden check, so even an already hidden button has its pending
		// redraws cancelled.
		StopAllCoroutines();	
		
		// Skip if the button is already hidden
		if(_hidden) return;
		
		// Hide the sprite bases, if any:
		if(BaseSprite != null) {
			// Each child's current alpha is saved before it is zeroed, so Show brings back any
			// partial transparency.
			_buttonBaseAlpha = BaseSprite.alpha;
			BaseSprite.alpha = 0;
		}
		if(Label != null) {
			_buttonTextAlpha = Label.alpha;
			Label.alpha = 0;
		}
		if(Icon != null) {
			_buttonIconAlpha = Icon.alpha;
			Icon.alpha = 0;
		}
		
		// Fully disable this button:
		if(ButtonCollider != null) {
			ButtonCollider.enabled = false;			
		}
		
		_pressed = false;		
		_enabled = false;
		_hidden = true;
	}
	
	// Position helper:
	public static Vector2 AlignedPosition(float w, float h, UIWidget.Pivot align, Vector4 p)
	{
		// p holds padding as (left, top, right, bottom), and the result is the child's offset from
		// the button centre. Example: w 200, h 80 and p (10,5,20,5) give (-90,0) for Left, (80,35)
		// for TopRight and (-5,0) for Center.
		Vector2 v = Vector2.zero;
		switch(align)
		{
		case UIWidget.Pivot.Center:
			v.x = (p.x - p.z) * 0.5f;
            v.y = (p.w - p.y) * 0.5f;
			break;
		//Left
		case UIWidget.Pivot.Left:
            v.x = p.x - w * 0.5f;
            v.y = (p.w - p.y) * 0.5f;
            break;
		case UIWidget.Pivot.Right:
            v.x = w * 0.5f - p.z;
            v.y = (p.w - p.y) * 0.5f;
            break;
		case UIWidget.Pivot.Top:
            v.x = (p.x - p.z) * 0.5f;
			v.y = h * 0.5f - p.y;
			break;
		case UIWidget.Pivot.TopLeft:
            v.x = p.x - w * 0.5f;
            v.y = h * 0.5f - p.y;
			break;
		case UIWidget.Pivot.TopRight:
            v.x = w * 0.5f - p.z;
            v.y = h * 0.5f - p.y;
			break;
		case UIWidget.Pivot.Bottom:		
			v.x = (p.x - p.z) * 0.5f;
            v.y = p.w - h * 0.5f;
			break;
		case UIWidget.Pivot.BottomLeft:
            v.x = p.x - w * 0.5f;
            v.y = p.w - h * 0.5f;
			break;
		case UIWidget.Pivot.BottomRight:
            v.x = w * 0.5f - p.z;
            v.y = p.w - h * 0.5f;
			break;
		}
		return v;
	}	
	
	/////////////////////////////////////////////////////////
	// Override Internal:
	
	// Set default position:
	protected virtual void onStart()
	{
		// Start always takes the coroutine path, so the first layout happens through
		// multiPassRedraw.
		Redraw(true);        
	}
	
	// Redraw the button content to the screen:
	protected virtual void redrawButton()
	{
		// Add button collider:
		ButtonCollider = NGUITools.AddWidgetCollider(gameObject);
		// The collider stays off while the button is disabled or in StaticMode. A width or height
		// still at 0 is then taken from the collider size, rounded.
		ButtonCollider.enabled = _enabled && !StaticMode;		
		
		// Check to ensure button bounds:
		if(ButtonWidth == 0) ButtonWidth = Mathf.Round(ButtonCollider.size.x);
		if(ButtonHeight == 0) ButtonHeight = Mathf.Round(ButtonCollider.size.y);
		
		// Get the inner content sizes:		
		drawContent();
		
		// Redraw the button sprites:
		if(BaseSprite != null)
		{
			// The base sprite is centred and scaled to the full button size, so ButtonWidth and
			// ButtonHeight must already be final; that is why drawContent runs first.
			BaseSprite.pivot = UIWidget.Pivot.Center;
			Vector3 scale = new Vector3(ButtonWidth,ButtonHeight,1);
			BaseSprite.transform.localPosition = Vector3.zero;
			BaseSprite.transform.localScale = scale;
		}
		
		// Update the collider size to match the button bounds:
		Vector3 colliderScale = ButtonCollider.size;
		// Only x and y follow the button size; the collider's z size is kept.
		colliderScale.x = ButtonWidth;
		colliderScale.y = ButtonHeight;
		ButtonCollider.size = colliderScale;
		
		// Update the collider position to be relative to its child content
		ButtonCollider.center = new Vector3(0.0f, 0.0f, -100.0f);
	}

	// Redraw button contents:
	protected virtual void drawContent()
	{
		// First, reset the label lineWidth,
		// (this will allow label to calculate its ideal pre-cropped size)
		if(Label != null) {			
			Label.text = ButtonText;
			Label.lineWidth = 0;
			// maxLineCount 0 leaves the label unlimited when MultiLine is set; otherwise it is
			// held to one line.
			Label.maxLineCount = MultiLine ? 0 : 1;
			 
		}
	
		// Compute the recommended size of the button:
		if(AutoSize)
		{			
			// The label takes priority over the icon. With neither, both sizes stay 0 and the
			// button falls to its minimums. Example: a label relativeSize.x of 5 at x scale 24 is
			// 120, plus padding of 10 and 10 gives 140, which a minimum width of 160 raises to
			// 160.
			float correctWidth = 0 , correctHeight = 0;			
			if(Label != null) {
				// Final Label Size: (note: unit transformation = pixel to world)
				correctWidth = Label.relativeSize.x * Label.transform.localScale.x;
				correctWidth += ButtonTextPadding.x + ButtonTextPadding.z;
				correctHeight = Label.relativeSize.y * Label.transform.localScale.y;
				correctHeight += ButtonTextPadding.y + ButtonTextPadding.w;
			}
			else if(Icon != null) {
				// Final Button Size:
				correctWidth = Icon.transform.localScale.x;
				correctWidth += ButtonIconPadding.x + ButtonIconPadding.z;
				correctHeight = Icon.transform.localScale.y;
				correctHeight += ButtonIconPadding.y + ButtonIconPadding.w;
			}
			
			// resize:
			ButtonWidth = Mathf.Round( Mathf.Max(correctWidth, ButtonMinWidth) );
			if(ButtonWidth % 2 != 0) ButtonWidth = ButtonWidth + 1.0f;
			ButtonHeight = Mathf.Round(Mathf.Max(correctHeight, ButtonMinHeight));	
			if(ButtonHeight % 2 != 0) ButtonHeight = ButtonHeight + 1.0f;			
		}
		
		if(Label != null)
		{
			// AutoSize keeps lines unwrapped; otherwise the label wraps to the width minus
			// horizontal padding, at least 1, for example 200 - (10 + 20) = 170.
			Label.lineWidth = AutoSize ? 0 : (int)Mathf.Max(ButtonWidth - (ButtonTextPadding.x + ButtonTextPadding.z),1);
			Label.pivot = ButtonTextPivot;
			// Position lable:
			Vector3 pos = AlignedPosition(ButtonWidth,ButtonHeight,Label.pivot,ButtonTextPadding);
			pos.z = -1;
			Label.transform.localPosition = pos;			
		}
		
		if(Icon != null)
		{
			Icon.pivot = ButtonIconPivot;
			Icon.transform.localPosition = AlignedPosition(ButtonWidth,ButtonHeight,Icon.pivot,ButtonIconPadding);
		}
	}
	
	// Layered Redraw Methods:
	protected IEnumerator multiPassRedraw ()
	{
		// redrawQueued reads true from here until the frame after the redraw.
		_redrawing = true;
		redrawButton(); 		
		yield return 0; 
		_redrawing = false;
	}
}
