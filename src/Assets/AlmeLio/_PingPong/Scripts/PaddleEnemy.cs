/*
 * Moves this object one unit along x every 0.4 seconds, turning around at minPosX and maxPosX, and
 * asks PingPongManager to refresh its grid after each step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PaddleEnemy : MonoBehaviour
{
	[SerializeField]
	private int maxPosX;
	[SerializeField]
	private int minPosX;
	private Vector3 offset;
	private WaitForSeconds delay = new WaitForSeconds(0.4f);

	private void OnEnable()
	{
		offset = Vector3.right;
		StartCoroutine(Move());
	}

	private IEnumerator Move()
	{
		yield return delay;
		// The int cast truncates x, so the paddle turns only when its position lands exactly on a
		// bound.
		if ((int)transform.position.x == maxPosX)
		{
			offset = Vector3.left;
		}
		else if ((int)transform.position.x == minPosX)
		{
			offset = Vector3.right;
		}
		transform.position += offset;
		PingPongManager.Instance.UpdatePaddleEnemyInGrid();
		StartCoroutine(Move());
	}
}
