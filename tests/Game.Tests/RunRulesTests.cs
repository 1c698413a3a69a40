using System;
using UnityEngine;
using Welderix.Util;
using Xunit;

// The rules of a run in the game scene: points per action, hit and spark, the coins a run earns,
// and what continuing costs.
public class RunRulesTests : IDisposable
{
    public void Dispose() { RulesGame.Stop(); }

    static void Send(Message msg)
    {
        MessageRouter.Instance.SendMessage(msg);
    }

    [Fact]
    public void PointsForActionsHitsAndSparks()
    {
        RulesGame.Start("Prototype");
        ScoreManager.ResetScore();
        Send(new PlayerPhysics.PlayerActionMessage(new Message.Header(), PlayerPhysics.ActionType.SLIDE_BREAK, 1f));
        Assert.Equal(25, ScoreManager.ActionScore);
        // a third hit in a row with a Katniss arrow: 100 * 3 (arrow) * (1 + 2 * 0.1) (streak)
        Send(new PlayerPhysics.ShootTargetMessage(new Message.Header(), PlayerPhysics.ActionType.TARGET_HIT, TargetManager.ArrowType.Katniss, 3));
        Assert.Equal(360, ScoreManager.ArcheryScore);
        Send(new PlayerPhysics.CollectSparkMessage(new Message.Header(), Collectible.CollectibleType.SPARK_GOLD, 1, 0));
        Send(new PlayerPhysics.CollectSparkMessage(new Message.Header(), Collectible.CollectibleType.SPARK_BRONZE, 1, 0));
        Assert.Equal(50 + 10, ScoreManager.SparkScore);
        Assert.Equal(2, ScoreManager.SparkCount);
        Assert.Equal(25 + 360 + 60, ScoreManager.Score);
    }

    // a run earns the minimum, a share of the distance and a share of the points; a reply that
    // settles a match adds the win or (also on a tie) the loss bonus
    [Theory]
    [InlineData(null, 0)]
    [InlineData(-1, 100)]
    [InlineData(0, 25)]
    public void CoinsEarnedByARun(int? opponentBehind, int matchBonus)
    {
        RulesGame.Start("Prototype");
        EngineHost.Run(3f);
        // a coin a unit and one per ten points, so every share shows
        LiveTuning.LT_COINS_EARNED_DISTANCE_PERCENT = 1f;
        LiveTuning.LT_COINS_EARNED_SCORE_PERCENT = 0.1f;
        ScoreManager.ResetScore();
        Send(new PlayerPhysics.ShootTargetMessage(new Message.Header(), PlayerPhysics.ActionType.TARGET_HIT, TargetManager.ArrowType.Basic, 1));
        if (opponentBehind != null)
        {
            PersistentData.Opponent = new PB_Profile();
            PersistentData.Opponent.rp = ScoreManager.FinalScore + opponentBehind.Value;
            GameManager.MatchmakingStatus = MatchmakingStatus.WAITING_FOR_SEND_REPLY;
        }
        int distance = PlayerController.Instance.playerPhysics.UnitDistance;
        Assert.True(distance > 0);
        int coins = GameManager.SaveData.GetCoins();

        ScoreManager.Instance.AddCoinsEarned();
        Assert.Equal(10 + distance + 10 + matchBonus, GameManager.SaveData.GetCoins() - coins);
    }

    [Theory]
    [InlineData(false, new[] { 500, 1000, 2000 })]
    [InlineData(true, new[] { 750, 1500, 3000 })]
    public void ContinuesCostTheirTableInTurnUntilItRunsOut(bool match, int[] costs)
    {
        RulesGame.Start("Main");
        if (match) PersistentData.Opponent = new PB_Profile();
        RulesGame.Nav(match ? UIManager.PanelState.ASYNC_RUN : UIManager.PanelState.FREE_RUN);
        EngineHost.Run(1f);
        foreach (int cost in costs)
        {
            Assert.True(GameManager.ContinueRun());
            Assert.Equal(cost, GameManager.ContinueCost);
        }
        Assert.False(GameManager.ContinueRun());
        Assert.Equal(costs.Length, GameManager.ContinueCount);

        // the next run starts afresh
        UIManager.Instance.LoadLevel("Prototype");
        EngineHost.Run(1f);
        Assert.Equal(0, GameManager.ContinueCount);
    }
}
