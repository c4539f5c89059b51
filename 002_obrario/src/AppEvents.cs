/*
 * Builds the named analytics events the game reports. Each event is a name plus string key/value
 * parameters, ready for AppEventTracker.trackEvent. Level formats its chapter, number and type
 * into one string, which is used as the level or where parameter. Private helpers turn enum values
 * into lowercase words. Every factory goes through one of three private constructors with a
 * non-null array, so parameters is never null.
 */
using System.Runtime.InteropServices;
using UnityEngine;

namespace obrario
{
	/// <summary>
	/// Immutable level identity. PromotionEvent also uses it, and its level-less events hold a
	/// Level of 0, 0, kLevelUnknown.
	/// </summary>
	public class Level
	{
		public int chapter { get; }
		public int number { get; }
		public LevelType type { get; }

		public Level( int chapter, int number, LevelType type )
		{
			this.chapter = chapter;
			this.number = number;
			this.type = type;
		}

		public override string ToString()
		{
			// For example, chapter 2, number 5 and a type whose int value is 0 give "2_5_story". A
			// type outside the table gives "2_5_", with a trailing underscore.
			return string.Format( "{0}_{1}_{2}", chapter, number, _levelTypeToString( type ) );
		}

		private string _levelTypeToString( LevelType type )
		{
			// Looked up by the enum's int value, so this order must match the order in which
			// LevelType is declared.
			string[] levelTypeNames = new string[]
			{
				"story",
				"bonus",
				"challenge"
			};

			// Values past the end of the table fall through to an empty string instead of indexing
			// out of range.
			if( (int)type < levelTypeNames.Length )
			{
				return levelTypeNames[ (int)type ];
			}

			return string.Empty;
		}
	}

	/// <summary>
	/// Immutable event. Instances come only from the static factories below.
	/// </summary>
	public class AppEvent
	{
		public string name { get; }
		public EventParam[] parameters { get; }

		public static AppEvent AppClosed()
		{
			return new AppEvent( "appClose" );
		}

		public static AppEvent LevelStarted( Level level )
		{
			return new AppEvent( "levelStart", new EventParam( "level", level.ToString() ) );
		}

		public static AppEvent LevelFailed( Level level )
		{
			return new AppEvent( "levelFailed", new EventParam( "level", level.ToString() ) );
		}

		/// <summary>
		/// Stars and the mouse flag are sent as text. For example, 3 stars with the mouse found
		/// gives "3" and "true".
		/// </summary>
		public static AppEvent LevelCompleted( Level level, int stars, bool mouseFound )
		{
			return new AppEvent( "levelCompleted", new EventParam[]
				{
					new EventParam( "level", level.ToString() ),
					new EventParam( "stars", stars.ToString() ),
					new EventParam( "mouse", mouseFound ? "true" : "false" )
				}
			);
		}

		public static AppEvent TutorialStarted()
		{
			return new AppEvent( "tutorialStart" );
		}

		public static AppEvent TutorialCompleted()
		{
			return new AppEvent( "tutorialCompleted" );
		}

		public static AppEvent TutorialSkipped()
		{
			return new AppEvent( "tutorialSkipped" );
		}

		/// <summary>
		/// The cinematics and story events all share one shape: the level string under "where" and
		/// the moment word under "when".
		/// </summary>
		public static AppEvent CinematicsStarted( Level level, LevelMoment moment )
		{
			return new AppEvent( "cinematicsStarted", new EventParam[]
				{
					new EventParam( "where", level.ToString() ),
					new EventParam( "when", _toString( moment ) )
				}
			);
		}

		public static AppEvent CinematicsSkipped( Level level, LevelMoment moment )
		{
			return new AppEvent( "cinematicsSkipped", new EventParam[]
				{
					new EventParam( "where", level.ToString() ),
					new EventParam( "when", _toString( moment ) )
				}
			);
		}

		public static AppEvent CinematicsCompleted( Level level, LevelMoment moment )
		{
			return new AppEvent( "cinematicsCompleted", new EventParam[]
				{
					new EventParam( "where", level.ToString() ),
					new EventParam( "when", _toString( moment ) )
				}
			);
		}

		public static AppEvent StoryStarted( Level level, LevelMoment moment )
		{
			return new AppEvent( "storyStarted", new EventParam[]
				{
					new EventParam( "where", level.ToString() ),
					new EventParam( "when", _toString( moment ) )
				}
			);
		}

		public static AppEvent StorySkipped( Level level, LevelMoment moment )
		{
			return new AppEvent( "storySkipped", new EventParam[]
				{
					new EventParam( "where", level.ToString() ),
					new EventParam( "when", _toString( moment ) )
				}
			);
		}

