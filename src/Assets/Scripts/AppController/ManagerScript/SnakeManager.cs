using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns the 10 x 20 occupancy grid, the snake head and body parts, the food and the level obstacle;
/// each step runs through RePositionSnake.
/// </summary>
public class SnakeManager : Singleton<SnakeManager> 
{
	// Grid dimensions (Widthx Height == 10 x 20)
	const int gridWidth = 10;
	const int gridHeight = 20;
	
	// First position of the snake head
	Vector3 firstHeadSnakePlayerPos = new Vector3(4, 0, 0);

	// Initialize grid
	Transform[,] grid = new Transform[gridWidth, gridHeight];

	// List record parts of snake
	List<GameObject> listPartSnakePlayer = new List<GameObject>();

	/// <summary>
	/// Indexed by level - 2, so it needs an entry for every level from 2 up to gridWidth, nine in
	/// all.
	/// </summary>
	public List<GameObject> listObstaclesPrefab;
	public GameObject snakePlayerPrefab;
	public GameObject partPrefab;
	public GameObject foodPrefab;
	GameObject snakePlayer;
	GameObject food;
	GameObject obstacle;
	public GameObject destroySnakeEffectPrefab;

	// Score System
	int currentScore = 0;
	const int scoreEateFood = 100;
	
	// Goal system
	const int goal = 22;
	int ateFoodNumber = 0;
	
	// Status part of snake while starting game
	int firstNumberPart = 2;

	// Record the number of lives of snakePlayer
	int snakePlayerHealth = 4;

	// Check make the play speed go faster when player press
	bool moveFastThroughDirectionBtn;
	bool moveFastThroughEnter;


	protected SnakeManager() {}

	// Use for button in the menu
	public void StartGame() 
	{
		Singleton<GUIManager>.Instance.BoyAction();
		
		Singleton<AudioManager>.Instance.GameStart();
		
		Singleton<GUIManager>.Instance.UpdateStatusGame("g o a l", ateFoodNumber + "/" + goal);
		Singleton<GUIManager>.Instance.ChangeStatePlayerHealth(true);
		Singleton<GUIManager>.Instance.UpdatePlayerHealth(snakePlayerHealth);
		
		// From level 9, changes the first position of the snake
		if (SaveManager.level >= 9) 
		{
			// On these levels the head starts at (0,9) heading down with parts above at y 10 and
			// 11; otherwise at (4,0) heading right with parts at x 3 and 2.
			firstHeadSnakePlayerPos = new Vector3(0, 9, 0);
		}
		else 
		{
			firstHeadSnakePlayerPos = new Vector3(4, 0, 0);
		}

		// From level 2, spawn the obstacle of the level
		if (SaveManager.level >= 2) 
		{
			//SaveManager.level - 2 because first level (value is 1) dosn't have any obstacle.
			obstacle = Instantiate(listObstaclesPrefab[SaveManager.level - 2]
								, new Vector3(0, 0, 0),
								Quaternion.identity);
			UpdateGrid (obstacle.transform);
		}

		// Spawn snakePlayer and food
		SpawnSnakePlayer();
		SpawnFood();
	}

	void SpawnSnakePlayer() 
	{
		snakePlayer = Instantiate(snakePlayerPrefab, firstHeadSnakePlayerPos, Quaternion.identity);
		UpdateGrid (snakePlayer.transform);
		SpawnListPartSnakePlayer();

		// Status snake is in first of game
		if (SaveManager.level >= 9) 
		{
			snakePlayer.GetComponent<SnakePlayerController>().currentSnakePlayerStatus = SnakePlayerStatus.MoveDown;
		}
		else
		{
			snakePlayer.GetComponent<SnakePlayerController>().currentSnakePlayerStatus = SnakePlayerStatus.MoveRight;
		}
	}

