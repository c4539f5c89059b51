/// <summary>
/// Collects twenty achievement identifiers as public string constants on a static class, so code
/// can name an achievement by a member instead of retyping its string. A static class is never
/// instantiated, so the values are read as GPGSHEAIds.achievement_ever_after and so on. Each value
/// is const, so it is fixed at compile time and copied into every place that uses it, and an edited
/// value only takes effect where that code is rebuilt. Every name is lower case with an
/// achievement_ prefix, and no two values repeat.
/// </summary>
public static class GPGSHEAIds {
	public const string achievement_picture_perfect = "YOUR_ACHIEVEMENT_ID_PICTURE_PERFECT";
	public const string achievement_master_crafter = "YOUR_ACHIEVEMENT_ID_MASTER_CRAFTER";
	public const string achievement_your_wish_is_my_command = "YOUR_ACHIEVEMENT_ID_YOUR_WISH_IS_MY_COMMAND";
	public const string achievement_hickory_dickory_dock = "YOUR_ACHIEVEMENT_ID_HICKORY_DICKORY_DOCK";
	public const string achievement_ever_after = "YOUR_ACHIEVEMENT_ID_EVER_AFTER";
	public const string achievement_boy_who_cried_wolf = "YOUR_ACHIEVEMENT_ID_BOY_WHO_CRIED_WOLF";
	public const string achievement_first_impressions = "YOUR_ACHIEVEMENT_ID_FIRST_IMPRESSIONS";
	public const string achievement_bibbity_bobbity = "YOUR_ACHIEVEMENT_ID_BIBBITY_BOBBITY";
	public const string achievement_open_sesame = "YOUR_ACHIEVEMENT_ID_OPEN_SESAME";
	public const string achievement_wine_and_dine = "YOUR_ACHIEVEMENT_ID_WINE_AND_DINE";
	public const string achievement_a_dream_is_a_wish = "YOUR_ACHIEVEMENT_ID_A_DREAM_IS_A_WISH";
	public const string achievement_the_frog_prince = "YOUR_ACHIEVEMENT_ID_THE_FROG_PRINCE";
	public const string achievement_belle_of_the_ball = "YOUR_ACHIEVEMENT_ID_BELLE_OF_THE_BALL";
	public const string achievement_a_grimm_brother = "YOUR_ACHIEVEMENT_ID_A_GRIMM_BROTHER";
	public const string achievement_be_our_guest = "YOUR_ACHIEVEMENT_ID_BE_OUR_GUEST";
	public const string achievement_spic_and_span = "YOUR_ACHIEVEMENT_ID_SPIC_AND_SPAN";
	public const string achievement_bluebeard = "YOUR_ACHIEVEMENT_ID_BLUEBEARD";
	public const string achievement_princess_and_the_vip = "YOUR_ACHIEVEMENT_ID_PRINCESS_AND_THE_VIP";
	public const string achievement_follow_the_breadcrumbs = "YOUR_ACHIEVEMENT_ID_FOLLOW_THE_BREADCRUMBS";
	public const string achievement_once_upon_a_time = "YOUR_ACHIEVEMENT_ID_ONCE_UPON_A_TIME";
}
