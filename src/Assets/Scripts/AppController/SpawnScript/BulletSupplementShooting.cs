/*
 * Moves a bullet one grid step at a time along the given offset, waiting a tenth of the bullet
 * move timer between steps, and each step starts a fresh coroutine through Move. When it lands on
 * an invalid position, it settles into the supplement shooting grid, leaves the bullet list, and
 * triggers the row and warning checks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BulletSupplementShooting : MonoBehaviour 
{
	public void Move(Vector3 directionOffset) 
	{
		StartCoroutine(MoveProcess(directionOffset));
	}

	IEnumerator MoveProcess(Vector3 directionOffset) 
	{
		// While a row is being cleared, the bullet does not move and only retries after the same
		// delay.
		if (!Singleton<SupplementShootingManager>.Instance.isClearingRow) 
		{
			transform.position += directionOffset;
			
			// Ball is motion in grid
			if (Singleton<SupplementShootingManager>.Instance.CheckIsValidPosition(transform)) 
			{
				yield return new WaitForSeconds(SaveManager.bulletPlayerRateMoveTimer / 10);
				Move(directionOffset);
			}

			// Collision
			else 
			{
				transform.position += new Vector3(0, -1, 0);
				// Hit an soild block or tank -> move down 1 offset
				if (Singleton<SupplementShootingManager>.Instance.GetTransformAtGridPosition(transform.position) != null && Singleton<SupplementShootingManager>.Instance.GetTransformAtGridPosition(transform.position) != transform) 
				{
					transform.position += new Vector3(0, -1, 0);
				}
				// The grid is updated before the row check, so the settled bullet counts toward
				// filling its row.
				Singleton<SupplementShootingManager>.Instance.UpdateGrid(transform);										
				
				Singleton<SupplementShootingManager>.Instance.listBulletClone.Remove (gameObject);

				// Check full row
				Singleton<SupplementShootingManager>.Instance.CheckFullRow(Mathf.RoundToInt(transform.position.y));

				Singleton<SupplementShootingManager>.Instance.CheckWarningCollisionvsPlayer();		

				this.enabled = false;				
			}
		} 
		else 
		{
			yield return new WaitForSeconds(SaveManager.bulletPlayerRateMoveTimer / 10);
			Move(directionOffset);
		}		
	}
}
