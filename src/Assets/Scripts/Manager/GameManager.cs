using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Owns the one sub-game manager object that is running and routes touch input to it according to
/// playGameStatus. playGameStatus is the only record of which game is live, so every Play method
/// must set it before input can reach that game.
/// </summary>
public class GameManager : Singleton<GameManager> {

	public GameObject tetrisManagerPrefab;
	public GameObject tankManagerPrefab;
	public GameObject racingManagerPrefab;
	public GameObject snakeManagerPrefab;
	public GameObject supplementManagerPrefab;
	public GameObject shootingPlayerManagerPrefab;
	public GameObject brickBreakerManagerPrefab;
	public GameObject frogManagerPrefab;
	public GameObject matchThreeManagerPrefab;
	public GameObject tetrisFiveManagerPrefab;
	public GameObject racingTwoManagerPrefab;
	public GameObject pingPongManagerPrefab;
    #region do not touch
	private GameObject currentGameManagerObj;
	public PlayGameStatus playGameStatus;
	protected GameManager () {} // guarantee this will be always a singleton only - can't use the constructor!
    #endregion // do not touch

	void Start() {
		// Starting at None means every touch handler below falls through all its branches until a
		// Play method runs.
		playGameStatus = PlayGameStatus.None;
	}

	/// <summary>
	/// Only the last instantiated manager is kept in currentGameManagerObj, so FinishGame must run
	/// before another Play method or the earlier object is never destroyed by this class.
	/// </summary>
	public void PlayTetris() {
		// The status is set before the manager is created and started, so the game is already
		// marked as playing when StartGame runs.
		playGameStatus = PlayGameStatus.PlayTetris;
		currentGameManagerObj = Instantiate( tetrisManagerPrefab, Vector3.zero, Quaternion.identity );
		// StartGame is reached through Singleton<TetrisManager>.Instance straight after
		// Instantiate, so the prefab is expected to carry the TetrisManager component.
		Singleton<TetrisManager>.Instance.StartGame();
	}

	public void PlayTank() {
		playGameStatus = PlayGameStatus.PlayTank;
		currentGameManagerObj = Instantiate( tankManagerPrefab, Vector3.zero, Quaternion.identity );
		Singleton<TankManager>.Instance.StartGame();
	}

	public void PlayRacing() {
		playGameStatus = PlayGameStatus.PlayRacing;
		currentGameManagerObj = Instantiate( racingManagerPrefab, Vector3.zero, Quaternion.identity );
		Singleton<RacingManager>.Instance.StartGame();
	}

	public void PlaySnake() {
		playGameStatus = PlayGameStatus.PlaySnake;
		currentGameManagerObj = Instantiate( snakeManagerPrefab, Vector3.zero, Quaternion.identity );
		Singleton<SnakeManager>.Instance.StartGame();
	}

	public void PlaySupplementShooting() {
		playGameStatus = PlayGameStatus.PlaySupplementShooting;
		currentGameManagerObj = Instantiate( supplementManagerPrefab, Vector3.zero, Quaternion.identity );
		Singleton<SupplementShootingManager>.Instance.StartGame();
	}

	public void PlayShootingPlayers() {
		playGameStatus = PlayGameStatus.PlayShootingPlayers;
		currentGameManagerObj = Instantiate( shootingPlayerManagerPrefab, Vector3.zero, Quaternion.identity );
		Singleton<ShootingPlayersManager>.Instance.StartGame();
	}

	public void PlayBrickBreaker() {
		playGameStatus = PlayGameStatus.PlayBrickBreaker;
		currentGameManagerObj = Instantiate( brickBreakerManagerPrefab, Vector3.zero, Quaternion.identity );
		Singleton<BrickBreakerManager>.Instance.StartGame();
	}

	public void PlayFrog() {
		playGameStatus = PlayGameStatus.PlayFrog;
		currentGameManagerObj = Instantiate( frogManagerPrefab, Vector3.zero, Quaternion.identity );
		Singleton<FrogManager>.Instance.StartGame();
	}

