/*
 * Pairs a bonus type with a rank and reads its value from one of three LiveTuning tables chosen by
 * type. Jump, slide and break actions and target destruction are additive; every other type is a
 * multiplier.
 */
using System;
using UnityEngine;

public class ScoreBonus
{
    public ScoreManager.BonusType Type;
    private int _rank;
    private int _maxRank;
    private bool _multiplier;

    /* PUBLIC METHODS */
    public ScoreBonus(ScoreManager.BonusType type, int rank)
    {
        Type = type;
        // Assigning through the property rather than the field clamps the rank and sets the max
        // rank and the multiplier flag. Type must be set first, because the setter switches on it.
        Rank = rank;
    }

    /* ACCESSOR PROPERTIES */
    public bool Multiplier
    {
        get { return _multiplier; }
    }

    public bool Additive
    {
        get { return !_multiplier; }
    }

    public int Rank
    {
        get { return _rank; }

        // Clamps the rank into the chosen table's index range. With a five-entry table MaxRank is
        // 4, so 7 becomes 4 and -1 becomes 0.
        set
        {
            switch (Type)
            {
                case ScoreManager.BonusType.JumpAction:
                case ScoreManager.BonusType.SlideAction:
                case ScoreManager.BonusType.BreakAction:
                    _maxRank = LiveTuning.LT_RANKED_ACTION_ADDER.Length - 1;
                    _rank = Mathf.Clamp(value, 0, _maxRank);
                    _multiplier = false;
                    break;
                case ScoreManager.BonusType.TargetDestruction:
                    _maxRank = LiveTuning.LT_RANKED_HIT_TARGET_ADDER.Length - 1;
                    _rank = Mathf.Clamp(value, 0, _maxRank);
                    _multiplier = false;
                    break;
                default:
                    _maxRank = LiveTuning.LT_RANKED_MULTIPLIER.Length - 1;
                    _rank = Mathf.Clamp(value, 0, _maxRank);
                    _multiplier = true;
                    break;
            }
        }
    }

    public int MaxRank
    {
        get { return _maxRank; }
    }

    /// <summary>
    /// Reads the table entry at the current rank, using the same table choice as the setter.
    /// </summary>
    public float Value
    {
        get
        {
            switch (Type)
            {
                case ScoreManager.BonusType.JumpAction:
                case ScoreManager.BonusType.SlideAction:
                case ScoreManager.BonusType.BreakAction:
                    return LiveTuning.LT_RANKED_ACTION_ADDER[_rank];
                case ScoreManager.BonusType.TargetDestruction:
                    return LiveTuning.LT_RANKED_HIT_TARGET_ADDER[_rank];
                default:
                    return LiveTuning.LT_RANKED_MULTIPLIER[_rank];
            }
        }
    }

    /// <summary>
    /// Reads the entry one past the current rank, which exists only while Rank is below MaxRank.
    /// </summary>
    public float NextValue
    {
        get
        {
            switch (Type)
            {
                case ScoreManager.BonusType.JumpAction:
                case ScoreManager.BonusType.SlideAction:
                case ScoreManager.BonusType.BreakAction:
                    return LiveTuning.LT_RANKED_ACTION_ADDER[_rank + 1];
                case ScoreManager.BonusType.TargetDestruction:
                    return LiveTuning.LT_RANKED_HIT_TARGET_ADDER[_rank + 1];
                default:
                    return LiveTuning.LT_RANKED_MULTIPLIER[_rank + 1];
            }
        }
    }


    /* OPERATORS */
    public static implicit operator float(ScoreBonus bonus)
    {
        // Lets a bonus be used directly in float arithmetic, as ScoreManager does when it assigns
        // a bonus to a multiplier.
        return bonus.Value;
    }
}
