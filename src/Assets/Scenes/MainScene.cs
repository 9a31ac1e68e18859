/*
 * Builds the whole game in code: a GUIManager whose transform serves as the canvas, a GameManager,
 * the version, services, advertising, audio and introduction objects, and one prefab per minigame
 * manager whose pieces are made of one-cell blocks. Make, Prefab and Block create objects, and
 * Blocks, Lone, Menu, MakeText and MakeButton compose them; Set writes non-public fields by
 * reflection. Build binds each button's click, press and release to methods of managers it has
 * already created. It adds each manager component to its prefab before calling the BuildX methods,
 * which fetch those components back with GetComponent.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// The scene and its prefabs, built in code: what MainScene.unity and the prefabs would hold, wired as
// the scripts' fields show. Sprites are blank placeholders; a block is one lit cell.
public static class MainScene
{
    /// <summary>
    /// Creates a named object under parent, or at the root when parent is null or destroyed, since
    /// the test goes through Object's bool conversion.
    /// </summary>
    static GameObject Make(string name, Transform parent, float x = 0, float y = 0)
    {
        GameObject gameObject = new GameObject(name);
        if (parent)
        {
            // The local position is written only after parenting, so x and y always end up
            // relative to the parent, whatever world position the parenting step kept.
            gameObject.transform.parent = parent;
        }
        gameObject.transform.localPosition = new Vector3(x, y, 0);
        return gameObject;
    }

    /// <summary>
    /// Every prefab in this file is a fresh GameObject passed through PlayerLoop.Prefab, and it is
    /// used in the form that call returns.
    /// </summary>
    static GameObject Prefab(string name)
    {
        return PlayerLoop.Prefab(new GameObject(name));
    }

    /// <summary>
    /// One cell: a child holding a SpriteRenderer at (x, y) in the parent's space; callers that
    /// need it hidden deactivate the returned object.
    /// </summary>
    static GameObject Block(Transform parent, float x, float y)
    {
        GameObject block = Make("block", parent, x, y);
        block.AddComponent<SpriteRenderer>();
        return block;
    }

    // A prefab made of blocks at the given cells, as pairs of x and y.
    static GameObject Blocks(string name, params float[] cells)
    {
        // For example, Blocks("Separator", 0, 0, 0, 1, 0, 2) makes three children at (0,0), (0,1)
        // and (0,2), in that child order.
        GameObject prefab = Prefab(name);
        // cells must have an even length; an odd count makes cells[i + 1] read past the end and
        // throw IndexOutOfRangeException.
        for (int i = 0; i < cells.Length; i += 2)
        {
            Block(prefab.transform, cells[i], cells[i + 1]);
        }
        return prefab;
    }

    static Text MakeText(string name, Transform parent, string text)
    {
        // The Text sits on its own child object at the parent's origin and returns with its text
        // already set.
        Text label = Make(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// One object carries the Image, the Button and a Text showing the name; onClick, onDown and
    /// onUp may each be null, and key ties the button to that keyboard key.
    /// </summary>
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

    // A closed menu with its text and two buttons, pressed by 1 and 2.
    static GameObject Menu(string name, Transform canvas, string text, string one, Action onOne, string two, Action onTwo)
    {
        // The text and both buttons are children of the menu object, so deactivating it hides them
        // all.
        GameObject menu = Make(name, canvas);
        MakeText("Text", menu.transform, text);
        MakeButton(one, menu.transform, KeyCode.Alpha1, onOne);
        MakeButton(two, menu.transform, KeyCode.Alpha2, onTwo);
        // Deactivated only after its children exist, so every menu starts closed.
        menu.SetActive(false);
        return menu;
    }

    // Sets a [SerializeField] private field, as the scene file does.
    static void Set(object target, string field, object value)
    {
        // Searches the target's runtime type, so a private field declared only in a base class is
        // not found; a misspelt name makes GetField return null, and SetValue then throws
        // NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }

    public static void Build()
    {
        // canvas is the GUIManager's own transform, so every UI object below hangs under the
        // GUIManager.
        GUIManager gui = Make("GUIManager", null).AddComponent<GUIManager>();
        GameManager game = Make("GameManager", null).AddComponent<GameManager>();
        Transform canvas = gui.transform;

        // Each public Sprite field of GUIManager gets a blank Sprite named after the field, so
        // none is left null.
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
        gui.pauseImage.sprite = new Sprite { name = "on" };
        gui.pauseNotification = MakeText("Pause", canvas, "PAUSE");
        gui.pauseNotification.color = new Color(0.0f, 0.0f, 0.0f, 70.0f / 255f);
        // TextOnOff starts disabled, so the label does not blink; once something enables it, it
        // toggles the Text every half second of unscaled time, and disabling it again leaves the
        // text shown.
        gui.pauseNotification.gameObject.AddComponent<TextOnOff>().enabled = false;
        gui.audioImage = Make("SoundSign", canvas).AddComponent<Image>();
        gui.audioImage.sprite = new Sprite { name = "on" };
        gui.boyAnimator = Make("Boy", canvas).AddComponent<Animator>();
        gui.playerHealth = Make("Health", canvas);
        // Four cells at x 12 to 15 on row 16, hidden until they are shown.
        for (int i = 0; i < 4; i++)
        {
            Block(gui.playerHealth.transform, 12 + i, 16);
        }
        gui.playerHealth.SetActive(false);
        gui.gridWinPrefab = Prefab("GridWin");
        // Forty blocks: two full columns, x 0 and x 9, over rows 0 to 19.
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
        // Each control's click goes to a GUIManager method, and its press and release go to a
        // matching Start and End pair on GameManager; the array order Right, Left, Up, Down,
        // Rotate becomes indexes 0 to 4 in both lists.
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
        // Cleared after MakeButton wrote "Blank" into it, so the blank shows no text.
        gui.blankBtn.GetComponent<Text>().text = "";
        gui.blankBtn.SetActive(false);

        // In each menu, key 1 runs the first action and key 2 the second; Cancel, Menu and Later
        // all return through BackSelectGameMenu.
        gui.exitMenu = Menu("ExitMenu", canvas, "Exit Brick Game?", "Exit", gui.ExitGame, "Cancel", gui.BackSelectGameMenu);
        gui.finishMenu = Menu("FinishMenu", canvas, "GAME OVER", "Replay", gui.RePlay, "Menu", gui.BackSelectGameMenu);
        // Added after Menu returned, so these score texts sit under the inactive finish menu and
        // show only when it does.
        gui.currentScoreFinishMenu = MakeText("Your score", gui.finishMenu.transform, "0");
        gui.highScoreFinishMenu = MakeText("High score", gui.finishMenu.transform, "0");
        gui.feedbackMenu = Menu("FeedbackMenu", canvas, "Do you like Brick Game?", "Rate it", gui.LeaveFeedBack, "Later", gui.BackSelectGameMenu);
        gui.notificationMenu = Menu("NotificationMenu", canvas, "A new version is out", "Update", gui.GoToUpdate, "Skip", gui.SkipNotification);

        // Created before the setting menu because some of its buttons are bound to these two
        // components' methods.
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
        // skins and skinNames are matched by index, so both arrays must keep the same length and
        // order.
        for (int i = 0; i < skins.Length; i++)
        {
            // Keys follow from (i + 1) % 10: i = 0 gives Alpha1, i = 8 gives Alpha9 and i = 9
            // wraps to Alpha0, which relies on Alpha0 to Alpha9 being consecutive values.
            MakeButton(skinNames[i], menu, KeyCode.Alpha0 + (i + 1) % 10, skins[i]);
        }
        MakeButton("Leaderboard", menu, KeyCode.L, gui.ShowLeaderBoard);
        services.SignInBtn = MakeButton("Sign in", menu, KeyCode.I, services.SignInGooglePlayServices).gameObject;
        services.SignOutBtn = MakeButton("Sign out", menu, KeyCode.U, services.SignOutGooglePlayServices).gameObject;
        // Sign in and sign out start as a pair with only sign in visible.
        services.SignOutBtn.SetActive(false);
        Button share = MakeButton("Share", menu, KeyCode.H, null);
        // The button is made with no action because its action belongs to the NativeShare
        // component, which can only be added once the button's object exists.
        share.onClick = share.gameObject.AddComponent<NativeShare>().ShareLink;
        MakeButton("More games", menu, KeyCode.G, gui.MoreGames);
        version.proVersionBtn = MakeButton("Pro version", menu, KeyCode.V, gui.BuyProVersion).gameObject;
        version.giftBtn = MakeButton("Gift", menu, KeyCode.F, version.CheckGiftBox).gameObject;
        // The Animator sits on the gift button itself, and the button starts hidden.
        version.giftAnimator = version.giftBtn.AddComponent<Animator>();
        version.giftBtn.SetActive(false);
        MakeButton("Facebook", menu, KeyCode.K, gui.Facebook);
        MakeButton("Close", menu, KeyCode.C, gui.BackSelectGameMenu);
        // Deactivated only after all its buttons are made, so the setting menu starts closed.
        gui.settingMenu.SetActive(false);
        Set(version, "versionCodeOnDevice", 1);
        // The BRICKGAME_VERSION_URL environment variable overrides the built-in local default.
        Set(version, "url", Environment.GetEnvironmentVariable("BRICKGAME_VERSION_URL") ?? "http://localhost:8080/version.json");

        AdvertisingManager advertising = Make("AdvertisingManager", null).AddComponent<AdvertisingManager>();
        Set(advertising, "bannerId", "banner");
        Set(advertising, "interstitialId", "interstitial");

        AudioManager audio = Make("AudioManager", null).AddComponent<AudioManager>();
        // Each public AudioSource field gets its own child object named after the field, and each
        // public AudioClip field gets a blank clip with that name.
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
        // Assumes musicPlayer is one of the AudioSource fields the loop filled; otherwise it would
        // still be null here.
        audio.musicPlayer.clip = new AudioClip { name = "music" };

        IntroductionMenu introduction = Make("IntroductionMenu", null).AddComponent<IntroductionMenu>();
        introduction.number = MakeText("Number", introduction.transform, "1 2").gameObject;
        introduction.gridMino = Make("GridMino", introduction.transform).transform;
        // Two hundred hidden cells are added top row first, so child (19 - y) * 10 + x is cell (x,
        // y); for example, cell (3, 18) is child 13.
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
        // One preview prefab per name, so listGame[i] is the preview for games[i].
        foreach (string name in games)
        {
            GameObject preview = Prefab("Preview");
            MakeText("Game", preview.transform, name);
            introduction.listGame.Add(preview);
        }

        // Each manager prefab gets its component here, because the BuildX methods below read it
        // back with GetComponent and would get null without it.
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
        BuildTank(game);
        BuildRacing(game);
        BuildSnakeAndFrog(game);
        BuildShooting(game);
        BuildBallGames(game);
    }

    // A tank: barrel, body and wheels round its centre, facing up.
    static readonly float[] tank = { 0, 1, -1, 0, 0, 0, 1, 0, -1, -1, 1, -1 };
    // An explosion, four by four round where it is shown.
    static readonly float[] blast = { -1, -2, 2, -2, 0, -1, 1, -1, 0, 0, 1, 0, -1, 1, 2, 1 };
    // A car: nose, body, tail and wheels round its centre.
    static readonly float[] car = { 0, 1, -1, 0, 0, 0, 1, 0, 0, -1, -1, -2, 1, -2 };
    // The racket and the paddle: four blocks, their edges the first and the last.
    static readonly float[] bat = { -1, 0, 0, 0, 1, 0, 2, 0 };

    // A prefab that is one block itself, with the given script.
    static GameObject Lone<T>(string name) where T : Component
    {
        // The prefab root itself is the block and has no children; its place comes from wherever
        // it is instantiated.
        GameObject prefab = Prefab(name);
        prefab.AddComponent<SpriteRenderer>();
        // Skips a second SpriteRenderer, so Lone<SpriteRenderer> is a plain block.
        if (typeof(T) != typeof(SpriteRenderer))
        {
            prefab.AddComponent<T>();
        }
        return prefab;
    }

    static void BuildTank(GameManager game)
    {
        TankManager manager = game.tankManagerPrefab.GetComponent<TankManager>();
        // One bullet prefab per side is shared: the player bullet by both player tanks, the enemy
        // bullet by the enemy tank and the boss.
        GameObject playerBullet = Lone<BulletTankPlayerController>("BulletPlayer");
        GameObject enemyBullet = Lone<BulletTankEnemyController>("BulletEnemy");
        manager.tankPlayerPrefab = Blocks("TankPlayer", tank);
        manager.tankPlayerPrefab.AddComponent<TankPlayerController>().bulletTankPlayerPrefab = playerBullet;
        manager.tankEnemyPrefab = Blocks("TankEnemy", tank);
        manager.tankEnemyPrefab.AddComponent<TankEnemyController>().bulletTankEnemyPrefab = enemyBullet;
        // The boss faces down; its barrel's tip, three cells below its centre, is where it can be hit.
        manager.tankEnemyBossPrefab = Blocks("TankBoss", -1, 1, 0, 1, 1, 1, -1, 0, 0, 0, 1, 0, -1, -1, 0, -1, 1, -1, 0, -2, 0, -3);
        manager.tankEnemyBossPrefab.AddComponent<TankEnemyBossController>().bulletTankEnemyPrefab = enemyBullet;
        manager.tankPlayerHorizontalPrefab = Blocks("TankPlayerHorizontal", tank);
        manager.tankPlayerHorizontalPrefab.AddComponent<TankPlayerHorizontalController>().bulletTankPlayerPrefab = playerBullet;
        manager.destroyTankEffectPrefab = Blocks("Explosion", blast);
        // Nine cells in an X five cells wide, from (-2, -2) to (2, 2).
        manager.destroyTankBossEffectPrefab = Blocks("BossExplosion", -2, -2, 2, -2, -1, -1, 1, -1, 0, 0, -1, 1, 1, 1, -2, 2, 2, 2);
    }

    static void BuildRacing(GameManager game)
    {
        RacingManager racing = game.racingManagerPrefab.GetComponent<RacingManager>();
        // The player and the enemy racer share the car shape; only the player's prefab gets a
        // controller here.
        racing.racerPlayerPrefab = Blocks("Racer", car);
        racing.racerPlayerPrefab.AddComponent<RacerController>();
        racing.racerEnemyPrefab = Blocks("RacerEnemy", car);
        racing.separatorPrefab = Blocks("Separator", 0, 0, 0, 1, 0, 2);
        racing.destroyRacerEffectPrefab = Blocks("Crash", blast);

        RacingTwoManager racingTwo = game.racingTwoManagerPrefab.GetComponent<RacingTwoManager>();
        // A second car prefab is built rather than reusing the first one, because this one carries
        // RacerTwoController; the crash effect, by contrast, is shared.
        racingTwo.racerPlayerPrefab = Blocks("Racer", car);
        racingTwo.racerPlayerPrefab.AddComponent<RacerTwoController>();
        GameObject side = Prefab("Separator");
        for (int y = 0; y < 20; y++)
        {
            Block(side.transform, 0, y);
        }
        racingTwo.seperatorPrefab = side;
        racingTwo.destroyRacerEffectPrefab = racing.destroyRacerEffectPrefab;
        // With leftPos 1 and rightPos 8, no column from 1 to 8 is walled, so this obstacle gets no
        // blocks and an empty lastDots, leaving only its 20-row height and its fields.
        racingTwo.firstObstaclePrefab = Obstacle(-1, ObstacleType.Right, 20, 1, 8);
        // A wall of one column on the left or on the right of the road, in every level once.
        racingTwo.listBaseObstaclePrefab = new System.Collections.Generic.List<GameObject> { Obstacle(0, ObstacleType.Left, 4, 2, 8), Obstacle(1, ObstacleType.Right, 4, 1, 7) };
    }

    // A Racing Two obstacle: a road from leftPos to rightPos, walled on the other cells between the sides.
    static GameObject Obstacle(int id, ObstacleType type, int height, int leftPos, int rightPos)
    {
        Obstacle obstacle = Prefab("Obstacle").AddComponent<Obstacle>();
        obstacle.id = id;
        obstacle.type = type;
        obstacle.height = height;
        obstacle.leftPos = leftPos;
        obstacle.rightPos = rightPos;
        obstacle.lastDots = new System.Collections.Generic.List<Transform>();
        // Ten entries, one per level, each set to a count of 1.
        obstacle.countInLevel = new CountInLevel[10];
        for (int level = 0; level < 10; level++)
        {
            // This assigns in place because an array element of a struct is a variable; with a
            // List<CountInLevel> the line would not compile.
            obstacle.countInLevel[level].count = 1;
        }
        // Only columns 1 to 8 can be walled, so columns 0 and 9 stay free; for example, leftPos 3,
        // rightPos 6 and height 2 wall x 1, 2, 7 and 8, giving eight blocks and four entries in
        // lastDots.
        for (int x = 1; x < 9; x++)
        {
            if (x < leftPos || x > rightPos)
            {
                for (int y = 0; y < height; y++)
                {
                    GameObject block = Block(obstacle.transform, x, y);
                    // lastDots gets the bottom cell, y 0, of each walled column.
                    if (y == 0)
                    {
                        obstacle.lastDots.Add(block.transform);
                    }
                }
            }
        }
        return obstacle.gameObject;
    }

    static void BuildSnakeAndFrog(GameManager game)
    {
        SnakeManager snake = game.snakeManagerPrefab.GetComponent<SnakeManager>();
        // Head, body part and food are each a single cell at the origin.
        snake.snakePlayerPrefab = Blocks("SnakeHead", 0, 0);
        snake.snakePlayerPrefab.AddComponent<SnakePlayerController>();
        snake.partPrefab = Blocks("SnakePart", 0, 0);
        snake.foodPrefab = Blocks("Food", 0, 0);
        snake.destroySnakeEffectPrefab = Blocks("Crash", blast);
        // Levels 2 to 10: a wall across row 15, one cell longer each level.
        snake.listObstaclesPrefab = new System.Collections.Generic.List<GameObject>();
        // Nine prefabs, so level n uses index n - 2; Mathf.Min caps the wall at nine cells, x 1 to
        // 9, which makes levels 9 and 10 alike.
        for (int level = 2; level <= 10; level++)
        {
            GameObject obstacle = Prefab("SnakeObstacle");
            for (int x = 1; x <= Mathf.Min(level, 9); x++)
            {
                Block(obstacle.transform, x, 15);
            }
            snake.listObstaclesPrefab.Add(obstacle);
        }

        FrogManager frog = game.frogManagerPrefab.GetComponent<FrogManager>();
        // Lone<Animator> gives a one-cell root holding both a SpriteRenderer and an Animator, and
        // FrogPlayer is added to it.
        frog.frogPlayerPrefab = Lone<Animator>("Frog");
        frog.frogPlayerPrefab.AddComponent<FrogPlayer>();
        frog.destroyFrogEffectPrefab = Blocks("Crash", blast);
        // The far bank's edge, one row above the bank of levels 1-2, 3-4, 5-6, 7-8 and 9-10.
        frog.listRiverSidePrefab = new System.Collections.Generic.List<GameObject>();
        // Five full ten-cell rows, at y 11, 13, 15, 17 and 19 for i 0 to 4.
        for (int i = 0; i < 5; i++)
        {
            GameObject riverSide = Prefab("RiverSide");
            for (int x = 0; x < 10; x++)
            {
                Block(riverSide.transform, x, 11 + 2 * i);
            }
            frog.listRiverSidePrefab.Add(riverSide);
        }
        // Rows of crocodiles, each two or three cells long, as many variants as a level takes.
        frog.listOneCrocodilePrefab = new System.Collections.Generic.List<GameObject>();
        frog.listTwoCrocodilePrefab = new System.Collections.Generic.List<GameObject>();
        frog.listThreeCrocodilePrefab = new System.Collections.Generic.List<GameObject>();
        // One-crocodile rows are single three-cell runs: x 0 to 2, 3 to 5 and 6 to 8.
        for (int v = 0; v < 3; v++)
        {
            frog.listOneCrocodilePrefab.Add(Crocodiles(3 * v, 3 * v + 1, 3 * v + 2));
        }
        // Two runs per row; for example, v = 0 gives x 0 to 2 plus 5 and 6, and v = 4 gives 4 to 6
        // plus 9 and, wrapped by % 10, x 0.
        for (int v = 0; v < 5; v++)
        {
            frog.listTwoCrocodilePrefab.Add(Crocodiles(v, v + 1, v + 2, v + 5, (v + 6) % 10));
        }
        // Three two-cell runs per row: x 0, 1, 3, 4, 7, 8 for v = 0, each shifted one to the right
        // for v = 1.
        for (int v = 0; v < 2; v++)
        {
            frog.listThreeCrocodilePrefab.Add(Crocodiles(v, v + 1, v + 3, v + 4, v + 7, v + 8));
        }
    }

    /// <summary>
    /// Lays the given x values out on row 0 of one row object, then adds a Crocodile component to
    /// the whole row.
    /// </summary>
    static GameObject Crocodiles(params int[] cells)
    {
        GameObject row = Prefab("Crocodiles");
        foreach (int x in cells)
        {
            Block(row.transform, x, 0);
        }
        row.AddComponent<Crocodile>();
        return row;
    }

    static void BuildShooting(GameManager game)
    {
        SupplementShootingManager supplement = game.supplementManagerPrefab.GetComponent<SupplementShootingManager>();
        // A two-cell vertical gun whose bullet is a lone block; the Mino block and the crash
        // effect are shared with Shooting Players below.
        supplement.suppletShootingPlayerPrefab = Blocks("Gun", 0, 0, 0, 1);
        supplement.suppletShootingPlayerPrefab.AddComponent<SupplementShootingPlayer>().bulletPrefab = Lone<BulletSupplementShooting>("Bullet");
        supplement.minoPrefab = Lone<SpriteRenderer>("Mino");
        supplement.destroyPlayerEffectPrefab = Blocks("Crash", blast);

        ShootingPlayersManager shooting = game.shootingPlayerManagerPrefab.GetComponent<ShootingPlayersManager>();
        // Four cells: three across and one above the middle.
        shooting.shootingPlayerPrefab = Blocks("Shooter", -1, 0, 0, 0, 1, 0, 0, 1);
        shooting.shootingPlayerPrefab.AddComponent<ShootingPlayer>().bulletPrefab = Lone<BulletShootingPlayer>("Bullet");
        shooting.minoPrefab = supplement.minoPrefab;
        shooting.bulletEnemyPrefab = Lone<SpriteRenderer>("BulletEnemy");
        shooting.destroyPlayerEffectPrefab = supplement.destroyPlayerEffectPrefab;
    }

    static void BuildBallGames(GameManager game)
    {
        BrickBreakerManager brickBreaker = game.brickBreakerManagerPrefab.GetComponent<BrickBreakerManager>();
        RacketPlayer racket = Blocks("Racket", bat).AddComponent<RacketPlayer>();
        // Children follow the order of bat, so child 0 is the cell at x -1 and child 3 the cell at
        // x 2; reordering bat would move the edges.
        racket.leftEdge = racket.transform.GetChild(0);
        racket.rightEdge = racket.transform.GetChild(3);
        brickBreaker.racketPlayerPrefab = racket.gameObject;
        brickBreaker.ballPrefab = Lone<BallController>("Ball");
        brickBreaker.destroyBallEffectPrefab = Blocks("Miss", blast);
        // Level n: full rows of bricks from the top, one more row every third level.
        brickBreaker.listObstaclesPrefab = new System.Collections.Generic.List<GameObject>();
        for (int level = 1; level <= 10; level++)
        {
            GameObject bricks = Prefab("Bricks");
            // (level + 2) / 3 uses integer division: levels 1 to 3 get one row at y 19, levels 4
            // to 6 two, levels 7 to 9 three, and level 10 gets four, rows 19 to 16, which makes 40
            // bricks.
            for (int y = 19; y > 19 - (level + 2) / 3; y--)
            {
                for (int x = 0; x < 10; x++)
                {
                    Block(bricks.transform, x, y);
                }
            }
            brickBreaker.listObstaclesPrefab.Add(bricks);
        }

        PingPongManager pingPong = game.pingPongManagerPrefab.GetComponent<PingPongManager>();
        PaddlePlayer paddle = Blocks("Paddle", bat).AddComponent<PaddlePlayer>();
        paddle.leftEdge = paddle.transform.GetChild(0);
        paddle.rightEdge = paddle.transform.GetChild(3);
        pingPong.paddlePlayerPrefab = paddle.gameObject;
        pingPong.pongPrefab = Lone<PongController>("Pong");
        pingPong.destroyPongEffectPrefab = brickBreaker.destroyBallEffectPrefab;
        // Level n: n bricks across row 12, and the enemy paddle sliding along row 17.
        pingPong.listObstaclesPrefab = new System.Collections.Generic.List<GameObject>();
        for (int level = 1; level <= 10; level++)
        {
            GameObject layout = Prefab("Layout");
            // Each layout holds two children: the bricks and the enemy paddle.
            GameObject bricks = Make("Bricks", layout.transform);
            for (int x = 0; x < level; x++)
            {
                Block(bricks.transform, x, 12);
            }
            // The enemy paddle's origin is at (0, 17), and its three cells sit at x 0 to 2
            // relative to it.
            GameObject enemy = Make("PaddleEnemy", layout.transform, 0, 17);
            for (int x = 0; x < 3; x++)
            {
                Block(enemy.transform, x, 0);
            }
            PaddleEnemy paddleEnemy = enemy.AddComponent<PaddleEnemy>();
            // Both bounds are written by reflection, as with the scene's serialized fields.
            Set(paddleEnemy, "minPosX", 0);
            Set(paddleEnemy, "maxPosX", 7);
            pingPong.listObstaclesPrefab.Add(layout);
        }

        MatchThreeManager matchThree = game.matchThreeManagerPrefab.GetComponent<MatchThreeManager>();
        // Four shapes: a three-cell row with one cell centred below, the same with the cell
        // centred above, and two five-cell U shapes, one open upward and one open downward.
        matchThree.listMinosPrefab = new System.Collections.Generic.List<GameObject>
        {
            Blocks("Mino", 0, 1, 1, 1, 2, 1, 1, 0),
            Blocks("Mino", 1, 1, 0, 0, 1, 0, 2, 0),
            Blocks("Mino", 0, 1, 2, 1, 0, 0, 1, 0, 2, 0),
            Blocks("Mino", 0, 1, 1, 1, 2, 1, 0, 0, 2, 0),
        };
        matchThree.destroyMinoEffectPrefab = Blocks("Effect", blast);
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
        // Each shape is built twice, because the two games need different mino components on
        // separate prefabs.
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
        // Both games share one single-cell Mino prefab.
        tetrisFive.minoPrefab = tetris.minoPrefab;
    }
}
