using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Carousel of game previews. The order of listGame must match the index mapping in
/// SwitchSelectGameStatus, from 0 (Tetris) to 15 (Ping Pong).
/// </summary>
public class IntroductionMenu : Singleton<IntroductionMenu> {
	public System.Collections.Generic.List<GameObject> listGame;
	public GameObject number;
	public Transform gridMino;

    #region do not touch
	private GameObject currentMenu;
	private IEnumerator showingLogoCourtine;
	private bool prepareGridEnd;
	private int indexGame;
    #endregion // do not touch
	
	void Start () {
        // On the 5th and 10th play count the feedback menu replaces the logo animation.
        if (SaveManager.playCounts == 5 || SaveManager.playCounts == 10) {
            Singleton<GUIManager>.Instance.ShowFeedBackMenu();
        } else {
            ShowLogo();
        }
	}

    #region logo
	public void ShowLogo() {
		showingLogoCourtine = ShowLogoProcess();
		StartCoroutine(showingLogoCourtine);
	}

	private IEnumerator ShowLogoProcess() {
		Singleton<GUIManager>.Instance.BoyAction();
		Singleton<GUIManager>.Instance.menuStatus = MenuStatus.ShowingLogo;
		// A 0.0001 second wait still yields at least one frame, so each mino toggles on its own
		// frame.
		WaitForSeconds delay1 = new WaitForSeconds(0.0001f);
		WaitForSeconds delay2 = new WaitForSeconds(0.3f);
		
		// show logo
		for(int i = 0; i < gridMino.childCount; i++) {
			gridMino.GetChild (i).gameObject.SetActive (true);
			yield return delay1;
		}

		// hide logo
		for(int i = 0; i < gridMino.childCount; i++) {
			gridMino.GetChild (i).gameObject.SetActive (false);
			yield return delay1;
		}

		// show number 1 2
		for(int i = 0; i < 2; i++) {
			number.SetActive (false);
			yield return delay2;
			number.SetActive (true);
			yield return delay2;
		}

	}
    #endregion // logo

	/// <summary>
	/// Stops the logo animation wherever it has got to. It hides the grid but leaves every child
	/// active again, so the grid is complete the next time it is shown.
	/// </summary>
	private void PrepareGridEnd() {
		prepareGridEnd = true;
		if (showingLogoCourtine != null) {
			StopCoroutine(showingLogoCourtine);
		}
		number.SetActive (false);
		gridMino.gameObject.SetActive (false);
		for (int i = 0; i < gridMino.childCount; i++) {
			gridMino.GetChild(i).gameObject.SetActive (true);
		}
	}

    #region btn click
	public void ShowFirstGame() {
		PrepareGridEnd();
		// DestroyImmediate removes the old preview before the new one is created in the same
		// frame, so both are never present at once.
		if (currentMenu) { DestroyImmediate(currentMenu); }
		indexGame = 0;
		currentMenu = Instantiate (listGame [indexGame], new Vector3 (0, 0, 0), Quaternion.identity);
		// Setting parent this way keeps the world position, which stays at the origin.
		currentMenu.transform.parent = transform;
		SwitchSelectGameStatus ();
	}

	public void ShowNextGame() {
		if (currentMenu) { DestroyImmediate(currentMenu); }
		// Moving past the last game wraps round to the first, and moving back from the first wraps
		// round to the last.
		if (indexGame == listGame.Count - 1) {
			indexGame = 0;
		} else {
			indexGame++;
		}
		currentMenu = Instantiate (listGame [indexGame], new Vector3 (0, 0, 0), Quaternion.identity);
		currentMenu.transform.parent = transform;
		SwitchSelectGameStatus ();
	}

	public void ShowPrevGame() {
		if (currentMenu) { DestroyImmediate(currentMenu); }
		if (indexGame == 0) {
			indexGame = listGame.Count - 1;
		} else {
			indexGame--;
		}
		currentMenu = Instantiate (listGame [indexGame], new Vector3 (0, 0, 0), Quaternion.identity);
		currentMenu.transform.parent = transform;
		SwitchSelectGameStatus ();
	}

	public void ShowCurrentGame() {
		// The grid reset runs only once, so a later call does not stop the logo again or reset the
		// minos.
		if (!prepareGridEnd) {
			PrepareGridEnd();
		}
		if (currentMenu) { DestroyImmediate(currentMenu); }
		currentMenu = Instantiate (listGame [indexGame], new Vector3 (0, 0, 0), Quaternion.identity);
		currentMenu.transform.parent = transform;
		SwitchSelectGameStatus ();
	}
    #endregion // btn click

	/// <summary>
	/// An index above 15 matches no branch and leaves selectGameStatus at its previous value.
	/// </summary>
	private void SwitchSelectGameStatus() {
		if (indexGame == 0) {
			Singleton<GUIManager>.Instance.selectGameStatus = SelectGameStatus.SelectTetris;
		} else if (indexGame == 1) {
			Singleton<GUIManager>.Instance.selectGameStatus = SelectGameStatus.SelectTank;
		} else if (indexGame == 2) {
			Singleton<GUIManager>.Instance.selectGameStatus = SelectGameStatus.SelectRacing;
		} else if (indexGame == 3) {
			Singleton<GUIManager>.Instance.selectGameStatus = SelectGameStatus.SelectSnake;
		} else if (indexGame == 4) {
			Singleton<GUIManager>.Instance.selectGameStatus = SelectGameStatus.SelectSupplementShooting;
		} else if (indexGame == 5) {
			Singleton<GUIManager>.Instance.selectGameStatus = SelectGameStatus.SelectShootingPlayers;
		} else if (indexGame == 6) {
			Singleton<GUIManager>.Instance.selectGameStatus = SelectGameStatus.SelectBrickBreaker;
		} else if (indexGame == 7) {
			Singleton<GUIManager>.Instance.selectGameStatus = SelectGameStatus.SelectFrog;
		} else if (indexGame == 8) {
			Singleton<GUIManager>.Instance.selectGameStatus = SelectGameStatus.SelectMatchThree;
		} else if (indexGame == 9) {
      Singleton<GUIManager>.Instance.selectGameStatus = SelectGameStatus.SelectTetrisTwo;
    } else if (indexGame == 10) {
      Singleton<GUIManager>.Instance.selectGameStatus = SelectGameStatus.SelectTetrisThree;
    } else if (indexGame == 11) {
      Singleton<GUIManager>.Instance.selectGameStatus = SelectGameStatus.SelectTetrisFour;
    } else if (indexGame == 12) {
      Singleton<GUIManager>.Instance.selectGameStatus = SelectGameStatus.SelectTetrisFive;
    } else if (indexGame == 13) {
      Singleton<GUIManager>.Instance.selectGameStatus = SelectGameStatus.SelectTetrisSix;
    } else if (indexGame == 14) {
      Singleton<GUIManager>.Instance.selectGameStatus = SelectGameStatus.SelectRacingTwo;
    } else if (indexGame == 15) {
      Singleton<GUIManager>.Instance.selectGameStatus = SelectGameStatus.SelectPingPong;
    }
	}
	
    #region extension
	public void HideCurrentGame() {
		if (currentMenu) { DestroyImmediate(currentMenu); }
	}
    #endregion // extension
}
