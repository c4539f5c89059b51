/*
 * HeroService subclass that adds no members.
 */
using UnityEngine;

public class Treatment : HeroService
{
	
}
