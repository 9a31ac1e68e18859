/*
 * Drives the whole on-screen console shell around the mini-games: the skin (casing, button sprites
 * and text colours), the score, level, speed and audio readouts, the pause state, and the overlay
 * menus (exit, settings, notification, feedback, finish). Awake loads saved data, refreshes the
 * readouts, reapplies the saved skin and starts with the exit menu as the tracked menu. Button
 * handlers then move menuStatus from logo to game selection to play, starting a game through
 * GameManager and ending it through the matching per-game manager. Pausing sets Time.timeScale to
 * 0 and makes the pause icon and text fully opaque; resuming sets it back to 1 and dims them. Game
 * code calls back in for score updates, level/speed-up blinking, health pips and the end-of-game
 * grid sweep, which the finish menu waits on.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Single scene-wide controller reached through Singleton&lt;GUIManager&gt;.Instance; every field
/// below is assigned in the Inspector, and most methods are wired to UI buttons or called by the
/// game managers.
/// </summary>
public class GUIManager : Singleton<GUIManager>
{
    /// <summary>
    /// Overlay panels: each one, when opened, is recorded in currentMenu and shown together with
    /// blankBtn, and BackSelectGameMenu hides whichever is recorded.
    /// </summary>
    public GameObject notificationMenu;
    public GameObject feedbackMenu;
    public GameObject finishMenu;
    /// <summary>
    /// Activated with every overlay menu and deactivated when it closes, so it is visible only
    /// while a menu is open.
    /// </summary>
    public GameObject blankBtn;
    public GameObject exitMenu;
    /// <summary>
    /// Shows "EXIT\nMENU" while a game runs and "EXIT\nGAME" on the selection screen, matching what
    /// PressExitBtn will do next.
    /// </summary>
    public Text exitBtnLabel;
    public GameObject settingMenu;
    public Text currentScore;
    public Text highScore;
    public Text levelLabel;
    public Text level;
    public Text speedLabel;
    public Text speed;
    public Text statusGameLabel;
    public Text statusGameValue;
    /// <summary>
    /// Pause icon and its text: alpha 1 means paused, alpha 70/255 means running.
    /// </summary>
    public Image pauseImage;
    public Text pauseNotification;
    public Image audioImage;
    public Animator boyAnimator;
    public Text currentScoreFinishMenu;
    public Text highScoreFinishMenu;
    /// <summary>
    /// Tracks the front-end phase: ShowingLogo, SelectingGame, or None once a game has started.
    /// </summary>
    public MenuStatus menuStatus;
    /// <summary>
    /// Game highlighted on the selection screen; reset to None when that game starts, so during
    /// play UpdateHighScore falls back to GameManager's playGameStatus.
    /// </summary>
    public SelectGameStatus selectGameStatus;
    /// <summary>
    /// Spawned at the origin by ShowGridWin and destroyed after timeShowingGridWin seconds.
    /// </summary>
    public GameObject gridWinPrefab;
    /// <summary>
    /// Its first four children are the health pips toggled by UpdatePlayerHealth.
    /// </summary>
    public GameObject playerHealth;

    [Header("Multi Theme")]
    public Image casingImage;
    public Image navigationImage;
    public Text titleGame;
    [Header("Yellow")]
    public Sprite Casing_Yellow;
    public Sprite ControlBtnNormalBlue_Yellow;
    public Sprite ControlBtnPressedBlue_Yellow;
    public Sprite SettingBtnNormalGreen_Yellow;

    [Header("Pink")]
    public Sprite Casing_Pink;
    public Sprite ControlBtnNormalYellow_Pink;
    public Sprite ControlBtnPressedYellow_Pink;
    public Sprite SettingBtnNormalGreen_Pink;

    [Header("Black")]
    public Sprite Casing_Black;
    public Sprite ControlBtnNormalYellow_Black;
    public Sprite ControlBtnPressedYellow_Black;
    public Sprite SettingBtnNormalGreen_Black;

    [Header("Blue")]
    public Sprite Casing_Blue;
    public Sprite ControlBtnNormalYellow_Blue;
    public Sprite ControlBtnPressedYellow_Blue;
    public Sprite SettingBtnNormalGreen_Blue;

    [Header("Green")]
    public Sprite Casing_Green;
    public Sprite ControlBtnNormalYellow_Green;
    public Sprite ControlBtnPressedYellow_Green;
    public Sprite SettingBtnNormalBlue_Green;

    [Header("Red")]
    public Sprite Casing_Red;
    public Sprite ControlBtnNormalYellow_Red;
    public Sprite ControlBtnPressedYellow_Red;
    public Sprite SettingBtnNormalYellow_Red;

    [Header("Purple")]
    public Sprite Casing_Purple;
    public Sprite ControlBtnNormalYellow_Purple;
    public Sprite ControlBtnPressedYellow_Purple;
    public Sprite SettingBtnNormalYellow_Purple;

    [Header("Orange")]
    public Sprite Casing_Orange;
    public Sprite ControlBtnNormalYellow_Orange;
    public Sprite ControlBtnPressedYellow_Orange;
    public Sprite SettingBtnNormalYellow_Orange;

    [Header("Blue2")]
    public Sprite Casing_Blue2;
    public Sprite ControlBtnNormalYellow_Blue2;
    public Sprite ControlBtnPressedYellow_Blue2;
    public Sprite SettingBtnNormalYellow_Blue2;

    [Header("Green2")]
    public Sprite Casing_Green2;
    public Sprite ControlBtnNormalYellow_Green2;
    public Sprite ControlBtnPressedYellow_Green2;
    public Sprite SettingBtnNormalYellow_Green2;
    /// <summary>
    /// Targets of the skin methods: normal images get the control sprite, buttons get a new pressed
    /// sprite, setting images get the settings sprite, and texts get the skin's text colour.
    /// </summary>
    public System.Collections.Generic.List<Image> listNormalButtonControl;
    public System.Collections.Generic.List<Button> listPressedButtonControl;
    public System.Collections.Generic.List<Image> listNormalButtonSetting;
    public System.Collections.Generic.List<Text> listTextButton;

    /// <summary>
    /// The overlay Escape and BackSelectGameMenu act on; Awake seeds it with exitMenu so it is
    /// never null when Update reads activeSelf.
    /// </summary>
    private GameObject currentMenu;

    // Finish Game
    public float timeShowingGridEnd = 0.5f;
    /// <summary>
    /// Lifetime in seconds of each grid-win object before Destroy removes it.
    /// </summary>
    public float timeShowingGridWin = 3.5f;
    /// <summary>
    /// Toggled after every finish: when true the interstitial is requested instead of opening the
    /// finish menu directly, so finishes alternate between the two, starting with the interstitial.
    /// </summary>
    private bool showAdsRate = true;

    /// <summary>
    /// Protected, so code outside the class hierarchy cannot create instances with new.
    /// </summary>
    protected GUIManager()
    {
    }

    /// <summary>
    /// Persists skin index 1 before applying it; Awake maps the same index back to
    /// ChangeToYellowSkin on the next launch.
    /// </summary>
    public void SelectYellowSkin()
    {
        SaveManager.skin = 1;
        ChangeToYellowSkin();
    }

    /// <summary>
    /// Each list is walked in full, so empty lists are skipped without error; the title, navigation
    /// image and button texts all turn black for this skin.
    /// </summary>
    private void ChangeToYellowSkin()
    {
        titleGame.color = Color.black;
        navigationImage.color = Color.black;
        for (int i = 0; i < listTextButton.Count; i++)
        {
            listTextButton[i].color = Color.black;
        }
        casingImage.sprite = Casing_Yellow;
        for (int i = 0; i < listNormalButtonControl.Count; i++)
        {
            listNormalButtonControl[i].sprite = ControlBtnNormalBlue_Yellow;
        }
        for (int i = 0; i < listPressedButtonControl.Count; i++)
        {
            // A fresh SpriteState is assigned, so only pressedSprite is set and any highlighted or
            // disabled sprites on the button are replaced with unset values.
            SpriteState state = new SpriteState();
            state.pressedSprite = ControlBtnPressedBlue_Yellow;
            listPressedButtonControl[i].spriteState = state;
        }
        for (int i = 0; i < listNormalButtonSetting.Count; i++)
        {
            listNormalButtonSetting[i].sprite = SettingBtnNormalGreen_Yellow;
        }
    }

    /// <summary>
    /// Skin index 2; Select methods always write the index before applying so the choice survives a
    /// restart.
    /// </summary>
    public void SelectPinkSkin()
    {
        SaveManager.skin = 2;
        ChangeToPinkSkin();
    }

    private void ChangeToPinkSkin()
    {
        // Title uses RGB 42, 67, 165 out of 255 while navigation and button texts stay black.
        titleGame.color = new Color(42f / 255f, 67f / 255f, 165f / 255f);
        navigationImage.color = Color.black;
        for (int i = 0; i < listTextButton.Count; i++)
        {
            listTextButton[i].color = Color.black;
        }
        casingImage.sprite = Casing_Pink;
        for (int i = 0; i < listNormalButtonControl.Count; i++)
        {
            listNormalButtonControl[i].sprite = ControlBtnNormalYellow_Pink;
        }
        for (int i = 0; i < listPressedButtonControl.Count; i++)
        {
            SpriteState state = new SpriteState();
            state.pressedSprite = ControlBtnPressedYellow_Pink;
            listPressedButtonControl[i].spriteState = state;
        }
        for (int i = 0; i < listNormalButtonSetting.Count; i++)
        {
            listNormalButtonSetting[i].sprite = SettingBtnNormalGreen_Pink;
        }
    }

    /// <summary>
    /// Skin index 3.
    /// </summary>
    public void SelectBlackSkin()
    {
        SaveManager.skin = 3;
        ChangeToBlackSkin();
    }

    private void ChangeToBlackSkin()
    {
        // Same title colour as the pink skin, but navigation and button texts switch to white to
        // contrast with this casing.
        titleGame.color = new Color(42f / 255f, 67f / 255f, 165f / 255f);
        navigationImage.color = Color.white;
        for (int i = 0; i < listTextButton.Count; i++)
        {
            listTextButton[i].color = Color.white;
        }
        casingImage.sprite = Casing_Black;
        for (int i = 0; i < listNormalButtonControl.Count; i++)
        {
            listNormalButtonControl[i].sprite = ControlBtnNormalYellow_Black;
        }
        for (int i = 0; i < listPressedButtonControl.Count; i++)
        {
            SpriteState state = new SpriteState();
            state.pressedSprite = ControlBtnPressedYellow_Black;
            listPressedButtonControl[i].spriteState = state;
        }
        for (int i = 0; i < listNormalButtonSetting.Count; i++)
        {
            listNormalButtonSetting[i].sprite = SettingBtnNormalGreen_Black;
        }
    }

    /// <summary>
    /// Skin index 4; ChangeToBlueSkin is also the fallback Awake applies for any unknown saved
    /// index.
    /// </summary>
    public void SelectBlueSkin()
    {
        SaveManager.skin = 4;
        ChangeToBlueSkin();
    }

    /// <summary>
    /// All-black text colours with the blue casing; used both for index 4 and as Awake's default.
    /// </summary>
    private void ChangeToBlueSkin()
    {
        titleGame.color = Color.black;
        navigationImage.color = Color.black;
        for (int i = 0; i < listTextButton.Count; i++)
        {
            listTextButton[i].color = Color.black;
        }
        casingImage.sprite = Casing_Blue;
        for (int i = 0; i < listNormalButtonControl.Count; i++)
        {
            listNormalButtonControl[i].sprite = ControlBtnNormalYellow_Blue;
        }
        for (int i = 0; i < listPressedButtonControl.Count; i++)
        {
            SpriteState state = new SpriteState();
            state.pressedSprite = ControlBtnPressedYellow_Blue;
            listPressedButtonControl[i].spriteState = state;
        }
        for (int i = 0; i < listNormalButtonSetting.Count; i++)
        {
            listNormalButtonSetting[i].sprite = SettingBtnNormalGreen_Blue;
        }
    }

    /// <summary>
    /// Skin index 5.
    /// </summary>
    public void SelectGreenSkin()
    {
        SaveManager.skin = 5;
        ChangeToGreenSkin();
    }

    /// <summary>
    /// Black texts; unlike the other yellow-control skins, the settings buttons get a blue sprite.
    /// </summary>
    private void ChangeToGreenSkin()
    {
        titleGame.color = Color.black;
        navigationImage.color = Color.black;
        for (int i = 0; i < listTextButton.Count; i++)
        {
            listTextButton[i].color = Color.black;
        }
        casingImage.sprite = Casing_Green;
        for (int i = 0; i < listNormalButtonControl.Count; i++)
        {
            listNormalButtonControl[i].sprite = ControlBtnNormalYellow_Green;
        }
        for (int i = 0; i < listPressedButtonControl.Count; i++)
        {
            SpriteState state = new SpriteState();
            state.pressedSprite = ControlBtnPressedYellow_Green;
            listPressedButtonControl[i].spriteState = state;
        }
        for (int i = 0; i < listNormalButtonSetting.Count; i++)
        {
            listNormalButtonSetting[i].sprite = SettingBtnNormalBlue_Green;
        }
    }


    /// <summary>
    /// Skin index 6.
    /// </summary>
    public void SelectRedSkin()
    {
        SaveManager.skin = 6;
        ChangeToRedSkin();
    }

    /// <summary>
    /// From here on every skin uses white title, navigation and button texts.
    /// </summary>
    private void ChangeToRedSkin()
    {
        titleGame.color = Color.white;
        navigationImage.color = Color.white;
        for (int i = 0; i < listTextButton.Count; i++)
        {
            listTextButton[i].color = Color.white;
        }
        casingImage.sprite = Casing_Red;
        for (int i = 0; i < listNormalButtonControl.Count; i++)
        {
            listNormalButtonControl[i].sprite = ControlBtnNormalYellow_Red;
        }
        for (int i = 0; i < listPressedButtonControl.Count; i++)
        {
            SpriteState state = new SpriteState();
            state.pressedSprite = ControlBtnPressedYellow_Red;
            listPressedButtonControl[i].spriteState = state;
        }
        for (int i = 0; i < listNormalButtonSetting.Count; i++)
        {
            listNormalButtonSetting[i].sprite = SettingBtnNormalYellow_Red;
        }
    }


    /// <summary>
    /// Skin index 7.
    /// </summary>
    public void SelectPurpleSkin()
    {
        SaveManager.skin = 7;
        ChangeToPurpleSkin();
    }

    /// <summary>
    /// White texts with the purple casing and yellow control and settings sprites.
    /// </summary>
    private void ChangeToPurpleSkin()
    {
        titleGame.color = Color.white;
        navigationImage.color = Color.white;
        for (int i = 0; i < listTextButton.Count; i++)
        {
            listTextButton[i].color = Color.white;
        }
        casingImage.sprite = Casing_Purple;
        for (int i = 0; i < listNormalButtonControl.Count; i++)
        {
            listNormalButtonControl[i].sprite = ControlBtnNormalYellow_Purple;
        }
        for (int i = 0; i < listPressedButtonControl.Count; i++)
        {
            SpriteState state = new SpriteState();
            state.pressedSprite = ControlBtnPressedYellow_Purple;
            listPressedButtonControl[i].spriteState = state;
        }
        for (int i = 0; i < listNormalButtonSetting.Count; i++)
        {
            listNormalButtonSetting[i].sprite = SettingBtnNormalYellow_Purple;
        }
    }


    /// <summary>
    /// Skin index 8.
    /// </summary>
    public void SelectOrangeSkin()
    {
        SaveManager.skin = 8;
        ChangeToOrangeSkin();
    }

    /// <summary>
    /// White texts with the orange casing.
    /// </summary>
    private void ChangeToOrangeSkin()
    {
        titleGame.color = Color.white;
        navigationImage.color = Color.white;
        for (int i = 0; i < listTextButton.Count; i++)
        {
            listTextButton[i].color = Color.white;
        }
        casingImage.sprite = Casing_Orange;
        for (int i = 0; i < listNormalButtonControl.Count; i++)
        {
            listNormalButtonControl[i].sprite = ControlBtnNormalYellow_Orange;
        }
        for (int i = 0; i < listPressedButtonControl.Count; i++)
        {
            SpriteState state = new SpriteState();
            state.pressedSprite = ControlBtnPressedYellow_Orange;
            listPressedButtonControl[i].spriteState = state;
        }
        for (int i = 0; i < listNormalButtonSetting.Count; i++)
        {
            listNormalButtonSetting[i].sprite = SettingBtnNormalYellow_Orange;
        }
    }


    /// <summary>
    /// Skin index 9.
    /// </summary>
    public void SelectBlue2Skin()
    {
        SaveManager.skin = 9;
        ChangeToBlue2Skin();
    }

    /// <summary>
    /// White texts with the second blue casing.
    /// </summary>
    private void ChangeToBlue2Skin()
    {
        titleGame.color = Color.white;
        navigationImage.color = Color.white;
        for (int i = 0; i < listTextButton.Count; i++)
        {
            listTextButton[i].color = Color.white;
        }
        casingImage.sprite = Casing_Blue2;
        for (int i = 0; i < listNormalButtonControl.Count; i++)
        {
            listNormalButtonControl[i].sprite = ControlBtnNormalYellow_Blue2;
        }
        for (int i = 0; i < listPressedButtonControl.Count; i++)
        {
            SpriteState state = new SpriteState();
            state.pressedSprite = ControlBtnPressedYellow_Blue2;
            listPressedButtonControl[i].spriteState = state;
        }
        for (int i = 0; i < listNormalButtonSetting.Count; i++)
        {
            listNormalButtonSetting[i].sprite = SettingBtnNormalYellow_Blue2;
        }
    }


    /// <summary>
    /// Skin index 10, the highest index Awake recognises.
    /// </summary>
    public void SelectGreen2Skin()
    {
        SaveManager.skin = 10;
        ChangeToGreen2Skin();
    }

    /// <summary>
    /// White texts with the second green casing.
    /// </summary>
    private void ChangeToGreen2Skin()
    {
        titleGame.color = Color.white;
        navigationImage.color = Color.white;
        for (int i = 0; i < listTextButton.Count; i++)
        {
            listTextButton[i].color = Color.white;
        }
        casingImage.sprite = Casing_Green2;
        for (int i = 0; i < listNormalButtonControl.Count; i++)
        {
            listNormalButtonControl[i].sprite = ControlBtnNormalYellow_Green2;
        }
        for (int i = 0; i < listPressedButtonControl.Count; i++)
        {
            SpriteState state = new SpriteState();
            state.pressedSprite = ControlBtnPressedYellow_Green2;
            listPressedButtonControl[i].spriteState = state;
        }
        for (int i = 0; i < listNormalButtonSetting.Count; i++)
        {
            listNormalButtonSetting[i].sprite = SettingBtnNormalYellow_Green2;
        }
    }


    /// <summary>
    /// Startup sequence: saved data must be loaded before UpdateGUI and the skin switch, since both
    /// read SaveManager values.
    /// </summary>
    private void Awake()
    {
        // vSync is turned off so the 60 fps target set next is applied instead of being tied to
        // the display refresh.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 60;
        SaveManager.LoadFile();
        UpdateGUI();
        // Counts launches up to 16 and then stops; LeaveFeedBack also sets 16, so after that this
        // increment never runs again.
        if (SaveManager.playCounts <= 15)
        {
            SaveManager.playCounts++;
        }
        // Reapplies the saved skin without rewriting SaveManager.skin; indices outside 1 to 10,
        // including a fresh save, fall to the blue skin.
        if (SaveManager.skin == 1)
        {
            ChangeToYellowSkin();
        }
        else if (SaveManager.skin == 2)
        {
            ChangeToPinkSkin();
        }
        else if (SaveManager.skin == 3)
        {
            ChangeToBlackSkin();
        }
        else if (SaveManager.skin == 4)
        {
            ChangeToBlueSkin();
        }
        else if (SaveManager.skin == 5)
        {
            ChangeToGreenSkin();
        }
        else if (SaveManager.skin == 6)
        {
            ChangeToRedSkin();
        }
        else if (SaveManager.skin == 7)
        {
            ChangeToPurpleSkin();
        }
        else if (SaveManager.skin == 8)
        {
            ChangeToOrangeSkin();
        }
        else if (SaveManager.skin == 9)
        {
            ChangeToBlue2Skin();
        }
        else if (SaveManager.skin == 10)
        {
            ChangeToGreen2Skin();
        }
        else
        {
            ChangeToBlueSkin();
        }
        // Seeds currentMenu so the Escape handler always has an object to test.
        currentMenu = exitMenu;
    }

    /// <summary>
    /// Starts a coroutine that holds the animator's "action" flag on for two seconds.
    /// </summary>
    public void BoyAction()
    {
        StartCoroutine(BoyActionProcess());
    }

    IEnumerator BoyActionProcess()
    {
        boyAnimator.SetBool("action", true);
        // WaitForSeconds runs on scaled time, so while the game is paused the flag stays on until
        // play resumes.
        yield return new WaitForSeconds(2.0f);
        boyAnimator.SetBool("action", false);
    }

    /// <summary>
    /// Escape acts as back: with the tracked menu open it closes it, otherwise it behaves like the
    /// exit button.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (currentMenu.activeSelf)
            {
                BackSelectGameMenu();
            }
            else
            {
                PressExitBtn();
            }
        }
    }

    /// <summary>
    /// Three-way handler: on the logo it enters game selection, on the selection screen it starts
    /// the highlighted game, and during play it toggles pause.
    /// </summary>
    public void PressStartPauseGame()
    {
        if (menuStatus == MenuStatus.ShowingLogo)
        {
            Singleton<AudioManager>.Instance.ClickButton();
            // Any of the front-panel buttons leaves the logo the same way, showing the first game
            // in the list.
            menuStatus = MenuStatus.SelectingGame;
            Singleton<IntroductionMenu>.Instance.ShowFirstGame();
            UpdateGUI();
        }
        else if (menuStatus == MenuStatus.SelectingGame)
        {
            Singleton<AudioManager>.Instance.ClickButton();
            // Maps each selection value to its GameManager start call; a value with no match
            // starts nothing but the state below is still reset.
            if (selectGameStatus == SelectGameStatus.SelectTetris)
            {
                Singleton<GameManager>.Instance.PlayTetris();
            }
            else if (selectGameStatus == SelectGameStatus.SelectTank)
            {
                Singleton<GameManager>.Instance.PlayTank();
            }
            else if (selectGameStatus == SelectGameStatus.SelectRacing)
            {
                Singleton<GameManager>.Instance.PlayRacing();
            }
            else if (selectGameStatus == SelectGameStatus.SelectSnake)
            {
                Singleton<GameManager>.Instance.PlaySnake();
            }
            else if (selectGameStatus == SelectGameStatus.SelectSupplementShooting)
            {
                Singleton<GameManager>.Instance.PlaySupplementShooting();
            }
            else if (selectGameStatus == SelectGameStatus.SelectShootingPlayers)
            {
                Singleton<GameManager>.Instance.PlayShootingPlayers();
            }
            else if (selectGameStatus == SelectGameStatus.SelectBrickBreaker)
            {
                Singleton<GameManager>.Instance.PlayBrickBreaker();
            }
            else if (selectGameStatus == SelectGameStatus.SelectFrog)
            {
                Singleton<GameManager>.Instance.PlayFrog();
            }
            else if (selectGameStatus == SelectGameStatus.SelectMatchThree)
            {
                Singleton<GameManager>.Instance.PlayMatchThree();
            }
            else if (selectGameStatus == SelectGameStatus.SelectTetrisTwo)
            {
                Singleton<GameManager>.Instance.PlayTetrisTwo();
            }
            else if (selectGameStatus == SelectGameStatus.SelectTetrisThree)
            {
                Singleton<GameManager>.Instance.PlayTetrisThree();
            }
            else if (selectGameStatus == SelectGameStatus.SelectTetrisFour)
            {
                Singleton<GameManager>.Instance.PlayTetrisFour();
            }
            else if (selectGameStatus == SelectGameStatus.SelectTetrisFive)
            {
                Singleton<GameManager>.Instance.PlayTetrisFive();
            }
            else if (selectGameStatus == SelectGameStatus.SelectTetrisSix)
            {
                Singleton<GameManager>.Instance.PlayTetrisSix();
            }
            else if (selectGameStatus == SelectGameStatus.SelectRacingTwo)
            {
                Singleton<GameManager>.Instance.PlayRacingTwo();
            }
            else if (selectGameStatus == SelectGameStatus.SelectPingPong)
            {
                Singleton<GameManager>.Instance.PlayPingPong();
            }
            // Clears both statuses after starting so later UpdateHighScore calls use
            // playGameStatus, and relabels the exit button for returning to the menu.
            menuStatus = MenuStatus.None;
            selectGameStatus = SelectGameStatus.None;
            Singleton<IntroductionMenu>.Instance.HideCurrentGame();
            exitBtnLabel.text = "EXIT\nMENU";
        }
        else if (Singleton<GameManager>.Instance.playGameStatus != PlayGameStatus.None)
        {
            Singleton<AudioManager>.Instance.ClickButton();
            // Only an exact timeScale of 1 counts as running; any other value is treated as paused
            // and reset to 1.
            if (Time.timeScale == 1)
            {
                Time.timeScale = 0.0f;
                // Paused look: icon and text fully opaque, with TextOnOff enabled on the text.
                pauseImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                pauseNotification.color = new Color(0.0f, 0.0f, 0.0f, 1.0f);
                pauseNotification.GetComponent<TextOnOff>().enabled = true;
            }
            else
            {
                Time.timeScale = 1;
                // Running look: both dimmed to alpha 70/255 and TextOnOff disabled.
                pauseImage.color = new Color(1.0f, 1.0f, 1.0f, 70.0f / 255f);
                pauseNotification.color = new Color(0.0f, 0.0f, 0.0f, 70.0f/255f);
                pauseNotification.GetComponent<TextOnOff>().enabled = false;
            }
        }
    }

    /// <summary>
    /// When the app loses focus during play it pauses if running, but never resumes on its own, and
    /// then saves.
    /// </summary>
    private void OnApplicationPause()
    {
        if (Singleton<GameManager>.Instance.playGameStatus != PlayGameStatus.None)
        {
            if (Time.timeScale == 1)
            {
                Time.timeScale = 0.0f;
                pauseImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                pauseNotification.color = new Color(0.0f, 0.0f, 0.0f, 1.0f);
                pauseNotification.GetComponent<TextOnOff>().enabled = true;
            }
        }
        // Saved in every case, including when no game is being played.
        SaveManager.SaveFile();
    }

    private void OnApplicationQuit()
    {
        SaveManager.SaveFile();
    }

    /// <summary>
    /// Hides whatever overlay was open before showing the exit menu, so only one is visible at a
    /// time.
    /// </summary>
    private void ShowExitMenu()
    {
        if (currentMenu)
        {
            currentMenu.SetActive(false);
        }
        exitMenu.SetActive(true);
        currentMenu = exitMenu;
        blankBtn.SetActive(true);
    }

    /// <summary>
    /// During play this always pauses rather than toggling, so closing settings leaves the game
    /// paused until the player resumes.
    /// </summary>
    public void PressSettingBtn()
    {
        if (Singleton<GameManager>.Instance.playGameStatus != PlayGameStatus.None)
        {
            Time.timeScale = 0.0f;
            pauseImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            pauseNotification.color = new Color(0.0f, 0.0f, 0.0f, 1.0f);
            pauseNotification.GetComponent<TextOnOff>().enabled = true;
        }
        Singleton<AudioManager>.Instance.ClickButton();
        // The previously tracked menu is not hidden here; currentMenu is simply replaced with the
        // settings panel.
        settingMenu.SetActive(true);
        currentMenu = settingMenu;
        blankBtn.SetActive(true);
    }

    /// <summary>
    /// Replaces the notification panel with the feedback panel; no pause is applied here.
    /// </summary>
    public void ShowFeedBackMenu()
    {
        notificationMenu.SetActive(false);
        feedbackMenu.SetActive(true);
        currentMenu = feedbackMenu;
        blankBtn.SetActive(true);
    }

    /// <summary>
    /// Does nothing while the feedback panel is open, so the notification cannot cover it.
    /// </summary>
    public void ShowNotificationMenu()
    {
        if (!feedbackMenu.activeSelf)
        {
            // Pauses an ongoing game before the notification appears, using the same paused look
            // as the pause button.
            if (Singleton<GameManager>.Instance.playGameStatus != PlayGameStatus.None)
            {
                Time.timeScale = 0.0f;
                pauseImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                pauseNotification.color = new Color(0.0f, 0.0f, 0.0f, 1.0f);
                pauseNotification.GetComponent<TextOnOff>().enabled = true;
            }
            notificationMenu.SetActive(true);
            currentMenu = notificationMenu;
            blankBtn.SetActive(true);
        }
    }

    /// <summary>
    /// Stores the store version code from VersionManager as the saved version code and writes the
    /// file at once, then closes the notification through BackSelectGameMenu.
    /// </summary>
    public void SkipNotification()
    {
        SaveManager.versionCode = Singleton<VersionManager>.Instance.versionCodeOnStore;
        SaveManager.SaveFile();
        BackSelectGameMenu();
    }

    public void ExitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// AudioManager flips the setting; UpdateGUI then redraws the audio icon from
    /// SaveManager.audioEnabled.
    /// </summary>
    public void PressAudioBtn()
    {
        Singleton<AudioManager>.Instance.ChangeAudioState();
        UpdateGUI();
    }

    /// <summary>
    /// Back/exit button: unpauses first, then opens the exit menu from the logo or selection
    /// screen, ends the running game during play, and otherwise also opens the exit menu.
    /// </summary>
    public void PressExitBtn()
    {
        Singleton<AudioManager>.Instance.ClickButton();
        // Resuming time before anything else means the finish or exit flow below does not start
        // under a zero time scale.
        if (Time.timeScale == 0.0f)
        {
            Time.timeScale = 1;
            pauseImage.color = new Color(1.0f, 1.0f, 1.0f, 70.0f/255f);
            pauseNotification.color = new Color(0.0f, 0.0f, 0.0f, 70.0f/255f);
            pauseNotification.GetComponent<TextOnOff>().enabled = false;
        }
        if (menuStatus == MenuStatus.ShowingLogo || menuStatus == MenuStatus.SelectingGame)
        {
            ShowExitMenu();
        }
        else if (Singleton<GameManager>.Instance.playGameStatus != PlayGameStatus.None)
        {
            // Dispatches to the manager that owns the running game; the TetrisTwo, Three, Four and
            // Six variants all end through TetrisManager, while TetrisFive has its own manager.
            if (Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayTetris)
            {
                Singleton<TetrisManager>.Instance.FinishGame();
            }
            else if (Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayTank)
            {
                Singleton<TankManager>.Instance.FinishGame();
            }
            else if (Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayRacing)
            {
                Singleton<RacingManager>.Instance.FinishGame();
            }
            else if (Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlaySnake)
            {
                Singleton<SnakeManager>.Instance.FinishGame();
            }
            else if (Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlaySupplementShooting)
            {
                Singleton<SupplementShootingManager>.Instance.FinishGame();
            }
            else if (Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayShootingPlayers)
            {
                Singleton<ShootingPlayersManager>.Instance.FinishGame();
            }
            else if (Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayBrickBreaker)
            {
                Singleton<BrickBreakerManager>.Instance.FinishGame();
            }
            else if (Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayFrog)
            {
                Singleton<FrogManager>.Instance.FinishGame();
            }
            else if (Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayMatchThree)
            {
                Singleton<MatchThreeManager>.Instance.FinishGame();
            }
            else if (Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayTetrisTwo)
            {
                Singleton<TetrisManager>.Instance.FinishGame();
            }
            else if (Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayTetrisThree)
            {
                Singleton<TetrisManager>.Instance.FinishGame();
            }
            else if (Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayTetrisFour)
            {
                Singleton<TetrisManager>.Instance.FinishGame();
            }
            else if (Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayTetrisFive)
            {
                Singleton<TetrisFiveManager>.Instance.FinishGame();
            }
            else if (Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayTetrisSix)
            {
                Singleton<TetrisManager>.Instance.FinishGame();
            }
            else if (Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayRacingTwo)
            {
                Singleton<RacingTwoManager>.Instance.FinishGame();
            }
            else if (Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayPingPong)
            {
                Singleton<PingPongManager>.Instance.FinishGame();
            }
            // After ending the game, any open overlay is closed and the label returns to
            // "EXIT\nGAME".
            BackSelectGameMenu();
            exitBtnLabel.text = "EXIT\nGAME";
        }
        else
        {
            ShowExitMenu();
        }
    }

    /// <summary>
    /// Same as the first two branches of PressStartPauseGame but with no pause toggle, so during
    /// play it does nothing.
    /// </summary>
    public void PressEnter()
    {
        if (menuStatus == MenuStatus.ShowingLogo)
        {
            Singleton<AudioManager>.Instance.ClickButton();
            menuStatus = MenuStatus.SelectingGame;
            Singleton<IntroductionMenu>.Instance.ShowFirstGame();
            UpdateGUI();
        }
        else if (menuStatus == MenuStatus.SelectingGame)
        {
            Singleton<AudioManager>.Instance.ClickButton();
            // Starts the highlighted game; the mapping must match the one in PressStartPauseGame.
            if (selectGameStatus == SelectGameStatus.SelectTetris)
            {
                Singleton<GameManager>.Instance.PlayTetris();
            }
            else if (selectGameStatus == SelectGameStatus.SelectTank)
            {
                Singleton<GameManager>.Instance.PlayTank();
            }
            else if (selectGameStatus == SelectGameStatus.SelectRacing)
            {
                Singleton<GameManager>.Instance.PlayRacing();
            }
            else if (selectGameStatus == SelectGameStatus.SelectSnake)
            {
                Singleton<GameManager>.Instance.PlaySnake();
            }
            else if (selectGameStatus == SelectGameStatus.SelectSupplementShooting)
            {
                Singleton<GameManager>.Instance.PlaySupplementShooting();
            }
            else if (selectGameStatus == SelectGameStatus.SelectShootingPlayers)
            {
                Singleton<GameManager>.Instance.PlayShootingPlayers();
            }
            else if (selectGameStatus == SelectGameStatus.SelectBrickBreaker)
            {
                Singleton<GameManager>.Instance.PlayBrickBreaker();
            }
            else if (selectGameStatus == SelectGameStatus.SelectFrog)
            {
                Singleton<GameManager>.Instance.PlayFrog();
            }
            else if (selectGameStatus == SelectGameStatus.SelectMatchThree)
            {
                Singleton<GameManager>.Instance.PlayMatchThree();
            }
            else if (selectGameStatus == SelectGameStatus.SelectTetrisTwo)
            {
                Singleton<GameManager>.Instance.PlayTetrisTwo();
            }
            else if (selectGameStatus == SelectGameStatus.SelectTetrisThree)
            {
                Singleton<GameManager>.Instance.PlayTetrisThree();
            }
            else if (selectGameStatus == SelectGameStatus.SelectTetrisFour)
            {
                Singleton<GameManager>.Instance.PlayTetrisFour();
            }
            else if (selectGameStatus == SelectGameStatus.SelectTetrisFive)
            {
                Singleton<GameManager>.Instance.PlayTetrisFive();
            }
            else if (selectGameStatus == SelectGameStatus.SelectTetrisSix)
            {
                Singleton<GameManager>.Instance.PlayTetrisSix();
            }
            else if (selectGameStatus == SelectGameStatus.SelectRacingTwo)
            {
                Singleton<GameManager>.Instance.PlayRacingTwo();
            }
            else if (selectGameStatus == SelectGameStatus.SelectPingPong)
            {
                Singleton<GameManager>.Instance.PlayPingPong();
            }
            // Same cleanup as after a start from PressStartPauseGame.
            menuStatus = MenuStatus.None;
            selectGameStatus = SelectGameStatus.None;
            Singleton<IntroductionMenu>.Instance.HideCurrentGame();
            exitBtnLabel.text = "EXIT\nMENU";
        }
    }

    /// <summary>
    /// From the logo it opens selection on the first game; while selecting it advances, and
    /// UpdateGUI refreshes the high score for the new choice.
    /// </summary>
    public void PressNextGameBtn()
    {
        if (menuStatus == MenuStatus.ShowingLogo)
        {
            Singleton<AudioManager>.Instance.ClickButton();
            menuStatus = MenuStatus.SelectingGame;
            Singleton<IntroductionMenu>.Instance.ShowFirstGame();
            UpdateGUI();
        }
        else if (menuStatus == MenuStatus.SelectingGame)
        {
            Singleton<AudioManager>.Instance.ClickButton();
            Singleton<IntroductionMenu>.Instance.ShowNextGame();
            UpdateGUI();
        }

    }

    /// <summary>
    /// Mirrors PressNextGameBtn but steps backwards through the games.
    /// </summary>
    public void PressPrevGameBtn()
    {
        if (menuStatus == MenuStatus.ShowingLogo)
        {
            Singleton<AudioManager>.Instance.ClickButton();
            menuStatus = MenuStatus.SelectingGame;
            Singleton<IntroductionMenu>.Instance.ShowFirstGame();
            UpdateGUI();
        }
        else if (menuStatus == MenuStatus.SelectingGame)
        {
            Singleton<AudioManager>.Instance.ClickButton();
            Singleton<IntroductionMenu>.Instance.ShowPrevGame();
            UpdateGUI();
        }
    }

    /// <summary>
    /// While selecting, cycles the saved level through 1 to 10, for example 10 becomes 11 and wraps
    /// to 1.
    /// </summary>
    public void PressLevelBtn()
    {
        if (menuStatus == MenuStatus.ShowingLogo)
        {
            Singleton<AudioManager>.Instance.ClickButton();
            menuStatus = MenuStatus.SelectingGame;
            Singleton<IntroductionMenu>.Instance.ShowFirstGame();
            UpdateGUI();
        }
        else if (menuStatus == MenuStatus.SelectingGame)
        {
            Singleton<AudioManager>.Instance.ClickButton();
            SaveManager.level++;
            if (SaveManager.level > 10)
            {
                SaveManager.level = 1;
            }
            // The game settings are recomputed from the new level before the readout is refreshed.
            SaveManager.ChangeGamesSetting();
            UpdateGUI();
        }
    }

    /// <summary>
    /// While selecting, cycles the saved speed through 1 to 10 the same way, for example 10 wraps
    /// to 1.
    /// </summary>
    public void PressSpeedBtn()
    {
        if (menuStatus == MenuStatus.ShowingLogo)
        {
            Singleton<AudioManager>.Instance.ClickButton();
            menuStatus = MenuStatus.SelectingGame;
            Singleton<IntroductionMenu>.Instance.ShowFirstGame();
            UpdateGUI();
        }
        else if (menuStatus == MenuStatus.SelectingGame)
        {
            Singleton<AudioManager>.Instance.ClickButton();
            SaveManager.speed++;
            if (SaveManager.speed > 10)
            {
                SaveManager.speed = 1;
            }
            SaveManager.ChangeGamesSetting();
            UpdateGUI();
        }
    }

    /// <summary>
    /// Redraws every readout that depends on SaveManager or the selection; called after any change
    /// to them.
    /// </summary>
    public void UpdateGUI()
    {
        UpdateHighScore();
        UpdateLevel();
        UpdateSpeed();
        UpdateAudio();
    }

    /// <summary>
    /// Each branch matches either the highlighted game or the running game; if neither matches any
    /// branch, the previous high-score text is left unchanged.
    /// </summary>
    private void UpdateHighScore()
    {
        if (selectGameStatus == SelectGameStatus.SelectTetris || Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayTetris)
        {
            highScore.text = SaveManager.highScoreTetris.ToString();
        }
        else if (selectGameStatus == SelectGameStatus.SelectTank || Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayTank)
        {
            highScore.text = SaveManager.highScoreTank.ToString();

        }
        else if (selectGameStatus == SelectGameStatus.SelectRacing || Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayRacing)
        {
            highScore.text = SaveManager.highScoreRacing.ToString();
        }
        else if (selectGameStatus == SelectGameStatus.SelectSnake || Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlaySnake)
        {
            highScore.text = SaveManager.highScoreSnake.ToString();
        }
        else if (selectGameStatus == SelectGameStatus.SelectSupplementShooting || Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlaySupplementShooting)
        {
            highScore.text = SaveManager.highScoreSupplementShooting.ToString();
        }
        else if (selectGameStatus == SelectGameStatus.SelectShootingPlayers || Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayShootingPlayers)
        {
            highScore.text = SaveManager.highScoreShootingPlayers.ToString();
        }
        else if (selectGameStatus == SelectGameStatus.SelectBrickBreaker || Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayBrickBreaker)
        {
            highScore.text = SaveManager.highScoreBrickBreaker.ToString();
        }
        else if (selectGameStatus == SelectGameStatus.SelectFrog || Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayFrog)
        {
            highScore.text = SaveManager.highScoreFrog.ToString();
        }

        else if (selectGameStatus == SelectGameStatus.SelectMatchThree || Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayMatchThree)
        {
            highScore.text = SaveManager.highScoreMatchThree.ToString();
        }

        else if (selectGameStatus == SelectGameStatus.SelectTetrisTwo || Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayTetrisTwo)
        {
            highScore.text = SaveManager.highScoreTetrisTwo.ToString();
        }
        else if (selectGameStatus == SelectGameStatus.SelectTetrisThree || Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayTetrisThree)
        {
            highScore.text = SaveManager.highScoreTetrisThree.ToString();
        }
        else if (selectGameStatus == SelectGameStatus.SelectTetrisFour || Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayTetrisFour)
        {
            highScore.text = SaveManager.highScoreTetrisFour.ToString();
        }
        else if (selectGameStatus == SelectGameStatus.SelectTetrisFive || Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayTetrisFive)
        {
            highScore.text = SaveManager.highScoreTetrisFive.ToString();
        }
        else if (selectGameStatus == SelectGameStatus.SelectTetrisSix || Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayTetrisSix)
        {
            highScore.text = SaveManager.highScoreTetrisSix.ToString();
        }
        else if (selectGameStatus == SelectGameStatus.SelectRacingTwo || Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayRacingTwo)
        {
            highScore.text = SaveManager.highScoreRacingTwo.ToString();
        }
        else if (selectGameStatus == SelectGameStatus.SelectPingPong || Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayPingPong)
        {
            highScore.text = SaveManager.highScorePingPong.ToString();
        }
    }

    private void UpdateLevel()
    {
        level.text = SaveManager.level.ToString();
    }

    private void UpdateSpeed()
    {
        speed.text = SaveManager.speed.ToString();
    }

    /// <summary>
    /// Audio on (value 1) shows the icon opaque; any other value dims it to 70/255, matching the
    /// dimmed pause icon.
    /// </summary>
    private void UpdateAudio()
    {
        if (SaveManager.audioEnabled == 1)
        {
            audioImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        }
        else
        {
            audioImage.color = new Color(1.0f, 1.0f, 1.0f, 70.0f/255f);
        }
    }

    /// <summary>
    /// Only sets the text; ShowFinishMenuProcess later copies this text into the finish menu.
    /// </summary>
    public void UpdateScore(int newScore)
    {
        currentScore.text = newScore.ToString();
    }

    /// <summary>
    /// Runs the end-of-game grid sweep; ShowFinishMenuProcess waits for it by polling whether the
    /// grid object is active.
    /// </summary>
    public void ShowGridEnd()
    {
        StartCoroutine(ShowGridEndProcess());
    }

    /// <summary>
    /// Shows the grid, slides it 20 units to the centre and 20 back, then hides it; 40 steps of
    /// timeShowingGridEnd/40 seconds each.
    /// </summary>
    IEnumerator ShowGridEndProcess()
    {
        // TetrisSix sweeps from above: start at y = 20, step down to 0, then back to 20.
        if (Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayTetrisSix)
        {
            Singleton<IntroductionMenu>.Instance.gridMino.gameObject.SetActive(true);
            Singleton<IntroductionMenu>.Instance.gridMino.position = new Vector3(0, 20, 0);
            // One WaitForSeconds object is reused for every step; it uses scaled time, so a pause
            // stops the sweep.
            var delay = new WaitForSeconds(timeShowingGridEnd / 40);
            for (int i = 0; i < 20; i++)
            {
                Singleton<IntroductionMenu>.Instance.gridMino.position += new Vector3(0, -1, 0);
                yield return delay;
            }
            for (int i = 0; i < 20; i++)
            {
                Singleton<IntroductionMenu>.Instance.gridMino.position += new Vector3(0, 1, 0);
                yield return delay;
            }
            Singleton<IntroductionMenu>.Instance.gridMino.gameObject.SetActive(false);
        }
        else
        {
            // All other games sweep from below: start at y = -20, step up to 0, then back to -20.
            Singleton<IntroductionMenu>.Instance.gridMino.gameObject.SetActive(true);
            Singleton<IntroductionMenu>.Instance.gridMino.position = new Vector3(0, -20, 0);
            var delay = new WaitForSeconds(timeShowingGridEnd / 40);
            for (int i = 0; i < 20; i++)
            {
                Singleton<IntroductionMenu>.Instance.gridMino.position += new Vector3(0, 1, 0);
                yield return delay;
            }
            for (int i = 0; i < 20; i++)
            {
                Singleton<IntroductionMenu>.Instance.gridMino.position += new Vector3(0, -1, 0);
                yield return delay;
            }
            Singleton<IntroductionMenu>.Instance.gridMino.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Plays the game-over sound and then shows the finish screen or an interstitial, alternating
    /// via showAdsRate.
    /// </summary>
    public void ShowFinishMenu()
    {
        Singleton<AudioManager>.Instance.GameOver();
        StartCoroutine(ShowFinishMenuProcess());
    }

    IEnumerator ShowFinishMenuProcess()
    {
        // Scores are copied before waiting, so the finish menu shows the values as they stood when
        // the game ended.
        currentScoreFinishMenu.text = currentScore.text;
        highScoreFinishMenu.text = highScore.text;
        // Waits frame by frame until the grid sweep has hidden the grid; if the grid is already
        // inactive this continues without waiting.
        while (Singleton<IntroductionMenu>.Instance.gridMino.gameObject.activeInHierarchy)
        {
            yield return null;
        }
        // On the interstitial turn this coroutine leaves the finish menu closed; it opens only
        // through a later call to EnableFinishMenu.
        if (showAdsRate)
        {
            Singleton<AdvertisingManager>.Instance.ShowInterstitial();
        }
        else
        {
            EnableFinishMenu();
        }
        showAdsRate = !showAdsRate;
    }

    /// <summary>
    /// Public so the finish panel can be opened from outside as well as from ShowFinishMenuProcess.
    /// </summary>
    public void EnableFinishMenu()
    {
        finishMenu.SetActive(true);
        currentMenu = finishMenu;
        blankBtn.SetActive(true);
    }

    /// <summary>
    /// During play it only closes the tracked overlay and leaves time as it was; outside play it
    /// also returns to the selection screen and refreshes the readouts.
    /// </summary>
    public void BackSelectGameMenu()
    {
        if (Singleton<GameManager>.Instance.playGameStatus != PlayGameStatus.None)
        {
            Singleton<AudioManager>.Instance.ClickButton();
            if (currentMenu)
            {
                currentMenu.SetActive(false);
            }
            blankBtn.SetActive(false);
        }
        else
        {
            Singleton<AudioManager>.Instance.ClickButton();
            if (currentMenu)
            {
                currentMenu.SetActive(false);
            }
            blankBtn.SetActive(false);
            menuStatus = MenuStatus.SelectingGame;
            // Shows the game that was last highlighted rather than starting over from the first
            // one.
            Singleton<IntroductionMenu>.Instance.ShowCurrentGame();
            UpdateGUI();
            exitBtnLabel.text = "EXIT\nGAME";
        }
    }

    /// <summary>
    /// Returns to the selection screen on the current game and then calls PressStartPauseGame,
    /// which takes its selection branch and starts the game matching selectGameStatus at that
    /// point.
    /// </summary>
    public void RePlay()
    {
        finishMenu.SetActive(false);
        blankBtn.SetActive(false);
        menuStatus = MenuStatus.SelectingGame;
        Singleton<IntroductionMenu>.Instance.ShowCurrentGame();
        UpdateGUI();
        PressStartPauseGame();
    }

    public void ShowLeaderBoard()
    {
        Singleton<ServicesManager>.Instance.ShowLeaderBoard();
    }

    /// <summary>
    /// Closes the menu first, then sets playCounts above Awake's cap of 15 so the launch count
    /// stops growing, and opens the store page.
    /// </summary>
    public void LeaveFeedBack()
    {
        BackSelectGameMenu();
        SaveManager.playCounts = 16;
        Application.OpenURL("https://store.example/apps/details?id=com.example.brickgame");
    }

    /// <summary>
    /// Closes the notification or menu before opening the store page.
    /// </summary>
    public void GoToUpdate()
    {
        BackSelectGameMenu();
        Application.OpenURL("https://store.example/apps/details?id=com.example.brickgame");
    }

    /// <summary>
    /// Each call spawns a new object; several can exist at once until each one's own timer destroys
    /// it.
    /// </summary>
    public void ShowGridWin()
    {
        GameObject currentGridWin = Instantiate(gridWinPrefab, new Vector2(0, 0), Quaternion.identity);
        Destroy(currentGridWin, timeShowingGridWin);
    }

    /// <summary>
    /// Writes a caller-chosen label and value into the status line, replacing whatever was there.
    /// </summary>
    public void UpdateStatusGame(string newStatusLabel, string newStatusValue)
    {
        statusGameLabel.text = newStatusLabel;
        statusGameValue.text = newStatusValue;
    }

    /// <summary>
    /// Shows or hides the whole health pip group; UpdatePlayerHealth changes the pips themselves.
    /// </summary>
    public void ChangeStatePlayerHealth(bool state)
    {
        playerHealth.SetActive(state);
    }

    /// <summary>
    /// Hides all four pips, then shows the last newHealth of them; for example 2 shows children 2
    /// and 3, and 0 or less leaves all hidden.
    /// </summary>
    public void UpdatePlayerHealth(int newHealth)
    {
        for (int i = 0; i < 4; i++)
        {
            playerHealth.transform.GetChild(i).gameObject.SetActive(false);
        }
        if (newHealth >= 1)
        {
            for (int i = 4 - newHealth; i < 4; i++)
            {
                playerHealth.transform.GetChild(i).gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Blinks the speed label and value for about two seconds while the label reads "Speed up".
    /// </summary>
    public void UpgradeSpeedNotification()
    {
        StartCoroutine(UpgradeSpeedNotificationProcess());
    }

    IEnumerator UpgradeSpeedNotificationProcess()
    {
        // Starts hidden and flips every 0.1 s over 20 steps; step 19 shows them, so both end
        // visible when the label text is restored.
        bool state = false;
        speedLabel.text = "Speed up";
        for (int i = 0; i < 20; i++)
        {
            speedLabel.gameObject.SetActive(state);
            speed.gameObject.SetActive(state);
            yield return new WaitForSeconds(0.1f);
            state = !state;
        }
        speedLabel.text = "Speed";
    }

    /// <summary>
    /// Same blinking as the speed notice, applied to the level label and value.
    /// </summary>
    public void UpgradeLevelNotification()
    {
        StartCoroutine(UpgradeLevelNotificationProcess());
    }

    /// <summary>
    /// 20 steps of 0.1 s scaled time; a pause during the blink holds the "Level up" text until play
    /// resumes.
    /// </summary>
    IEnumerator UpgradeLevelNotificationProcess()
    {
        bool state = false;
        levelLabel.text = "Level up";
        for (int i = 0; i < 20; i++)
        {
            levelLabel.gameObject.SetActive(state);
            level.gameObject.SetActive(state);
            yield return new WaitForSeconds(0.1f);
            state = !state;
        }
        levelLabel.text = "Level";
    }

    /// <summary>
    /// Opens a fixed external page through Application.OpenURL.
    /// </summary>
    public void MoreGames()
    {
        Application.OpenURL("https://store.example/apps/dev?id=example-developer");
    }

    /// <summary>
    /// Opens a fixed store page through Application.OpenURL.
    /// </summary>
    public void BuyProVersion()
    {
        Application.OpenURL("https://store.example/apps/details?id=com.example.brickgamepro");
    }

    /// <summary>
    /// Opens a fixed external page through Application.OpenURL.
    /// </summary>
    public void Facebook()
    {
        Application.OpenURL("https://social.example/brick-game-classic/");
    }
}
