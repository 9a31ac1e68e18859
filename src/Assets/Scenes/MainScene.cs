using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// The scene and its prefabs, built in code: what MainScene.unity and the prefabs would hold, wired as
// the scripts' fields show. Sprites are blank placeholders; a block is one lit cell.
public static class MainScene
{
    static GameObject Make(string name, Transform parent, float x = 0, float y = 0)
    {
        GameObject gameObject = new GameObject(name);
        if (parent)
        {
            gameObject.transform.parent = parent;
        }
        gameObject.transform.localPosition = new Vector3(x, y, 0);
        return gameObject;
    }

    static GameObject Prefab(string name)
    {
        return PlayerLoop.Prefab(new GameObject(name));
    }

    static GameObject Block(Transform parent, float x, float y)
    {
        GameObject block = Make("block", parent, x, y);
        block.AddComponent<SpriteRenderer>();
        return block;
    }

    // A prefab made of blocks at the given cells, as pairs of x and y.
    static GameObject Blocks(string name, params float[] cells)
    {
        GameObject prefab = Prefab(name);
        for (int i = 0; i < cells.Length; i += 2)
        {
            Block(prefab.transform, cells[i], cells[i + 1]);
        }
        return prefab;
    }

    static Text MakeText(string name, Transform parent, string text)
    {
        Text label = Make(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static Button MakeButton(string name, Transform parent, KeyCode key, Action onClick, Action onDown = null, Action onUp = null)
    {
        GameObject gameObject = Make(name, parent);
        gameObject.AddComponent<Image>();
        Button button = gameObject.AddComponent<Button>();
        gameObject.AddComponent<Text>().text = name;
        button.key = key;
        button.onClick = onClick;
        button.onDown = onDown;
        button.onUp = onUp;
        return button;
    }

    // Sets a [SerializeField] private field, as the scene file does.
    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }

    public static void Build()
    {
        GUIManager gui = Make("GUIManager", null).AddComponent<GUIManager>();
        GameManager game = Make("GameManager", null).AddComponent<GameManager>();
        Transform canvas = gui.transform;

        foreach (FieldInfo field in typeof(GUIManager).GetFields())
        {
            if (field.FieldType == typeof(Sprite))
            {
                field.SetValue(gui, new Sprite { name = field.Name });
            }
        }
        gui.titleGame = MakeText("Title", canvas, "BRICK GAME");
        gui.casingImage = Make("Casing", canvas).AddComponent<Image>();
        gui.navigationImage = Make("Navigation", canvas).AddComponent<Image>();
        gui.currentScore = MakeText("Score", canvas, "0");
        gui.highScore = MakeText("Hi-Score", canvas, "0");
        gui.levelLabel = MakeText("LevelLabel", canvas, "Level");
        gui.level = MakeText("Level", canvas, "1");
        gui.speedLabel = MakeText("SpeedLabel", canvas, "Speed");
        gui.speed = MakeText("Speed", canvas, "1");
        gui.statusGameLabel = MakeText("Status", canvas, "");
        gui.statusGameValue = MakeText("Goal", canvas, "");
        gui.pauseImage = Make("PauseSign", canvas).AddComponent<Image>();
        gui.pauseImage.color = new Color(1.0f, 1.0f, 1.0f, 70.0f / 255f);
        gui.pauseNotification = MakeText("Pause", canvas, "PAUSE");
        gui.pauseNotification.color = new Color(0.0f, 0.0f, 0.0f, 70.0f / 255f);
        gui.pauseNotification.gameObject.AddComponent<TextOnOff>().enabled = false;
        gui.audioImage = Make("SoundSign", canvas).AddComponent<Image>();
        gui.boyAnimator = Make("Boy", canvas).AddComponent<Animator>();
        gui.playerHealth = Make("Health", canvas);
        for (int i = 0; i < 4; i++)
        {
            Block(gui.playerHealth.transform, 12 + i, 16);
        }
        gui.playerHealth.SetActive(false);
        gui.gridWinPrefab = Prefab("GridWin");
        for (int i = 0; i < 20; i++)
        {
            Block(gui.gridWinPrefab.transform, 0, i);
            Block(gui.gridWinPrefab.transform, 9, i);
        }

        // The handheld's own buttons.
        gui.listNormalButtonControl = new System.Collections.Generic.List<Image>();
        gui.listPressedButtonControl = new System.Collections.Generic.List<Button>();
        gui.listNormalButtonSetting = new System.Collections.Generic.List<Image>();
        gui.listTextButton = new System.Collections.Generic.List<Text>();
        Button[] controls =
        {
            MakeButton("Right", canvas, KeyCode.RightArrow, gui.PressNextGameBtn, game.StartMoveRight, game.EndMoveRight),
            MakeButton("Left", canvas, KeyCode.LeftArrow, gui.PressPrevGameBtn, game.StartMoveLeft, game.EndMoveLeft),
            MakeButton("Up / Level", canvas, KeyCode.UpArrow, gui.PressLevelBtn, game.StartMoveUp, game.EndMoveUp),
            MakeButton("Down / Speed", canvas, KeyCode.DownArrow, gui.PressSpeedBtn, game.StartMoveDown, game.EndMoveDown),
            MakeButton("Rotate", canvas, KeyCode.Space, gui.PressEnter, game.StartEnter, game.EndEnter),
        };
        foreach (Button control in controls)
        {
            gui.listNormalButtonControl.Add(control.GetComponent<Image>());
            gui.listPressedButtonControl.Add(control);
        }
        Button[] settings =
        {
            MakeButton("Start/Pause", canvas, KeyCode.S, gui.PressStartPauseGame),
            MakeButton("Sound", canvas, KeyCode.M, gui.PressAudioBtn),
            MakeButton("Settings", canvas, KeyCode.O, gui.PressSettingBtn),
            MakeButton("EXIT\nGAME", canvas, KeyCode.X, gui.PressExitBtn),
        };
        foreach (Button setting in settings)
        {
            gui.listNormalButtonSetting.Add(setting.GetComponent<Image>());
            gui.listTextButton.Add(setting.GetComponent<Text>());
        }
        gui.exitBtnLabel = settings[3].GetComponent<Text>();

        // The menus, over a blank that covers the handheld's buttons while one is open.
        gui.blankBtn = MakeButton("Blank", canvas, KeyCode.None, null).gameObject;
        gui.blankBtn.GetComponent<Button>().blocksBehind = true;
        gui.blankBtn.GetComponent<Text>().text = "";
        gui.blankBtn.SetActive(false);

        gui.exitMenu = Make("ExitMenu", canvas);
        MakeText("Question", gui.exitMenu.transform, "Exit Brick Game?");
        MakeButton("Exit", gui.exitMenu.transform, KeyCode.Alpha1, gui.ExitGame);
        MakeButton("Cancel", gui.exitMenu.transform, KeyCode.Alpha2, gui.BackSelectGameMenu);
        gui.exitMenu.SetActive(false);

        gui.finishMenu = Make("FinishMenu", canvas);
        gui.currentScoreFinishMenu = MakeText("Your score", gui.finishMenu.transform, "0");
        gui.highScoreFinishMenu = MakeText("High score", gui.finishMenu.transform, "0");
        MakeButton("Replay", gui.finishMenu.transform, KeyCode.Alpha1, gui.RePlay);
        MakeButton("Menu", gui.finishMenu.transform, KeyCode.Alpha2, gui.BackSelectGameMenu);
        gui.finishMenu.SetActive(false);

        gui.feedbackMenu = Make("FeedbackMenu", canvas);
        MakeText("Question", gui.feedbackMenu.transform, "Do you like Brick Game?");
        MakeButton("Rate it", gui.feedbackMenu.transform, KeyCode.Alpha1, gui.LeaveFeedBack);
        MakeButton("Later", gui.feedbackMenu.transform, KeyCode.Alpha2, gui.BackSelectGameMenu);
        gui.feedbackMenu.SetActive(false);

        gui.notificationMenu = Make("NotificationMenu", canvas);
        MakeText("News", gui.notificationMenu.transform, "A new version is out");
        MakeButton("Update", gui.notificationMenu.transform, KeyCode.Alpha1, gui.GoToUpdate);
        MakeButton("Skip", gui.notificationMenu.transform, KeyCode.Alpha2, gui.SkipNotification);
        gui.notificationMenu.SetActive(false);

        VersionManager version = Make("VersionManager", null).AddComponent<VersionManager>();
        ServicesManager services = Make("ServicesManager", null).AddComponent<ServicesManager>();
        gui.settingMenu = Make("SettingMenu", canvas);
        Transform menu = gui.settingMenu.transform;
        Action[] skins =
        {
            gui.SelectYellowSkin, gui.SelectPinkSkin, gui.SelectBlackSkin, gui.SelectBlueSkin, gui.SelectGreenSkin,
            gui.SelectRedSkin, gui.SelectPurpleSkin, gui.SelectOrangeSkin, gui.SelectBlue2Skin, gui.SelectGreen2Skin,
        };
        string[] skinNames = { "Yellow", "Pink", "Black", "Blue", "Green", "Red", "Purple", "Orange", "Blue2", "Green2" };
        for (int i = 0; i < skins.Length; i++)
        {
            MakeButton(skinNames[i], menu, KeyCode.Alpha0 + (i + 1) % 10, skins[i]);
        }
        MakeButton("Leaderboard", menu, KeyCode.L, gui.ShowLeaderBoard);
        services.SignInBtn = MakeButton("Sign in", menu, KeyCode.I, services.SignInGooglePlayServices).gameObject;
        services.SignOutBtn = MakeButton("Sign out", menu, KeyCode.U, services.SignOutGooglePlayServices).gameObject;
        services.SignOutBtn.SetActive(false);
        Button share = MakeButton("Share", menu, KeyCode.H, null);
        share.onClick = share.gameObject.AddComponent<NativeShare>().ShareLink;
        MakeButton("More games", menu, KeyCode.G, gui.MoreGames);
        version.proVersionBtn = MakeButton("Pro version", menu, KeyCode.V, gui.BuyProVersion).gameObject;
        version.giftBtn = MakeButton("Gift", menu, KeyCode.F, version.CheckGiftBox).gameObject;
        version.giftAnimator = version.giftBtn.AddComponent<Animator>();
        version.giftBtn.SetActive(false);
        MakeButton("Facebook", menu, KeyCode.K, gui.Facebook);
        MakeButton("Close", menu, KeyCode.C, gui.BackSelectGameMenu);
        gui.settingMenu.SetActive(false);
        Set(version, "versionCodeOnDevice", 1);
        Set(version, "url", Environment.GetEnvironmentVariable("BRICKGAME_VERSION_URL") ?? "http://localhost:8080/version.json");

        AdvertisingManager advertising = Make("AdvertisingManager", null).AddComponent<AdvertisingManager>();
        Set(advertising, "bannerId", "banner");
        Set(advertising, "interstitialId", "interstitial");

        AudioManager audio = Make("AudioManager", null).AddComponent<AudioManager>();
        foreach (FieldInfo field in typeof(AudioManager).GetFields())
        {
            if (field.FieldType == typeof(AudioSource))
            {
                field.SetValue(audio, Make(field.Name, audio.transform).AddComponent<AudioSource>());
            }
            else if (field.FieldType == typeof(AudioClip))
            {
                field.SetValue(audio, new AudioClip { name = field.Name });
            }
        }
        audio.musicPlayer.clip = new AudioClip { name = "music" };

        IntroductionMenu introduction = Make("IntroductionMenu", null).AddComponent<IntroductionMenu>();
        introduction.number = MakeText("Number", introduction.transform, "1 2").gameObject;
        introduction.gridMino = Make("GridMino", introduction.transform).transform;
        for (int y = 19; y >= 0; y--)
        {
            for (int x = 0; x < 10; x++)
            {
                Block(introduction.gridMino, x, y).SetActive(false);
            }
        }
        string[] games =
        {
            "Tetris", "Tank", "Racing", "Snake", "Supplement Shooting", "Shooting Players", "Brick Breaker", "Frog",
            "Match Three", "Tetris Two", "Tetris Three", "Tetris Four", "Tetris Five", "Tetris Six", "Racing Two", "Ping Pong",
        };
        introduction.listGame = new System.Collections.Generic.List<GameObject>();
        foreach (string name in games)
        {
            GameObject preview = Prefab("Preview");
            MakeText("Game", preview.transform, name);
            introduction.listGame.Add(preview);
        }

        game.tetrisManagerPrefab = Prefab("TetrisManager");
        game.tetrisManagerPrefab.AddComponent<TetrisManager>();
        game.tankManagerPrefab = Prefab("TankManager");
        game.tankManagerPrefab.AddComponent<TankManager>();
        game.racingManagerPrefab = Prefab("RacingManager");
        game.racingManagerPrefab.AddComponent<RacingManager>();
        game.snakeManagerPrefab = Prefab("SnakeManager");
        game.snakeManagerPrefab.AddComponent<SnakeManager>();
        game.supplementManagerPrefab = Prefab("SupplementShootingManager");
        game.supplementManagerPrefab.AddComponent<SupplementShootingManager>();
        game.shootingPlayerManagerPrefab = Prefab("ShootingPlayersManager");
        game.shootingPlayerManagerPrefab.AddComponent<ShootingPlayersManager>();
        game.brickBreakerManagerPrefab = Prefab("BrickBreakerManager");
        game.brickBreakerManagerPrefab.AddComponent<BrickBreakerManager>();
        game.frogManagerPrefab = Prefab("FrogManager");
        game.frogManagerPrefab.AddComponent<FrogManager>();
        game.matchThreeManagerPrefab = Prefab("MatchThreeManager");
        game.matchThreeManagerPrefab.AddComponent<MatchThreeManager>();
        game.tetrisFiveManagerPrefab = Prefab("TetrisFiveManager");
        game.tetrisFiveManagerPrefab.AddComponent<TetrisFiveManager>();
        game.racingTwoManagerPrefab = Prefab("RacingTwoManager");
        game.racingTwoManagerPrefab.AddComponent<RacingTwoManager>();
        game.pingPongManagerPrefab = Prefab("PingPongManager");
        game.pingPongManagerPrefab.AddComponent<PingPongManager>();

        BuildTetris(game);
    }

    // The seven tetrominoes, four blocks round the pivot; the O does not turn, I, S and Z have two positions.
    static void BuildTetris(GameManager game)
    {
        float[][] shapes =
        {
            new float[] { -1, 0, 0, 0, 1, 0, 2, 0 },
            new float[] { 0, 0, 1, 0, 0, 1, 1, 1 },
            new float[] { -1, 0, 0, 0, 1, 0, 0, 1 },
            new float[] { -1, 0, 0, 0, 0, 1, 1, 1 },
            new float[] { -1, 1, 0, 1, 0, 0, 1, 0 },
            new float[] { -1, 0, 0, 0, 1, 0, 1, 1 },
            new float[] { -1, 1, -1, 0, 0, 0, 1, 0 },
        };
        TetrisManager tetris = game.tetrisManagerPrefab.GetComponent<TetrisManager>();
        TetrisFiveManager tetrisFive = game.tetrisFiveManagerPrefab.GetComponent<TetrisFiveManager>();
        tetris.listTetrisMinoPrefabs = new System.Collections.Generic.List<GameObject>();
        tetrisFive.listTetrisMinoPrefabs = new System.Collections.Generic.List<GameObject>();
        for (int i = 0; i < shapes.Length; i++)
        {
            bool limit = i == 0 || i == 3 || i == 4;
            TetrisMino mino = Blocks("TetrisMino", shapes[i]).AddComponent<TetrisMino>();
            mino.allowRotation = i != 1;
            mino.limitRotation = limit;
            tetris.listTetrisMinoPrefabs.Add(mino.gameObject);
            TetrisFiveMino minoFive = Blocks("TetrisFiveMino", shapes[i]).AddComponent<TetrisFiveMino>();
            minoFive.allowRotation = i != 1;
            minoFive.limitRotation = limit;
            tetrisFive.listTetrisMinoPrefabs.Add(minoFive.gameObject);
        }
        tetris.minoPrefab = Blocks("Mino", 0, 0);
        tetrisFive.minoPrefab = tetris.minoPrefab;
    }
}