	void SpawnListPartSnakePlayer() 
	{
		for (int i = 0; i < firstNumberPart; i++) 
		{
			AppendToListSnake();
		}

		// Position of each snake part is in first of game
		for (int i = 0; i < listPartSnakePlayer.Count; i++) 
		{			
			if (SaveManager.level >= 9) 
			{
				listPartSnakePlayer[i].transform.position = new Vector3(firstHeadSnakePlayerPos.x, firstHeadSnakePlayerPos.y + i + 1, firstHeadSnakePlayerPos.z);
			}
			else
			{
				listPartSnakePlayer[i].transform.position = new Vector3(firstHeadSnakePlayerPos.x - (i + 1), firstHeadSnakePlayerPos.y, firstHeadSnakePlayerPos.z);
			}
			UpdateGrid (listPartSnakePlayer[i].transform);			
		}
	}

	void AppendToListSnake() 
	{
		GameObject newPart = Instantiate(partPrefab);
		listPartSnakePlayer.Add(newPart);
	}

	public void RePositionSnake(Vector3 direction) 
	{
		// Check status eat food
		bool eatenFood = false;		

		// Record the last position of the last part
		Vector2 lastPartPos = listPartSnakePlayer[listPartSnakePlayer.Count - 1].transform.position;


		// for check status of the snake
		bool gameFinish = false;
		
		// Finish stage
		bool finishState = false;
		
		// Change all part snake position similar the previous 
		for (int i = listPartSnakePlayer.Count - 1; i > 0; i--) 
		{
			// Walks from tail to head so each part copies its predecessor's position before that
			// one moves; walking forward would stack every part on one cell.
			listPartSnakePlayer[i].transform.position = listPartSnakePlayer[i - 1].transform.position;
		}

		// Update first part position
		listPartSnakePlayer[0].transform.position = snakePlayer.transform.position;

		// The head moves only after part 0 has taken its old cell, so the body closes up behind
		// it.
		snakePlayer.transform.position += direction;
		// The last part has left its cell
		grid[(int)lastPartPos.x, (int)lastPartPos.y] = null;

		//--------------Process--------------		
		// Change the position of the snake's head.
		// If newPosition's position is in solids, game over
		if ((int)snakePlayer.transform.position.y > gridHeight - 1 // collide with ceilings
			|| (int)snakePlayer.transform.position.y < 0
			|| (int)snakePlayer.transform.position.x < 0 || (int)snakePlayer.transform.position.x >= gridWidth) //collide with walls
			{
				

				gameFinish = true;								
				SnakePlayerIsDestroy(); // Blow up snakePlayer
			}
		// Record the position is newPosition in the grid (is non-null mean)
		// Check the food position.
		else if (GetTransformAtGridPosition(FunctionLibrary.Round(snakePlayer.transform.position)) != null) 
		{
			// Change food
			if (GetTransformAtGridPosition(FunctionLibrary.Round(snakePlayer.transform.position)).parent == food.transform)
			{
				// Food is recognised by its parent, since the grid stores child transforms and not
				// the food object itself.
				AppendToListSnake();
				// The new part takes the cell the tail just left, so the snake grows at the tail;
				// that cell was nulled above and is registered again by the grid update below.
				listPartSnakePlayer[listPartSnakePlayer.Count - 1].transform.position = lastPartPos; // Move last part to last position
				Destroy(food); // Destroy food
				eatenFood = true;		// Check variable				
				UpdateScore();
				ateFoodNumber += 1;
				
				// Level Up
				if (ateFoodNumber == goal) 
				{
					// LevelSpeedUp clears the grid and destroys every object, so the grid update
					// and food spawn below are skipped.
					finishState = true;

					ateFoodNumber = 0;					
					LevelSpeedUp();
				}
				
				Singleton<GUIManager>.Instance.UpdateStatusGame("g o a l", ateFoodNumber + "/" + goal);
			}
			// Collide with him self
			else if (!gameFinish) 
			{
				// Any other occupied cell is an obstacle block or a body part. The vacated tail
				// cell was cleared first, so the head may follow straight into it.
				gameFinish = true;							
				SnakePlayerIsDestroy(); // Blow up snakePlayer
			}
		}		

		// Update the Grid
		if (gameFinish || finishState) 
		{
		}
		else
		{
			// Also skipped on death, since the destroy coroutine resets everything.
			for (int i = 0; i < listPartSnakePlayer.Count; i++) 
			{
				UpdateGrid (listPartSnakePlayer[i].transform);
			}
			UpdateGrid (snakePlayer.transform);
			// Spawn new food
			if (eatenFood) 
			{
				// Food spawns only after the snake's new cells are in the grid, so it cannot land
				// on the snake.
				SpawnFood();
			}
		}				
	}