	public void PlayMatchThree() {
		playGameStatus = PlayGameStatus.PlayMatchThree;
		currentGameManagerObj = Instantiate( matchThreeManagerPrefab, Vector3.zero, Quaternion.identity );
		Singleton<MatchThreeManager>.Instance.StartGame();
	}

	public void PlayTetrisTwo() {
		playGameStatus = PlayGameStatus.PlayTetrisTwo;
		// Tetris Two, Three, Four and Six reuse the Tetris prefab and TetrisManager, and only
		// playGameStatus tells them apart. Tetris Five has its own prefab and manager.
		currentGameManagerObj = Instantiate( tetrisManagerPrefab, Vector3.zero, Quaternion.identity );
		Singleton<TetrisManager>.Instance.StartGame();
	}

	public void PlayTetrisThree() {
		playGameStatus = PlayGameStatus.PlayTetrisThree;
		currentGameManagerObj = Instantiate( tetrisManagerPrefab, Vector3.zero, Quaternion.identity );
		Singleton<TetrisManager>.Instance.StartGame();
	}

	public void PlayTetrisFour() {
		playGameStatus = PlayGameStatus.PlayTetrisFour;
		currentGameManagerObj = Instantiate( tetrisManagerPrefab, Vector3.zero, Quaternion.identity );
		Singleton<TetrisManager>.Instance.StartGame();
	}

	public void PlayTetrisFive() {
		playGameStatus = PlayGameStatus.PlayTetrisFive;
		// Tetris Five is the only Tetris variant with its own manager, so every touch handler
		// gives it a separate branch outside the shared Tetris condition.
		currentGameManagerObj = Instantiate( tetrisFiveManagerPrefab, Vector3.zero, Quaternion.identity );
		Singleton<TetrisFiveManager>.Instance.StartGame();
	}

	public void PlayTetrisSix() {
		playGameStatus = PlayGameStatus.PlayTetrisSix;
		currentGameManagerObj = Instantiate( tetrisManagerPrefab, Vector3.zero, Quaternion.identity );
		Singleton<TetrisManager>.Instance.StartGame();
	}

	public void PlayRacingTwo() {
		playGameStatus = PlayGameStatus.PlayRacingTwo;
		currentGameManagerObj = Instantiate( racingTwoManagerPrefab, Vector3.zero, Quaternion.identity );
		Singleton<RacingTwoManager>.Instance.StartGame();
	}

	public void PlayPingPong() {
		playGameStatus = PlayGameStatus.PlayPingPong;
		currentGameManagerObj = Instantiate( pingPongManagerPrefab, Vector3.zero, Quaternion.identity );
		Singleton<PingPongManager>.Instance.StartGame();
	}

	/// <summary>
	/// The status is reset before the object is destroyed, so any touch event that arrives
	/// afterwards matches no branch and never reaches the destroyed manager.
	/// </summary>
	public void FinishGame() {
		playGameStatus = PlayGameStatus.None;
		Destroy(currentGameManagerObj);
		// Destroy takes effect at the end of the frame, so the cleanup runs in a coroutine rather
		// than directly here.
		StartCoroutine(OptimizeMemory());
	}

	IEnumerator OptimizeMemory() {
		// Waiting for the end of the frame lets the destroyed manager actually go away first.
		// Otherwise its assets would still be referenced and would survive the unload.
		yield return new WaitForEndOfFrame();
		GC.Collect();
		// UnloadUnusedAssets returns an AsyncOperation that is not awaited here, so the unload can
		// finish after this coroutine ends.
		Resources.UnloadUnusedAssets();
	}

