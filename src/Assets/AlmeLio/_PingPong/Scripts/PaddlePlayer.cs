/*
 * Moves the paddle one unit left or right from arrow-key input. The first step happens at once;
 * while a key is held, further steps are spaced by waitButtonDownTimer. Every step also shifts the
 * pong through PingPongManager.ChangePongHorizontalPos. A step that puts any of the first four
 * children outside x 0 to 9 is undone, along with its pong shift. After reading input, Update asks
 * the manager to check collisions in both directions.
 */
using UnityEngine;

public class PaddlePlayer : MonoBehaviour
{
	public PaddlePlayerStatus paddlePlayerStatus;
	public Transform leftEdge;
	public Transform rightEdge;
	private float buttonDownTimer;
	private bool moveImmediateHorizontal = true;
	private float waitButtonDownTimer = 0.08f;

	private void Start()
	{
		paddlePlayerStatus = PaddlePlayerStatus.Idle;
	}

	private void Update()
	{
		CheckUserInput();
		PingPongManager.Instance.CheckCollisionWhenMoveRight();
		PingPongManager.Instance.CheckCollisionWhenMoveLeft();
	}

	private void CheckUserInput()
	{
		// An EndMove status resets the paddle the same way a key release does. Clearing the timer
		// and re-arming the immediate step makes the next press move at once.
		if (Input.GetKeyUp(KeyCode.RightArrow) || Input.GetKeyUp(KeyCode.LeftArrow) || (paddlePlayerStatus == PaddlePlayerStatus.EndMove))
		{
			paddlePlayerStatus = PaddlePlayerStatus.Idle;
			moveImmediateHorizontal = true;
			buttonDownTimer = 0;
		}

		// A MoveRight or MoveLeft status keeps the paddle stepping even with no key held, until a
		// blocked step sets it back to Idle. If both arrows are held, both branches run in the
		// same frame.
		if (Input.GetKey(KeyCode.RightArrow) || paddlePlayerStatus == PaddlePlayerStatus.MoveRight)
		{
			paddlePlayerStatus = PaddlePlayerStatus.MoveRight;
			MoveRight();
		}
		if (Input.GetKey(KeyCode.LeftArrow) || paddlePlayerStatus == PaddlePlayerStatus.MoveLeft)
		{
			paddlePlayerStatus = PaddlePlayerStatus.MoveLeft;
			MoveLeft();
		}
	}

	private void MoveRight()
	{
		// After the first step, each call adds the frame time until buttonDownTimer reaches 0.08
		// s. At 60 fps (about 0.0167 s a frame), five calls bring the timer to about 0.083, so a
		// step lands on every sixth frame.
		if (!moveImmediateHorizontal) // check waiting time
		{
			if (buttonDownTimer < waitButtonDownTimer)
			{
				buttonDownTimer += Time.deltaTime;
				return;
			}
		}
		else 
		{
			moveImmediateHorizontal = false;
		}
		buttonDownTimer = 0;

		transform.position += new Vector3(1,0,0);
		PingPongManager.Instance.ChangePongHorizontalPos(1);
		if (!CheckIsValidPosition())
		{
			paddlePlayerStatus = PaddlePlayerStatus.Idle;
			transform.position += new Vector3(-1,0,0);
			PingPongManager.Instance.ChangePongHorizontalPos(-1);
		}
		else
		{
			AudioManager.Instance.PlayMove();
		}
	}

	private void MoveLeft()
	{
		if (!moveImmediateHorizontal) // check waiting time
		{
			if (buttonDownTimer < waitButtonDownTimer)
			{
				buttonDownTimer += Time.deltaTime;
				return;
			}
		}
		else 
		{
			moveImmediateHorizontal = false;
		}
		buttonDownTimer = 0;

		transform.position += new Vector3(-1,0,0);
		PingPongManager.Instance.ChangePongHorizontalPos(-1);
		if (!CheckIsValidPosition())
		{
			paddlePlayerStatus = PaddlePlayerStatus.Idle;
			transform.position += new Vector3(1,0,0);
			PingPongManager.Instance.ChangePongHorizontalPos(1);
		}
		else
		{
			AudioManager.Instance.PlayMove();
		}
	}

	/// <summary>
	/// A position is valid when each of the first four children has a truncated x from 0 to 9. The
	/// transform must have at least four children.
	/// </summary>
	private bool CheckIsValidPosition()
	{
		for (int i = 0; i < 4; i++)
		{
			if (((int)transform.GetChild(i).position.x < 0)
				|| ((int)transform.GetChild(i).position.x >9))
			{
				return false;
			}
		}
		return true;
	}
}
