/*
 * Drives one falling piece: each frame it reads the arrow keys or a status set from outside, moves
 * or rotates the piece by whole units, and tests the new spot against the grid edges and other
 * blocks. A valid spot is kept and reported to TetrisManager.UpdateGrid; an invalid one is stepped
 * back. Held moves fire once at once, then wait 0.2 s before repeating, and gravity steps follow
 * SaveManager.minoMoveDownTimer. When a downward step is blocked the piece lands: the manager
 * checks warnings, full rows and game over or spawns the next piece, and this script disables
 * itself. In PlayTetrisSix mode the fall direction and the open grid edge are mirrored.
 */
using UnityEngine;

public class TetrisMino : MonoBehaviour
{
    /// <summary>
    /// Command set by the manager's input methods; the End states reset the repeat timers, and
    /// Rotate is cleared after one use.
    /// </summary>
    public TetrisMinoStatus tetrisMinoStatus;
    /// <summary>
    /// Time of the last completed down step; gravity fires once Time.time is
    /// SaveManager.minoMoveDownTimer past it.
    /// </summary>
    float fall = 0;
    /// <summary>
    /// With limitRotation the piece toggles between two orientations instead of turning through
    /// four.
    /// </summary>
    public bool limitRotation = false;
    public bool allowRotation = true;
    /// <summary>
    /// True at the start of a hold, so the first step of a press moves at once.
    /// </summary>
    private bool moveImmediateHorizontal = true;
    private bool moveImmediateVertical = true;
    /// <summary>
    /// Delay before a held move starts repeating; waitHorizontalTimer then spaces sideways repeats,
    /// and waitVerticalTimer spaces down steps that are not held.
    /// </summary>
    private float waitButtonDownTimer = 0.2f;
    private float waitVerticalTimer = 0.05f;
    private float waitHorizontalTimer = 0.1f;
    private float horizontalButtonDownTimer = 0;
    private float verticalButtonDownTimer = 0;
    private float verticalTimer;
    private float horizontalTimer;

    void Start()
    {
        tetrisMinoStatus = TetrisMinoStatus.Idle;
    }

    void Update()
    {
        CheckUserInput();
    }

    void CheckUserInput()
    {
        // Releasing either sideways key, or the EndMoveHorizontal status, returns to Idle and
        // rearms the immediate first step.
        if (Input.GetKeyUp(KeyCode.RightArrow) || Input.GetKeyUp(KeyCode.LeftArrow) || tetrisMinoStatus == TetrisMinoStatus.EndMoveHorizontal)
        {
            tetrisMinoStatus = TetrisMinoStatus.Idle;
            moveImmediateHorizontal = true;
            horizontalButtonDownTimer = 0;
            horizontalTimer = 0;
        }

        if (Input.GetKeyUp(KeyCode.DownArrow) || tetrisMinoStatus == TetrisMinoStatus.EndMoveDown)
        {
            tetrisMinoStatus = TetrisMinoStatus.Idle;
            moveImmediateVertical = true;
            verticalButtonDownTimer = 0;
            verticalTimer = 0;
        }
        // GetKey is true every frame while held. A MoveRight or MoveLeft status is not cleared
        // here, so it keeps moving the piece until an End status arrives.
        if (Input.GetKey(KeyCode.RightArrow) || tetrisMinoStatus == TetrisMinoStatus.MoveRight)
        {
            MoveRight();
        }
        if (Input.GetKey(KeyCode.LeftArrow) || tetrisMinoStatus == TetrisMinoStatus.MoveLeft)
        {
            MoveLeft();
        }
        // Rotation fires only on the key-down frame, and the Rotate status is cleared so one
        // command turns the piece once.
        if (Input.GetKeyDown(KeyCode.UpArrow) || tetrisMinoStatus == TetrisMinoStatus.Rotate)
        {
            tetrisMinoStatus = TetrisMinoStatus.Idle;
            Rotate();
        }
        // A down step is tried when the key is held, when the gravity interval has passed, or on
        // the MoveDown status.
        if (Input.GetKey(KeyCode.DownArrow) || Time.time - fall >= SaveManager.minoMoveDownTimer || tetrisMinoStatus == TetrisMinoStatus.MoveDown)
        {
            MoveDown();
        }
    }

