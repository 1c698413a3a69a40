/*
 * Drives the attribute upgrade screen. It spawns one row per attribute type and one per material
 * type, and keeps the selected row in _current. Refresh rewrites every level, material count,
 * label and the main button from the save data. drawInfo rewires the main button to rush, collect,
 * upgrade or instant buy according to the selected attribute's state. A started craft stores its
 * start time in the save data, and a coroutine polls the game clock once a second to draw
 * progress. Collecting sends a Craft.AttributeUpdate message, which the panel's own handler
 * answers with Refresh. OnStart creates the row lists, so Refresh and Intro depend on it having
 * run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Welderix.Util;

public class PanelAttrbCraft : RGUIPanel
{
    /// <summary>
    /// Seconds between the countdown and progress bar updates in updateCraftProgress.
    /// </summary>
    public const float PROGRESS_UPDATE_TICK = 1.0f;
    /// <summary>
    /// Width of the attribute list column. It is the clip width of the drag panel and is subtracted
    /// from the screen width to give each material row's width.
    /// </summary>
    private const float RIGHT_COLUMN_X = 272.0f;
    private const float PADDING_X = 20.0f;
    
    public CraftMaterialItem CraftMaterialPrefab;
    public CraftAttrbItem    CraftAttrbPrefab;
    
    public UIPanel           AttrbDragPanel;
    public CraftProgressBar  ProgressBar;
    public RGUIButton        CraftButton;                            // The "CraftButton" in the prefab panel.
    public RGUIButton        ItemTime;
    public RGUICorner        HelpButton;
    public UIGrid            MaterialGrid;
    public UIGrid            AttrbGrid;
    public UILabel           ItemName;
    public UILabel           ItemDesc;
    public UISprite          Baseboard;
    public UISprite          Vignette;
    public UISprite          Fill;
    public UISprite          UpperPinstripe;
    public UISprite          LowerPinstripe;
    public ParticleSystem    UIExplosion;
    
    /// <summary>
    /// Written back on every Intro so the attribute list always reopens at its starting scroll
    /// offset, clipped to a 272 by 822 window.
    /// </summary>
    private readonly Vector3 DRAG_INIT_POSITION = new Vector3(-136,-662,-1);
    private readonly Vector4 DRAG_INIT_CLIPPING = new Vector4(0, 20, RIGHT_COLUMN_X, 822);

    /// <summary>
    /// Created in OnStart and emptied in OnDestroy; it routes Craft.AttributeUpdate messages to
    /// onCraftUpdate.
    /// </summary>
    private Welderix.Util.MessageRouter.Handler _messageHandler;
    /// <summary>
    /// drawMaterials and drawAttributes fill these lists once. Refresh only updates the existing
    /// rows in place.
    /// </summary>
    private List<CraftMaterialItem> _materials;
    private List<CraftAttrbItem> _items;
    /// <summary>
    /// The selected attribute row, or null until Intro, a click or FocusByType picks one. Refresh
    /// and every click handler read it and return early when it is null.
    /// </summary>
    private CraftAttrbItem _current;
    private Vector2 _screen;
    private float _leftX;
    private int _lineWidth;

    protected override void OnAwake()
    {
        base.OnAwake();
		
		// These static events are added here and removed in OnDestroy, so a destroyed panel is not
		// left subscribed.
		GameManager.OnGetTimeSuccessful += OnGetTimeSuccessful;
		GameManager.OnRequestGiftSuccessful += OnRequestGiftSuccessful;
    }
    
    protected override void OnStart()
    {
        base.OnStart();
        _materials      = new List<CraftMaterialItem>();
        _items          = new List<CraftAttrbItem>();
        // Localize runs Refresh while both lists are still empty and _current is null, so this
        // call loops over nothing and returns early.
        Localize();
        FitToScreen();
        
        drawAttributes();
        drawMaterials();
        
        _messageHandler = new Welderix.Util.MessageRouter.Handler();
        _messageHandler.AddHandler<Craft.AttributeUpdate>(onCraftUpdate);
        // This is only the initial handler: drawInfo reassigns onClick on every Refresh that has a
        // selection.
        UIEventListener.Get(CraftButton.gameObject).onClick = onClickCraft;
    }

    private void OnDestroy()
    {
        if (this._messageHandler != null) {
            this._messageHandler.RemoveAll();
        }
		
		GameManager.OnGetTimeSuccessful -= OnGetTimeSuccessful;
		GameManager.OnRequestGiftSuccessful -= OnRequestGiftSuccessful;
    }
    
    public void Refresh()
    {
        // Ends any running updateCraftProgress first, so drawInfo can restart it for the current
        // selection without two coroutines writing the description.
        StopAllCoroutines();
        
        // Fill out the attributes.
        for (int i = 0, l = _items.Count; i < l; i++)
        {
            CraftAttrbItem item    = _items[i];
            PlayerPhysics.AttributeType t         = item.attribute.Type;
            // Sets the row's level to the saved level, where drawAttributes had set the next
            // level. item.attribute keeps the blueprint chosen when the rows were drawn.
            item.level             = GameManager.SaveData.GetAttributeLevel(t);
            item.Focus(item == _current);
        }
        
        // Prepare the materials.
        for (int i = 0, l = _materials.Count; i < l; i++)
        {
            CraftMaterialItem item = _materials[i];
            Craft.MaterialType t   = item.material;
            item.material          = t;
            item.have              = GameManager.SaveData.GetMaterialCount(t);
            // Each material row shows how much the selected blueprint needs. With no selection,
            // need is 0 and every material row is unfocused.
            item.need              = _current != null ? _current.MaterialCount(t) : 0;
            item.Focus(item.need > 0);
        }
        
        // Early return if we haven't selected any attribute yet.
        if (_current == null) { return; }
        
        // Set Attribute Name
        PlayerPhysics.AttributeType type = _current.attribute.Type;
        // Name and description keys are the attribute enum name with Name or Desc appended.
        ItemName.text = UILoc.Localize(type.ToString()+"Name");
        int currentLevel = GameManager.SaveData.GetAttributeLevel(type);
        // Level 0 shows the bare name. Level 3 appends "  -  ", the localized Rank word and 3.
        if (currentLevel > 0)
            ItemName.text += ("  -  " + UILoc.Localize("Rank") + " " + currentLevel);
        
        // Set Attribute Description
        ItemDesc.text = UILoc.Localize(type.ToString()+"Desc");
        
        // Set Cost and Time.
        ItemTime.text = RGUITools.Timestamp(_current.attribute.Delay, true);
        // Runs last because it may restart the progress coroutine stopped at the top of this
        // method.
        drawInfo(_current);
    }

    public override void Intro(bool instant)
    {
        // Requests the current time from GameManager. Separately, OnGetTimeSuccessful refreshes
        // the panel while it is on screen.
        GameManager.Instance.GetCurrentTime();
        base.Intro(instant);
        
        // A selection is chosen only when none exists yet. It defaults to the first row, or to the
        // row matching the first entry in AttribReady so a finished upgrade opens ready to
        // collect. Later Intros keep the previous selection.
        if (_current == null && _items.Count > 0)
        {
            _current = _items[0];
            List<PlayerPhysics.AttributeType> ready = GameManager.SaveData.AttribReady;
            if (ready.Count > 0) {
                for (int i = 0; i < _items.Count; i++) {
                    if (_items[i].attribute.Type == ready[0]) {
                        _current = _items[i];
                        break;
                    }
                }
            }
        }
        
        AttrbDragPanel.transform.localPosition = DRAG_INIT_POSITION;
        AttrbDragPanel.clipRange = DRAG_INIT_CLIPPING;
        Refresh();
    }
    
    public override void Outro(bool instant)
    {
        base.Outro(instant);
        // Stops the progress coroutine so it no longer rewrites the description while the panel is
        // leaving.
        StopAllCoroutines();
    }

    public override void Localize()
    {
        // Every text on this panel is set inside Refresh or drawInfo, so a refresh re-localizes
        // everything.
        Refresh();
    }

    /// <summary>
    /// Labels span the screen width minus padding on both sides; a 640-wide screen gives 640 - 40 =
    /// 600. The background sprites only get their x scale set to the screen width, while y and z
    /// keep their prefab values.
    /// </summary>
    protected override void FitToScreen()
    {
        _screen  = UIManager.RelativeSize;
        _leftX   = _screen.x - RIGHT_COLUMN_X;
        _lineWidth = Mathf.RoundToInt((_screen.x - PADDING_X*2.0f));
        ItemName.lineWidth = _lineWidth;
        ItemDesc.lineWidth = _lineWidth;
        ItemDesc.maxLineCount = 2;
        
        // Scale.
        Vector3 s = Baseboard.transform.localScale; s.x = _screen.x; Baseboard.transform.localScale = s;
        s = Vignette.transform.localScale;      s.x = _screen.x; Vignette.transform.localScale = s;
        s = Fill.transform.localScale;          s.x = _screen.x; Fill.transform.localScale = s;
        s = UpperPinstripe.transform.localScale;s.x = _screen.x; UpperPinstripe.transform.localScale = s;
        s = LowerPinstripe.transform.localScale;s.x = _screen.x; LowerPinstripe.transform.localScale = s;

        // Fixed 0.8 x scale for the bar; updateCraftProgress writes the same scale on every tick.
        ProgressBar.transform.localScale = new Vector3(0.8f, 1.0f, 1.0f);
    }
    
    /// <summary>
    /// Selects the row whose attribute type is t. If no row matches, the previous selection stays,
    /// and the panel is refreshed either way.
    /// </summary>
    public void FocusByType(PlayerPhysics.AttributeType t)
    {
        for (int i = 0, l = _items.Count; i < l; ++i)
        {
            if (t == _items[i].attribute.Type)
            {
                _current = _items[i];
                break;
            }
        }
        
        Refresh();
    }
    
    /// <summary>
    /// Runs the same search as FocusByType but does not call Refresh. When t matches no row, it
    /// returns the previous selection, which may be null.
    /// </summary>
    public CraftAttrbItem GetSkillFocus(PlayerPhysics.AttributeType t)
    {
        for (int i = 0, l = _items.Count; i < l; i++)
        {
            if (t == _items[i].attribute.Type)
            {
                _current = _items[i];
                break;
            }
        }
        
        return _current;
    }
    
    #region Private Stuff Goes Below.
    private void drawMaterials()
    {
        // Outside play mode no rows are spawned.
        if (!Application.isPlaying) { return; }
        // One row per MaterialType value, in enum order; the grid lays them out once all are
        // added.
        Craft.MaterialType[] types = (Craft.MaterialType[]) System.Enum.GetValues(typeof(Craft.MaterialType));
        for (int i = 0, l = types.Length; i < l; i++)
        {
            GameObject o = NGUITools.AddChild(MaterialGrid.gameObject, CraftMaterialPrefab.gameObject);
            CraftMaterialItem item = o.GetComponent<CraftMaterialItem>();
            item.material = types[i];
            item.width    = _leftX;
            item.have     = GameManager.SaveData.GetMaterialCount(types[i]);
            _materials.Add(item);
        }
        MaterialGrid.Reposition();
    }
    
    private void drawAttributes()
    {
        if (!Application.isPlaying) { return; }
        PlayerPhysics.AttributeType[] types = (PlayerPhysics.AttributeType[]) System.Enum.GetValues(typeof(PlayerPhysics.AttributeType));
        for (int i = 0, l = types.Length; i < l; ++i)
        {
            GameObject o = NGUITools.AddChild(AttrbGrid.gameObject, CraftAttrbPrefab.gameObject);
            CraftAttrbItem item = o.GetComponent<CraftAttrbItem>();
            
            int level = GameManager.SaveData.GetAttributeLevel(types[i]);
            // Each row shows the blueprint for the next level, clamped to 1..MAX_ATTRIBUTE_LEVEL.
            // Saved level 0 gives 1, and a maxed attribute stays at MAX_ATTRIBUTE_LEVEL instead of
            // asking for a higher blueprint.
            int nextLevel = Mathf.Clamp(level + 1, 1, Craft.MAX_ATTRIBUTE_LEVEL);
            item.attribute = Craft.GetBlueprint(types[i], nextLevel);
            item.level = nextLevel;
            UIEventListener e = UIEventListener.Get(item.Button.gameObject);
            // Clicks on the row's button go to onFocusItem, which finds the row through the
            // button's parent.
            e.onClick = onFocusItem;
            _items.Add(item);
        }
        AttrbGrid.Reposition();
    }
    
    /// <summary>
    /// Picks one of four button states for the selected attribute, checked in this order: crafting
    /// offers rush, ready offers collect, maxed out hides the button, and otherwise it offers
    /// upgrade or instant buy depending on materials. Every branch that shows the button also sets
    /// its text, click handler and currency look.
    /// </summary>
    private void drawInfo(CraftAttrbItem item)
    {
        UIEventListener e = UIEventListener.Get(CraftButton.gameObject);
        
        if (isCrafting(item))
        {
            // If crafting is in progress.
            ProgressBar.transform.localPosition = Vector3.zero;
            ItemTime.Hide();
            // Started by name. The StopAllCoroutines call at the top of Refresh stops it again on
            // the next refresh.
            StartCoroutine("updateCraftProgress");
            
            int cost = Craft.GetRushCost(item.attribute);                           // Get the rush cost.
            CraftButton.text = string.Format("{0:n0}", cost) + " " + UILoc.Localize("Rush");   // Set text to rush.
            CraftButton.Pulse(1.0f,0);
            CraftButton.Unpulse();
            e.onClick = onClickRush;                                       // OnClick, rush.
            currencyMode(true);
            HelpButton.Hide();
        } else if (isReadyToCollect(item))
        {
            // If crafting has finished.
            ProgressBar.position = OffPosition;
            ItemTime.Hide();
            currencyMode(false);
            CraftButton.text = UILoc.Localize("Collect");                  // Set text to "Collect"
            CraftButton.Pulse(1.0f,0);
            CraftButton.Pulse(1.075f,0.2f);
            e.onClick = onClickCollect;                              // OnClick, collect.
            
            HelpButton.Hide();
        } else
        {
            // If not crafting and not complete.
            ProgressBar.position = OffPosition;
            
            // The maxed check runs after the crafting and ready checks, so a final upgrade still
            // in progress or awaiting collection keeps its rush or collect button.
            if (isMaxedOut(item))
            {
                CraftButton.Hide();                      // Hide the CraftButton.
                ItemTime.text = UILoc.Localize("MaxedOut");  // Set text to "MaxedOut"
                ItemTime.Show();
                HelpButton.Hide();
            } else
            {
                // Upgrade is offered only when the saved counts cover every blueprint element.
                // Otherwise the button sells the upgrade outright for coins.
                if (haveEnoughMaterials(item))
                {
                    CraftButton.text = UILoc.Localize("Upgrade");      // Set text to "Upgrade"
                    CraftButton.Pulse(1.0f,0);
                    CraftButton.Unpulse();
                    e.onClick = onClickCraft;                    // OnClick, craft.
                    currencyMode(false);
                    ItemTime.Show();
                    HelpButton.Hide();
                } else
                {
                    int cost = Craft.GetInstantCost(item.attribute);
                    CraftButton.text = string.Format("{0:n0}", cost) + " " + UILoc.Localize("Instant"); // Set text to tokens.
                    CraftButton.Pulse(1.0f,0);
                    CraftButton.Unpulse();
                    e.onClick = onClickInstant; // OnClick, instant.
                    currencyMode(true);
                    CraftButton.x = 0.0f;
                    ItemTime.Hide();
                    HelpButton.Hide();
                }
            }
        }
    }
    
    /// <summary>
    /// Shows the button and switches between two looks. The coin look has the icon visible, a 96
    /// left text padding and color RG2. The plain look has the icon hidden, a 48 left padding and
    /// color RG3.
    /// </summary>
    private void currencyMode(bool showIcon)
    {
		CraftButton.x      = 0.0f;
        CraftButton.Show();
        if (showIcon) {
            CraftButton.textPadding = new Vector4(96,12,48,12);
            CraftButton.BaseSprite.color = Palette.RG2;
            CraftButton.Icon.alpha = 1;
        }else {
            CraftButton.textPadding = new Vector4(48,12,48,12);
            CraftButton.BaseSprite.color = Palette.RG3;
            CraftButton.Icon.alpha = 0;
        }
    }
    
    private bool isCrafting(CraftAttrbItem item)
    {
        // An attribute is crafting exactly when its type has a start time in AttribCrafting.
        return GameManager.SaveData.AttribCrafting.ContainsKey(item.attribute.Type);
    }
    private bool isReadyToCollect(CraftAttrbItem item)
    {
        return GameManager.SaveData.isAttribReady(item.attribute.Type);
    }
    private bool isMaxedOut(CraftAttrbItem item)
    {
        return GameManager.SaveData.GetAttributeLevel(item.attribute.Type) >= Craft.MAX_ATTRIBUTE_LEVEL;
    }
    private bool haveEnoughMaterials(CraftAttrbItem item)
    {
        // Returns false at the first element whose Amount exceeds the saved count of that
        // material. A blueprint with no elements counts as affordable.
        Craft.Element[] elements = item.attribute.Elements;
        for (int i = 0, l = elements.Length; i < l; i++)
        {
            Craft.Element element = elements[i];
            if (element.Amount > GameManager.SaveData.GetMaterialCount(element.Type)) { return false; }
        }
        return true;
    }

    /// <summary>
    /// Starts crafting t. It returns if t is already crafting, spends every element of the
    /// next-level blueprint, records the start time, saves and refreshes. Material counts are not
    /// checked here; the Upgrade button only appears after haveEnoughMaterials passes.
    /// </summary>
    public void OnCraftAttribute(PlayerPhysics.AttributeType t)
    {
        if (GameManager.SaveData.AttribCrafting.ContainsKey(t)) { return; }
        Craft.Attribute blueprint = Craft.GetBlueprint(t, GameManager.SaveData.GetAttributeLevel(t) + 1);
        
        // Looping through materials.
        Craft.Element[] elements = blueprint.Elements;
        for (int i = 0, l = elements.Length; i < l; i++)
        {
            GameManager.SaveData.SpendMaterial(elements[i].Type, elements[i].Amount);
        }
        
        // isCrafting and updateCraftProgress read this start time. The early return above keeps a
        // type from being added twice.
        GameManager.SaveData.AttribCrafting.Add(blueprint.Type, GameManager.GameDateTime);      // Adding the specific time.

        GameManager.SaveData.Save(false);                                               // Save.
        Refresh();                                                                      // Re-populate.
    }
    
    /// <summary>
    /// Redraws the countdown in the description and the bar fraction once per tick until the end
    /// time passes. It reads _current on every tick; Refresh stops this coroutine whenever the
    /// selection can change.
    /// </summary>
    IEnumerator updateCraftProgress()
    {
        if (_current == null) { yield break; }
        
        System.DateTime dInit = GameManager.SaveData.AttribCrafting[_current.attribute.Type];
        // End time is the start plus Delay seconds, e.g. a start plus 3600 seconds for a Delay of
        // 3600.
        System.DateTime dEnd  = dInit.AddSeconds(_current.attribute.Delay);
        while (dEnd > GameManager.GameDateTime)
        {
            System.TimeSpan remaining = dEnd - GameManager.GameDateTime;
            ItemDesc.text = UILoc.Localize("Upgrading") + "... " + RGUITools.Timestamp(remaining.TotalSeconds, false);
            double delay = _current.attribute.Delay;
            // Fraction done, at least 0.01 so the bar is never empty; with a 3600 s delay and 900
            // s left, it is 0.75.
            ProgressBar.progress = Mathf.Max((float) ((delay-remaining.TotalSeconds)/(delay)), 0.01f);
			// Fraction done is kept at no less than 0.01 so the bar never looks empty.
			ProgressBar.transform.localScale = new Vector3(0.8f, 1.0f, 1.0f);
            yield return new WaitForSeconds(PROGRESS_UPDATE_TICK);
        }
    }
    #endregion
    #region Callbacks.
    private void onFocusItem(GameObject g)
    {
        // The click arrives on the row's button, so the row component sits on its parent. A click
        // from an object without one is ignored.
        CraftAttrbItem item = g.transform.parent.GetComponent<CraftAttrbItem>();
        if (item != null)
        {
            UIManager.PlayAudio(UIManager.Audio.SPIN);
            _current = item;
            Refresh();
        }
    }
        
    /// <summary>
    /// Sends an analytics event, hides the button and asks GameManager for the current time with
    /// this attribute type. Nothing is spent or started in this method, and the panel refreshes
    /// right away.
    /// </summary>
    private void onClickCraft(GameObject g)
    {
        if (_current == null) { return; }
        UIManager.PlayAudio(UIManager.Audio.UPGRADE);
        
        // Analytics string is type;level;level+1, so a row at level 2 sends the enum name followed
        // by ;2;3.
        string customString = _current.attribute.Type.ToString() + ";" + _current.level.ToString() + ";" + (_current.level+1).ToString();
        int totalGold = GameManager.SaveData.GetCoins();
        MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("Instant_Upgrade_Skills", customString, 1.ToString(), Craft.GetRushCost(_current.attribute).ToString(), totalGold.ToString())));
        
        CraftButton.Hide();
        GameManager.Instance.GetCurrentTime(_current.attribute.Type);
        Refresh();
    }
    
    private void onClickRush(GameObject g)
    {
        if (_current == null) { return; }
        // SpendCoins reports whether the rush cost was paid. On failure, an insufficient coins
        // popup can open the coin store through openCoinStore.
        int t = Craft.GetRushCost(_current.attribute);    
        bool s = GameManager.SaveData.SpendCoins(t);
        if (s)
        {
            UIManager.PlayAudio(UIManager.Audio.UPGRADE);
            
            // Analytics
            int totalGold = GameManager.SaveData.GetCoins();
            string customString = _current.attribute.Type.ToString() + ";" + _current.level.ToString() + ";" + (_current.level+1).ToString();
            
            MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("Instant_UpgradeRush", customString, 1.ToString(), Craft.GetRushCost(_current.attribute).ToString(), totalGold.ToString())));
            
            Craft.Attribute a = _current.attribute;
            UIExplosion.transform.position = _current.transform.position + new Vector3(-0.21875f, 0.0f, -0.15625f);
        	UIExplosion.Play();
            // A rush finishes the upgrade at once: the level rises, the crafting entry is removed
            // and the save is written, without passing through AttribReady.
            GameManager.SaveData.IncreaseAttribute(a.Type);
            
            // If we upgraded ArrowCraftUp.
            if (a.Type == PlayerPhysics.AttributeType.ArrowCraftUp)
            {
                // Arrow blueprints are rebuilt after an ArrowCraftUp rise.
                Craft.BuildArrowBlueprints();                                              // Refresh blueprint.
            }
            
            // A notification stored under this attribute's type name is cancelled through
            // EtceteraAndroid and removed from the map, since this craft ends now.
            if (GameManager.Instance.NotifsToCancel.ContainsKey(a.Type.ToString())) {
				int notifToCancel = GameManager.Instance.NotifsToCancel[a.Type.ToString()];
				EtceteraAndroid.cancelNotification(notifToCancel);
				GameManager.Instance.NotifsToCancel.Remove(a.Type.ToString());
			}
			
            GameManager.SaveData.AttribCrafting.Remove(a.Type);                             // Remove the blueprint.
            GameManager.SaveData.Save(false);                                               // Save.
            Refresh();                                                                      // Clean up.
        } else
        {
            UIManager.Instance.RequestPopup(PopupData.INSUFFICIENT_COINS, openCoinStore);
        }
    }
    
    private void onClickInstant(GameObject g)
    {
        if (_current == null) { return; }
        // Pays the instant cost in coins without spending materials or starting a timer. On
        // success the level rises and is saved immediately.
        int t = Craft.GetInstantCost(_current.attribute); // Find the token cost.
        bool s = GameManager.SaveData.SpendCoins(t); // Attemp to spend tokens.
        if (s)
        {
            UIManager.PlayAudio(UIManager.Audio.UPGRADE);
            Craft.Attribute a = _current.attribute;
            UIExplosion.transform.position = _current.transform.position + new Vector3(-0.21875f, 0.0f, -0.15625f);
        	
			UIExplosion.Play();
            GameManager.SaveData.IncreaseAttribute(a.Type);
            
            // If we upgraded ArrowCraftUp.
            if (a.Type == PlayerPhysics.AttributeType.ArrowCraftUp)
            {
                Craft.BuildArrowBlueprints();                 // Refresh blueprint.
            }
            GameManager.SaveData.Save(false);               // Save.
            
            // Analytics
            string customString = _current.attribute.Type.ToString() + ";" + _current.level.ToString() + ";" + (_current.level+1).ToString();
            int totalGold = GameManager.SaveData.GetCoins();
            MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("Instant_Upgrade_Skills", customString, 1.ToString(), Craft.GetRushCost(_current.attribute).ToString(), totalGold.ToString())));
            
            Refresh();                                      // Clean up.
        } else
        {
            UIManager.Instance.RequestPopup(PopupData.INSUFFICIENT_COINS, openCoinStore);
        }
    }

    /// <summary>
    /// Without the required login, this opens the login popup. If the player is logged in but
    /// AskForGift returns false, it logs an analytics event and shows a localized RequestBlocked
    /// popup with an OK button.
    /// </summary>
    private void onClickHelp(GameObject g) {
        UIManager.PlayAudio(UIManager.Audio.MENU);
        if(GameManager.LoginStatus != UserLoginStatus.LOGGED_IN_FACEBOOK){
			//facebook login
            GameManager.Instance.FBLoginLocation = loginLocation.RECONNECT;
            UIManager.Instance.RequestPopup(global::PopupData.FACEBOOK_LOGIN);
        } else if(!GameManager.Instance.AskForGift())
        {			
			Welderix.Util.MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("Upgrade_Skills", "Ask_Help", string.Empty, string.Empty, string.Empty)));
			
            PopupData p = new PopupData(null, null, true, null, null, PopupData.Priority.GAMEPLAY, false, false);
            p.title     = "RequestBlocked";
            p.body      = "RequestBlockedDesc";
            p.localized = true;
            p.buttons   = new PopupData.Button[] { PopupData.Button.OK };
            UIManager.Instance.RequestPopup(p);
        }
    }
    
    /// <summary>
    /// Collects a finished craft: it raises the level, plays the effect and removes t from
    /// AttribReady. This method does not save or refresh; the AttributeUpdate message it sends is
    /// handled by onCraftUpdate, which refreshes.
    /// </summary>
    private void onClickCollect(GameObject g)
    {
        if (_current == null) { return; }
        UIManager.PlayAudio(UIManager.Audio.UPGRADE);
        PlayerPhysics.AttributeType t = _current.attribute.Type;
        GameManager.SaveData.IncreaseAttribute(t);
        
        if (t == PlayerPhysics.AttributeType.ArrowCraftUp)
        {
            Craft.BuildArrowBlueprints();                                               // Refresh blueprint.
        }
        
        UIExplosion.transform.position = _current.transform.position + new Vector3(-0.21875f, 0.0f, -0.15625f);
        UIExplosion.Play();

        GameManager.SaveData.AttribReady.Remove(t);                                     // Remove from ready list.
        // With no router instance, no update message is sent, so this click leaves the panel
        // unrefreshed.
        if (Welderix.Util.MessageRouter.Instance != null) {
            Welderix.Util.MessageRouter.Instance.SendMessage(new Craft.AttributeUpdate(new Message.Header(), t));     // Subscribed after this.
        }
    }
    
    private void onCraftUpdate(Craft.AttributeUpdate msg)
    {
        Refresh();
    }
    
    private void openCoinStore()
    {
        UIManager.PlayAudio(UIManager.Audio.CRAFT);
        
        MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("Not_Enough_Coins", "Add_Coins", string.Empty, string.Empty, string.Empty)));

        MessageRouter.Instance.SendMessage(new UIManager.NavRequest(new Message.Header(), UIManager.PanelState.COIN_STORE));
    }

    private void OnGetTimeSuccessful()
    {
        // Ignored while off screen; Intro refreshes the panel anyway when it is shown.
        if(this.OnScreen)
            this.Refresh();
    }
    
    private void OnRequestGiftSuccessful()
    {
        // Confirms a sent gift request with a localized RequestSent popup that has an OK button.
        PopupData p = new PopupData(null, null, true, null, null, PopupData.Priority.GAMEPLAY, false, false);
        p.title     = "RequestSent";
        p.body      = "RequestSentDesc";
        p.localized = true;
        p.buttons   = new PopupData.Button[] { PopupData.Button.OK };
        UIManager.Instance.RequestPopup(p);
    }
    #endregion
}