    #region touch control
		/// <summary>
		/// Every handler returns at once while Time.timeScale is 0, so no input reaches a game
		/// while time is stopped. That covers both presses and releases.
		/// </summary>
		public void StartMoveRight() {
			if (Time.timeScale == 0) { return; }
			// A new variant that reuses TetrisManager has to be added to this shared condition in
			// every handler below, or its input is ignored.
			if (playGameStatus == PlayGameStatus.PlayTetris || playGameStatus == PlayGameStatus.PlayTetrisTwo || playGameStatus == PlayGameStatus.PlayTetrisThree ||
				playGameStatus == PlayGameStatus.PlayTetrisFour || playGameStatus == PlayGameStatus.PlayTetrisSix) {
      Singleton<TetrisManager>.Instance.StartMoveRight();
		} else if (playGameStatus == PlayGameStatus.PlayTank) {
      Singleton<TankManager>.Instance.StartMoveRight();
		} else if (playGameStatus == PlayGameStatus.PlayRacing) {
      Singleton<RacingManager>.Instance.StartMoveRight();
		} else if (playGameStatus == PlayGameStatus.PlaySnake) {
      Singleton<SnakeManager>.Instance.StartMoveRight();
		} else if (playGameStatus == PlayGameStatus.PlaySupplementShooting) {
      Singleton<SupplementShootingManager>.Instance.StartMoveRight();
		} else if (playGameStatus == PlayGameStatus.PlayShootingPlayers) {
      Singleton<ShootingPlayersManager>.Instance.StartMoveRight();
		} else if (playGameStatus == PlayGameStatus.PlayBrickBreaker) {
      Singleton<BrickBreakerManager>.Instance.StartMoveRight();
		} else if (playGameStatus == PlayGameStatus.PlayFrog) {
      Singleton<FrogManager>.Instance.StartMoveRight();
		} else if (playGameStatus == PlayGameStatus.PlayMatchThree) {
      // Match Three changes the player mino on press and has no release branch in EndMoveRight or
      // EndMoveLeft. Frog has no release branch there either.
      Singleton<MatchThreeManager>.Instance.ChangeRightMinoPlayer();
		} else if (playGameStatus == PlayGameStatus.PlayTetrisFive) {
      Singleton<TetrisFiveManager>.Instance.StartMoveRight();
		} else if (playGameStatus == PlayGameStatus.PlayRacingTwo) {
      Singleton<RacingTwoManager>.Instance.StartMoveRight();
		} else if (playGameStatus == PlayGameStatus.PlayPingPong) {
      Singleton<PingPongManager>.Instance.StartMoveRight();
		}
	}

	public void EndMoveRight() {
		if (Time.timeScale == 0) { return; }
		if (playGameStatus == PlayGameStatus.PlayTetris || playGameStatus == PlayGameStatus.PlayTetrisTwo || playGameStatus == PlayGameStatus.PlayTetrisThree ||
				playGameStatus == PlayGameStatus.PlayTetrisFour || playGameStatus == PlayGameStatus.PlayTetrisSix) {
      // Tetris ends horizontal movement with one call for both directions, while Snake gets a
      // separate end call for each side.
      Singleton<TetrisManager>.Instance.EndMoveHorizontal();
		} else if (playGameStatus == PlayGameStatus.PlayTank) {
      // Tank, Racing and the shooting, brick and ping pong games share one EndMove for every
      // direction, so releasing either side stops all movement.
      Singleton<TankManager>.Instance.EndMove();
		} else if (playGameStatus == PlayGameStatus.PlayRacing) {
      Singleton<RacingManager>.Instance.EndMove();
		} else if (playGameStatus == PlayGameStatus.PlaySnake) {
      Singleton<SnakeManager>.Instance.EndMoveRight();
		} else if (playGameStatus == PlayGameStatus.PlaySupplementShooting) {
      Singleton<SupplementShootingManager>.Instance.EndMove();
		} else if (playGameStatus == PlayGameStatus.PlayShootingPlayers) {
      Singleton<ShootingPlayersManager>.Instance.EndMove();
		} else if (playGameStatus == PlayGameStatus.PlayBrickBreaker) {
      Singleton<BrickBreakerManager>.Instance.EndMove();
		} else if (playGameStatus == PlayGameStatus.PlayTetrisFive) {
      Singleton<TetrisFiveManager>.Instance.EndMoveHorizontal();
		} else if (playGameStatus == PlayGameStatus.PlayRacingTwo) {
      Singleton<RacingTwoManager>.Instance.EndMove();
		} else if (playGameStatus == PlayGameStatus.PlayPingPong) {
      Singleton<PingPongManager>.Instance.EndMove();
		}
	}

