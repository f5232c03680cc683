/*
 * Runs one timed power-up on its game object. CanSpawn filters by the shared GameData's current
 * power-up, game mode, character model and HUD state. StartPowerUp records a PowerUpData in
 * GameData, applies any one-shot effect for the type and starts CheckForEnd, which counts down,
 * mirrors the time left into GameData and the meter, and destroys the object at the end. Restoring
 * a saved power-up takes StartPowerUp(data), which begins paused, and then
 * StartPowerUpStep2(data), which resumes it. OnDestroy either saves or clears the power-up
 * depending on the time left.
 */
using UnityEngine;
using System.Collections;

public class PowerUp : MonoBehaviour
{
    /// <summary>
    /// Shots added to the projectile count by a sharpshooter power-up.
    /// </summary>
    private const int SharpshooterShotCount = 10;
    /// <summary>
    /// Seconds added to the time-attack clock; the integer seconds-left field gets 11.
    /// </summary>
    private const float TimeAttackTime = 11.0f;

    public enum PowerUpType {CoinMeterTimes, MysteryMeterTimes, MultiplierSet, Mulligan, CanOfBeans,
        Immunity, RapidFire, RapidFireImmunity, SharpshooterPowerup, TimeAttackPowerup, ArcadePowerup };

    public PowerUpType type;
    public float boost;
    public bool useCubes;
    public float duration;
    public int cubes;
    public int bombCount;
    public int coinMultiplierBoost;
    /// <summary>
    /// When true, the power-up skips the one-at-a-time check and never replaces or updates
    /// GameData's currentPowerUp.
    /// </summary>
    public bool ignoreCurrentPowerup = false;

    /// <summary>
    /// While true, CheckForEnd shows pausedPercent on the meter instead of counting down.
    /// </summary>
    public bool isPaused;
    
    public PowerupMeter currentMeter;
    private AudioSource myAudioSource;

    /// <summary>
    /// Elapsed time is measured from this value, so moving it shifts the time left.
    /// </summary>
    private float startTime;

    private AudioClip endingCountDownClip;

    private GameData gameData;
    private SoundManager soundManager;

    /// <summary>
    /// Fetches the singletons itself, so it works before Start has run.
    /// </summary>
    public bool CanSpawn()
    {
        if (gameData == null)
        {
            gameData = GameData.GetInstance;
        }

        if(soundManager == null)
        {
            soundManager = SoundManager.GetInstance;
        }

        if (gameData.GetCurrentPowerUp() != null && !ignoreCurrentPowerup)
        {
            return false;
        }

        if (type == PowerUpType.CanOfBeans && gameData.currentModel != Outfit.CharacterModel.MalePlumber)
        {
            return false;
        }

        if(type == PowerUpType.Mulligan && gameData.gameMode == GameHandler.GameMode.Arcade && !GameValues.allowBombsInArcade)
        {
            return false;
        }

        if(type == PowerUpType.SharpshooterPowerup && gameData.currentGameSaveData.gameMode != GameHandler.GameMode.SharpShooter)
        {
            return false;
        }

        if (type == PowerUpType.TimeAttackPowerup && gameData.currentGameSaveData.gameMode != GameHandler.GameMode.TimeAttack)
        {
            return false;
        }

        if (type == PowerUpType.ArcadePowerup && gameData.currentGameSaveData.gameMode != GameHandler.GameMode.Arcade)
        {
            return false;
        }

        // An arcade power-up is refused once three or more strikes are left.
        if (type == PowerUpType.ArcadePowerup && HUDPopup.GetInstance != null && HUDPopup.GetInstance.ArcadeStrikesLeft >= 3)
        {
            return false;
        }

        // A multiplier power-up is refused when the multiplier already equals the combo-5 value.
        if (type == PowerUpType.MultiplierSet && PlumberController.instance.CrackStufferMultiplier == GameValues.combo5CoinMultiplier)
        {
            return false;
        }

        if (type == PowerUpType.RapidFire || type == PowerUpType.RapidFireImmunity)
        {
            if (gameData.currentGameSaveData.gameMode == GameHandler.GameMode.TimeAttack || gameData.currentGameSaveData.gameMode == GameHandler.GameMode.SharpShooter)
            {
                return false;
            }
        }

        return true;
    }

