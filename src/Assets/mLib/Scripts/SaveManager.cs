/*
 * Holds game-wide settings and per-game high scores as static fields and derives per-game timers
 * from speed. A subset is saved to playerInfo.dat under Application.persistentDataPath with
 * BinaryFormatter. SaveFile copies the statics into a PlayerData snapshot and writes it. LoadFile
 * first writes a file from the current statics if none exists, then reads it back through
 * PlayerDataBinder. Level, speed and the timers are not saved, so they start from their initial
 * values on each launch.
 */
using UnityEngine;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

/// <summary>
/// Field names form the saved layout, so renaming or removing one changes what older files can fill
/// in.
/// </summary>
[System.Serializable]
class PlayerData 
{
	public int highScoreTetris;
	public int highScoreTank;
	public int highScoreRacing;
	public int highScoreSnake;
	public int highScoreSupplementShooting;
	public int highScoreShootingPlayers;
	public int highScoreBrickBreaker;
	public int highScoreFrog;
	public int highScoreMatchThree;
	public int highScoreTetrisTwo;
	public int highScoreTetrisThree;
	public int highScoreTetrisFour;
	public int highScoreTetrisFive;
	public int highScoreTetrisSix;
	public int highScoreRacingTwo;
	public int highScorePingPong;

	public int playCounts;
	/// <summary>
	/// SaveFile overwrites every field from the statics, so these defaults do not reach the file.
	/// Because SaveManager.versionCode and skin start at 0, a first-time file stores 0 for both.
	/// </summary>
	public int audioEnabled = 1;

	public int versionCode = 1;
	public string gift = string.Empty;
	public int skin = 1;
}

/// <summary>
/// Accepts PlayerData by full type name, ignoring the assembly name. Any other type throws a
/// SerializationException, which escapes Deserialize and LoadFile.
/// </summary>
sealed class PlayerDataBinder : SerializationBinder
{
	public override System.Type BindToType(string assemblyName, string typeName)
	{
		if (typeName == typeof(PlayerData).FullName)
		{
			return typeof(PlayerData);
		}
		throw new SerializationException("Unexpected type in save file: " + typeName);
	}
}

public static class SaveManager
{
	/// <summary>
	/// level and speed run from 1 to 10 under MatchThreeManager.LevelSpeedUp and are not written to
	/// the save file.
	/// </summary>
	public static int level = 1;
	public static int speed = 1;
	public static int audioEnabled = 1;
	public static string gift = string.Empty;

	public static int highScoreTetris;
	public static int highScoreTank;
	public static int highScoreRacing;
	public static int highScoreSnake;
	public static int highScoreSupplementShooting;
	public static int highScoreShootingPlayers;
	public static int highScoreBrickBreaker;
	public static int highScoreFrog;
	public static int highScoreMatchThree;
	public static int highScoreTetrisTwo;
	public static int highScoreTetrisThree;
	public static int highScoreTetrisFour;
	public static int highScoreTetrisFive;
	public static int highScoreTetrisSix;
	public static int highScoreRacingTwo;
	public static int highScorePingPong;

	public static int playCounts;
	public static int versionCode;
	public static int skin;

	public static float minoMoveDownTimer = 1.0f;
	public static int goalTetris = 20;

	public static float tankEnemyRateMoveTimer = 0.4f;
	public static float tankPlayerRateMoveTimer = 0.13f;
	public static float bulletEnemyRateMoveTimer = 0.07f;
	public static float bulletPlayerRateMoveTimer = 0.035f;
	public static float waitFireTimer = 0.3f;

	public static float seperatorsMoveTimer = 0.28f;
	public static float racerEnemyMoveTimer = 0.18f;
	public static float seperatorsMoveFastTimer = 0.04f;
	public static float racerEnemyMoveFastTimer = 0.018f;

	public static float obstacleMoveTimer = 0.11f;
	public static float obstacleMoveFastTimer = 0.018f;

	public static float snakeRateMoveTimer = 1.0f;

	public static float timeFallDownSupplementShooting = 3.25f;
	public static float timeFallDownShootingPlayers = 1.85f;
	public static float timeMoveBall = 0.285f;
	public static float timeMoveBallFast = 0.01f;
	public static float timeMoveCrocodile = 0.7f;
	public static float timeMoveMinosEnemy = 0.75f;

