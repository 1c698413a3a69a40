using UnityEngine;
using System.Collections.Generic;
using Welderix.Util;

/// <summary>
/// Crafting recipes. Arrows are crafted in batches and attributes are upgraded one level at a
/// time (1 to 5); each recipe is a Blueprint of materials and a delay, built from LiveTuning.
/// A blueprint is built once and then updated in place, so GetBlueprint always hands back the
/// same instance for the same arrow, or attribute and level (the craft history compares
/// references).
/// </summary>
public static class Craft
{
    /// ===============================
    /// Constants
    ///
    public const int MAX_ATTRIBUTE_LEVEL = 5;

    /// ===============================
    /// Shorthand Classes
    ///
    /// <summary>
    /// Declaration order is the order the craft screens list the materials in, and the order of
    /// the amounts in the LiveTuning recipes.
    /// </summary>
    public enum MaterialType {
        Bread,
        Coal,
        Katniss,
        Metal,
        Net,
        Primrose,
        Rue,
        Solenoid,
        Wood
    }

    /// <summary>
    /// One ingredient of a recipe.
    /// </summary>
    public class Element {
        public MaterialType Type;
        public int Amount;

        public Element(MaterialType type, int amount) {
            Type = type;
            Amount = amount;
        }
    }

    public class Blueprint {
        // Arrows made by one craft, or the attribute level the upgrade reaches.
        public int Value;
        public Element[] Elements = new Element[0];
        // Seconds the craft takes.
        public float Delay;

        /// <summary>
        /// How much of a material the recipe takes (0 if it has none).
        /// </summary>
        public int MaterialCount(MaterialType type) {
            int amount = 0;
            for (int i = 0; i < Elements.Length; i++) {
                if (Elements[i].Type == type) amount += Elements[i].Amount;
            }
            return amount;
        }
    }

    public class Arrow : Blueprint {
        public TargetManager.ArrowType Type;

        public Arrow(TargetManager.ArrowType type) {
            Type = type;
        }
    }

    public class Attribute : Blueprint {
        public PlayerPhysics.AttributeType Type;

        public Attribute(PlayerPhysics.AttributeType type) {
            Type = type;
        }
    }

    /// <summary>
    /// Sent when an arrow craft finishes or is collected.
    /// </summary>
    public class ArrowUpdate : Message {
        public TargetManager.ArrowType Type;

        public ArrowUpdate(Header h, TargetManager.ArrowType type) : base(h) {
            Type = type;
        }
    }

    /// <summary>
    /// Sent when an attribute upgrade finishes or is collected.
    /// </summary>
    public class AttributeUpdate : Message {
        public PlayerPhysics.AttributeType Type;

        public AttributeUpdate(Header h, PlayerPhysics.AttributeType type) : base(h) {
            Type = type;
        }
    }

    /// ===============================
    /// Private Vars
    ///
    private static Arrow[] _arrowSet;
    private static Dictionary<PlayerPhysics.AttributeType, Attribute[]> _attributes;

    /// ===============================
    /// Public Vars
    ///
    /// <summary>
    /// The craftable arrows, in the order the arrow craft screen lists them.
    /// </summary>
    public static Arrow[] ArrowSet {
        get {
            if (_arrowSet == null) BuildArrowBlueprints();
            return _arrowSet;
        }
    }

    /// ===============================
    /// Methods
    ///
    /// <summary>
    /// Null for an arrow that is not crafted (Basic).
    /// </summary>
    public static Arrow GetBlueprint(TargetManager.ArrowType type) {
        Arrow[] set = ArrowSet;
        for (int i = 0; i < set.Length; i++) {
            if (set[i].Type == type) return set[i];
        }
        return null;
    }

    /// <summary>
    /// The recipe that takes the attribute to the given level, clamped to 1..5.
    /// </summary>
    public static Attribute GetBlueprint(PlayerPhysics.AttributeType type, int level) {
        if (_attributes == null) BuildAttributeBlueprints();
        return _attributes[type][Mathf.Clamp(level, 1, MAX_ATTRIBUTE_LEVEL) - 1];
    }

    /// <summary>
    /// Coins to finish a running craft now.
    /// </summary>
    public static int GetRushCost(Arrow arrow) {
        switch (arrow.Type) {
            case TargetManager.ArrowType.Primrose:  return LiveTuning.LT_COST_CRAFT_PRIMROSE_ARROW_GET_NOW;
            case TargetManager.ArrowType.Katniss:   return LiveTuning.LT_COST_CRAFT_KATNISS_ARROW_GET_NOW;
            default:                                return LiveTuning.LT_COST_CRAFT_RUE_ARROW_GET_NOW;
        }
    }

    public static int GetRushCost(Attribute attribute) {
        return LiveTuning.LT_COST_CRAFT_ATTRIBUTE_POWERUP_LEVEL_GET_NOW[attribute.Value - 1];
    }

    /// <summary>
    /// Coins to craft at once without spending materials: the rush cost plus the price of every
    /// material in the recipe.
    /// </summary>
    public static int GetInstantCost(Arrow arrow) {
        return GetRushCost(arrow) + GetMaterialCost(arrow);
    }

    public static int GetInstantCost(Attribute attribute) {
        return GetRushCost(attribute) + GetMaterialCost(attribute);
    }

