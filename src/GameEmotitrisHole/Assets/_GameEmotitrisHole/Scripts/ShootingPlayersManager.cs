/*
 * Runs a shooting mini-game on a 10 by 20 grid, where rows of minos step down from the top on a
 * timer while a player piece at the bottom shoots and dodges a falling enemy bullet. StartGame
 * builds the map, spawns the player and starts two coroutines, one lowering the grid and one
 * dropping the enemy bullet. grid maps rounded positions to mino transforms, and UpdateGrid keeps
 * it in step. A mino reaching row 1 or an enemy hit calls PlayerIsDestroy, which stops every
 * coroutine, costs one life, and then either restarts through StartGame or ends through
 * FinishGame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ShootingPlayersManager : Singleton<ShootingPlayersManager> {

	public GameObject shootingPlayerPrefab;
	public GameObject minoPrefab;
	public GameObject bulletEnemyPrefab;
	public GameObject destroyPlayerEffectPrefab;

	private const int gridWidth = 10;
	private const int gridHeight = 20;
	/// <summary>
	/// Indexed [x, y] with y 0 at the bottom; the player sits in rows 0 and 1, and any mino in row
	/// 1 destroys it.
	/// </summary>
	private Transform[,] grid = new Transform[gridWidth, gridHeight];
	
	private GameObject bulletEnemy;
	
	private GameObject player;

	/// <summary>
	/// Counts UpdateScore calls; reaching goal resets it to 0 and raises SaveManager.speed.
	/// </summary>
	private int currentMinos = 0; 
	private const int goal = 300;
	public int scoreOneLine = 10;
	private int currentScore = 0;
	
	private int levelMultiScore = 1;
	/// <summary>
	/// Adds the mino count of every generated row, including rows added during play; while
	/// levelMultiScore is below it, scored minos earn the level bonus.
	/// </summary>
	private int levelMultiMino = 0;
	
	private bool isPlaying = false;
	private int playerHealth = 4;
	
	/// <summary>
	/// Player bullets currently alive; entries leave through collisions and are cleared in
	/// ResetGameData.
	/// </summary>
	public List<GameObject> listBulletClone = new List<GameObject>();
	
	public void StartGame() {
		Singleton<GUIManager>.Instance.BoyAction();
		
		Singleton<AudioManager>.Instance.GameStart();
		
		isPlaying = true;
		
		// A speed equal to gridWidth (10) is shown as endless mode; any other speed shows progress
		// toward goal.
		if (SaveManager.speed == gridWidth) {
			Singleton<GUIManager>.Instance.UpdateStatusGame("E n d l e s s", string.Empty);
		}
		else	Singleton<GUIManager>.Instance.UpdateStatusGame("g o a l", currentMinos + "/" + goal);
		
		Singleton<GUIManager>.Instance.ChangeStatePlayerHealth(true);
		Singleton<GUIManager>.Instance.UpdatePlayerHealth(playerHealth);
		
		GenerateMapLevel(SaveManager.level);
		
		MoveGridDown();
		
		SpawnPlayer();
		
		SpawnBulletEnemy();
	}
	
	private void SpawnBulletEnemy() {
		// Random.Range with ints excludes the maximum, so the column is 0 to 9, one cell above the
		// top row.
		bulletEnemy = Instantiate(bulletEnemyPrefab, new Vector3(Random.Range(0, gridWidth), gridHeight, 0), Quaternion.identity);
		StartCoroutine(MoveBulletEnemy());
	}
	
	private IEnumerator MoveBulletEnemy() {
		yield return new WaitForSeconds(Random.Range(3f, 4f));
		Singleton<AudioManager>.Instance.PlayBulletEnemy();
			
		while (true) {
			if (!isPlaying) break;
			yield return new WaitForSeconds(0.085f);
			
			// One cell down every 0.085 seconds.
			bulletEnemy.transform.position += new Vector3(0, -1, 0);
			
			//enemy bullet bugging -> this fix bug
			if ((int)bulletEnemy.transform.position.y <= -1) {
				// Respawns at a random top column and pauses 3 to 4 seconds before the next drop.
				bulletEnemy.transform.position = new Vector3(Random.Range(0, gridWidth), gridHeight, 0);
				yield return new WaitForSeconds(Random.Range(3f, 4f));
				Singleton<AudioManager>.Instance.PlayBulletEnemy();
			}
			
			//check destroy player
			if ((int)bulletEnemy.transform.position.y == 0 || (int)bulletEnemy.transform.position.y == 1) {
				// The bullet can only hit the player in rows 0 or 1; each of the player's four
				// child blocks is compared by truncated cell.
				for (int i = 0; i < 4; i++) {
					if ((int)player.transform.GetChild(i).position.x == (int)bulletEnemy.transform.position.x) {
						if ((int)player.transform.GetChild(i).position.y == (int)bulletEnemy.transform.position.y) {
							PlayerIsDestroy();
							break;
						}
					}
				}
			}
			
			//check collision bulletEnemy vs player bullet
			bool isCollisionWithBulletPlayer = false;
			for (int i = 0; i < listBulletClone.Count; i++) {
				if ((int)listBulletClone[i].transform.position.x == (int)bulletEnemy.transform.position.x) {
					if ((int)listBulletClone[i].transform.position.y == (int)bulletEnemy.transform.position.y) {
						isCollisionWithBulletPlayer = true;
						// The loop breaks right after removing, so the shifted list indexes are
						// never read.
						DestroyImmediate(listBulletClone[i]);
						listBulletClone.Remove(listBulletClone[i]);
						break;
					}
				}
			}
			
			if (isCollisionWithBulletPlayer) {
				isCollisionWithBulletPlayer = false;

				// Parks the bullet below the grid: the next step takes it from y -1 to -2, which
				// hits the respawn branch.
				bulletEnemy.transform.position = new Vector3(5, -1, 0);
			}
		}
	}
	
	/// <summary>
	/// Runs the same cell test as the enemy loop from the player bullet's side and parks the enemy
	/// bullet on a hit.
	/// </summary>
	public void CheckCollision2Bullet(GameObject bulletPlayer) {
		if ((int)bulletPlayer.transform.position.x == (int)bulletEnemy.transform.position.x) {
			if ((int)bulletPlayer.transform.position.y == (int)bulletEnemy.transform.position.y) {
				DestroyImmediate(bulletPlayer);
				listBulletClone.Remove(bulletPlayer);
				bulletEnemy.transform.position = new Vector3(5, -1, 0);
			}					
		}	
	}
	
	void MoveGridDown() {
		StartCoroutine(MoveGridDownProcess());
	}
	
	IEnumerator MoveGridDownProcess() {
		yield return new WaitForSeconds(SaveManager.timeFallDownShootingPlayers);
		
		// Holds the step while any player bullet has a mino directly above it, polling at a tenth
		// of the bullet move timer.
		while (!GridAvaibleToMoveDown()) {
			yield return new WaitForSeconds(SaveManager.bulletPlayerRateMoveTimer / 10f);				
		}
			
		bool playerIsDestroy = false;
		
		if (isPlaying) {
			// Runs in ascending order so each row moves into a cell already emptied; starting at 2
			// means row 2 drops into row 1 and rows 0 and 1 are never moved.
			for (int y = 2; y < gridHeight; y++) {
				MoveRowDown(y);				
			}

			// Adds a new row of 6 to 8 minos at the top row, 19.
			GenerateRow(Random.Range(6, 9), gridHeight - 1);
		
			//check warning collision
			CheckWarningCollisionvsPlayer();
			
			//check destroy player
			for (int x = 0; x < gridWidth; x++) {
				if (grid[x, 1] != null) {
					PlayerIsDestroy();
					playerIsDestroy = true;
					break;
				}
			}
		
			// The loop continues only by rescheduling itself, so a destroyed player ends it.
			if (!playerIsDestroy) MoveGridDown();		
		}
	}
	
	private void CheckWarningCollisionvsPlayer() {
		for (int i = 0; i < gridWidth; i++) {
			// Any mino in row 4 triggers the warning animation.
			if (grid[i, 4] != null) {
				Singleton<GUIManager>.Instance.BoyAction();
				break;
			}
		}
	}
	
	private void PlayerIsDestroy() {
		isPlaying = false;
		// Stops both the grid and enemy-bullet loops before the restart coroutine starts.
		StopAllCoroutines();
		
		ShowDestroyEffect(player.transform);
		
		Destroy(player);
		
		Singleton<AudioManager>.Instance.PlayExpolosionPLayer();
		
		StartCoroutine(PlayerIsDestroyProcess());
	}
	
	private void ShowDestroyEffect(Transform player) {
		var pos = FunctionLibrary.Round(player.position);

		// Clamps the effect's x to the range 1 to 7 and pins y to 2; for example, a rounded x of 9
		// becomes 7.
		if (pos.x == 0) pos.x = 1;
		if (pos.x >= gridWidth - 2) pos.x = 7;
		pos.y = 2;
		
		GameObject cloneExp = Instantiate(destroyPlayerEffectPrefab, pos, Quaternion.identity);
		Destroy(cloneExp, 1.2f);
	}
	
	private IEnumerator PlayerIsDestroyProcess() {
		yield return new WaitForSeconds(1.2f);
		
		// ResetGameData zeroes currentMinos, so the value is saved and restored to keep goal
		// progress across lives.
		int _currentMinos = currentMinos;
		
		playerHealth--;
		Singleton<GUIManager>.Instance.UpdatePlayerHealth(playerHealth);
		
		// Health starts at 4, so the fourth destruction ends the game.
		if (playerHealth == 0) {
			Singleton<GUIManager>.Instance.ShowGridEnd();
			Singleton<GUIManager>.Instance.ShowFinishMenu();
			FinishGame();
		}
		else {		
			Singleton<GUIManager>.Instance.ShowGridEnd();
			
			ResetGameData();
			
			currentMinos = _currentMinos;
			
			StartCoroutine(FunctionLibrary.CallAfterShowGridEnd(StartGame));
		}
	}
		
	private void ResetGameData() {
		for (int y = 0; y < gridHeight; y++) {
			for (int x = 0; x < gridWidth; x++) {			
				if (grid[x, y] != null) DestroyImmediate(grid[x, y].gameObject);
			}
		}		
		for (int i = 0; i < listBulletClone.Count; i++) {
			if (listBulletClone[i] != null) DestroyImmediate(listBulletClone[i]);	
		}
		listBulletClone.Clear();

		if (player != null) DestroyImmediate(player);
		if (bulletEnemy != null) DestroyImmediate(bulletEnemy);
		
		currentMinos = 0;
		levelMultiScore = 1;
		levelMultiMino = 0;
	}
		
	//check all tranforms to move down are avaible (a -> free)
	private bool GridAvaibleToMoveDown() {
		for (int i = 0; i < listBulletClone.Count; i++) {
			// Checks the cell one above each bullet.
			if (GetTransformAtGridPosition(listBulletClone[i].transform.position + new Vector3(0, 1, 0)) != null) {
				return false;
			}
		}
		return true;
	}
	
	//move row down
	void MoveRowDown(int y) {
		for (int x = 0; x < gridWidth; ++x) {								
			if (grid[x, y] != null) {		//update transform to grid						
				grid[x, y - 1] = grid[x, y];
				grid[x, y] = null;
						
				grid[x, y - 1].position += new Vector3(0, -1, 0);
			}
		}
	}
	
	private void GenerateMapLevel(int level) {
		// Level L prefills L minus 1 rows from the top; level 3 fills rows 19 and 18, and level 1
		// fills none.
		for (int i = 0; i < level - 1; i++) {
			GenerateRow(Random.Range(6, 9), gridHeight - i - 1);					
		}
	}
	
	//every rows number minos between 6 and 8
	private void GenerateRow(int countRow, int height) {
		// A pool of distinct columns: removing each pick keeps a row from reusing a column, so
		// countRow may be at most gridWidth.
		List<int> xValue = new List<int>();
		for (int i = 0; i < gridWidth; i++) xValue.Add(i);
		
		levelMultiMino += countRow;
	
		for (int i = 0; i < countRow; i++) {
			int randomValue = Random.Range(0, xValue.Count);
			int xv = xValue[randomValue];
			xValue.RemoveAt(randomValue);
			
			GameObject cloneBrickBlock = Instantiate(minoPrefab, new Vector2(xv, height), Quaternion.identity);
			UpdateGrid(cloneBrickBlock.transform);
		}
	}

	private void SpawnPlayer() {
		// Spawns at column 4 on the bottom row.
		player = Instantiate(shootingPlayerPrefab, new Vector3(4, 0, 0), Quaternion.identity);
	}
			
	public void FinishGame() {
		isPlaying = false;
		StopAllCoroutines();
		
		// Resets score and health to their starting values, then clears the board through
		// ResetGameData.
		currentScore = 0;
		Singleton<GUIManager>.Instance.UpdateScore(0);
		Singleton<GUIManager>.Instance.UpdateStatusGame(string.Empty, string.Empty);
		
		playerHealth = 4;
		Singleton<GUIManager>.Instance.ChangeStatePlayerHealth(false);

		ResetGameData();
		
		Singleton<GameManager>.Instance.FinishGame();
	}
	
	public bool CheckIsValidPosition(Transform bulletTransform) {
		if (CheckInsideGrid(bulletTransform.position))
			return true;
		return false;
	}
	
	/// <summary>
	/// Only the top edge is checked, after rounding; y 19.6 rounds to 20 and is rejected, while any
	/// lower y passes.
	/// </summary>
	private bool CheckInsideGrid(Vector2 bulletPos) {	
		int y = Mathf.RoundToInt(bulletPos.y);
		if (y >= gridHeight) return false;
		return true;
	}
	
	public Transform GetTransformAtGridPosition(Vector2 _pos) {
		 Vector2 pos = FunctionLibrary.Round(_pos);
		if (pos.y >= gridHeight || pos.y < 0 || pos.x < 0 || pos.x >= gridWidth) return null;//avoid IndexOutOfRangeException when pass bullet enemy position
		return grid[(int)pos.x, (int)pos.y];
	}

	public void UpdateGrid(Transform mino) {
		// Scans all 200 cells and clears the old cell of this mino before it is written at its new
		// position.
		for (int y = 0; y < gridHeight; y++) {
			for (int x = 0; x < gridWidth; x++) {
				if (grid[x, y] != null)
				{
					if (grid[x, y] == mino)
					{
						grid[x, y] = null;
					}
				}
			}			
		}		
		Vector2 pos = FunctionLibrary.Round(mino.position);
		// A position outside the grid leaves the mino only removed from grid.
		if (pos.y >= 0 && pos.y < gridHeight && pos.x >= 0 && pos.x < gridWidth) grid[(int)pos.x, (int)pos.y] = mino;
	}
	
	public void UpdateScore() {
		currentMinos++;
		
		if (currentMinos == goal) {
			currentMinos = 0;
			UpgradeSpeed();
		}
		
		if (SaveManager.speed == gridWidth) {
			Singleton<GUIManager>.Instance.UpdateStatusGame("E n d l e s s", string.Empty);
		}
		else	Singleton<GUIManager>.Instance.UpdateStatusGame("g o a l", currentMinos + "/" + goal);
		
		// With scoreOneLine 10, speed 3 and level 2, a bonus mino scores 10 + 8 + 2 = 20 and any
		// other mino scores 18.
		if (levelMultiScore < levelMultiMino ) {
			currentScore += scoreOneLine + (SaveManager.speed - 1) * 4 + (SaveManager.level - 1) * 2;
			levelMultiScore++;
		}
		else currentScore += scoreOneLine + (SaveManager.speed - 1) * 4;
		
		Singleton<GUIManager>.Instance.UpdateScore(currentScore);
		
		//btnHighScore update gui
		if (currentScore > SaveManager.highScoreShootingPlayers) {
			SaveManager.highScoreShootingPlayers = currentScore;
			
			Singleton<GUIManager>.Instance.UpdateGUI();
		}
	}
	
	private void UpgradeSpeed() {
		// Speed stops at gridWidth, the value StartGame and UpdateScore show as endless.
		if (SaveManager.speed < gridWidth) {
			Singleton<GUIManager>.Instance.BoyAction();
			
			SaveManager.speed++;
			SaveManager.ChangeGamesSetting();
			
			Singleton<GUIManager>.Instance.UpdateGUI();
			
			Singleton<GUIManager>.Instance.UpgradeSpeedNotification();
			Singleton<AudioManager>.Instance.GameWin();
		}
	}

	//constrol functions
	public void StartMoveRight() {
		// Each control sets a status on the player's ShootingPlayer component and does nothing
		// while the player is destroyed or not yet spawned.
		if (player) {
			player.GetComponent<ShootingPlayer>().shootingPlayerMoveStatus = ShootingPlayerMoveStatus.MoveRight;				
		}
	}

	public void StartMoveLeft() {
		if (player) {
			player.GetComponent<ShootingPlayer>().shootingPlayerMoveStatus = ShootingPlayerMoveStatus.MoveLeft;			
		}
	}
	
	public void EndMove() {
		if (player) {
			player.GetComponent<ShootingPlayer>().shootingPlayerMoveStatus = ShootingPlayerMoveStatus.EndMoveHorizontal;			
		}
	}
	
	public void StartFire() {
		if (player) {
			player.GetComponent<ShootingPlayer>().shootingPlayerFireStatus = ShootingPlayerFireStatus.StartFire;			
		}
	}
	
	public void EndFire() {
		if (player) {
			player.GetComponent<ShootingPlayer>().shootingPlayerFireStatus = ShootingPlayerFireStatus.EndFire;			
		}
	}
}
