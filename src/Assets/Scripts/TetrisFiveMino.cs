/*
 * Moves one falling Tetris Five piece each frame, from the arrow keys or from tetrisMinoStatus,
 * which Update obeys like the matching key. Each move or turn is applied to the transform first.
 * It is kept only if every child block is in columns 0–9, at or above row 0, and off cells the
 * manager's grid holds for other pieces; kept changes go to TetrisFiveManager.UpdateGrid. A failed
 * down step lands the piece: the manager checks rows and the top of the grid, then ends the game
 * or spawns the next piece, and this component disables itself.
 */
using UnityEngine;

// The falling piece of Tetris Five: does for TetrisFiveManager what TetrisMino does for TetrisManager.
public class TetrisFiveMino : MonoBehaviour
{
    public TetrisMinoStatus tetrisMinoStatus;
    public bool limitRotation = false;
    public bool allowRotation = true;
    /// <summary>
    /// Time of the last down step that got past its waits. Gravity asks for a step once Time.time -
    /// fall reaches SaveManager.minoMoveDownTimer.
    /// </summary>
    float fall = 0;
    /// <summary>
    /// Both moveImmediate flags stay true until a press makes its first move, so that move comes at
    /// once. A key release or an End status sets them back.
    /// </summary>
    private bool moveImmediateHorizontal = true;
    private bool moveImmediateVertical = true;
    /// <summary>
    /// Held Right moves at once, then after about 0.3 s (0.2 + 0.1), then about every 0.1 s. Held
    /// Down moves every frame once the 0.2 s has passed.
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
        if (Input.GetKey(KeyCode.RightArrow) || tetrisMinoStatus == TetrisMinoStatus.MoveRight)
        {
            MoveHorizontal(1);
        }
        if (Input.GetKey(KeyCode.LeftArrow) || tetrisMinoStatus == TetrisMinoStatus.MoveLeft)
        {
            MoveHorizontal(-1);
        }
        // Rotate acts once and returns to Idle. MoveRight, MoveLeft and MoveDown act every frame
        // until something replaces them.
        if (Input.GetKeyDown(KeyCode.UpArrow) || tetrisMinoStatus == TetrisMinoStatus.Rotate)
        {
            tetrisMinoStatus = TetrisMinoStatus.Idle;
            Rotate();
        }
        // Once the interval is up this runs every frame. After MoveDown's one-off 0.2 s delay, a
        // gravity step still waits for verticalTimer to reach 0.05 s, so steps come about
        // minoMoveDownTimer + 0.05 s apart.
        if (Input.GetKey(KeyCode.DownArrow) || Time.time - fall >= SaveManager.minoMoveDownTimer || tetrisMinoStatus == TetrisMinoStatus.MoveDown)
        {
            MoveDown();
        }
    }

    void MoveHorizontal(int offsetX)
    {
        if (!moveImmediateHorizontal)
        {
            if (horizontalButtonDownTimer < waitButtonDownTimer)
            {
                horizontalButtonDownTimer += Time.deltaTime;
                return;
            }
            if (horizontalTimer < waitHorizontalTimer)
            {
                horizontalTimer += Time.deltaTime;
                return;
            }
        }
        moveImmediateHorizontal = false;
        horizontalTimer = 0;
        transform.position += new Vector3(offsetX, 0, 0);
        if (CheckIsValidPosition())
        {
            TetrisFiveManager.Instance.UpdateGrid(transform);
            AudioManager.Instance.PlayMove();
        }
        else
        {
            transform.position += new Vector3(-offsetX, 0, 0);
        }
    }

    void MoveDown()
    {
        if (!moveImmediateVertical)
        {
            if (verticalButtonDownTimer < waitButtonDownTimer)
            {
                verticalButtonDownTimer += Time.deltaTime;
                return;
            }
            if (tetrisMinoStatus != TetrisMinoStatus.MoveDown && !Input.GetKey(KeyCode.DownArrow) && verticalTimer < waitVerticalTimer)
            {
                verticalTimer += Time.deltaTime;
                return;
            }
        }
        moveImmediateVertical = false;
        verticalTimer = 0;
        transform.position += new Vector3(0, -1, 0);
        if (CheckIsValidPosition())
        {
            TetrisFiveManager.Instance.UpdateGrid(transform);
            if (tetrisMinoStatus == TetrisMinoStatus.MoveDown || Input.GetKey(KeyCode.DownArrow))
            {
                AudioManager.Instance.PlayMove();
            }
        }
        else
        {
            // The piece is moved back first, so the manager's checks see it in its last valid
            // cell. Full rows are checked before the above-grid test.
            transform.position += new Vector3(0, 1, 0);
            AudioManager.Instance.PlayLand();
            TetrisFiveManager.Instance.CheckWarningAboveGrid();
            TetrisFiveManager.Instance.CheckFullRow();
            if (TetrisFiveManager.Instance.CheckIsAboveGrid(this))
            {
                GUIManager.Instance.ShowGridEnd();
                GUIManager.Instance.ShowFinishMenu();
                TetrisFiveManager.Instance.FinishGame();
            }
            else
            {
                TetrisFiveManager.Instance.CheckSpawnNextTetrisMino();
            }
            enabled = false;
        }
        fall = Time.time;
    }

    void Rotate()
    {
        if (!allowRotation)
        {
            return;
        }
        // With limitRotation the piece swings 0 → 90 → 0 degrees; otherwise each turn adds 90.
        float angle = limitRotation && transform.rotation.eulerAngles.z >= 90 ? -90 : 90;
        transform.Rotate(0f, 0f, angle);
        if (CheckIsValidPosition())
        {
            TetrisFiveManager.Instance.UpdateGrid(transform);
            AudioManager.Instance.PlayRotate();
            return;
        }
        // A kick is tried only when the turned piece hits no other piece, that is, when it failed
        // by leaving the grid.
        if (!CheckIsOverlapOtherTetrisMino())
        {
            // For example, a block at x = -1 gives -1 and a shift right by 1, and a block at x =
            // 11 gives 2 and a shift left by 2. A turn that only goes below row 0 gives 0 and is
            // undone.
            int offsetX = GetOffsetX_OutOfGrid();
            transform.position += new Vector3(-offsetX, 0, 0);
            if (CheckIsValidPosition())
            {
                TetrisFiveManager.Instance.UpdateGrid(transform);
                AudioManager.Instance.PlayRotate();
                return;
            }
            transform.position += new Vector3(offsetX, 0, 0);
        }
        transform.Rotate(0f, 0f, -angle);
    }

    bool CheckIsValidPosition()
    {
        return CheckIsInsideGrid() && !CheckIsOverlapOtherTetrisMino();
    }

    int GetOffsetX_OutOfGrid()
    {
        int leftOffset = 0;
        int rightOffset = 0;
        foreach (Transform block in transform)
        {
            int x = (int)FunctionLibrary.Round(block.position).x;
            leftOffset = Mathf.Min(leftOffset, x);
            rightOffset = Mathf.Max(rightOffset, x);
        }
        // Both offsets start at 0, so blocks within 0–9 give 0, and a left overhang wins over a
        // right one.
        return leftOffset < 0 ? leftOffset : Mathf.Max(0, rightOffset - 9);
    }

    bool CheckIsInsideGrid()
    {
        foreach (Transform block in transform)
        {
            Vector2 pos = FunctionLibrary.Round(block.position);
            // There is no upper bound on y, so blocks above the top row still count as inside.
            if ((int)pos.x < 0 || (int)pos.x >= 10 || (int)pos.y < 0)
            {
                return false;
            }
        }
        return true;
    }

    bool CheckIsOverlapOtherTetrisMino()
    {
        foreach (Transform block in transform)
        {
            Transform other = TetrisFiveManager.Instance.GetTransformAtGridPosition(FunctionLibrary.Round(block.position));
            // Cells the grid holds for this piece's own blocks do not count.
            if (other != null && other.parent != transform)
            {
                return true;
            }
        }
        return false;
    }
}