    public void Start()
    {
        if (endingCountDownClip == null)
        {
            endingCountDownClip = Resources.Load("Sounds/ClockTicking") as AudioClip;
        }

        if (myAudioSource == null)
        {
            // Reuses an attached AudioSource or adds one for the ending tick sound.
            myAudioSource = audio == null ? gameObject.AddComponent<AudioSource>() : audio;
        }

        gameData = GameData.GetInstance;
    }

    public void StartPowerUp(GameData.PowerUpData powerupData)
    {
        // Fraction shown while paused, e.g. 6 of 12 seconds left gives 0.5.
        pausedPercent = powerupData.timeRemaining / duration;

        // Placing startTime 20 seconds ahead keeps the loop condition true while paused: with
        // duration 10 the loop keeps running for up to 30 seconds before Step2 is called.
        startTime = Time.time + 20;

        Debug.Log("Powerup " + gameObject.name + " Restored!!!");
        
        UpdateProgressMeter(1.0f);

        // Paused before the coroutine starts, so its first pass already shows pausedPercent.
        isPaused = true;

        StartCoroutine("CheckForEnd");
    }

    public void StartPowerUpStep2(GameData.PowerUpData powerupData)
    {
        float timeInFuture = duration - powerupData.timeRemaining;

        // Backdates startTime so that elapsed time equals duration minus the saved time: duration
        // 10 with 4 left gives startTime = now - 6, and CheckForEnd resumes at 4.
        startTime = Time.time - timeInFuture;
        // Early in a session the clamp shortens elapsed time: at Time.time 2 with 6 already used,
        // startTime becomes 0.1 instead of -4, so 8.1 seconds remain.
        if (startTime < 0.1f)
        {
            startTime = 0.1f;
        }

        isPaused = false;
    }

    private void StartMulliganPowerup()
    {
        BombCounter bombCounter = BombCounter.instance;
        // The count returned by IncrementBombs is shown on the bomb counter.
        bombCounter.UpdateBombCount(GameHandler.GetInstance.GetGameData.IncrementBombs(bombCount));
    }

    private void StartMultiplierPowerup()
    {
        PlumberController.instance.BoostCrackStufferMultiplier(coinMultiplierBoost);
    }

    private void StartSharpshooterPowerup()
    {
        GameHandler.GetInstance.AdjustProjectileCount(SharpshooterShotCount, true);
    }

    private void StartTimeAttackPowerup()
    {
        HUDPopup.GetInstance.TimeAttackStartTime += TimeAttackTime;
        HUDPopup.GetInstance.TimeAttackTimeLeft += (int)(TimeAttackTime);
    }

    private void StartArcadePowerup()
    {
        if (GameHandler.GetInstance != null)
        {
            GameHandler.GetInstance.AdjustArcadeShots(1);
        }
    }

    /// <summary>
    /// A fresh start needs a Trophy on the same object for its name. Types without a case get no
    /// effect here beyond the recorded data and the timer.
    /// </summary>
    public void StartPowerUp()
    {
        isPaused = false;

        Trophy trophy = GetComponent<Trophy>();
	    startTime = Time.time;

        if (!ignoreCurrentPowerup)
        {
            // Replaces any current power-up in GameData; CheckForEnd later updates its
            // timeRemaining.
            gameData.currentPowerUp = new GameData.PowerUpData(boost, useCubes, duration, cubes, type, trophy.trophyName);
        }

        switch(type)
        {
            case PowerUpType.Mulligan :
                StartMulliganPowerup();
                break;
            case PowerUpType.MultiplierSet :
                StartMultiplierPowerup();
                break;
            case PowerUpType.SharpshooterPowerup :
                StartSharpshooterPowerup();
                break;
            case PowerUpType.TimeAttackPowerup :
                StartTimeAttackPowerup();
                break;
            case PowerUpType.ArcadePowerup :
                StartArcadePowerup();
                break;

        }

        Debug.Log("PowerUp " + gameObject.name + " Started!");

        UpdateProgressMeter(1.0f);
        
        StartCoroutine("CheckForEnd");
    }

