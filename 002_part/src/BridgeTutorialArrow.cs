using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tutorial arrow that runs along its route nodes, first to last, Speed units a frame, and then
/// starts again from the first node.
/// </summary>
public class BridgeTutorialArrow : MonoBehaviour
{
	public float Speed;

	private List< Transform >	mRoute = new List< Transform >();
	private int					mNextNode = 0;

	public void AddRouteNode(Transform iNode)
	{
		mRoute.Add(iNode);
	}

	void Update()
	{
		// A route needs two nodes; a node that was not found stops the arrow.
		if (mRoute.Count < 2 || mRoute.Contains(null)) {
			return;
		}
		if (mNextNode == 0) {
			transform.position = mRoute[0].position;
			mNextNode = 1;
		}

		Vector3 lTarget = mRoute[mNextNode].position;
		float lDistance = Vector3.Distance(transform.position, lTarget);
		if (lDistance <= Speed) {
			transform.position = lTarget;
			mNextNode = (mNextNode + 1) % mRoute.Count;
		} else {
			transform.position += (lTarget - transform.position) * (Speed / lDistance);
		}
	}
}
