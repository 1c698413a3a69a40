/*
 * Coin store panel that lists one clickable row per IAP.Data entry plus a fixed free-coins row,
 * and starts a GoogleIAB purchase when a row is clicked. On start and on every Intro it rebuilds
 * the rows from GameManager's IAP data; when that data is empty or null, Intro only asks for a
 * store refresh. A flag blocks a second purchase while one is pending, and GameManager's
 * OnProcessingIAPTransaction event clears it.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelCoinStore : RGUIPanel
{
    /// <summary>
    /// Each cell is the padded screen width by 296 high, and the drag panel clips to 1020 high.
    /// </summary>
    private const float CELL_HEIGHT = 296.0f;
    private const float CLIP_HEIGHT = 1020.0f;
    private const float PADDING = 24.0f;
    
    public CoinStoreItem ItemPrefab;
    public UIPanel       DragPanel;
    public UIGrid                  Grid;
    public CoinStoreItem           FreeCoins;
    
    private List<CoinStoreItem>    _items;
    private List<IAP.Data>         _data;
    private float                  _width;
    private readonly Vector3       DRAG_INIT_POSITION = new Vector3(0,-122,-1);
	
	 //Processing IAP Transtacion - OnPurchase
	private bool bProcessingTransacion = false;

    protected override void OnStart()
    {
        base.OnStart();
		
        Localize();
        FitToScreen();
        
        // _items must exist before PopulateWithList, which first destroys every row it holds.
        _items = new List<CoinStoreItem>();
        drawFreeCoins();
        PopulateWithList(GameManager.Instance.IAPdata);
		
		// Processing IAP Transtacion - OnPurchase - Confirmed
        GameManager.OnProcessingIAPTransaction += OnProcessingIAPTransaction;
    }

	private void OnDestroy()
    {
		//	Removed Listeners
		 GameManager.OnProcessingIAPTransaction -= OnProcessingIAPTransaction;
	}

    /// <summary>
    /// bProcessingTransacion is set only when a purchase request goes out, and this event clears
    /// it. While it is set, row clicks just play an error sound.
    /// </summary>
    private void OnProcessingIAPTransaction() { 
		if(bProcessingTransacion) {
			bProcessingTransacion = false;
		}
	}	
	
    public override void Intro(bool instant)
    {
        if(GameManager.Instance != null) {
            // Non-empty data rebuilds the rows. Otherwise only a store refresh is requested and
            // the current rows stay.
            if (GameManager.Instance.IAPdata != null && GameManager.Instance.IAPdata.Count > 0)
            {
                PopulateWithList(GameManager.Instance.IAPdata);
            } else
            {
                   GameManager.Instance.ForceCoinStoreRefresh();
               }
        }
        base.Intro(instant);
        DragPanel.transform.localPosition = DRAG_INIT_POSITION;
        DragPanel.clipRange = new Vector4(0, 0, _width, PanelCoinStore.CLIP_HEIGHT);
    }

    public override void Localize()
    {
        drawFreeCoins();
    }

    /// <summary>
    /// Destroys the old rows, then adds one per entry, named by its index and wired to
    /// OnRequestItem. If no entry has sale text, the last row is marked BestBuy; with 3 entries and
    /// none on sale, row 2 gets it. A null list leaves the store empty.
    /// </summary>
    public void PopulateWithList(List<IAP.Data> data)
    {
        clearStoreList();
        this._data = data;
        bool firstTimeDeal = true;
        
        if (data != null)
        {
            for (int i = 0, l = _data.Count; i < l; i++)
            {
                    GameObject o = NGUITools.AddChild(Grid.gameObject, ItemPrefab.gameObject);
                    CoinStoreItem s = o.GetComponent<CoinStoreItem>();
                    
                    if(!string.IsNullOrEmpty(_data[i].SaleText)) {
                        firstTimeDeal = false;    
                    }
                    
                    o.name = i.ToString();
                    s.width = Grid.cellWidth;
                    s.data = _data[i];
                    
                    UIEventListener e = UIEventListener.Get(s.Base.gameObject);
                    e.onClick = OnRequestItem;
                    
                    _items.Add(s);
            }
        }
        
        if (firstTimeDeal && _items.Count > 0) {
            _items[_items.Count-1].BestBuy = true;                 
        }
        
        Grid.Reposition();
    }
    
    protected override void FitToScreen()
    {
        // A 640-wide screen gives 640 - 48 = 592 for each cell and for the clip width.
        _width = UIManager.RelativeSize.x - PADDING*2.0f;
        Grid.cellWidth  = _width;
        Grid.cellHeight = PanelCoinStore.CELL_HEIGHT;
    }
    
    #region Private Stuff Goes Below.
    /// <summary>
    /// Lays out the free-coins row inside its base, inset by PADDING, and binds its click to
    /// OnGetFreeCoins. It runs on start and on every Localize.
    /// </summary>
    private void drawFreeCoins()
    {
        FreeCoins.Base.width   = Grid.cellWidth;
        FreeCoins.Base.text    = UILoc.Localize("FreeCoins");
        FreeCoins.Base.iconName = "icon_M_IAP1";
        FreeCoins.CTAButton.text = UILoc.Localize("FREE");
        FreeCoins.CTAButton.right = FreeCoins.Base.right - PADDING;
        FreeCoins.CTAButton.bottom  = FreeCoins.Base.bottom + PADDING;
        float x = FreeCoins.Base.Label.transform.localPosition.x + PADDING;
        FreeCoins.DescLabel.transform.localPosition = new Vector3(x, 48.0f, -1.0f);
        FreeCoins.DescLabel.lineWidth = FreeCoins.Base.Label.lineWidth - (int) PADDING;
        FreeCoins.DescLabel.text = UILoc.Localize("FreeCoinsDesc");
        
        UIEventListener.Get(FreeCoins.Base.gameObject).onClick = OnGetFreeCoins;
    }
    
    private void clearStoreList()
    {
        for (int i = 0, l = _items.Count; i < l; ++i)
        {
            GameObject o = _items[i].gameObject;
            // DestroyImmediate removes each row at once instead of at frame end, so the grid's
            // Reposition in PopulateWithList sees only the new rows.
            DestroyImmediate(o);
        }
        _items.Clear();
    }
    #endregion
    #region Callbacks.
    private void OnRequestItem(GameObject g)
    {
        //Dont make request if already processing a transaction. 
		if(bProcessingTransacion)
		{
			UIManager.PlayAudio(UIManager.Audio.ERROR);
			Debug.Log("Already processing IAP transaction!");
			return;
		}
		
 		//Test for connection		
		if(Application.internetReachability == NetworkReachability.NotReachable
			&& Application.internetReachability != NetworkReachability.ReachableViaLocalAreaNetwork) 
			{
	        UIManager.Instance.RequestPopup(PopupData.CONNECTION_ERROR);
			bProcessingTransacion = false;
			return;
		}
         
        // The click lands on the row's Base button; the row component is on its parent.
        CoinStoreItem i = g.transform.parent.GetComponent<CoinStoreItem>();
        IAP.Data d = i.data;
        UIManager.PlayAudio(UIManager.Audio.MENU);
        
        // The pending purchase is kept on GameManager and is cleared again when purchasing is
        // unavailable.
        PlayHaven.Purchase p = new PlayHaven.Purchase();
        p.productIdentifier = d.ProductID;
        p.quantity          = 1;
        GameManager.Instance.currentPurchase = p;
		if (GameManager.PurchaseAvailable)
		{
			bProcessingTransacion = true;
			GoogleIAB.purchaseProduct(d.ProductID);	
		}
		else
		{
			Debug.LogError("GoogleIAP Not Available");
			bProcessingTransacion = false;
			GameManager.Instance.currentPurchase = null;
		}
    }
    
    private void OnGetFreeCoins(GameObject g)
    {
        UIManager.PlayAudio(UIManager.Audio.MENU);
        
        // Plays the menu sound and shows a rewarded video ad.
        FreeRewardVideoAdHandler.showVideoRewardAd();
    }
    #endregion
}
