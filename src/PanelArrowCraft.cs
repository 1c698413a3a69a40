/*
 * Runs the arrow crafting screen: it creates one row per arrow blueprint and one per crafting
 * material, then shows the focused arrow's details. A single craft button becomes a craft,
 * instant, rush or collect action depending on save data. The rows are created once in OnStart;
 * Refresh then rereads counts from GameManager.SaveData and calls drawInfo, which rebinds the
 * button's click handler and may start the progress coroutine. The focused arrow is held in
 * _current, which Intro, the focus methods and row clicks set and the click handlers read. Refresh
 * runs after actions, on ArrowUpdate messages and on time-fetch success while the panel is on
 * screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Robomodo.Util;

public class PanelArrowCraft : RGUIPanel
{
    /// <summary>
    /// Seconds between progress bar and countdown updates in updateCraftProgress.
    /// </summary>
    public const float PROGRESS_UPDATE_TICK = 1.0f;
    /// <summary>
    /// Subtracted from the screen width to give _leftX, the width handed to each material row.
    /// </summary>
    private const float RIGHT_COLUMN_X = 272;
    /// <summary>
    /// Padding on each side of the name and description labels; a 1024 wide screen gives a line
    /// width of 1024 - 40 = 984.
    /// </summary>
    private const float PADDING_X = 20;

    public CraftMaterialItem CraftMaterialPrefab;
    public CraftArrowItem CraftArrowPrefab;
    public CraftProgressBar ProgressBar;
    public RGUIButton CraftButton;
    public RGUIButton ItemTime;
    public RGUICorner HelpButton;
    public UIGrid MaterialGrid;
    public UIGrid ArrowGrid;
    public UILabel ItemName;
    public UILabel ItemDesc;

    public UISprite Baseboard;
    public UISprite Vignette;
    public UISprite Fill;
    public UISprite UpperPinstripe;
    public UISprite LowerPinstripe;
    public ParticleSystem UIExplosion;

    /// <summary>
    /// Created in OnStart and cleared in OnDestroy, so it can still be null if the panel is
    /// destroyed before OnStart runs.
    /// </summary>
    private Robomodo.Util.MessageRouter.Handler _messageHandler;
    private List<CraftMaterialItem> _materials;
    private List<CraftArrowItem> _items;
    /// <summary>
    /// The focused arrow row; null until Intro or a focus call sets it, and the craft, rush,
    /// instant and collect handlers return early while it is null.
    /// </summary>
    private CraftArrowItem _current;
    private Vector2 _screen;
    private float _leftX;
    private int _lineWidth;

    protected override void OnAwake()
    {
        base.OnAwake();        

        // These static events are removed again in OnDestroy, since a static event keeps its
        // subscribers referenced and would go on calling handlers of a destroyed panel.
        GameManager.OnGetTimeSuccessful += OnGetTimeSuccessful;
        GameManager.OnRequestGiftSuccessful += OnRequestGiftSuccessful;
    }

    protected override void OnStart()
    {
        base.OnStart();

        // The lists must exist before Localize, which calls Refresh and iterates them; at this
        // point they are empty and _current is null, so Refresh returns before touching the
        // labels.
        _materials = new List<CraftMaterialItem>();
        _items = new List<CraftArrowItem>();
        Localize();
        FitToScreen();

        drawArrows();
        drawMaterials();

        _messageHandler = new Robomodo.Util.MessageRouter.Handler();
        _messageHandler.AddHandler<Craft.ArrowUpdate>(onCraftUpdate);
                                
        // Default binding only; drawInfo replaces this handler whenever the focused arrow's state
        // calls for rush, collect or instant.
        UIEventListener.Get(CraftButton.gameObject).onClick = onClickCraft;
    }

    void OnDestroy()
    {
        if (_messageHandler != null) _messageHandler.RemoveAll();

        GameManager.OnGetTimeSuccessful -= OnGetTimeSuccessful;
        GameManager.OnRequestGiftSuccessful -= OnRequestGiftSuccessful;
    }

    public void Refresh()
    {
        // Stopping first keeps at most one progress coroutine alive, since drawInfo starts a new
        // one whenever the focused arrow is still crafting.
        StopAllCoroutines();

        for (int i = 0, count = _items.Count; i < count; i++)
        {
            CraftArrowItem item = _items[i];
            TargetManager.ArrowType arrow = item.arrow.Type;

            // update current state
            item.count = GameManager.SaveData.GetArrowCount(arrow);
            item.Focus(item == _current);
        }

        for (int i = 0, count = _materials.Count; i < count; i++)
        {
            CraftMaterialItem material = _materials[i];
            Craft.MaterialType type = material.material;

            // update bar
            material.material = type;
            material.have = GameManager.SaveData.GetMaterialCount(type);
            // need is how many of this material the focused arrow's recipe uses, or 0 when nothing
            // is focused, and only materials with a need above 0 are highlighted.
            material.need = (_current != null) ? _current.MaterialCount(type) : 0;
            material.Focus(material.need > 0);
        }        

        // With no focus the rows are updated but the name, description, time and button are left
        // as they were.
        if (_current == null) return;

        TargetManager.ArrowType arrowType = _current.arrow.Type;
        
        // Rue, Primrose and Katniss show their LiveTuning score multiplier; every other type shows
        // a fixed 1.0, which float formatting prints as 1, giving a line ending in + 1%.
        if (arrowType == TargetManager.ArrowType.Rue)
        {
            ItemName.text = UILoc.Localize(arrowType + "ArrowName") + "  -  " + UILoc.Localize("ArrowScoreDesc") + " + "+LiveTuning.LT_ARROW_RUE_MULTI+"%";
        }
        else if (arrowType == TargetManager.ArrowType.Primrose)
        {
            ItemName.text = UILoc.Localize(arrowType + "ArrowName") + "  -  " + UILoc.Localize("ArrowScoreDesc") + " + " + LiveTuning.LT_ARROW_PRIMROSE_MULTI + "%";
        }
        else if (arrowType == TargetManager.ArrowType.Katniss)
        {
            ItemName.text = UILoc.Localize(arrowType + "ArrowName") + "  -  " + UILoc.Localize("ArrowScoreDesc") + " + " + LiveTuning.LT_ARROW_KATNISS_MULTI + "%";
        }
        else
        {
            ItemName.text = UILoc.Localize(arrowType + "ArrowName") + "  -  " + UILoc.Localize("ArrowScoreDesc") + " + " + 1.0f + "%";
        }
        ItemDesc.text = UILoc.Localize(arrowType + "ArrowDesc");
        // Delay is the craft time in seconds, the same value updateCraftProgress adds to the start
        // time.
        ItemTime.text = RGUITools.Timestamp(_current.arrow.Delay, true);
        drawInfo(_current);
    }
    
    public override void Intro(bool instant)
    {
        // Asks for the current time; when that succeeds OnGetTimeSuccessful refreshes the panel
        // again if it is on screen.
        GameManager.Instance.GetCurrentTime();
        base.Intro(instant);

        // A focus is chosen only when none exists, so reopening the panel keeps the previous pick;
        // the default is the first row, replaced by the row matching the first ready arrow.
        if (_current == null && _items.Count > 0)
        {
            _current = _items[0];

            // if there are arrows ready, focus on the first one
            if (GameManager.SaveData.ArrowReady.Count > 0)
            {
                for (int a = 0; a < _items.Count; ++a)
                {
                    if (_items[a].arrow.Type == GameManager.SaveData.ArrowReady[0])
                    {
                        _current = _items[a];
                        break;
                    }
                }       
            }            
        }

        Refresh();        
    }

    public override void Outro(bool instant)
    {
        base.Outro(instant);
        // Leaving the screen stops the crafting countdown coroutine.
        StopAllCoroutines();
    }

    public override void Localize()
    {
        Refresh();
    }

    protected override void FitToScreen()
    {
        // Backdrop strips are stretched to the full relative screen width; only their x scale
        // changes.
        _screen = UIManager.RelativeSize;
        _leftX = _screen.x - RIGHT_COLUMN_X;
        _lineWidth = Mathf.RoundToInt(_screen.x - PADDING_X * 2);

        ItemName.lineWidth = _lineWidth;
        ItemDesc.lineWidth = _lineWidth;
        ItemDesc.maxLineCount = 2;

        // set baseboard
        Vector3 scale = Baseboard.transform.localScale;
        scale.x = _screen.x;
        Baseboard.transform.localScale = scale;

        // set vignette
        scale = Vignette.transform.localScale;
        scale.x = _screen.x;
        Vignette.transform.localScale = scale;

        // set fill
        scale = Fill.transform.localScale;
        scale.x = _screen.x;
        Fill.transform.localScale = scale;

        // set upper pinstripe
        scale = UpperPinstripe.transform.localScale;
        scale.x = _screen.x;
        UpperPinstripe.transform.localScale = scale;

        // set lower pinstripe
        scale = LowerPinstripe.transform.localScale;
        scale.x = _screen.x;
        LowerPinstripe.transform.localScale = scale;

        // set progress bar
        ProgressBar.transform.localScale = new Vector3(0.8f, 1, 1);
    }

    /// <summary>
    /// If no row has the type, _current stays as it was, and the panel is refreshed either way.
    /// </summary>
    public void FocusByType(TargetManager.ArrowType t)
    {
        for (int i = 0, count = _items.Count; i < count; i++)
        {
            if (t == _items[i].arrow.Type)
            {
                _current = _items[i];
                break;
            }
        }

        Refresh();
    }
    /// <summary>
    /// Same search as FocusByType but without Refresh; it still moves _current, and with no match
    /// it returns the previous focus, which may be null.
    /// </summary>
    public CraftArrowItem GetArrowFocus(TargetManager.ArrowType t)
    {
        for (int i = 0, count = _items.Count; i < count; i++)
        {
            if (t == _items[i].arrow.Type)
            {
                _current = _items[i];
                break;
            }
        }

        return _current;
    }


    private void drawMaterials()
    {
        if (!Application.isPlaying) return;

        // One row is created per value of the material enum, in declaration order.
        Craft.MaterialType[] values = Enum.GetValues(typeof(Craft.MaterialType)) as Craft.MaterialType[];

        for (int i = 0, count = values.Length; i < count; i++)
        {
            GameObject obj = NGUITools.AddChild(MaterialGrid.gameObject, CraftMaterialPrefab.gameObject);
            CraftMaterialItem material = obj.GetComponent<CraftMaterialItem>();

            material.material = values[i];
            material.width = _leftX;
            material.have = GameManager.SaveData.GetMaterialCount(values[i]);

            _materials.Add(material);
        }

        MaterialGrid.Reposition();
    }

    private void drawArrows()
    {
        if (!Application.isPlaying) return;

        // One row per entry of Craft.ArrowSet; the click listener sits on the row's button, and
        // onFocusItem finds the row again through the button's parent.
        for (int i = 0, count = Craft.ArrowSet.Length; i < count; i++)
        {
            GameObject obj = NGUITools.AddChild(ArrowGrid.gameObject, CraftArrowPrefab.gameObject);
            CraftArrowItem item = obj.GetComponent<CraftArrowItem>();

            item.arrow = Craft.ArrowSet[i];
            item.count = GameManager.SaveData.GetArrowCount(item.arrow.Type);

            UIEventListener btn = UIEventListener.Get(item.Button.gameObject);
            btn.onClick = onFocusItem;

            _items.Add(item);
        }

        ArrowGrid.Reposition();
    }

    /// <summary>
    /// The checks run in a fixed order, crafting before ready before idle, so an arrow both in
    /// ArrowCrafting and ready shows rush. Each branch sets the button's onClick, replacing
    /// whatever handler the previous state bound.
    /// </summary>
    private void drawInfo(CraftArrowItem item)
    {
        UIEventListener btn = UIEventListener.Get(CraftButton.gameObject);

        // arrow is being crafted
        if (isCrafting(item))
        {
            // While crafting the bar sits at the panel's local origin; the other states move it to
            // OffPosition.
            ProgressBar.transform.localPosition = Vector3.zero;
            ItemTime.Hide();

            // start crafting update co-routine
            StartCoroutine("updateCraftProgress");

            // show rush button
            int cost = Craft.GetRushCost(item.arrow);
            // The n0 format groups thousands with no decimals, so a cost of 1500 shows as 1,500
            // under an English culture.
            CraftButton.text = string.Format("{0:n0}", cost) + " " + UILoc.Localize("Rush");
            CraftButton.Pulse(1.0f, 0);
            CraftButton.Unpulse();

            // connect to rush button
            btn.onClick = onClickRush;

            // currency mode
            currencyMode(true);

            HelpButton.Hide(); 
        }
        // arrow is ready to collect
        else if (isReadyToCollect(item))
        {
            ProgressBar.position = OffPosition;
            ItemTime.Hide();

            // currency mode
            currencyMode(false);

            CraftButton.text = UILoc.Localize("Collect");
            btn.onClick = onClickCollect;

            // Collect is the only state that adds the second pulse to 1.075 after 0.2.
            CraftButton.Pulse(1.0f, 0);
            CraftButton.Pulse(1.075f, 0.2f);

            HelpButton.Hide(); 
        }
        // arrow is not in any special state
        else
        {
            ProgressBar.position = OffPosition;
            
            // get blueprint
            Craft.Arrow blueprint = Craft.GetBlueprint(item.arrow.Type);

            // make sure there are enough materials
            if (haveEnoughMaterials(item))
            {
                // icon not shown
                CraftButton.text = UILoc.Localize("Craft") + " x" + string.Format("{0:n0}", blueprint.Value);
                CraftButton.Pulse(1.0f, 0);
                CraftButton.Unpulse();
                btn.onClick = onClickCraft;

                currencyMode(false);
                ItemTime.Show();
                HelpButton.Hide();
            }
            else
            {
                // get instant cost
                int cost = Craft.GetInstantCost(item.arrow);
                CraftButton.text = string.Format("{0:n0}", cost) + " " + UILoc.Localize("Instant") + " x" + string.Format("{0:n0}", blueprint.Value);
                CraftButton.Pulse(1.0f, 0);
                CraftButton.Unpulse();
                btn.onClick = onClickInstant;

                currencyMode(true);

                CraftButton.x = 0;
                ItemTime.Hide();
                HelpButton.Hide();
            }
        }
    }

    /// <summary>
    /// The coin icon needs the wider 96 left padding; without it the padding drops to 48 and the
    /// icon is faded out. The base colour also switches between RG2 for coin actions and RG3 for
    /// the others.
    /// </summary>
    private void currencyMode(bool showIcon)
    {
        CraftButton.x = 0;
        CraftButton.Show();

        if (showIcon)
        {
            CraftButton.textPadding = new Vector4(96, 12, 48, 12);
            CraftButton.BaseSprite.color = Palette.RG2;
            CraftButton.Icon.alpha = 1.0f;
        }
        else
        {
            CraftButton.textPadding = new Vector4(48, 12, 48, 12);
            CraftButton.BaseSprite.color = Palette.RG3;
            CraftButton.Icon.alpha = 0.0f;
        }
    }

    private bool isCrafting(CraftArrowItem item)
    {
        // A key in ArrowCrafting marks a running craft; its value is the start time that
        // updateCraftProgress counts from.
        return GameManager.SaveData.ArrowCrafting.ContainsKey(item.arrow.Type);
    }

    private bool isReadyToCollect(CraftArrowItem item)
    {
        return GameManager.SaveData.isArrowReady(item.arrow.Type);
    }

    private bool haveEnoughMaterials(CraftArrowItem item)
    {
        // Any single element short fails the check, so an element needing 3 against 2 in stock
        // returns false; an arrow with no elements passes.
        for (int m = 0, count = item.arrow.Elements.Length; m < count; m++)
        {
            Craft.Element element = item.arrow.Elements[m];
            if (element.Amount > GameManager.SaveData.GetMaterialCount(element.Type))
            {
                return false;
            }
        }

        return true;
    }

    private IEnumerator updateCraftProgress()
    {
        // if we aren't holding a craft item, then get out of here
        if (_current == null) yield break;

        // The dictionary lookup relies on the crafting branch of drawInfo, the only place that
        // starts this coroutine, having just found this key.
        DateTime dInit = GameManager.SaveData.ArrowCrafting[_current.arrow.Type];
        DateTime dEnd = dInit.AddSeconds(_current.arrow.Delay);

        // Once the end time passes the loop ends, leaving the last text and bar value in place
        // until the next Refresh.
        while (dEnd > GameManager.GameDateTime)
        {
            TimeSpan remaining = dEnd - GameManager.GameDateTime;
        
            // update progress bar
            ItemDesc.text = UILoc.Localize("Crafting") + "... " + RGUITools.Timestamp(remaining.TotalSeconds, false);
            double delay = _current.arrow.Delay;
            // Progress is the elapsed share of the delay: delay 600 with 450 seconds left gives
            // 150/600 = 0.25, and the floor of 0.01 keeps the bar from reading empty at the start.
            ProgressBar.progress = Mathf.Max((float)((delay-remaining.TotalSeconds) / delay),0.01f);
            ProgressBar.transform.localScale = new Vector3(0.8f, 1, 1);

            yield return new WaitForSeconds(PROGRESS_UPDATE_TICK);
        }
    }

    private void onFocusItem(GameObject g)
    {
        // The clicked object is the row's button, so the row component is on its parent; clicks
        // where none is found are ignored.
        CraftArrowItem item = g.transform.parent.GetComponent<CraftArrowItem>();

        if (item != null)
        {
            UIManager.PlayAudio(UIManager.Audio.SPIN);
            _current = item;
            Refresh();
        }
    }

    private void onClickCraft(GameObject g)
    {
        if (_current == null) return;

        UIManager.PlayAudio(UIManager.Audio.UPGRADE);

        //ANALYTICS
        int currentCoins = GameManager.SaveData.GetCoins();
        // Logs type;count;count plus the blueprint value, so 5 Rue arrows and a value of 3 give
        // Rue;5;8, along with the rush cost and coin total.
        string analyticsVariable = _current.arrow.Type.ToString() + ";" + GameManager.SaveData.GetArrowCount(_current.arrow.Type).ToString() + ";" + (_current.arrow.Value + GameManager.SaveData.GetArrowCount(_current.arrow.Type)).ToString();
        MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("Instant_Craft_Arrows", analyticsVariable, "1", Craft.GetRushCost(_current.arrow).ToString(), currentCoins.ToString())));

        //crafting
        CraftButton.Hide();
        // The craft request goes through GameManager's time fetch with the arrow type; this method
        // spends no coins or materials itself.
        GameManager.Instance.GetCurrentTime(_current.arrow.Type);
        Refresh();
    }

    private void onClickRush(GameObject g)
    {
        if (_current == null) return;

        int cost = Craft.GetRushCost(_current.arrow);
        // A false return from SpendCoins leads to the insufficient coins popup, whose callback
        // opens the coin store.
        bool success = GameManager.SaveData.SpendCoins(cost);

        if (success)
        {
            UIManager.PlayAudio(UIManager.Audio.UPGRADE);

            //ANALYTICS
            int currentCoins = GameManager.SaveData.GetCoins();
            String analyticsVariable = _current.arrow.Type.ToString() + ";" + GameManager.SaveData.GetArrowCount(_current.arrow.Type).ToString() + ";" + (_current.arrow.Value + GameManager.SaveData.GetArrowCount(_current.arrow.Type)).ToString();
            MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Robomodo.Util.Message.Header(), new AnalyticEvent("Instant_ArrowRush", analyticsVariable, "1", Craft.GetRushCost(_current.arrow).ToString(), currentCoins.ToString())));

            Craft.Arrow blueprint = Craft.GetBlueprint(_current.arrow.Type);

            // The effect is placed at a fixed offset from the focused row.
            UIExplosion.transform.position = _current.transform.position + new Vector3(-0.21875f, 0, -0.15625f);
            UIExplosion.Play();

            // A pending notification for this craft is stored under the arrow type's name; it is
            // cancelled and its entry removed, as the craft is finished early.
            if (GameManager.Instance.NotifsToCancel.ContainsKey(blueprint.Type.ToString()))
            {
                var notifID = GameManager.Instance.NotifsToCancel[blueprint.Type.ToString()];
                EtceteraAndroid.cancelNotification(notifID);
                GameManager.Instance.NotifsToCancel.Remove(blueprint.Type.ToString());
            }
            // Rushing grants the arrows straight away and drops the crafting entry, so the
            // following Refresh shows the arrow in its idle state.
            GameManager.SaveData.AddArrows(blueprint.Type, blueprint.Value);
            GameManager.SaveData.ArrowCrafting.Remove(blueprint.Type);
            GameManager.SaveData.Save(false);
            Refresh();
        }
        else
        {
            UIManager.Instance.RequestPopup(PopupData.INSUFFICIENT_COINS, openCoinStore);
        }
    }
    
    private void onClickInstant(GameObject g)
    {
        if (_current == null) return;

        // The cost is read once and used both for the charge and the analytics event.
        int cost = Craft.GetInstantCost(_current.arrow);
        bool success = GameManager.SaveData.SpendCoins(cost);

        if (success)
        {            
            UIManager.PlayAudio(UIManager.Audio.UPGRADE);
            Craft.Arrow blueprint = Craft.GetBlueprint(_current.arrow.Type);
            // An instant craft consumes no materials.
            GameManager.SaveData.AddArrows(blueprint.Type, blueprint.Value);
            GameManager.SaveData.Save(false);

            UIExplosion.transform.position = _current.transform.position + new Vector3(-0.21875f, 0, -0.15625f);
            UIExplosion.Play();

            //ANALYTICS: the counts before and after (the arrows are already added) and the coins spent
            int currentCoins = GameManager.SaveData.GetCoins();
            String analyticsVariable = _current.arrow.Type.ToString() + ";" + (GameManager.SaveData.GetArrowCount(_current.arrow.Type) - _current.arrow.Value).ToString() + ";" + GameManager.SaveData.GetArrowCount(_current.arrow.Type).ToString();
            MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Robomodo.Util.Message.Header(), new AnalyticEvent("Instant_ArrowRush", analyticsVariable, "1", cost.ToString(), currentCoins.ToString())));

            Refresh();
        }
        else
        {
            UIManager.Instance.RequestPopup(PopupData.INSUFFICIENT_COINS, openCoinStore);
        }
    }

    /// <summary>
    /// Without a Facebook login this opens the login popup; if AskForGift returns false the request
    /// is logged and a blocked popup is shown, while a sent request is confirmed later through
    /// OnRequestGiftSuccessful.
    /// </summary>
    private void onClickHelp(GameObject g)
    {
        UIManager.PlayAudio(UIManager.Audio.MENU);

        if (GameManager.LoginStatus != UserLoginStatus.LOGGED_IN_FACEBOOK)
        {
            GameManager.Instance.FBLoginLocation = loginLocation.RECONNECT;
            UIManager.Instance.RequestPopup(PopupData.FACEBOOK_LOGIN);
        }
        else if (!GameManager.Instance.AskForGift())
        {

            MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Robomodo.Util.Message.Header(),new AnalyticEvent("Craft_Arrows", "Ask_Help", string.Empty, string.Empty, string.Empty)));

            PopupData data = new PopupData { title = "RequestBlocked", body = "RequestBlockedDesc", localized = true, buttons = new PopupData.Button[] { PopupData.Button.OK } };
            UIManager.Instance.RequestPopup(data);
        }
    }

    private void onClickCollect(GameObject g)
    {
        if (_current == null) return;

        UIManager.PlayAudio(UIManager.Audio.UPGRADE);
        // Collecting adds one blueprint's worth of arrows and removes the type from the ready
        // list.
        TargetManager.ArrowType type = _current.arrow.Type;

        Craft.Arrow blueprint = Craft.GetBlueprint(type);
        GameManager.SaveData.AddArrows(type, blueprint.Value);
        GameManager.SaveData.ArrowReady.Remove(type);

        UIExplosion.transform.position = _current.transform.position + new Vector3(-0.21875f, 0, -0.15625f);
        UIExplosion.Play();

        // ArrowUpdate is the message type this panel's handler listens for, so the panel refreshes
        // through onCraftUpdate instead of calling Refresh here.
        if (MessageRouter.Instance != null)
        {
            MessageRouter.Instance.SendMessage(new Craft.ArrowUpdate(new Robomodo.Util.Message.Header(), type));
        }
    }

    /// <summary>
    /// Any arrow update refreshes the whole panel, whatever arrow type the message carries.
    /// </summary>
    private void onCraftUpdate(Craft.ArrowUpdate msg)
    {
        Refresh();
    }

    /// <summary>
    /// Callback of the insufficient coins popup raised by the rush and instant handlers.
    /// </summary>
    private void openCoinStore()
    {
        UIManager.PlayAudio(UIManager.Audio.CRAFT);
        MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Robomodo.Util.Message.Header(), new AnalyticEvent("Not_Enough_Coins", "Add_Coins", string.Empty, string.Empty, string.Empty)));
        MessageRouter.Instance.SendMessage(new UIManager.NavRequest(new Message.Header(), UIManager.PanelState.COIN_STORE));
    }

    private void OnGetTimeSuccessful()
    {
        // Time results arriving while the panel is hidden are ignored; Intro refreshes on the way
        // in.
        if(OnScreen)
        {
            Refresh();
        }
    }

    private void OnRequestGiftSuccessful()
    {
        PopupData data = new PopupData { title = "RequestSent", body = "RequestSentDesc", localized = true, buttons = new PopupData.Button[] { PopupData.Button.OK } };
        UIManager.Instance.RequestPopup(data);
    }
}
