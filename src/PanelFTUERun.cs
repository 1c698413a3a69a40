/*
 * Shows the tutorial's welcome message and sizes a frame around its text. OnStart calls
 * FitToScreen before Redraw because Redraw lays out with the bounds and widths FitToScreen
 * computes. It then plays the upgrade sound.
 */
using UnityEngine;

public class PanelFTUERun : RGUIPanel
{
	//*********************************************************************************************
	#region CONSTANTS
	#endregion
	//*********************************************************************************************
	#region MACROS
		private const float MARGIN = 24f; // distance from edge of screen
		private const float PADDING = 40f; // distance from edge of frame
		private const float PADDING2 = 64f; // distance from edge of frame
	#endregion
	//*********************************************************************************************
	#region EDITOR
        public RGUIButton Button;
		public UITexture Background;
        public UISprite Overlay;
		public UISprite Frame;
		public UISprite Subframe;
		public UILabel Content;
        public UISprite ImageFrame;
	#endregion
	//*********************************************************************************************
	#region MEMBERS
		private Vector4 _bounds;
		private Vector2 _screen;
		private float _outer;
		private float _inner;
	#endregion
	//*********************************************************************************************
	#region PROPERTIES
	#endregion
    //*********************************************************************************************
	#region MONOBEHAVIOUR
		protected override void OnStart()
		{
			base.OnStart();
			this.FitToScreen();
			this.Redraw();
            AudioManager.Instance.PlayAudio(AudioManager.SourceType.USERINTERFACETRANSITION, "upgrade", false, 1f);
		}
	#endregion
	//*********************************************************************************************
	#region METHODS
		public void Redraw()
		{
			this.Content.text = UILoc.Localize("FTUE_WelcomeDesc");
			// Content wraps at the inner width. On a 720-wide screen, outer is 720 - 48 = 672 and
			// inner is 672 - 80 = 592, which is also the button width.
			this.Content.lineWidth = (int)this._inner;

            this.Button.text = UILoc.Localize("FTUE_Welcome");

            float lblHeight = this.Content.transform.localScale.y;
            float cntHeight = this.Content.relativeSize.y * lblHeight;
            // The frame height is the text height plus MARGIN, a fixed 120 and the button height.
            // The content's left edge is the left bound plus the margin and padding.
            float subHeight = cntHeight + MARGIN + 120f + Button.height;
            float cntLeft = this._bounds.x + MARGIN + PADDING;
            float hdrBottom = 104f + Button.height;
			// Content's position is set outright, but the 100-unit shifts below are relative.
			// Frame, Subframe and Button therefore move up another 100 on every call of Redraw.
			this.Content.transform.localPosition = new Vector3(cntLeft, hdrBottom, -1f);
			this.Frame.transform.localScale = new Vector3(this._outer, subHeight, 1f);

			this.Subframe.transform.localScale = new Vector3(this._outer - 4, subHeight - 4, 1f);

            this.Content.transform.localPosition = this.Content.transform.localPosition + new Vector3(0, 100, 0);
            this.Subframe.transform.localPosition = this.Subframe.transform.localPosition + new Vector3(0, 100, 0);
            this.Frame.transform.localPosition = this.Frame.transform.localPosition + new Vector3(0, 100, 0);
            this.Button.transform.localPosition = this.Button.transform.localPosition + new Vector3(0, 100, 0);

            // ImageFrame moves left by half the button width and right by half its own width. Its
            // y becomes Frame's y plus Frame's height plus half its own height.
            Vector3 pos = this.ImageFrame.transform.localPosition;
            pos.x -= this.Button.width / 2;
            pos.x += this.ImageFrame.transform.localScale.x / 2;
            pos.y = this.Frame.transform.localScale.y + this.Frame.transform.localPosition.y + this.ImageFrame.transform.localScale.y / 2;
            this.ImageFrame.transform.localPosition = pos;
		}
	#endregion
	//*********************************************************************************************
	#region SCREEN METHODS
		protected override void FitToScreen()
		{
			this._bounds = UIManager.RelativeBounds;
			this._screen = UIManager.RelativeSize;
			this._outer = this._screen.x - 2 * MARGIN;
			this._inner = this._outer - 2 * PADDING;

			this.Overlay.transform.localScale = _screen + new Vector2(4, 4);
			// The button takes the inner width, matching the width at which the text wraps.
			this.Button.width = this._inner;
		}
		#endregion
	//*********************************************************************************************
}
