/*
 * Key names for saved player data, and a cheat that clears a level's stored data through
 * ScoreSystem. playerFrogKey matches the prefix FindTheMouseGame uses for its per-level best
 * count.
 */
using ELRENOR;
using UnityEngine;

public class TakeOffPlayerData
{
    public const string playerMoneyKeyName = "PlayerMoney";
    public const string playerDiamondsKeyName = "PlayerDiamonds";
    public const string playerMoneyPerBalancingKey = "BalanceMoney_";
    public const string playerFrogKey = "BalanceFrog_";
    public const string playerDiamondPerBalancingKey = "BalanceDiamond_";
    
    public class CheatLevelResultAndBalancing
    {
        public LevelBalancing        balancing;
        public ScoreSystem.LevelResult result;
    }

    [CheatFunction(CheatCategory.Data, true)]
    public static void DeleteProgress(CheatLevelResultAndBalancing aResult)
    {
        ScoreSystem.ClearLevelData(aResult.balancing);
    }
}
