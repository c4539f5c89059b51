using System;

/*
 * WARNING: any new entry must be added as a power of two
 * You can use "Left shift" operation (<<) to shift the bit by one: 1 << 4
 * */
[Serializable]
public enum GestureType
{
	None			= 0,
	SingleSwipe		= 1 << 0,
	LoopSwipe		= 1 << 1,
	GaugeSwipe		= 1 << 4,
	SliderSwipe		= 1 << 7,
	SingleCircle	= 1 << 2,
	LoopCircle		= 1 << 3,
	GaugeCircle		= 1 << 5,
	GaugeTouch		= 1 << 6
}