    /// <summary>
    /// After the immediate first step, the hold must last waitButtonDownTimer (0.2 s), and each
    /// later step waits waitHorizontalTimer (0.1 s); at 60 frames per second that is about 12
    /// frames of pause, then a step about every 6 frames.
    /// </summary>
    void MoveRight()
    {
        if (!moveImmediateHorizontal)
        {
            if(horizontalButtonDownTimer < waitButtonDownTimer)
            {
                horizontalButtonDownTimer += Time.deltaTime;
                return;
            }
            else
            {
                if (horizontalTimer < waitHorizontalTimer)
                {
                    horizontalTimer += Time.deltaTime;
                    return;
                }
            }
           
        }
        else
        {
            moveImmediateHorizontal = false;
        }
        horizontalTimer = 0;
        // The move is applied first and undone if the new spot is invalid, so the grid is updated
        // only for valid spots.
        transform.position += new Vector3(1, 0, 0);
        if (CheckIsValidPosition())
        {
            TetrisManager.Instance.UpdateGrid(transform);
                        AudioManager.Instance.PlayMove();
        }
        else
        {
            transform.position += new Vector3(-1, 0, 0);
        }

    }
    void MoveLeft()
    {
        if (!moveImmediateHorizontal)
        {
            if (horizontalButtonDownTimer < waitButtonDownTimer)
            {
                horizontalButtonDownTimer += Time.deltaTime;
                return;
            }
            else
            {
                if (horizontalTimer < waitHorizontalTimer)
                {
                    horizontalTimer += Time.deltaTime;
                    return;
                }
            }

        }
        else
        {
            moveImmediateHorizontal = false;

        }

        horizontalTimer = 0;
        transform.position += new Vector3(-1, 0, 0);
        if (CheckIsValidPosition())
        {
            TetrisManager.Instance.UpdateGrid(transform);
                        AudioManager.Instance.PlayMove();
        }
        else
        {
            transform.position += new Vector3(1, 0, 0);
        }

    }
    /// <summary>
    /// Uses the same start delay as sideways moves, but while the key is held or the MoveDown
    /// status is set the interval check is skipped, so after the delay the piece drops one row per
    /// frame. An early return also skips updating fall, so gravity keeps calling in on later
    /// frames.
    /// </summary>
    void MoveDown()
    {
        if (!moveImmediateVertical)
        {
            if (verticalButtonDownTimer < waitButtonDownTimer)
            {
                verticalButtonDownTimer += Time.deltaTime;
                return;
            }
            else
            {
                if (tetrisMinoStatus != TetrisMinoStatus.MoveDown && !Input.GetKey(KeyCode.DownArrow) && verticalTimer < waitVerticalTimer)
                {
                    verticalTimer += Time.deltaTime;
                    return;
                }
            }
           
        }
        else
        {
            moveImmediateVertical = false;

        }
        verticalTimer = 0;
        // In PlayTetrisSix the piece travels up instead of down, and the undo below mirrors this.
        if (GameManager.Instance.playGameStatus == PlayGameStatus.PlayTetrisSix)
        {
            transform.position += new Vector3(0, 1, 0);
        }
        else
        {
            transform.position += new Vector3(0, -1, 0);
        }

        if (CheckIsValidPosition())
        {
            TetrisManager.Instance.UpdateGrid(transform);
            if (tetrisMinoStatus == TetrisMinoStatus.MoveDown || Input.GetKey(KeyCode.DownArrow))
            {
                AudioManager.Instance.PlayMove();
            }
            
        }
        else
        {
            // A blocked step means landing: undo the step, then hand control to the manager.
            if (GameManager.Instance.playGameStatus == PlayGameStatus.PlayTetrisSix)
            {
                transform.position += new Vector3(0, -1, 0);
            }
            else
            {
                transform.position += new Vector3(0, 1, 0);
            }
            AudioManager.Instance.PlayLand();
            TetrisManager.Instance.CheckWarningAboveGrid();
            if(GameManager.Instance.playGameStatus == PlayGameStatus.PlayTetrisSix)
            {
                TetrisManager.Instance.CheckFullRowTetrisSix();
            }
            else
            {
                TetrisManager.Instance.CheckFullRow();
            }
            
            // The game ends if any block rests above the grid after landing; otherwise the next
            // piece is requested.
            if (TetrisManager.Instance.CheckIsAboveGrid(this))
            {
                GUIManager.Instance.ShowGridEnd();
                GUIManager.Instance.ShowFinishMenu();
                TetrisManager.Instance.FinishGame();
            }
            else
            {
                TetrisManager.Instance.CheckSpawnNextTetrisMino();
            }
            // Disabling stops Update, so the landed piece no longer reacts to keys, commands or
            // gravity.
            this.enabled = false;
        }
        // Reached after every step that was not deferred, whether valid or landing, and restarts
        // the gravity interval.
        fall = Time.time;
    }

