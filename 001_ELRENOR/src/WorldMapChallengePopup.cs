/*
 * Declares no members, so all behaviour comes from WorldMapLevelPopup.
 */
using TMPro;
using UnityEngine;

public class WorldMapChallengePopup : WorldMapLevelPopup
{
}
