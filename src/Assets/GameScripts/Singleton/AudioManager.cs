/*
 * Plays music and sound effects through five AudioSources, gated by one on/off flag read from
 * SaveManager.audioEnabled at Start and flipped by ChangeAudioState. Each clip method does nothing
 * unless its clip is assigned and audio is on. It then swaps that clip onto a shared source and
 * restarts it, cutting off whatever that source was playing. Move, rotate and enemy-bullet sounds
 * share effectPlayer1; land, line clear, both explosions and clicks share effectPlayer2; warning
 * and grid-up share warning.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AudioManager : Singleton<AudioManager>
{
    /// <summary>
    /// Started at Start with whatever clip it already holds; GameStart, GameOver and GameWin each
    /// replace that clip.
    /// </summary>
    public AudioSource musicPlayer;
    public AudioSource effectPlayer1;
    public AudioSource effectPlayer2;
    /// <summary>
    /// Plays only its own preassigned clip; no method here changes it.
    /// </summary>
    public AudioSource highSpeed;
    public AudioSource warning;


    public AudioClip landClip;
    public AudioClip lineClearClip;
    public AudioClip moveClip;
    public AudioClip rotateClip;
    public AudioClip warningClip;
    public AudioClip gridUpClip;

    public AudioClip expolosionPlayer; 
    public AudioClip expolosionEnemy;
    public AudioClip bulletEnemy;
    public AudioClip buttonClick;
    public AudioClip gameStart;
    public AudioClip gameOver;
    public AudioClip gameWin;

 
  
   

    /// <summary>
    /// Starts false, so any play call made before Start runs stays silent.
    /// </summary>
    bool audioEnabled = false;

    /// <summary>
    /// Protected so other classes can't create it with new; the shared instance is reached as
    /// Singleton&lt;AudioManager&gt;.Instance.
    /// </summary>
    protected AudioManager()
    {

    }
    private void Start()
    {
        // A saved value of 1 means on; any other value leaves audio off.
        if (SaveManager.audioEnabled == 1)
        {
            audioEnabled = true;
            if (musicPlayer)
            {
                musicPlayer.Play();

            }
        }
        else
        {
            audioEnabled = false;
        }

    }
    /// <summary>
    /// Writes the new state back to SaveManager.audioEnabled as 1 or 0, the same values Start
    /// tests.
    /// </summary>
    public void ChangeAudioState()
    {
        if (audioEnabled)
        {
            // Turning off stops the music, both effect sources and highSpeed.
            audioEnabled = false;
            SaveManager.audioEnabled = 0;
            if (musicPlayer)
            {
                musicPlayer.Stop();
            }
            if (effectPlayer1)
            {
                effectPlayer1.Stop();
            }
            if (effectPlayer2)
            {
                effectPlayer2.Stop();
            }
            if (highSpeed)
            {
                highSpeed.Stop();
            }
            
        }
        else
        {
            audioEnabled = true;
            SaveManager.audioEnabled = 1;
            // Runs after the flag is set, so the click is heard; this is the only sound played
            // when audio is turned back on.
            ClickButton();
            
        }

    }

    public void PlayHighSpeed()
    {
        // Unlike the clip methods, this tests the source itself, because highSpeed keeps its own
        // clip.
        if (highSpeed && audioEnabled)
        {
           
            highSpeed.Play();
            
           
        }
        
    }

    public void StopHighSpeed()
    {
        // Stopping also needs audio on; turning audio off has already stopped this source in
        // ChangeAudioState.
        if (highSpeed && audioEnabled)
        {
           
            highSpeed.Stop();
        }
    }

    public void PlayLand()
    {
        // Sharing effectPlayer2 means a land sound cuts off a line clear, explosion or click still
        // playing, and the reverse.
        if (landClip && audioEnabled)
        {
            effectPlayer2.clip = landClip;
            effectPlayer2.Play();
        }
    }
    public void PlayLineClear()
    {
        if (lineClearClip && audioEnabled)
        {
            effectPlayer2.clip = lineClearClip;
            effectPlayer2.Play();
        }
    }
    public void PlayMove()
    {
        // Moves go to effectPlayer1, so they never interrupt the line-clear or explosion sounds on
        // effectPlayer2.
        if (moveClip && audioEnabled)
        {
            effectPlayer1.clip = moveClip;
            effectPlayer1.Play();
        }
    }
    public void PlayRotate()
    {
        if (rotateClip && audioEnabled)
        {
            effectPlayer1.clip = rotateClip;
            effectPlayer1.Play();
        }
    }
    public void PlayWarning()
    {
        if (warningClip && audioEnabled)
        {
            warning.clip = warningClip;
            warning.Play();
        }
    }

    public void PlayGridUp()
    {
        if (gridUpClip && audioEnabled)
        {
            // Grid-up and warning share one source, so each replaces the other.
            warning.clip = gridUpClip;
            warning.Play();
        }
    }

    public void PlayExpolosionPLayer()
    {
        if (expolosionPlayer && audioEnabled)
        {
            effectPlayer2.clip = expolosionPlayer;
            effectPlayer2.Play();
        }
    }

    public void PlayExpolosionEnemy()
    {
        if(expolosionEnemy && audioEnabled)
        {
            effectPlayer2.clip = expolosionEnemy;
            effectPlayer2.Play();
        }
    }
    public void PlayBulletEnemy()
    {
        if(bulletEnemy && audioEnabled)
        {
            effectPlayer1.clip = bulletEnemy;
            effectPlayer1.Play();
        }
    }
    public void GameStart()
    {
        if (gameStart && audioEnabled)
        {
            // GameStart, GameOver and GameWin all reuse musicPlayer, so each replaces the current
            // music.
            musicPlayer.clip = gameStart;
            musicPlayer.Play();
        }
    }
    public void GameOver()
    {
        if (gameOver && audioEnabled)
        {
            musicPlayer.clip = gameOver;
            musicPlayer.Play();
        }
    }

    public void GameWin()
    {
        if (gameWin && audioEnabled)
        {
            musicPlayer.clip = gameWin;
            musicPlayer.Play();
        }
    }
    public void ClickButton()
    {
        if (buttonClick && audioEnabled)
        {
            effectPlayer2.clip = buttonClick;
            effectPlayer2.Play();
        }
    }
}