	public void StartMoveLeft() {
		if (Time.timeScale == 0) { return; }
		if (playGameStatus == PlayGameStatus.PlayTetris || playGameStatus == PlayGameStatus.PlayTetrisTwo || playGameStatus == PlayGameStatus.PlayTetrisThree ||
				playGameStatus == PlayGameStatus.PlayTetrisFour || playGameStatus == PlayGameStatus.PlayTetrisSix) {
      Singleton<TetrisManager>.Instance.StartMoveLeft();
		} else if (playGameStatus == PlayGameStatus.PlayTank) {
      Singleton<TankManager>.Instance.StartMoveLeft();
		} else if (playGameStatus == PlayGameStatus.PlayRacing) {
      Singleton<RacingManager>.Instance.StartMoveLeft();
		} else if (playGameStatus == PlayGameStatus.PlaySnake) {
      Singleton<SnakeManager>.Instance.StartMoveLeft();
		} else if (playGameStatus == PlayGameStatus.PlaySupplementShooting) {
      Singleton<SupplementShootingManager>.Instance.StartMoveLeft();
		} else if (playGameStatus == PlayGameStatus.PlayShootingPlayers) {
      Singleton<ShootingPlayersManager>.Instance.StartMoveLeft();
		} else if (playGameStatus == PlayGameStatus.PlayBrickBreaker) {
      Singleton<BrickBreakerManager>.Instance.StartMoveLeft();
		} else if (playGameStatus == PlayGameStatus.PlayFrog) {
      Singleton<FrogManager>.Instance.StartMoveLeft();
		} else if (playGameStatus == PlayGameStatus.PlayMatchThree) {
      Singleton<MatchThreeManager>.Instance.ChangeLeftMinoPlayer();
		} else if (playGameStatus == PlayGameStatus.PlayTetrisFive) {
      Singleton<TetrisFiveManager>.Instance.StartMoveLeft();
		} else if (playGameStatus == PlayGameStatus.PlayRacingTwo) {
      Singleton<RacingTwoManager>.Instance.StartMoveLeft();
		} else if (playGameStatus == PlayGameStatus.PlayPingPong) {
      Singleton<PingPongManager>.Instance.StartMoveLeft();
		}
	}

	public void EndMoveLeft() {
		if (Time.timeScale == 0) { return; }
		if (playGameStatus == PlayGameStatus.PlayTetris || playGameStatus == PlayGameStatus.PlayTetrisTwo || playGameStatus == PlayGameStatus.PlayTetrisThree ||
				playGameStatus == PlayGameStatus.PlayTetrisFour || playGameStatus == PlayGameStatus.PlayTetrisSix) {
      Singleton<TetrisManager>.Instance.EndMoveHorizontal();
		} else if (playGameStatus == PlayGameStatus.PlayTank) {
      Singleton<TankManager>.Instance.EndMove();
		} else if (playGameStatus == PlayGameStatus.PlayRacing) {
      Singleton<RacingManager>.Instance.EndMove();
		} else if (playGameStatus == PlayGameStatus.PlaySnake) {
      Singleton<SnakeManager>.Instance.EndMoveLeft();
		} else if (playGameStatus == PlayGameStatus.PlaySupplementShooting) {
      Singleton<SupplementShootingManager>.Instance.EndMove();
		} else if (playGameStatus == PlayGameStatus.PlayShootingPlayers) {
      Singleton<ShootingPlayersManager>.Instance.EndMove();
		} else if (playGameStatus == PlayGameStatus.PlayBrickBreaker) {
      Singleton<BrickBreakerManager>.Instance.EndMove();
		} else if (playGameStatus == PlayGameStatus.PlayTetrisFive) {
      Singleton<TetrisFiveManager>.Instance.EndMoveHorizontal();
		} else if (playGameStatus == PlayGameStatus.PlayRacingTwo) {
      Singleton<RacingTwoManager>.Instance.EndMove();
		} else if (playGameStatus == PlayGameStatus.PlayPingPong) {
      Singleton<PingPongManager>.Instance.EndMove();
		}
	}

