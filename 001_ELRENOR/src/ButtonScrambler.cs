/*
 * Shuffles a fixed set of product buttons by swapping pairs of them. Each swap exchanges their
 * on-screen positions along with the slot data each button carries (hero points, hint point,
 * anchor offset, work animation), so every slot keeps its layout data while a different button
 * sits in it.
 */
using ELRENOR;
using UnityEngine;

/// <summary>
/// Reorganise the order of the buttons
/// </summary>
public class ButtonScrambler : ELRENORMono
{
	[SerializeField]
	private ProductButton[] scrambleList;
	
	/// <summary>
	/// Walks listCount from Length-1 down to 1 and swaps each button with one at a strictly lower
	/// index, because Random.Range's int upper bound is exclusive. For 3 buttons, index 2 swaps
	/// with 0 or 1, then index 1 swaps with 0. With 0 or 1 buttons nothing is swapped.
	/// </summary>
	public void Scramble()
	{
		int listCount = scrambleList.Length;

		while (--listCount > 0)
		{
			Exchange(scrambleList[listCount], scrambleList[Random.Range(0, listCount)]);
		}
	}

	/// <summary>
	/// Both buttons must carry a PlaneAnchor, since the GetComponent results are used without a
	/// check.
	/// </summary>
	private void Exchange(ProductButton p0, ProductButton p1)
	{
		var position = p0.transform.position;

		p0.transform.position = p1.transform.position;
		p1.transform.position = position;
		
		var heroPointsReference = p0.heroPoints;
		p0.heroPoints = p1.heroPoints;
		p1.heroPoints = heroPointsReference;

		var hintPointReference = p0.hintPoint;
		p0.hintPoint = p1.hintPoint;
		p1.hintPoint = hintPointReference;

		var p0PlaneAnchor = p0.GetComponent<PlaneAnchor>();
		var p1PlaneAnchor = p1.GetComponent<PlaneAnchor>();

		var ParentReference = p0PlaneAnchor.OffsetAnchor;
		p0PlaneAnchor.OffsetAnchor = p1PlaneAnchor.OffsetAnchor;
		p1PlaneAnchor.OffsetAnchor = ParentReference;

		p0.pointable.enabled = false;
		p0.pointable.enabled = true;
		p1.pointable.enabled = false;
		p1.pointable.enabled = true;

		var workAnimation = p0.workAnimation;
		p0.workAnimation = p1.workAnimation;
		p1.workAnimation = workAnimation;
	}
}