	void UpdateScore() 
	{		
		Singleton<AudioManager>.Instance.PlayLineClear();
		// Example at speed 3, level 5: 100 + 2*10 + 4*10 = 160 points per food. gridWidth serves
		// only as the multiplier here.
		currentScore = currentScore + scoreEateFood + (SaveManager.speed - 1) * gridWidth + (SaveManager.level - 1) * gridWidth;
		Singleton<GUIManager>.Instance.UpdateScore (currentScore);
		
		// Record high score
		if (currentScore > SaveManager.highScoreSnake)  
		{
			SaveManager.highScoreSnake = currentScore;
			Singleton<GUIManager>.Instance.UpdateGUI ();
		}
	}

	void LevelSpeedUp()
	{
		ResetAllObj();
		// Show grid win
		Singleton<GUIManager>.Instance.ShowGridWin();

		Singleton<GUIManager>.Instance.BoyAction();
		
		// Share the level and speed so that they go together without conflict.
		// only used to upgrade when complete a level
		if (SaveManager.level == gridWidth)
		{
			// Upgrade speed
			SaveManager.level = 1;
			// Level wraps from 10 to 1 either way; at speed 10 the speed stays and no notification
			// or sound plays.
			if (SaveManager.speed < gridWidth) 
			{
				SaveManager.speed += 1;		
				Singleton<GUIManager>.Instance.UpgradeSpeedNotification();
				Singleton<AudioManager>.Instance.GameWin();
			}
		}
		else
		{
			// Upgrade level
			SaveManager.level += 1;			
			Singleton<GUIManager>.Instance.UpgradeLevelNotification();
			Singleton<AudioManager>.Instance.GameWin();
		}
		
		// Write to file save;
		SaveManager.ChangeGamesSetting();

		// Update class score level speed to show
		Singleton<GUIManager>.Instance.UpdateGUI();

		StartCoroutine(FunctionLibrary.CallWithDelay(StartGame, Singleton<GUIManager>.Instance.timeShowingGridWin));
	}

	// Spawn food in random spawn food in the grid (No enough block to spawn food mean
	// snake is filled the whole grid, you die anyway), also log it in the grid.
	void SpawnFood() 
	{		 		
		int x, y;

		// Draws random cells until one is empty, so it never returns if the grid has no free cell.
		do 
		{
			x = Random.Range(0, gridWidth);
			y = Random.Range(0, gridHeight);		
		} while (grid[x, y] != null);

		food = Instantiate(foodPrefab, new Vector3(x, y, 0), Quaternion.identity);		
		UpdateGrid (food.transform);
	}

	void SnakePlayerIsDestroy() 
	{
		StartCoroutine(SnakePlayerIsDestroyProcess());
	}

	IEnumerator SnakePlayerIsDestroyProcess() 
	{
		moveFastThroughDirectionBtn = false;
		moveFastThroughEnter = false;
		
		// audio	
		Singleton<AudioManager>.Instance.PlayExpolosionPLayer();

		// effect
		ShowDestroySnakeEffect(snakePlayer.transform.position);

		// Destroy object		
		Destroy(snakePlayer);

		// Matches the 1.2 s lifetime of the destroy effect.
		yield return new WaitForSeconds (1.2f);

		// check the number of lives of tank player left
		snakePlayerHealth--;
		Singleton<GUIManager>.Instance.UpdatePlayerHealth(snakePlayerHealth);
		// Dying resets progress toward the goal, not only the life count.
		ateFoodNumber = 0;
		Singleton<GUIManager>.Instance.UpdateStatusGame("g o a l", ateFoodNumber + "/" + goal);

		// check health
		if (snakePlayerHealth == 0) 
		{	
			Singleton<GUIManager>.Instance.ShowGridEnd();		
			Singleton<GUIManager>.Instance.ShowFinishMenu();		
			// FinishGame stops all coroutines, this one included, so it must stay the last step
			// here.
			FinishGame();
		}
		else
		{
			Singleton<GUIManager>.Instance.ShowGridEnd();
			ResetAllObj();			
			StartCoroutine(FunctionLibrary.CallAfterShowGridEnd(StartGame));
		}		
	}
		
