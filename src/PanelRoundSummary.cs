/*
 * Shows the end-of-round score breakdown, then lets the player continue to the main menu. Intro
 * resets the panel, reads the final score, seeds each row through initializeScores and starts the
 * animatedIntro coroutine. That coroutine slides the content up, tallies any active distance and
 * spark bonuses one step per frame, counts the total up from zero, and finally tweens in and
 * enables the continue button. OnStart must run first, since it wires the click handler and fills
 * _screen, which Intro uses to place the content below view. Both the continue button and
 * triggerAndroidBackButton go through OnClickMain, which stops the animation, logs an analytics
 * event and asks for main-menu navigation.
 */
using System.Collections;
using Welderix.Util;
using UnityEngine;

public class PanelRoundSummary : RGUIPanel {
    /// <summary>
    /// LONG_DELAY is the pause after the content slide starts and before the first bonus tally;
    /// SHORT_DELAY spaces every later step.
    /// </summary>
    private const float LONG_DELAY = 1f;

    private const float SHORT_DELAY = 0.5f;

    /// <summary>
    /// Side margin for the score rows: each row is the screen width less this amount on both sides.
    /// </summary>
    private const float PADDING = 24f;

    public GameObject MainContent;

    public RoundSummaryItem DistanceScore;

    public RoundSummaryItem SparkScore;

    public RoundSummaryItem ActionScore;

    public RoundSummaryItem ArcheryScore;

    public RGUIButton TotalScore;

    public UILabel TotalLabel;

    public RGUIButton MainButton;

    /// <summary>
    /// Relative screen size cached by FitToScreen; its height is how far below view Intro parks the
    /// content.
    /// </summary>
    private Vector2 _screen;

    /// <summary>
    /// The total currently shown while it counts up; _finalScore is the target it counts toward.
    /// </summary>
    private int _displayScore;

    private int _finalScore;

    protected override void OnAwake() {
        base.OnAwake();
    }

    protected override void OnStart() {
        base.OnStart();
        UIEventListener.Get(MainButton.gameObject).onClick = OnClickMain;
        Localize();
        FitToScreen();
    }

    /// <summary>
    /// Every intro restarts from a clean state: running tallies are stopped, the content is moved
    /// one screen height below view and the button is disabled and parked above its rest position.
    /// </summary>
    public override void Intro(bool instant) {
        AdManager.ShowFloatAd("YOUR_FLOAT_AD_UNIT_ID");
        SponsorPayPluginMonoBehaviour.PluginInstance.RequestInterstitialAds();
        // Stopping first means a second Intro while a tally is still running restarts cleanly,
        // instead of leaving two coroutines writing to the same rows.
        StopAllCoroutines();
        LevelManager.Instance.AttemptStateChange(LevelManager.LevelState.ENDGAME);
        MainButton.top = - 24f;
        MainButton.isEnabled = false;
        // Relies on _screen from FitToScreen; before OnStart has run it is zero, and the content
        // would start at its rest position.
        MainContent.transform.localPosition = new Vector3(0f, - _screen.y, 0f);
        AudioManager.Instance.StopAudio(AudioManager.SourceType.PLAYER_STATE);
        // Cached here so the total tally in animatedIntro counts toward a single value for the
        // whole animation.
        _finalScore = ScoreManager.GetFinalScore();
        ScoreManager.Instance.AddCoinsEarned();
        initializeScores();
        base.Intro(false);
        // Started by name; StopAllCoroutines in Intro and OnClickMain ends it.
        StartCoroutine("animatedIntro");
    }

