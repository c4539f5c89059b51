/*
 * Describes a point in the game where a promotion may be shown, and is built only through the
 * static factories. End-of-level events carry the real level and a won or lost status. All other
 * events get a placeholder level of chapter 0, number 0, kLevelUnknown and the status
 * kLevelUnknown. This means Promotion.enforce always has values to marshal.
 */
using UnityEngine;

namespace obrario
{
	public class PromotionEvent
	{
		/// <summary>
		/// Sent to native code as its int value, so the order of the members must not change.
		/// </summary>
		public enum PromotionEventType
		{
			kGameEndPreCredits,
			kGameEndPostCredits,
			kPayWallCancel,
			kEndOfLevel,
			kMainMenu,
			kMapScene,
		};

		/// <summary>
		/// Also marshalled as an int, so kLevelUnknown must stay in its position.
		/// </summary>
		public enum LevelStatus
		{
			kLevelWon,
			kLevelLost,
			kLevelUnknown
		};

		public PromotionEventType type { get; }
		public Level level { get; }
		public LevelStatus status { get; }

		public static PromotionEvent GameEndPreCredits()
		{
			return new PromotionEvent( PromotionEventType.kGameEndPreCredits );
		}

		public static PromotionEvent GameEndPostCredits()
		{
			return new PromotionEvent( PromotionEventType.kGameEndPostCredits );
		}

		public static PromotionEvent PayWallCancel()
		{
			return new PromotionEvent( PromotionEventType.kPayWallCancel );
		}

		public static PromotionEvent LevelEndWon( Level level )
		{
			return new PromotionEvent( PromotionEventType.kEndOfLevel, LevelStatus.kLevelWon, level );
		}

		public static PromotionEvent LevelEndLost( Level level )
		{
			return new PromotionEvent( PromotionEventType.kEndOfLevel, LevelStatus.kLevelLost, level );
		}

		public static PromotionEvent MainMenu()
		{
			return new PromotionEvent( PromotionEventType.kMainMenu );
		}

		public static PromotionEvent MapScene()
		{
			return new PromotionEvent( PromotionEventType.kMapScene );
		}

		private PromotionEvent( PromotionEventType type )
		{
			this.type = type;
			this.level = new Level( 0, 0, LevelType.kLevelUnknown );
			this.status = PromotionEvent.LevelStatus.kLevelUnknown;
		}

		private PromotionEvent( PromotionEventType type, LevelStatus status, Level level )
		{
			this.type = type;
			this.level = level;
			this.status = status;
		}
	}
} // namespace obrario