	void ShowDestroySnakeEffect(Vector2 pos) 
	{
		pos = FunctionLibrary.Round (pos);

		// Clamps the effect origin to x 1..7 and y 2..18; a head that left the grid at (-1,5)
		// shows the effect at (1,5).
		if (pos.x < 1) 
		{
			pos.x = 1;
		}

		if (pos.x > 7) 
		{
			pos.x = 7;
		}

		if (pos.y < 2) 
		{
			pos.y = 2;
		}			

		if (pos.y > 18) 
		{
			pos.y = 18;
		}			

		GameObject effect = Instantiate(destroySnakeEffectPrefab, new Vector3(pos.x, pos.y, 0f), Quaternion.identity);
		Destroy (effect, 1.2f);
	}
	
	/// <summary>
	/// Leaves no spawned object and an empty part list, so StartGame can rebuild from scratch.
	/// </summary>
	void ResetAllObj() 
	{				
		// For grid
		for (int y = 0; y < gridHeight; y++)
		{
			for (int x = 0; x < gridWidth; x++)
			{
				grid[x, y] = null;
			}
		}
		if (snakePlayer != null) 
		{
			Destroy(snakePlayer);
		}

		// Delete list
		for (int i = 0; i < listPartSnakePlayer.Count; i++) 
		{
			if (listPartSnakePlayer[i] != null) 
			{
				Destroy(listPartSnakePlayer[i]);
			}
		}
		listPartSnakePlayer.Clear();

		// Refresh food
		if (food != null) 
		{
			Destroy(food);
		}

		// Refresh obstacle
		if (obstacle != null) 
		{
			Destroy(obstacle);
		}	
	}
		
	/// <summary>
	/// Out-of-range positions return null, so cells outside the grid read as empty.
	/// </summary>
	Transform GetTransformAtGridPosition(Vector2 pos) 
	{
		if (pos.y > gridHeight - 1 
			|| pos.y < 0
			|| pos.x < 0 || pos.x >= gridWidth)
		{
			return null;
		}
		return grid[(int)pos.x, (int)pos.y];
	}

	/// <summary>
	/// Removes every cell whose parent is tr, then registers each child at its rounded position; tr
	/// itself is never stored and children outside the grid are dropped. Each call scans all 200
	/// cells.
	/// </summary>
	public void UpdateGrid(Transform tr) 
	{
		// Remove old children from grid
		for (int y = 0; y < gridHeight; y++) 
		{
			for (int x = 0; x < gridWidth; x++) 
			{
				if (grid[x, y] != null) 
				{
					if (grid[x, y].parent == tr) 
					{
						grid[x, y] = null;
					}
				}
			}
		}

		// Add new children to grid
		foreach (Transform child in tr) 
		{
			Vector2 v = FunctionLibrary.Round (child.position);
			if (0f <= v.y && v.y < gridHeight
				&& 0f <= v.x && v.x < gridWidth) 
			{
				grid [(int)v.x, (int)v.y] = child;
			}
		}
	}

	public void FinishGame() 
	{		
		// Also cancels a pending StartGame scheduled by LevelSpeedUp or by the destroy coroutine.
		StopAllCoroutines();
		
		// Score
		currentScore = 0;
		Singleton<GUIManager>.Instance.UpdateScore (0);
		
		// Goal		
		ateFoodNumber = 0;
		Singleton<GUIManager>.Instance.UpdateStatusGame(string.Empty, string.Empty);
		
		// Health
		snakePlayerHealth = 4;
		Singleton<GUIManager>.Instance.ChangeStatePlayerHealth(false);
		
		// Reset objs
		ResetAllObj ();			
		Singleton<GameManager>.Instance.FinishGame();
	}

	public void StartMoveRight()
	{
		if (snakePlayer) 
		{	
			snakePlayer.GetComponent<SnakePlayerController>().snakePlayerStatus = SnakePlayerStatus.MoveRight;
			// Marks a direction button as held, so releasing the fast-move key does not stop the
			// snake.
			moveFastThroughDirectionBtn = true;			
		}
	}

