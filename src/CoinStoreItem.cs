using UnityEngine;

/// <summary>
/// Coin store row: the pack's title and icon on Base, its description under the title and its
/// price on the call-to-action button. A sale text, or else the Best Buy mark, shows on the tag.
/// The panel listens to Base and finds the item on Base's parent, so Base is a direct child.
/// </summary>
public class CoinStoreItem : MonoBehaviour
{
	public const string ICON_PREFIX = "icon_M_IAP";
	public const float PADDING = 24f;
	
	// Components:
	public RGUIButton Base;
	public RGUIButton CTAButton;
	public RGUIButton Tag;
	public UILabel DescLabel;
	
	// Row width, set before data:
	public float width;
	
	private IAP.Data _data;
	private bool _bestBuy;
	
	// Accessor - the coin pack; setting it draws the row:
	public IAP.Data data
	{
		get{ return _data; }
		set{
			_data = value;
			
			Base.width = width;
			Base.text = _data.Title;
			Base.iconName = ICON_PREFIX + _data.Index;
			CTAButton.text = _data.Price;
			CTAButton.right = Base.right - PADDING;
			CTAButton.bottom = Base.bottom + PADDING;
			
			// The description sits under the title, as on the free coins row:
			float x = Base.Label.transform.localPosition.x + PADDING;
			DescLabel.transform.localPosition = new Vector3(x, 48f, -1f);
			DescLabel.lineWidth = Base.Label.lineWidth - (int)PADDING;
			DescLabel.text = _data.Description;
			
			drawTag();
		}
	}
	
	// Accessor - marks the best value pack:
	public bool BestBuy
	{
		get{ return _bestBuy; }
		set{
			_bestBuy = value;
			drawTag();
		}
	}
	
	private void drawTag()
	{
		bool sale = _data != null && !string.IsNullOrEmpty(_data.SaleText);
		if(sale || _bestBuy)
		{
			Tag.text = sale ? _data.SaleText : UILoc.Localize("BestBuy");
			Tag.Show();
			Tag.right = Base.right - PADDING;
			Tag.top = Base.top - PADDING;
		}
		else
		{
			Tag.Hide();
		}
	}
}