	/// <summary>
	/// Picks goalTetris and minoMoveDownTimer by speed 1 to 10. At speed 10 goalTetris keeps its
	/// previous value, and a speed outside that range changes neither. The linear formulas below
	/// run for any speed.
	/// </summary>
	public static void ChangeGamesSetting()
	{
		if (speed == 1)
		{
			goalTetris = 20;
			minoMoveDownTimer = 1.0f;

		} else if (speed == 2)
		{
			goalTetris = 25;
			minoMoveDownTimer = 0.75f;

		} else if (speed == 3)
		{
			goalTetris = 30;
			minoMoveDownTimer = 0.6f;

		} else if (speed == 4)
		{
			goalTetris = 35;
			minoMoveDownTimer = 0.5f;

		} else if (speed == 5)
		{
			goalTetris = 40;
			minoMoveDownTimer = 0.4f;

		} else if (speed == 6)
		{
			goalTetris = 45;
			minoMoveDownTimer = 0.3f;

		} else if (speed == 7)
		{
			goalTetris = 50;
			minoMoveDownTimer = 0.25f;

		} else if (speed == 8)
		{
			goalTetris = 55;
			minoMoveDownTimer = 0.2f;

		} else if (speed == 9)
		{
			goalTetris = 60;
			minoMoveDownTimer = 0.15f;

		} else if (speed == 10)
		{
			minoMoveDownTimer = 0.1f;
		}

		// Each timer is its speed-1 value minus a fixed step per speed level; for example,
		// timeMoveMinosEnemy at speed 10 is 0.75 − 9×0.055 = 0.255 s.
		tankEnemyRateMoveTimer = 0.4f - (speed - 1) * 0.03f;
		bulletEnemyRateMoveTimer = 0.07f - (speed - 1) * 0.0039f;

		seperatorsMoveTimer = 0.28f - (speed - 1) * 0.0222f;
		racerEnemyMoveTimer = 0.18f - (speed - 1) * 0.015f;

		// These formulas start from 0.18 and 3.5 instead of the field initializers 0.11 and 3.25,
		// so the first call changes those two values even at speed 1.
		obstacleMoveTimer = 0.18f - (speed - 1) * 0.015f;
		snakeRateMoveTimer = 1.0f - (speed - 1) * 0.089f;

		timeFallDownSupplementShooting = 3.5f - (speed - 1) * 0.2f;
		timeFallDownShootingPlayers = 1.85f - (speed - 1) * 0.125f;
		timeMoveBall = 0.285f - (speed - 1) * 0.0272f;
		timeMoveCrocodile = 0.7f - (speed - 1) * 0.0222f;
		timeMoveMinosEnemy = 0.75f - (speed - 1) * 0.055f;
	}

	public static void SaveFile()
	{
		BinaryFormatter bf = new BinaryFormatter();
		// File.Create replaces any existing file, so each save is a full snapshot.
		FileStream file = File.Create(Application.persistentDataPath + "/playerInfo.dat");
		PlayerData data = new PlayerData();
		data.highScoreTetris = highScoreTetris;
		data.highScoreTank = highScoreTank;
		data.highScoreRacing = highScoreRacing;
		data.highScoreSnake = highScoreSnake;
		data.highScoreSupplementShooting = highScoreSupplementShooting;
		data.highScoreShootingPlayers = highScoreShootingPlayers;
		data.highScoreBrickBreaker = highScoreBrickBreaker;
		data.highScoreFrog = highScoreFrog;
		data.highScoreMatchThree = highScoreMatchThree;
		data.highScoreTetrisTwo = highScoreTetrisTwo;
		data.highScoreTetrisThree = highScoreTetrisThree;
		data.highScoreTetrisFour = highScoreTetrisFour;
		data.highScoreTetrisFive = highScoreTetrisFive;
		data.highScoreTetrisSix = highScoreTetrisSix;
		data.highScoreRacingTwo = highScoreRacingTwo;
		data.highScorePingPong = highScorePingPong;
		data.audioEnabled = audioEnabled;
		data.playCounts = playCounts;
		data.versionCode = versionCode;
		data.gift = gift;
		data.skin = skin;

		bf.Serialize(file, data);
		file.Close();
	}

	public static void LoadFile()
	{
		// Writing the file first means the read below always finds one; a fresh install starts
		// from the current static values.
		if (!File.Exists(Application.persistentDataPath + "/playerInfo.dat"))
		{
			SaveFile();
		}

		if (File.Exists(Application.persistentDataPath + "/playerInfo.dat"))
		{
			BinaryFormatter bf = new BinaryFormatter();
			bf.Binder = new PlayerDataBinder();
			FileStream file = File.Open(Application.persistentDataPath + "/playerInfo.dat", FileMode.Open);
			PlayerData data = (PlayerData)bf.Deserialize(file);
			file.Close();

			// Every saved field replaces its static, including gift and versionCode, which
			// VersionManager compares against server values.
			highScoreTetris = data.highScoreTetris;
			highScoreTank = data.highScoreTank;
			highScoreRacing = data.highScoreRacing;
			highScoreSnake = data.highScoreSnake;
			highScoreSupplementShooting = data.highScoreSupplementShooting;
			highScoreShootingPlayers = data.highScoreShootingPlayers;
			highScoreBrickBreaker = data.highScoreBrickBreaker;
			highScoreFrog = data.highScoreFrog;
			highScoreMatchThree = data.highScoreMatchThree;
			highScoreTetrisTwo = data.highScoreTetrisTwo;
			highScoreTetrisThree = data.highScoreTetrisThree;
			highScoreTetrisFour = data.highScoreTetrisFour;
			highScoreTetrisFive = data.highScoreTetrisFive;
			highScoreTetrisSix = data.highScoreTetrisSix;
			highScoreRacingTwo = data.highScoreRacingTwo;
			highScorePingPong = data.highScorePingPong;
			audioEnabled = data.audioEnabled;
			playCounts = data.playCounts;
			versionCode = data.versionCode;
			gift = data.gift;
			skin = data.skin;
		}
	}
}