    /// <summary>
    /// Arrows per craft grow with the ArrowCraftUp level, so the set is built again when that
    /// level rises.
    /// </summary>
    public static void BuildArrowBlueprints() {
        if (_arrowSet == null) {
            _arrowSet = new Arrow[] {
                new Arrow(TargetManager.ArrowType.Rue),
                new Arrow(TargetManager.ArrowType.Primrose),
                new Arrow(TargetManager.ArrowType.Katniss)
            };
        }

        int craftUp = (GameManager.SaveData != null) ? GameManager.SaveData.GetAttributeLevel(PlayerPhysics.AttributeType.ArrowCraftUp) : 0;
        int increase = LiveTuning.LT_CRAFT_ARROW_AMOUNT_INCREASE * craftUp;

        for (int i = 0; i < _arrowSet.Length; i++) {
            Arrow a = _arrowSet[i];
            switch (a.Type) {
                case TargetManager.ArrowType.Rue:
                    a.Value     = LiveTuning.LT_CRAFT_RUE_ARROW_AMOUNT + increase;
                    a.Delay     = LiveTuning.LT_CRAFT_RUE_ARROW_TIME;
                    a.Elements  = BuildElements(LiveTuning.LT_CRAFT_RUE_ARROW_MATERIALS, 1);
                    break;
                case TargetManager.ArrowType.Primrose:
                    a.Value     = LiveTuning.LT_CRAFT_PRIMROSE_ARROW_AMOUNT + increase;
                    a.Delay     = LiveTuning.LT_CRAFT_PRIMROSE_ARROW_TIME;
                    a.Elements  = BuildElements(LiveTuning.LT_CRAFT_PRIMROSE_ARROW_MATERIALS, 1);
                    break;
                case TargetManager.ArrowType.Katniss:
                    a.Value     = LiveTuning.LT_CRAFT_KATNISS_ARROW_AMOUNT + increase;
                    a.Delay     = LiveTuning.LT_CRAFT_KATNISS_ARROW_TIME;
                    a.Elements  = BuildElements(LiveTuning.LT_CRAFT_KATNISS_ARROW_MATERIALS, 1);
                    break;
            }
        }
    }

    /// <summary>
    /// Each attribute has one recipe; level N takes N-th multiple of its amounts (from
    /// LT_CRAFT_ATTRIBUTE_LEVEL_MATERIAL_MULTI) and the level's time.
    /// </summary>
    public static void BuildAttributeBlueprints() {
        if (_attributes == null) {
            _attributes = new Dictionary<PlayerPhysics.AttributeType, Attribute[]>();
        }

        foreach (PlayerPhysics.AttributeType type in System.Enum.GetValues(typeof(PlayerPhysics.AttributeType))) {
            Attribute[] levels;
            if (!_attributes.TryGetValue(type, out levels)) {
                levels = new Attribute[MAX_ATTRIBUTE_LEVEL];
                for (int i = 0; i < MAX_ATTRIBUTE_LEVEL; i++) {
                    levels[i] = new Attribute(type);
                }
                _attributes.Add(type, levels);
            }

            int[] recipe = GetAttributeRecipe(type);
            for (int i = 0; i < MAX_ATTRIBUTE_LEVEL; i++) {
                levels[i].Value     = i + 1;
                levels[i].Delay     = LiveTuning.LT_CRAFT_ATTRIBUTE_LEVEL_TIME[i];
                levels[i].Elements  = BuildElements(recipe, LiveTuning.LT_CRAFT_ATTRIBUTE_LEVEL_MATERIAL_MULTI[i]);
            }
        }
    }

    private static int[] GetAttributeRecipe(PlayerPhysics.AttributeType type) {
        switch (type) {
            case PlayerPhysics.AttributeType.MultiplierDuration:    return LiveTuning.LT_CRAFT_MULTIPLIER_DURATION_MATERIALS;
            case PlayerPhysics.AttributeType.MagnetDuration:        return LiveTuning.LT_CRAFT_MAGNET_DURATION_MATERIALS;
            case PlayerPhysics.AttributeType.SpeedBurstDuration:    return LiveTuning.LT_CRAFT_SPEED_BURST_DURATION_MATERIALS;
            case PlayerPhysics.AttributeType.ShieldDuration:        return LiveTuning.LT_CRAFT_SHIELD_DURATION_MATERIALS;
            case PlayerPhysics.AttributeType.SparkValueUp:          return LiveTuning.LT_CRAFT_SPARK_VALUE_UP_MATERIALS;
            default:                                                return LiveTuning.LT_CRAFT_ARROW_CRAFT_UP_MATERIALS;
        }
    }

    /// <summary>
    /// One element per material with a non-zero amount; amounts[i] belongs to MaterialType i.
    /// </summary>
    private static Element[] BuildElements(int[] amounts, int multiple) {
        List<Element> elements = new List<Element>();
        for (int i = 0; i < amounts.Length; i++) {
            if (amounts[i] > 0) {
                elements.Add(new Element((MaterialType)i, amounts[i] * multiple));
            }
        }
        return elements.ToArray();
    }

    private static int GetMaterialCost(Blueprint bp) {
        int cost = 0;
        for (int i = 0; i < bp.Elements.Length; i++) {
            cost += bp.Elements[i].Amount * GetMaterialPrice(bp.Elements[i].Type);
        }
        return cost;
    }

    /// <summary>
    /// Rarity tiers as GameManager.GetGift draws them.
    /// </summary>
    private static int GetMaterialPrice(MaterialType type) {
        switch (type) {
            case MaterialType.Bread:
            case MaterialType.Metal:
            case MaterialType.Wood:
                return LiveTuning.LT_COST_MATERIAL_COMMON;
            case MaterialType.Net:
            case MaterialType.Solenoid:
            case MaterialType.Coal:
                return LiveTuning.LT_COST_MATERIAL_UNCOMMON;
            default:
                return LiveTuning.LT_COST_MATERIAL_RARE;
        }
    }
}
