/*
 * Runs a match-three round. Three player minos sit in columns 1, 4 and 7 at row level − 1. Three
 * random enemy minos spawn at row 18 and step down one row every SaveManager.timeMoveMinosEnemy
 * seconds. The player cycles each column's prefab index and can launch the row upward; a match
 * means all three indices equal the enemy's, checked either after a launch or when the enemies
 * reach the player row. Each match scores and counts toward goal, and reaching the goal advances
 * the level or speed; a mismatch costs one of four health and then restarts or ends the game.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MatchThreeManager : Singleton<MatchThreeManager>
{
	/// <summary>
	/// A mino's identity is its index in this list, so player and enemy minos match by index, not
	/// by object. Random.Range(0, Count) never returns Count.
	/// </summary>
	public List<GameObject> listMinosPrefab;
	public GameObject destroyMinoEffectPrefab;

	/// <summary>
	/// scoreMatched is the base points per match and also the denominator shown in the goal text.
	/// goal is the number of matches that ends a level.
	/// </summary>
	private const int scoreMatched = 25;
	private const int goal = 25;
	private GameObject leftMinoPlayer;
	private GameObject centerMinoPlayer;
	private GameObject rightMinoPlayer;
	private GameObject leftMinoEnemy;
	private GameObject centerMinoEnemy;
	private GameObject rightMinoEnemy;
	private int leftMinoPlayerIndex;
	private int centerMinoPlayerIndex;
	private int rightMinoPlayerIndex;
	private int leftMinoEnemyIndex;
	private int centerMinoEnemyIndex;
	private int rightMinoEnemyIndex;
	private int currentScore;
	private int matchedNumber;
	private bool isPlaying;
	private bool isMovingMinosPlayerUp;
	/// <summary>
	/// Health survives the restarts after a mismatch and returns to 4 only in FinishGame.
	/// </summary>
	private int healthPlayer = 4;

	public void StartGame()
	{
		GUIManager.Instance.BoyAction();
		isPlaying = true;
		AudioManager.Instance.GameStart();
		GUIManager.Instance.UpdateStatusGame("g o a l", matchedNumber + "/" + scoreMatched);
		GUIManager.Instance.ChangeStatePlayerHealth(true);
		GUIManager.Instance.UpdatePlayerHealth(healthPlayer);
		SpawnMinosPlayer();
		isMovingMinosPlayerUp = false;
		SpawnMinosEnemy();
		// The coroutine is started by name so that StopCoroutine("MoveMinosEnemyDown") can stop
		// it; the string must match the method name.
		StartCoroutine("MoveMinosEnemyDown");
	}

	private void SpawnMinosPlayer()
	{
		//left mino
		int randomNumber = Random.Range(0, listMinosPrefab.Count);
		// The player row is level − 1, so level 1 uses row 0 and level 10 uses row 9.
		leftMinoPlayer = Instantiate(listMinosPrefab[randomNumber], new Vector2(1,SaveManager.level - 1), Quaternion.identity);
		leftMinoPlayerIndex = randomNumber;
		//center mino
		randomNumber = Random.Range(0, listMinosPrefab.Count);
		centerMinoPlayer = Instantiate(listMinosPrefab[randomNumber], new Vector2(4,SaveManager.level - 1), Quaternion.identity);
		centerMinoPlayerIndex = randomNumber;
		//right mino
		randomNumber = Random.Range(0, listMinosPrefab.Count);
		rightMinoPlayer = Instantiate(listMinosPrefab[randomNumber], new Vector2(7,SaveManager.level - 1), Quaternion.identity);
		rightMinoPlayerIndex = randomNumber;
	}
	private void SpawnMinosEnemy()
	{
		//left mino
		int randomNumber = Random.Range(0, listMinosPrefab.Count);
		leftMinoEnemy = Instantiate(listMinosPrefab[randomNumber], new Vector2(1,18), Quaternion.identity);
		leftMinoEnemyIndex = randomNumber;
		//center mino
		randomNumber = Random.Range(0, listMinosPrefab.Count);
		centerMinoEnemy = Instantiate(listMinosPrefab[randomNumber], new Vector2(4,18), Quaternion.identity);
		centerMinoEnemyIndex = randomNumber;
		//right mino
		randomNumber = Random.Range(0, listMinosPrefab.Count);
		rightMinoEnemy = Instantiate(listMinosPrefab[randomNumber], new Vector2(7,18), Quaternion.identity);
		rightMinoEnemyIndex = randomNumber;
	}
	private IEnumerator MoveMinosEnemyDown()
	{
		// Each pass waits, moves all three enemies down one row, and restarts itself until they
		// reach the player row. Because the enemies start at 18 and move in whole units, the exact
		// float comparisons below hit.
		yield return new WaitForSeconds(SaveManager.timeMoveMinosEnemy);
		leftMinoEnemy.transform.position += new Vector3(0,-1,0);
		centerMinoEnemy.transform.position += new Vector3(0,-1,0);
		rightMinoEnemy.transform.position += new Vector3(0,-1,0);

		// Triggers three rows above the player row; at level 1 that is y = 3.
		if (leftMinoEnemy.transform.position.y == SaveManager.level - 1 + 3)
		{
			GUIManager.Instance.BoyAction();
		}

		// Reaching the player row without a launch settles the match here.
		if (leftMinoEnemy.transform.position.y == SaveManager.level - 1)
		{
			CheckMatchedMinos();
		}
		else
		{			
			StartCoroutine("MoveMinosEnemyDown");
		}
	}

	private void CheckMatchedMinos()
	{
		if (IsMatched())
		{
			AudioManager.Instance.PlayLineClear();
			DestroyMinosEnemies();
			UpdateScore();

			matchedNumber++;
			GUIManager.Instance.UpdateStatusGame("g o a l", matchedNumber + "/" + scoreMatched);
			if (matchedNumber == goal)
			{
				LevelSpeedUp();
			}
			else
			{
				ContinueSpawnMinosEnemy();
			}
		}
		else 
		{
			StartCoroutine(DoesNotMatchedProcess());
		}
	}

	/// <summary>
	/// All three columns must match; a single mismatch fails.
	/// </summary>
	private bool IsMatched()
	{
		if (leftMinoEnemyIndex == leftMinoPlayerIndex && centerMinoEnemyIndex == centerMinoPlayerIndex && rightMinoEnemyIndex == rightMinoPlayerIndex)
		{
			return true;
		} 
		else 
		{			
			return false;
		}
	}

	private void ContinueSpawnMinosEnemy()
	{
		SpawnMinosEnemy();
		StartCoroutine("MoveMinosEnemyDown");
	}

	private void DestroyMinosEnemies()
	{
		if (leftMinoEnemy)
		{
			Destroy(leftMinoEnemy);
		}
		if (centerMinoEnemy)
		{
			Destroy(centerMinoEnemy);
		}
		if (rightMinoEnemy)
		{
			Destroy(rightMinoEnemy);
		}
	}

	private void DestroyMinosPlayer()
	{
		if (leftMinoPlayer)
		{
			Destroy(leftMinoPlayer);
		}
		if (centerMinoPlayer)
		{
			Destroy(centerMinoPlayer);
		}
		if (rightMinoPlayer)
		{
			Destroy(rightMinoPlayer);
		}
	}

	private IEnumerator DoesNotMatchedProcess()
	{
		// Stops any launch and sets isPlaying false, so input is ignored during the 1.2 s wait,
		// which matches the lifetime of the explosion effect.
		StopCoroutine("MoveMinosPlayerUpProcess");
		isPlaying = false;
		isMovingMinosPlayerUp = false;
		AudioManager.Instance.PlayExpolosionPLayer();
		ShowDestroyMinosPlayerEffect();
		yield return new WaitForSeconds(1.2f);
		healthPlayer--;
		GUIManager.Instance.UpdatePlayerHealth(healthPlayer);
		if (healthPlayer == 0)
		{
			GUIManager.Instance.ShowGridEnd();
			GUIManager.Instance.ShowFinishMenu();
			FinishGame();
		}
		else
		{
			GUIManager.Instance.ShowGridEnd();
			ResetAllObj();
			// Health is kept, so this restart continues the same game with one fewer life.
			StartCoroutine(FunctionLibrary.CallAfterShowGridEnd(StartGame));
		}
	}

	private void ShowDestroyMinosPlayerEffect()
	{
		if (leftMinoPlayerIndex != leftMinoEnemyIndex)
		{
			ShowDestroyMinoPlayerEffect(leftMinoPlayer.transform.position);
		}
		if (centerMinoPlayerIndex != centerMinoEnemyIndex)
		{
			ShowDestroyMinoPlayerEffect(centerMinoPlayer.transform.position);
		}
		if (rightMinoPlayerIndex != rightMinoEnemyIndex)
		{
			ShowDestroyMinoPlayerEffect(rightMinoPlayer.transform.position);
		}
	}

	/// <summary>
	/// Places the effect one row above the rounded mino position, never below row 2. A mino at row
	/// 0 or 1 gets row 2; a mino at row 5 gets row 6.
	/// </summary>
	private void ShowDestroyMinoPlayerEffect(Vector2 minoPos)
	{
		Vector2 result = FunctionLibrary.Round(minoPos);
		if (result.y < 2)
		{
			result.y = 2;
		}
		else
		{
			result.y++;
		}
		GameObject effect = Instantiate(destroyMinoEffectPrefab, result, Quaternion.identity);
		Destroy(effect, 1.2f);
	}

	private void UpdateScore()
	{
		// Bonus rises with speed and level; at speed 3 and level 4: 25 + 2×5 + 3×5 = 50.
		currentScore += scoreMatched + (SaveManager.speed - 1) * 5 + (SaveManager.level - 1) * 5;
		GUIManager.Instance.UpdateScore(currentScore);
		if (currentScore > SaveManager.highScoreMatchThree)
		{
			SaveManager.highScoreMatchThree = currentScore;
			GUIManager.Instance.UpdateGUI();
		}
	}

	/// <summary>
	/// StopAllCoroutines halts the enemy descent and any launch before the minos are destroyed. At
	/// level 10 the level wraps to 1, and speed rises only while it is below 10. ChangeGamesSetting
	/// recomputes the timers for the new speed before StartGame runs after timeShowingGridWin.
	/// </summary>
	private void LevelSpeedUp()
	{
		isPlaying = false;
		StopAllCoroutines();
		ResetAllObj();
		GUIManager.Instance.ShowGridWin();
		if (SaveManager.level == 10)
		{		
			SaveManager.level = 1;
			if (SaveManager.speed < 10)
			{
				GUIManager.Instance.BoyAction();
				SaveManager.speed++;
				GUIManager.Instance.UpgradeSpeedNotification();
				AudioManager.Instance.GameWin();
			}
		}
		else
		{
			GUIManager.Instance.BoyAction();
			SaveManager.level++;
			GUIManager.Instance.UpgradeLevelNotification();
			AudioManager.Instance.GameWin();
		}
		SaveManager.ChangeGamesSetting();
		GUIManager.Instance.UpdateGUI();
		matchedNumber = 0;
		GUIManager.Instance.UpdateStatusGame("g o a l", matchedNumber + "/" + scoreMatched);
		StartCoroutine(FunctionLibrary.CallWithDelay(StartGame, GUIManager.Instance.timeShowingGridWin));
	}

	private void ResetAllObj()
	{
		DestroyMinosEnemies();
		DestroyMinosPlayer();
	}

	/// <summary>
	/// Ignored when not playing or while a launch is running, so only one launch runs at a time.
	/// </summary>
	public void MoveMinosPlayerUp()
	{
		if (!isPlaying)
		{
			return;
		}
		if (!isMovingMinosPlayerUp)
		{
			StartCoroutine("MoveMinosPlayerUpProcess");
		}


	}

	private IEnumerator MoveMinosPlayerUpProcess()
	{
		isMovingMinosPlayerUp = true;
		AudioManager.Instance.PlayMove();
		// The target row is read once at launch. All three minos move together, so the left mino's
		// y stands for the whole row.
		int currentMinoEnemyPosY = (int)leftMinoEnemy.transform.position.y;

		while ((int)leftMinoPlayer.transform.position.y < currentMinoEnemyPosY)
		{
			leftMinoPlayer.transform.position += new Vector3(0,1,0);
			centerMinoPlayer.transform.position += new Vector3(0,1,0);
			rightMinoPlayer.transform.position += new Vector3(0,1,0);
			yield return new WaitForSeconds(0.005f);
		}

		// On a mismatch nothing happens here: the row drops back, the enemies keep falling, and
		// CheckMatchedMinos judges them when they arrive.
		if (IsMatched())
		{
			AudioManager.Instance.PlayLineClear();
			// Stops the descent before destroying the enemies; ContinueSpawnMinosEnemy then starts
			// a fresh descent for the new enemies.
			StopCoroutine("MoveMinosEnemyDown");
			DestroyMinosEnemies();
			UpdateScore();
			matchedNumber++;
			GUIManager.Instance.UpdateStatusGame("g o a l", matchedNumber + "/" + scoreMatched);
			if (matchedNumber == goal)
			{
				// StopAllCoroutines inside LevelSpeedUp ends this coroutine as well, so the
				// lowering loop below does not run; StartGame clears isMovingMinosPlayerUp.
				LevelSpeedUp();
			}
			else
			{
				ContinueSpawnMinosEnemy();
			}
		}
		while ((int)leftMinoPlayer.transform.position.y > SaveManager.level - 1)
		{
			leftMinoPlayer.transform.position += new Vector3(0,-1,0);
			centerMinoPlayer.transform.position += new Vector3(0,-1,0);
			rightMinoPlayer.transform.position += new Vector3(0,-1,0);
			yield return new WaitForSeconds(0.005f);
		}
		isMovingMinosPlayerUp = false;
	}

	/// <summary>
	/// Resets score, health and match count and destroys all minos before handing control to
	/// GameManager. The high score stays in SaveManager.
	/// </summary>
	public void FinishGame()
	{
		isPlaying = false;
		isMovingMinosPlayerUp = false;
		StopAllCoroutines();
		currentScore = 0;
		GUIManager.Instance.UpdateScore(currentScore);
		healthPlayer = 4;
		GUIManager.Instance.ChangeStatePlayerHealth(false);
		matchedNumber = 0;
		GUIManager.Instance.UpdateStatusGame(string.Empty, string.Empty);
		ResetAllObj();
		GameManager.Instance.FinishGame();
	}

	/// <summary>
	/// Replaces the left mino with the next prefab, wrapping from the last index to 0 (with four
	/// prefabs, index 3 becomes 0). This is blocked during a launch so the coroutine keeps moving a
	/// live object.
	/// </summary>
	public void ChangeLeftMinoPlayer()
	{
		if (!isPlaying)
		{
			return;
		}
		if (isMovingMinosPlayerUp)
		{
			return;
		}
		AudioManager.Instance.PlayRotate();
		if (leftMinoPlayer)
		{
			Destroy(leftMinoPlayer);
		}
		if (leftMinoPlayerIndex == listMinosPrefab.Count - 1)
		{
			leftMinoPlayerIndex = 0;
		}
		else
		{
			leftMinoPlayerIndex++;
		}

		leftMinoPlayer = Instantiate(listMinosPrefab[leftMinoPlayerIndex], new Vector2(1,SaveManager.level - 1), Quaternion.identity);

	}

	public void ChangeCenterMinoPlayer()
	{
		if (!isPlaying)
		{
			return;
		}
		if (isMovingMinosPlayerUp)
		{
			return;
		}
		AudioManager.Instance.PlayRotate();
		if (centerMinoPlayer)
		{
			Destroy(centerMinoPlayer);
		}
		if (centerMinoPlayerIndex == listMinosPrefab.Count - 1)
		{
			centerMinoPlayerIndex = 0;
		}
		else
		{
			centerMinoPlayerIndex++;
		}

		centerMinoPlayer = Instantiate(listMinosPrefab[centerMinoPlayerIndex], new Vector2(4,SaveManager.level - 1), Quaternion.identity);

	}

	public void ChangeRightMinoPlayer()
	{
		if (!isPlaying)
		{
			return;
		}
		if (isMovingMinosPlayerUp)
		{
			return;
		}
		AudioManager.Instance.PlayRotate();
		if (rightMinoPlayer)
		{
			Destroy(rightMinoPlayer);
		}
		if (rightMinoPlayerIndex == listMinosPrefab.Count - 1)
		{
			rightMinoPlayerIndex = 0;
		}
		else
		{
			rightMinoPlayerIndex++;
		}

		rightMinoPlayer = Instantiate(listMinosPrefab[rightMinoPlayerIndex], new Vector2(7,SaveManager.level - 1), Quaternion.identity);

	}
}
