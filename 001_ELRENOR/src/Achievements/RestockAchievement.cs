/*
 * Achievement definition that listens for restock events and advances its progress by each
 * restock's count; UsesNonSpecificEvent returns false.
 */
using ELRENOR;

namespace Achievements
{
    internal class RestockAchievement : AchievementDefinition
    {
        protected override void RegisterToEvent(EventHolder events)
        {
            events.restockCount.AddListener(CountRestock);
        }

        public override bool UsesNonSpecificEvent()
        {
            return false;
        }

        void CountRestock(ItemButtonRestock restock)
        {
            Progress(restock.count);
        }
    }
}
