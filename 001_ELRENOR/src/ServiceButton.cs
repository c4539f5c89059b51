/*
 * Empty abstract GameButton base for service buttons.
 */
using UnityEngine;

public abstract class ServiceButton : GameButton
{
	
}