	public void StartMoveLeft()
	{
		if (snakePlayer) 
		{	
			snakePlayer.GetComponent<SnakePlayerController>().snakePlayerStatus = SnakePlayerStatus.MoveLeft;
			moveFastThroughDirectionBtn = true;			
		}
	}

	public void StartMoveUp()
	{
		if (snakePlayer) 
		{	
			snakePlayer.GetComponent<SnakePlayerController>().snakePlayerStatus = SnakePlayerStatus.MoveUp;
			moveFastThroughDirectionBtn = true;			
		}
	}

	public void StartMoveDown()
	{
		if (snakePlayer) 
		{	
			snakePlayer.GetComponent<SnakePlayerController>().snakePlayerStatus = SnakePlayerStatus.MoveDown;
			moveFastThroughDirectionBtn = true;
		}
	}

	public void EndMoveRight()
	{
		if (snakePlayer) 
		{				
			// Releasing a direction stops the snake only if it is still the held direction and the
			// fast-move key is not down.
			if (snakePlayer.GetComponent<SnakePlayerController>().snakePlayerStatus == SnakePlayerStatus.MoveRight) 
			{
				moveFastThroughDirectionBtn = false;
			}

			if (snakePlayer.GetComponent<SnakePlayerController>().snakePlayerStatus == SnakePlayerStatus.MoveRight && !moveFastThroughEnter)
			{
				snakePlayer.GetComponent<SnakePlayerController>().snakePlayerStatus = SnakePlayerStatus.EndMove;
				moveFastThroughDirectionBtn = false;
			}
		}
	}

	public void EndMoveLeft()
	{
		if (snakePlayer) 
		{				
			if (snakePlayer.GetComponent<SnakePlayerController>().snakePlayerStatus == SnakePlayerStatus.MoveLeft) 
			{
				moveFastThroughDirectionBtn = false;
			}

			if (snakePlayer.GetComponent<SnakePlayerController>().snakePlayerStatus == SnakePlayerStatus.MoveLeft && !moveFastThroughEnter)
			{
				snakePlayer.GetComponent<SnakePlayerController>().snakePlayerStatus = SnakePlayerStatus.EndMove;
				moveFastThroughDirectionBtn = false;
			}
		}
	}

	public void EndMoveUp()
	{
		if (snakePlayer) 
		{				
			if (snakePlayer.GetComponent<SnakePlayerController>().snakePlayerStatus == SnakePlayerStatus.MoveUp) 
			{
				moveFastThroughDirectionBtn = false;
			}

			if (snakePlayer.GetComponent<SnakePlayerController>().snakePlayerStatus == SnakePlayerStatus.MoveUp && !moveFastThroughEnter)
			{
				snakePlayer.GetComponent<SnakePlayerController>().snakePlayerStatus = SnakePlayerStatus.EndMove;
				moveFastThroughDirectionBtn = false;
			}
		}
	}

	public void EndMoveDown()
	{
		if (snakePlayer) 
		{		
			if (snakePlayer.GetComponent<SnakePlayerController>().snakePlayerStatus == SnakePlayerStatus.MoveDown) 
			{
				moveFastThroughDirectionBtn = false;
			}
			
			if (snakePlayer.GetComponent<SnakePlayerController>().snakePlayerStatus == SnakePlayerStatus.MoveDown && !moveFastThroughEnter)	
			{
				snakePlayer.GetComponent<SnakePlayerController>().snakePlayerStatus = SnakePlayerStatus.EndMove;
				moveFastThroughDirectionBtn = false;
			}
		}
	}

	public void StartMoveFast()
	{
		if (snakePlayer) 
		{
			// Fast move repeats the current heading rather than choosing a direction.
			snakePlayer.GetComponent<SnakePlayerController>().snakePlayerStatus = snakePlayer.GetComponent<SnakePlayerController>().currentSnakePlayerStatus;
			moveFastThroughEnter = true;
		}
	}

	public void EndMoveFast()
	{
		if (snakePlayer) 
		{
			moveFastThroughEnter = false;
			// The snake keeps stepping while a direction button is still held.
			if (!moveFastThroughDirectionBtn)
			{
				snakePlayer.GetComponent<SnakePlayerController>().snakePlayerStatus = SnakePlayerStatus.EndMove;
			}
		}
	}
}