	public void StartMoveUp() {
		if (Time.timeScale == 0) { return; }
		if (playGameStatus == PlayGameStatus.PlayTank) {
      Singleton<TankManager>.Instance.StartMoveUp();
		} else if (playGameStatus == PlayGameStatus.PlayRacing) {
      // Up in Racing and Racing Two speeds up the enemies, the same as StartEnter does.
      Singleton<RacingManager>.Instance.StartMoveEnemiesFast();
		} else if (playGameStatus == PlayGameStatus.PlaySnake) {
      Singleton<SnakeManager>.Instance.StartMoveUp();
		} else if (playGameStatus == PlayGameStatus.PlayFrog) {
      Singleton<FrogManager>.Instance.StartMoveUp();
		} else if (playGameStatus == PlayGameStatus.PlayMatchThree) {
      // Match Three maps both up and down to ChangeCenterMinoPlayer.
      Singleton<MatchThreeManager>.Instance.ChangeCenterMinoPlayer();
		} else if (playGameStatus == PlayGameStatus.PlayRacingTwo) {
			Singleton<RacingTwoManager>.Instance.StartMoveEnemiesFast();
		}
	}

	/// <summary>
	/// Frog and Match Three act on the press only, so they have no branch here.
	/// </summary>
	public void EndMoveUp() {
		if (Time.timeScale == 0) { return; }
		if (playGameStatus == PlayGameStatus.PlayTank) {
      Singleton<TankManager>.Instance.EndMove();
		} else if (playGameStatus == PlayGameStatus.PlayRacing) {
      Singleton<RacingManager>.Instance.EndMoveEnemiesFast();
		} else if (playGameStatus == PlayGameStatus.PlaySnake) {
      Singleton<SnakeManager>.Instance.EndMoveUp();
		} else if (playGameStatus == PlayGameStatus.PlayRacingTwo) {
			Singleton<RacingTwoManager>.Instance.EndMoveEnemiesFast();
		}
	}

	/// <summary>
	/// Racing, Racing Two, the shooting games, Brick Breaker and Ping Pong have no down action.
	/// </summary>
	public void StartMoveDown() {
		if (Time.timeScale == 0) { return; }
		if (playGameStatus == PlayGameStatus.PlayTetris || playGameStatus == PlayGameStatus.PlayTetrisTwo || playGameStatus == PlayGameStatus.PlayTetrisThree ||
				playGameStatus == PlayGameStatus.PlayTetrisFour || playGameStatus == PlayGameStatus.PlayTetrisSix) {
      Singleton<TetrisManager>.Instance.StartMoveDown();
		} else if (playGameStatus == PlayGameStatus.PlayTank) {
      Singleton<TankManager>.Instance.StartMoveDown();
		} else if (playGameStatus == PlayGameStatus.PlaySnake) {
      Singleton<SnakeManager>.Instance.StartMoveDown();
		} else if (playGameStatus == PlayGameStatus.PlayFrog) {
      Singleton<FrogManager>.Instance.StartMoveDown();
		} else if (playGameStatus == PlayGameStatus.PlayMatchThree) {
      Singleton<MatchThreeManager>.Instance.ChangeCenterMinoPlayer();
		} else if (playGameStatus == PlayGameStatus.PlayTetrisFive) {
			Singleton<TetrisFiveManager>.Instance.StartMoveDown();
		}
	}

	public void EndMoveDown() {
		if (Time.timeScale == 0) { return; }
		if (playGameStatus == PlayGameStatus.PlayTetris || playGameStatus == PlayGameStatus.PlayTetrisTwo || playGameStatus == PlayGameStatus.PlayTetrisThree ||
				playGameStatus == PlayGameStatus.PlayTetrisFour || playGameStatus == PlayGameStatus.PlayTetrisSix) {
      Singleton<TetrisManager>.Instance.EndMoveDown();
		} else if (playGameStatus == PlayGameStatus.PlayTank) {
      Singleton<TankManager>.Instance.EndMove();
		} else if (playGameStatus == PlayGameStatus.PlaySnake) {
      Singleton<SnakeManager>.Instance.EndMoveDown();
		} else if (playGameStatus == PlayGameStatus.PlayTetrisFive) {
			Singleton<TetrisFiveManager>.Instance.EndMoveDown();
		}
	}