    private IEnumerator animatedIntro() {
        TweenPosition twnScores = TweenPosition.Begin(MainContent, 0.5f, Vector3.zero);
        twnScores.method = UITweener.Method.EaseOut;
        AudioManager.Instance.PlayAudio(AudioManager.SourceType.USERINTERFACETRANSITION, "mplose", false, 1f);
        yield return new WaitForSeconds(LONG_DELAY);
        // The distance bonus plays only if it is active; otherwise the row keeps the raw distance
        // that initializeScores set.
        ScoreManager.BonusType bonusType = ScoreManager.BonusType.DistanceBonus;
        if (ScoreManager.IsActiveBonus(bonusType)) {
            DistanceScore.bonus = ScoreManager.GetActiveBonus(bonusType);
            yield return new WaitForSeconds(SHORT_DELAY);
            DistanceScore.Base.Label.color = Palette.RG2;
            float target = ScoreManager.AppliedDistanceScore;
            // The step is 5% of the target and at least 1, so a tally takes about 20 frames: a
            // target of 1234 gives a step of 61, reaches 1220 after 20 frames and lands on 1234 on
            // the 21st.
            int step = Mathf.Max(1, (int)(target * 0.05f));
            while (DistanceScore.score != ScoreManager.AppliedDistanceScore) {
                // Mathf.Min stops the count at the target; a row that starts above the target
                // drops to it in one frame.
                DistanceScore.score = Mathf.Min(DistanceScore.score + step, ScoreManager.AppliedDistanceScore);
                AudioManager.Instance.PlayAudio(AudioManager.SourceType.USERINTERFACE, "scoretally", true, 1f);
                yield return 0;
            }
            AudioManager.Instance.StopAudio(AudioManager.SourceType.USERINTERFACE);
        }

        yield return new WaitForSeconds(SHORT_DELAY);
        bonusType = ScoreManager.BonusType.SparkBonus;
        if (ScoreManager.IsActiveBonus(bonusType)) {
            SparkScore.bonus = ScoreManager.GetActiveBonus(bonusType);
            yield return new WaitForSeconds(SHORT_DELAY);
            SparkScore.Base.Label.color = Palette.RG2;
            // The spark row starts at the raw SparkScore and counts up to raw plus applied score,
            // with its step taken from that sum.
            float target = (float)ScoreManager.AppliedSparkScore + (float)ScoreManager.SparkScore;
            int step = Mathf.Max(1, (int)(target * 0.05f));
            while (SparkScore.score != (ScoreManager.AppliedSparkScore + ScoreManager.SparkScore)) {
                SparkScore.score = Mathf.Min(SparkScore.score + step, ScoreManager.AppliedSparkScore + ScoreManager.SparkScore);
                AudioManager.Instance.PlayAudio(AudioManager.SourceType.USERINTERFACE, "scoretally", true, 1f);
                yield return 0;
            }
            AudioManager.Instance.StopAudio(AudioManager.SourceType.USERINTERFACE);
        }

        yield return new WaitForSeconds(SHORT_DELAY);
        // The total tallies up from zero, where initializeScores set it.
        float totalTarget = _finalScore;
        int totalStep = Mathf.Max(1, (int)(totalTarget * 0.05f));
        while (_displayScore != _finalScore) {
            _displayScore = Mathf.Min(_displayScore + totalStep, _finalScore);
            // "{0:n0}" prints no decimals and adds group separators, so 1234 shows as "1,234"
            // under an English culture.
            TotalScore.text = string.Format("{0:n0}", _displayScore);
            AudioManager.Instance.PlayAudio(AudioManager.SourceType.USERINTERFACE, "scoretally", true, 1f);
            yield return 0;
        }
        AudioManager.Instance.StopAudio(AudioManager.SourceType.USERINTERFACE);
        // Slides the button from the top of -24 that Intro set to a local y of 76; it stays
        // disabled until the half-second tween has passed.
        TweenPosition twnMain = TweenPosition.Begin(MainButton.gameObject, 0.5f, new Vector3(0f, 160f - 84f, 0f));
        twnMain.method = UITweener.Method.EaseOut;
        yield return new WaitForSeconds(0.5f);
        MainButton.isEnabled = true;
    }

    public override void Localize() {
        // The rows are given key strings, while the total label and the button text are run
        // through UILoc.Localize here.
        ActionScore.label = "SummaryActionScore";
        SparkScore.label = "SummarySparkScore";
        DistanceScore.label = "SummaryDistanceScore";
        ArcheryScore.label = "SummaryTargetScore";
        TotalLabel.text = UILoc.Localize("TotalScore");
        MainButton.text = UILoc.Localize("Continue");
        MainButton.isEnabled = false;
    }

    protected override void FitToScreen() {
        _screen = UIManager.RelativeSize;
        // A screen 640 wide gives rows 592 wide.
        float width = _screen.x - PADDING * 2f;
        ActionScore.width = width;
        SparkScore.width = width;
        DistanceScore.width = width;
        ArcheryScore.width = width;
    }

    /// <summary>
    /// Puts the row colours back to white, since animatedIntro turns bonus rows RG2, and loads the
    /// raw scores with no bonus. It also zeroes the shown total so the tally starts from 0.
    /// </summary>
    private void initializeScores() {
        SparkScore.Base.Label.color = Palette.WHITE;
        DistanceScore.Base.Label.color = Palette.WHITE;
        ArcheryScore.Base.Label.color = Palette.WHITE;
        ActionScore.score = ScoreManager.ActionScore;
        ActionScore.bonus = null;
        SparkScore.score = ScoreManager.SparkScore;
        SparkScore.bonus = null;
        // The distance row is seeded from the player's physics, not from ScoreManager.
        DistanceScore.score = PlayerController.Instance.playerPhysics.UnitDistance;
        DistanceScore.bonus = null;
        ArcheryScore.score = ScoreManager.ArcheryScore;
        ArcheryScore.bonus = null;
        _displayScore = 0;
        TotalScore.text = string.Format("{0:n0}", _displayScore);
    }

    private void OnClickMain(GameObject g = null) {
        AdManager.RemoveFloatAd();
        // Halts any tally still running before the menu request is sent.
        StopAllCoroutines();
        UIManager.PlayAudio(UIManager.Audio.MENU);
        // A null Opponent logs the free-run end event; otherwise the multiplayer match-end event
        // is logged.
        if (PersistentData.Opponent == null) {
            MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("Free_Run_End", "Continue", string.Empty, string.Empty, string.Empty)));
        } else {
            MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("MP_MatchEnd", "Continue", string.Empty, string.Empty, string.Empty)));
        }

        MessageRouter.Instance.SendMessage(new UIManager.NavRequest(new Message.Header(), UIManager.PanelState.MAIN_MENU));
    }

    /// <summary>
    /// The Android back button takes the same path as continue, whether or not MainButton is
    /// enabled yet.
    /// </summary>
    public void triggerAndroidBackButton() {
        OnClickMain(null);
    }
}
