using UnityEngine;

/// <summary>
/// snakePlayerStatus is the requested move set by SnakeManager; currentSnakePlayerStatus is the
/// heading, which also auto-steps once snakeRateMoveTimer has passed since the last step.
/// </summary>
public class SnakePlayerController : MonoBehaviour
{
	public SnakePlayerStatus snakePlayerStatus;
	public SnakePlayerStatus currentSnakePlayerStatus;

	private float moveTimer;
	private float fall;	

	private bool moveImmediate = true;
	
	// Time play move audio
	float timePlayMoveAudio;
	
	void Start() 
	{
		// Initial status
		snakePlayerStatus = SnakePlayerStatus.Idle;
	}

	void Update() 
	{
		CheckUserInput();
	}

	void CheckUserInput() 
	{
		// After a release the status drops to Idle, so the next press steps at once.
		if (snakePlayerStatus == SnakePlayerStatus.EndMove) 
		{
			snakePlayerStatus = SnakePlayerStatus.Idle;
			moveImmediate = true;
			moveTimer = 0;
		}
		
		// Keyboard controls		
		if (snakePlayerStatus == SnakePlayerStatus.MoveRight || (Time.time - fall >= SaveManager.snakeRateMoveTimer && currentSnakePlayerStatus == SnakePlayerStatus.MoveRight))
		{			
			// The heading is checked before it changes, so a direct reversal into the body is
			// ignored.
			if (currentSnakePlayerStatus != SnakePlayerStatus.MoveLeft) 
			{
				currentSnakePlayerStatus = SnakePlayerStatus.MoveRight;
				MoveRight();
				
				// The move sound plays at most once every 0.2 s.
				if (Time.time - timePlayMoveAudio >= 0.2f) 
				{
					Singleton<AudioManager>.Instance.PlayMove ();
					timePlayMoveAudio = Time.time;
				}
			}
		}
		if (snakePlayerStatus == SnakePlayerStatus.MoveLeft || (Time.time - fall >= SaveManager.snakeRateMoveTimer && currentSnakePlayerStatus == SnakePlayerStatus.MoveLeft))
		{
			if (currentSnakePlayerStatus != SnakePlayerStatus.MoveRight) 
			{
				currentSnakePlayerStatus = SnakePlayerStatus.MoveLeft;
				MoveLeft();
				
				if (Time.time - timePlayMoveAudio >= 0.2f) 
				{
					Singleton<AudioManager>.Instance.PlayMove ();
					timePlayMoveAudio = Time.time;
				}
			}
		}
		if (snakePlayerStatus == SnakePlayerStatus.MoveUp || (Time.time - fall >= SaveManager.snakeRateMoveTimer && currentSnakePlayerStatus == SnakePlayerStatus.MoveUp))
		{
			if (currentSnakePlayerStatus != SnakePlayerStatus.MoveDown) 
			{
				currentSnakePlayerStatus = SnakePlayerStatus.MoveUp;
				MoveUp();

				if (Time.time - timePlayMoveAudio >= 0.2f) 
				{
					Singleton<AudioManager>.Instance.PlayMove ();
					timePlayMoveAudio = Time.time;
				}
			}
		}
		if (snakePlayerStatus == SnakePlayerStatus.MoveDown || (Time.time - fall >= SaveManager.snakeRateMoveTimer && currentSnakePlayerStatus == SnakePlayerStatus.MoveDown))
		{
			if (currentSnakePlayerStatus != SnakePlayerStatus.MoveUp) 
			{
				currentSnakePlayerStatus = SnakePlayerStatus.MoveDown;
				MoveDown();	

				if (Time.time - timePlayMoveAudio >= 0.2f) 
				{
					Singleton<AudioManager>.Instance.PlayMove ();
					timePlayMoveAudio = Time.time;
				}
			}
		}
	}

	/// <summary>
	/// The first step after Idle is immediate; later ones wait until tankPlayerRateMoveTimer
	/// accumulates. Auto-steps pass this gate too, so with no button held a step waits
	/// snakeRateMoveTimer and then this timer as well.
	/// </summary>
	void MoveRight() 
	{		
		// Check whether hold key or not
		if (!moveImmediate) 
		{
			// Check whether move timer is complete or not (cause hold more superfluous)
			if (moveTimer < SaveManager.tankPlayerRateMoveTimer) 
			{
				moveTimer += Time.deltaTime;
				return;
			}
		} 
		else 
		{
			moveImmediate = false;
		}		

		// Supporting timers when hold more superfluous
		moveTimer = 0;

		Singleton<SnakeManager>.Instance.RePositionSnake(new Vector3(1, 0, 0));
		// Time of the last step, which the auto-step test in CheckUserInput measures from.
		fall = Time.time;
	}

	void MoveLeft() 
	{
		// Check whether hold key or not
		if (!moveImmediate) 
		{
			// Check whether move timer is complete or not (cause hold more superfluous)
			if (moveTimer < SaveManager.tankPlayerRateMoveTimer) 
			{
				moveTimer += Time.deltaTime;
				return;
			}
		} 
		else 
		{
			moveImmediate = false;
		}		

		// Supporting timers when hold more superfluous
		moveTimer = 0;

		Singleton<SnakeManager>.Instance.RePositionSnake(new Vector3(-1, 0, 0));
		fall = Time.time;
	}

	void MoveUp() 
	{
		// Check whether hold key or not
		if (!moveImmediate) 
		{
			// Check whether move timer is complete or not (cause hold more superfluous)
			if (moveTimer < SaveManager.tankPlayerRateMoveTimer) 
			{
				moveTimer += Time.deltaTime;
				return;
			}
		} 
		else 
		{
			moveImmediate = false;
		}		

		// Supporting timers when hold more superfluous
		moveTimer = 0;

		Singleton<SnakeManager>.Instance.RePositionSnake(new Vector3(0, 1, 0));
		fall = Time.time;
	}

	void MoveDown() 
	{
		// Check whether hold key or not
		if (!moveImmediate) 
		{
			// Check whether move timer is complete or not (cause hold more superfluous)
			if (moveTimer < SaveManager.tankPlayerRateMoveTimer) 
			{
				moveTimer += Time.deltaTime;
				return;
			}
		} 
		else 
		{
			moveImmediate = false;
		}		

		// Supporting timers when hold more superfluous
		moveTimer = 0;

		Singleton<SnakeManager>.Instance.RePositionSnake(new Vector3(0, -1, 0));
		fall = Time.time;
	}
}