	public void StartEnter() {
		if (Time.timeScale == 0) { return; }
		if (playGameStatus == PlayGameStatus.PlayTetris || playGameStatus == PlayGameStatus.PlayTetrisTwo || playGameStatus == PlayGameStatus.PlayTetrisThree ||
				playGameStatus == PlayGameStatus.PlayTetrisFour || playGameStatus == PlayGameStatus.PlayTetrisSix) {
      // Rotation happens once per press, so EndEnter has no Tetris branch.
      Singleton<TetrisManager>.Instance.Rotate();
		} else if (playGameStatus == PlayGameStatus.PlayTank) {
      Singleton<TankManager>.Instance.StartFire();
		} else if (playGameStatus == PlayGameStatus.PlayRacing) {
      Singleton<RacingManager>.Instance.StartMoveEnemiesFast();
		} else if (playGameStatus == PlayGameStatus.PlaySnake) {
      Singleton<SnakeManager>.Instance.StartMoveFast();
		} else if (playGameStatus == PlayGameStatus.PlaySupplementShooting) {
      Singleton<SupplementShootingManager>.Instance.StartFire();
		} else if (playGameStatus == PlayGameStatus.PlayShootingPlayers) {
      Singleton<ShootingPlayersManager>.Instance.StartFire();
		} else if (playGameStatus == PlayGameStatus.PlayBrickBreaker) {
      Singleton<BrickBreakerManager>.Instance.StartMoveBallFast();
		} else if (playGameStatus == PlayGameStatus.PlayFrog) {
      // Enter moves the frog up, the same as StartMoveUp.
      Singleton<FrogManager>.Instance.StartMoveUp();
		} else if (playGameStatus == PlayGameStatus.PlayMatchThree) {
      Singleton<MatchThreeManager>.Instance.MoveMinosPlayerUp();
		} else if (playGameStatus == PlayGameStatus.PlayTetrisFive) {
      Singleton<TetrisFiveManager>.Instance.Rotate();
		} else if (playGameStatus == PlayGameStatus.PlayRacingTwo) {
      Singleton<RacingTwoManager>.Instance.StartMoveEnemiesFast();
		} else if (playGameStatus == PlayGameStatus.PlayPingPong) {
      Singleton<PingPongManager>.Instance.StartMoveBallFast();
		}
	}

	/// <summary>
	/// Only games whose Enter action lasts while held get a release branch here.
	/// </summary>
	public void EndEnter() {
		if (Time.timeScale == 0) { return; }
		if (playGameStatus == PlayGameStatus.PlayTank) {
      Singleton<TankManager>.Instance.EndFire();
		} else if (playGameStatus == PlayGameStatus.PlayRacing) {
      Singleton<RacingManager>.Instance.EndMoveEnemiesFast();
		} else if (playGameStatus == PlayGameStatus.PlaySnake) {
      Singleton<SnakeManager>.Instance.EndMoveFast();
		} else if (playGameStatus == PlayGameStatus.PlaySupplementShooting) {
      Singleton<SupplementShootingManager>.Instance.EndFire();
		} else if (playGameStatus == PlayGameStatus.PlayShootingPlayers) {
      Singleton<ShootingPlayersManager>.Instance.EndFire();
		} else if (playGameStatus == PlayGameStatus.PlayBrickBreaker) {
      Singleton<BrickBreakerManager>.Instance.EndMoveBallFast();
		} else if (playGameStatus == PlayGameStatus.PlayRacingTwo) {
      Singleton<RacingTwoManager>.Instance.EndMoveEnemiesFast();
		} else if (playGameStatus == PlayGameStatus.PlayPingPong) {
      Singleton<PingPongManager>.Instance.EndMoveBallFast();
		}
	}
    #endregion // touch control
}