		/// <summary>
		/// Uses the same event name as the overload above but has no "when" parameter, so a
		/// receiver must accept both shapes of "storySkipped".
		/// </summary>
		public static AppEvent StorySkipped( Level level )
		{
			return new AppEvent( "storySkipped", new EventParam[]
				{
					new EventParam( "where", level.ToString() )
				}
			);
		}


		public static AppEvent StoryCompleted( Level level, LevelMoment moment )
		{
			return new AppEvent( "storyCompleted", new EventParam[]
				{
					new EventParam ("where", level.ToString() ),
					new EventParam( "when", _toString( moment ) )
				}
			);
		}

		public static AppEvent DifficultyChanged( LevelDifficulty difficulty )
		{
			return new AppEvent( "difficultyChanged", new EventParam( "difficulty",  _toString( difficulty ) ) );
		}

		public static AppEvent HowToPlayClicked()
		{
			return new AppEvent( "howToPlay" );
		}

		public static AppEvent FacebookLike()
		{
			return new AppEvent( "facebookLike" );
		}

		public static AppEvent FacebookLogin()
		{
			return new AppEvent( "facebookLogin" );
		}

		public static AppEvent FacebookShare( string what )
		{
			return new AppEvent( "facebookShare", new EventParam( "what", what ) );
		}

		public static AppEvent PayWallShown()
		{
			return new AppEvent( "paywallShow" );
		}

		public static AppEvent ShopItemPurchased( string item )
		{
			return new AppEvent( "shopItemBought", new EventParam( "item", item ) );
		}

		public static AppEvent AchievementRead( string item )
		{
			return new AppEvent( "achievementRead", new EventParam( "id", item ) );
		}

		public static AppEvent AchievementUnlocked( string item )
		{
			return new AppEvent( "achievementUnlocked", new EventParam( "id", item ) );
		}

		public static AppEvent DiamondAchieved()
		{
			return new AppEvent( "diamondAchieved" );
		}

		public static AppEvent SoundMuted()
		{
			return new AppEvent( "fxMuted" );
		}

		public static AppEvent MusicMuted()
		{
			return new AppEvent( "musicMuted" );
		}

		public static AppEvent MoreGamesClicked()
		{
			return new AppEvent( "moreGamesClicked" );
		}

		public static AppEvent MoreGamesGameClicked()
		{
			return new AppEvent( "moreGamesGameClicked" );
		}

		public static AppEvent MoreGamesGamePlayed()
		{
			return new AppEvent( "moreGamesGamePlay" );
		}

		public static AppEvent PlayerNameChanged( string name )
		{
			return new AppEvent( "playerName", new EventParam( "name", name ) );
		}

		public static AppEvent InviteFriend()
		{
			return new AppEvent( "inviteFriend" );
		}

		public static AppEvent FacebookUserData( string fbId, string email, string name )
		{
			return new AppEvent( "facebookUserData", new EventParam[]
				{
					new EventParam( "id", fbId ),
					new EventParam( "email", email ),
					new EventParam( "name", name )
				}
			);
		}

		public static AppEvent PlayerId( string id )
		{
			return new AppEvent( "playerId", new EventParam( "id", id ) );
		}

		/// <summary>
		/// Looks up by the enum's int value: 0 gives "before" and 1 gives "after". Any other value
		/// gives "errorMoment" instead of throwing, so the event is still built.
		/// </summary>
		private static string _toString( LevelMoment moment )
		{
			string[] momentNames = new string[]
			{
				"before",
				"after"
			};

			if( (int)moment < momentNames.Length )
			{
				return momentNames[ (int)moment ];
			}

			return "errorMoment";
		}

		/// <summary>
		/// Uses the same index lookup as the moment helper: 0, 1 and 2 map to easy, medium and
		/// hard. Larger values give "errorDifficulty".
		/// </summary>
		private static string _toString( LevelDifficulty difficulty )
		{
			string[] difficultyNames = new string[]
			{
				"easy",
				"medium",
				"hard"
			};

			if( (int)difficulty < difficultyNames.Length )
			{
				return difficultyNames[ (int)difficulty ];
			}

			return "errorDifficulty";
		}

		/// <summary>
		/// Events without parameters get an empty array rather than null. AppEventTracker relies on
		/// this when it reads Length.
		/// </summary>
		private AppEvent( string name )
		{
			this.name = name;
			this.parameters = new EventParam[0];
		}

		private AppEvent( string name, EventParam eventParam )
		{
			this.name = name;
			this.parameters = new EventParam[] { eventParam };
		}

		/// <summary>
		/// Stores the caller's array as it is. Each factory passes an array it has just built.
		/// </summary>
		private AppEvent( string name, EventParam[] parameters )
		{
			this.name = name;
			this.parameters = parameters;
		}
	}
} // namespace obrario