    /// <summary>
    /// Turns 90 degrees, then handles three cases: it fits as is; it pokes out of the grid without
    /// overlapping, so it is shifted back inside if that spot fits; or it is undone. With
    /// limitRotation, an angle of 90 or more turns back by -90 and a smaller one turns +90, so the
    /// piece alternates between two angles.
    /// </summary>
    void Rotate()
    {
        if (allowRotation)
        {
            if (limitRotation)
            {
                if (transform.rotation.eulerAngles.z >= 90)
                {
                    transform.Rotate(0f, 0f, -90);
                }
                else
                {
                    transform.Rotate(0f, 0f, 90);
                }
            }
            else
            {
                transform.Rotate(0f, 0f, 90);
            }

            if(CheckIsInsideGrid() && !CheckIsOverlapOtherTetrisMino())
            {
                TetrisManager.Instance.UpdateGrid(transform);
                
                AudioManager.Instance.PlayRotate();
            }

            if (!CheckIsInsideGrid() && !CheckIsOverlapOtherTetrisMino())
            {
                // Example: a block at x = -1 gives an offset of -1 and the piece shifts right by
                // 1; a block at x = 11 gives 11 - 9 = 2 and it shifts left by 2.
                int offsetX = GetOffsetX_OutOfGrid();
                transform.position += new Vector3(-offsetX, 0, 0);
                if (CheckIsInsideGrid() && !CheckIsOverlapOtherTetrisMino())
                {
                    TetrisManager.Instance.UpdateGrid(transform);
                    AudioManager.Instance.PlayRotate();
                }
                else
                {
                    transform.position += new Vector3(offsetX, 0, 0);
                }
            }
            if ((CheckIsInsideGrid() && CheckIsOverlapOtherTetrisMino()) || (!CheckIsInsideGrid() && CheckIsOverlapOtherTetrisMino()) ||(!CheckIsInsideGrid() && !CheckIsOverlapOtherTetrisMino()))
            {
                if (limitRotation)
                {
                    if (transform.rotation.eulerAngles.z >= 90)
                    {
                        transform.Rotate(0f, 0f, -90);
                    }
                    else
                    {
                        transform.Rotate(0f, 0f, 90);
                    }
                }
                else
                {
                    transform.Rotate(0f, 0f, -90);
                }
            }

        }
    }

    bool CheckIsValidPosition()
    {
        if(CheckIsInsideGrid() && !CheckIsOverlapOtherTetrisMino())
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// For a piece sticking out sideways, returns the most negative x of the blocks left of column
    /// 0, or else how far the rightmost block lies past column 9.
    /// </summary>
    int GetOffsetX_OutOfGrid()
    {
        int leftOffset = 0;
        int rightOffset = 0;
        foreach (Transform block in transform)
        {
            Vector2 pos = FunctionLibrary.Round(block.position);
            if ((int)pos.x < 0)
            {
                if((int)pos.x <= leftOffset)
                {
                    leftOffset = (int)pos.x;
                }      
            }
            if((int)pos.x > 9)
            {
                if((int)pos.x >= rightOffset)
                {
                    rightOffset = (int)pos.x;
                }         
            }
        }
        if(leftOffset < 0)
        {
            return leftOffset;
        }
        else
        {
            return rightOffset - 9;
        }
    }

    /// <summary>
    /// In normal play, blocks may extend above the top row, which the spawn at y = 20 needs, but
    /// not below row 0. PlayTetrisSix mirrors this, rejecting y of 20 or more and allowing negative
    /// y. Columns must stay within 0 to 9 in both modes.
    /// </summary>
    bool CheckIsInsideGrid()
    {
        if(GameManager.Instance.playGameStatus == PlayGameStatus.PlayTetrisSix)
        {
            foreach (Transform block in transform)
            {
                Vector2 pos = FunctionLibrary.Round(block.position);
                if ((int)pos.x < 0 || (int)pos.x >= 10 || (int)pos.y >= 20)
                {
                    return false;
                }
            }

            return true;
        }
        else
        {
            foreach (Transform block in transform)
            {
                Vector2 pos = FunctionLibrary.Round(block.position);
                if ((int)pos.x < 0 || (int)pos.x >= 10 || (int)pos.y < 0)
                {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// A cell is blocked only when the manager reports a block there that belongs to another
    /// parent; this piece's own earlier cells are ignored, and spots outside the grid read as
    /// empty.
    /// </summary>
    bool CheckIsOverlapOtherTetrisMino() 
    {
        foreach (Transform block in transform)
        {
            Vector2 pos = FunctionLibrary.Round(block.position);
            if(TetrisManager.Instance.GetTransformAtGridPosition(pos) != null && TetrisManager.Instance.GetTransformAtGridPosition(pos).parent != transform)
            {
                return true;
            }
        }
        return false;
    }

}