    /// <summary>
    /// Halts the countdown without destroying the object or touching GameData, so the meter and the
    /// time left stay as last set.
    /// </summary>
    public void StopPowerUp()
    {
        StopCoroutine("CheckForEnd");
    }

    /// <summary>
    /// Ends the power-up through its Trophy, empties the meter, zeroes the shared time so that
    /// OnDestroy clears the save, and destroys the object.
    /// </summary>
    public void CancelPowerUp()
    {
        Trophy trophy = GetComponent<Trophy>();

	    trophy.CancelPowerup();
	    trophy.Kill();

        StopCoroutine("CheckForEnd");

        UpdateProgressMeter(0);

        if (!ignoreCurrentPowerup && gameData.GetCurrentPowerUp() != null)
        {
            gameData.currentPowerUp.timeRemaining = 0;
        }

        Destroy (gameObject);
    }

    /// <summary>
    /// A restored power-up that is still paused has startTime in the future, so timePassed is
    /// negative and counts as time left. With ignoreCurrentPowerup set, currentData may be another
    /// power-up's record.
    /// </summary>
    public void OnDestroy()
    {
        var timePassed = Time.time - startTime;
        var currentData = gameData.currentPowerUp;

        if (timePassed < duration && currentData != null && currentData.timeRemaining > 0)
        {
            GameValues.SavePowerUp(currentData);
        }
        else if (currentData != null && currentData.timeRemaining <= 0)
        {
            // Reached after CheckForEnd or CancelPowerUp zeroes the time.
            GameValues.ClearSavedPowerUp();
        }
    }

    /// <summary>
    /// On first use the power-up is moved under its meter at local z -0.8, then the meter gets the
    /// fraction of time left. Without a meter nothing happens.
    /// </summary>
    private void UpdateProgressMeter(float percentage)
    {
        if (currentMeter != null)
        {
            if (gameObject.transform.parent != currentMeter.transform)
            {
                gameObject.transform.parent = currentMeter.transform;
                gameObject.transform.localPosition = new Vector3(0f, 0f, -0.8f);
            }

            currentMeter.UpdatePercentage(percentage);
        }
    }

    /// <summary>
    /// Set only on the restore path.
    /// </summary>
    private float pausedPercent;
    /// <summary>
    /// Ticks every 0.1 seconds while elapsed time is within duration; after that it zeroes the
    /// shared time, resets the meter and destroys the object, which runs OnDestroy.
    /// </summary>
    public IEnumerator CheckForEnd()
    {
        var soundStarted = false;
        while (Time.time - startTime <= duration)
        {
            if (!isPaused)
            {
                if (gameData == null)
                {
                    gameData = GameData.GetInstance;
                }

                if (!ignoreCurrentPowerup)
                {
                    // Duration 10 at 7 seconds elapsed gives 3.
                    gameData.currentPowerUp.timeRemaining = duration - (Time.time - startTime);

                    // The tick loop starts once at 5 seconds or less. soundStarted is set even
                    // when sound is off or there is no source, so it is not retried.
                    if (gameData.currentPowerUp.timeRemaining <= 5 && !soundStarted)
                    {
                        if (myAudioSource != null)
                        {
                            if (soundManager == null)
                            {
                                soundManager = SoundManager.GetInstance;
                            }

                            if (soundManager.GetSoundOn())
                            {
                                myAudioSource.Stop();
                                myAudioSource.clip = endingCountDownClip;
                                myAudioSource.loop = true;
                                myAudioSource.volume = 1;
                                myAudioSource.Play();
                            }
                        }

                        soundStarted = true;
                    }

                    // With ignoreCurrentPowerup set, the meter is never updated here and stays at
                    // 1 until it is reset.
                    UpdateProgressMeter(gameData.currentPowerUp.timeRemaining / duration);
                }

            }
            else
            {
                // While paused, the meter holds the restored fraction.
                UpdateProgressMeter(pausedPercent);
            }

            yield return new WaitForSeconds(.1f);
        }
	
        if (!ignoreCurrentPowerup)
        {
            gameData.currentPowerUp.timeRemaining = 0;
        }

        if (currentMeter != null)
        {
            currentMeter.Reset();
        }

        Destroy (gameObject);
    }



}
