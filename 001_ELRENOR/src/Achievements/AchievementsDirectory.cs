using ELRENOR;

namespace Achievements
{
    /// <summary>
    /// Asset listing every achievement of the game. The order is the order of the achievement book
    /// pages: page i shows achievementsDefinitions[i].
    /// </summary>
    public class AchievementsDirectory : ScriptableObjectSingleton<AchievementsDirectory>
    {
        public AchievementDefinition[] achievementsDefinitions;
    }
}
