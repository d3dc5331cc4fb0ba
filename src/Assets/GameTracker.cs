/*
 * Runs the level's session loop: it waits for a click or Return to start the line, tracks song
 * progress while the line lives, and on death stops the song. It then shows a game-over overlay,
 * or a checkpoint overlay if a checkpoint was touched. Accepting a checkpoint clears the trail and
 * restores that checkpoint's position, speed, gravity, colour and scene objects, then brings the
 * line back to life after a short delay. The next start resumes the song from the checkpoint. The
 * fade sequence reloads the scene or quits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameTracker : MonoBehaviour
{
    public LineController lineController;
    public LandingEvents landingEventsHandler;
    public CameraPivot cameraPivot;

    public GameObject OverlayScreen;
    public GameObject GameOverScreen;
    public GameObject CheckpointScreen;
    public AudioSource SongPlayer;
    public AudioSource CrashPlayer;
    public bool PlayCrash;
    /// <summary>
    /// Shared line material; its colour is written to _BaseColor when UsingLWRP is set and to
    /// _Color otherwise.
    /// </summary>
    public Material LineMaterial;
    public Color ResetColor;
    public bool UsingLWRP;
    public string NameOfScene;
    public GameObject ButtonPrompt;
    public Animator KeyPromptAnimator;
    public Animator Fader;

    public int Gems;
    public int Checkpoints;
    /// <summary>
    /// Song progress as a fraction of the clip length, from 0 to 1.
    /// </summary>
    public float SongPrecentInTime;
    public float Percentage;
    public Text PercentDisplay;
    public Text GemDisplay;
    public Slider CrownFill;
    public bool HasFinished;

    public bool HadCheckpoints;
    /// <summary>
    /// Fraction of the clip length where a checkpoint restart resumes the song.
    /// </summary>
    public float CheckpointSongTime;

    public int LastTouchedCheckpoint;

    /// <summary>
    /// Copied into the line controller on a checkpoint restart, so its turn cycle and heading
    /// continue from the checkpoint.
    /// </summary>
    public int RotationMultiplier;
    public int MaxMultiplier;
    public int MinMultiplier;

    public Transform Checkpoint1LinePosition;
    public Transform Checkpoint2LinePosition;
    public Transform Checkpoint3LinePosition;

    //For Checkpoint change
    public Color MaterialSetC1; 
    public Color MaterialSetC2;
    public Color MaterialSetC3;

    public GameObject[] ObjectsToRenableForC1;
    public GameObject[] ObjectsToRenableForC2;
    public GameObject[] ObjectsToRenableForC3;
    public GameObject[] ObjectsToDisableForC1;
    public GameObject[] ObjectsToDisableForC2;
    public GameObject[] ObjectsToDisableForC3;

    /// <summary>
    /// Each AnimatorsToEnable array pairs by index with the matching AnimationNames array, which
    /// must be at least as long.
    /// </summary>
    public Animator[] AnimatorsToEnableForC1;
    public Animator[] AnimatorsToEnableForC2;
    public Animator[] AnimatorsToEnableForC3;
    public Animator[] AnimatorsToDisableForC1;
    public Animator[] AnimatorsToDisableForC2;
    public Animator[] AnimatorsToDisableForC3;
    public string[] AnimationNamesForC1;
    public string[] AnimationNamesForC2;
    public string[] AnimationNamesForC3;

    public float SpeedC1;
    public float SpeedC2;
    public float SpeedC3;
    public float GravityC1;
    public float GravityC2;
    public float GravityC3;


    // Start is called before the first frame update
    void Start()
    {
        // Each load starts the line material at ResetColor, undoing any checkpoint colour set
        // before a reload.
        switch (UsingLWRP)
        {
            case true:
                LineMaterial.SetColor("_BaseColor", ResetColor);

                break;

            case false:
                LineMaterial.SetColor("_Color", ResetColor);

                break;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The start prompt shows only while the line is stopped and no overlay is active; starting
        // also needs IsAlive, which after a death is restored by the delayed reset of an accepted
        // checkpoint.
        if(lineController.enabled == false && OverlayScreen.activeInHierarchy == false)
        {
            ButtonPrompt.SetActive(true);
            KeyPromptAnimator.Play("Move Prompt");
            if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Return))
            {
                if (lineController.IsAlive)
                {
                    KeyPromptAnimator.Play("Hide Prompt");
                    Gems = 0;
                    Checkpoints = 0;
                    landingEventsHandler.HasExited = false;
                    landingEventsHandler.TouchedGround = "Ground";
                    landingEventsHandler.gameObject.SetActive(true);
                    // Restores the game-over overlay as the default, since a previous death may
                    // have swapped in the checkpoint overlay.
                    OverlayScreen = GameOverScreen;
                    lineController.enabled = true;
                    cameraPivot.enabled = true;
                    StartUpActions(HadCheckpoints);                   
                }
            }
        }

        if (lineController.IsAlive)
        {
            SongPrecentInTime = SongPlayer.time / SongPlayer.clip.length;
        }

        else
        {
            // PlayCrash latches, so the crash sound starts once instead of every dead frame.
            if (lineController.Crashed && CrashPlayer.isPlaying == false && PlayCrash == false)
            {
                CrashPlayer.Play();
                PlayCrash = true;
            }
            ButtonPrompt.SetActive(false);
            landingEventsHandler.gameObject.SetActive(false);
            SongPlayer.Stop();
            cameraPivot.enabled = false;
            // Without a checkpoint, the final progress is animated on the game-over screen each
            // frame; with one, HadCheckpoints makes the next start resume from it.
            if (LastTouchedCheckpoint == 0)
            {
                HadCheckpoints = false;
                ProgressHandler();
            }

            else
            {
                HadCheckpoints = true;
                OverlayScreen = CheckpointScreen;
            }
            // Disabling the line controller right after showing the overlay makes this block run
            // once per death.
            if (lineController.enabled == true)
            {
                OverlayScreen.SetActive(true);
                lineController.enabled = false;
            }
        }

        // After finishing, the overlay stays up and ProgressHandler drives the bar toward 100%
        // every frame.
        if (HasFinished == true)
        {
            ButtonPrompt.SetActive(false);
            OverlayScreen.SetActive(true);
            SongPrecentInTime = 1;
            ProgressHandler();
        }
    }

    /// <summary>
    /// Checkpoint Options
    /// </summary>
   
    public void CheckpointButton(bool Accepted)
    {
        // Disabled before CheckpointHandler runs, so the checkpoint's animators are not started
        // here; they start from StartUpActions once the player starts again.
        lineController.enabled = false;
        switch (Accepted)
        {
            case true:
                // IsAlive returns after 0.1 s; until then the dead branch of Update keeps setting
                // HadCheckpoints and the checkpoint overlay and hides the start prompt.
                StartCoroutine(StatusDelay());
                CheckpointHandler();

                break;

            case false:
                // Declining clears the checkpoint, so the next dead frame takes the no-checkpoint
                // path and the next start plays without checkpoint restoring.
                LastTouchedCheckpoint = 0;

                break;
        }
          
    }

    public void CheckpointHandler()
    {
        //Size/Cube handler
        foreach (GameObject line in lineController.LineContainer)
        {
            // Removes the trail segments that LineController last collected by the Line tag.
            Destroy(line);
        
        }
        // Set to -1 so that the next ArrayFix increment makes the first new segment's index 0,
        // matching the last index once one segment exists.
        lineController.LineListID = -1;

        //Checkpoint Swap Mechanic
        switch (LastTouchedCheckpoint)
        {
            case 1:
                lineController.transform.position = Checkpoint1LinePosition.position;

                lineController.MoveSpeed = SpeedC1;
                lineController.Gravity = GravityC1;

                switch (UsingLWRP)
                {
                    case true:
                        LineMaterial.SetColor("_BaseColor", MaterialSetC1);

                        break;

                    case false:
                        LineMaterial.SetColor("_Color", MaterialSetC1);

                        break;
                }
                for (int i = 0; i < ObjectsToRenableForC1.Length; i++)
                {
                    ObjectsToRenableForC1[i].SetActive(true);
                }

                for (int i = 0; i < ObjectsToDisableForC1.Length; i++)
                {
                    ObjectsToDisableForC1[i].SetActive(false);
                }

                for (int i = 0; i < AnimatorsToDisableForC1.Length; i++)
                {
                    AnimatorsToDisableForC1[i].enabled = false;
                }

                // Animators start only while the line is running, as when called from
                // StartUpActions; each plays its named state from time 0.
                if (lineController.enabled == true)
                {
                    for (int i = 0; i < AnimatorsToEnableForC1.Length; i++)
                    {
                        AnimatorsToEnableForC1[i].enabled = true;
                        AnimatorsToEnableForC1[i].Play(AnimationNamesForC1[i], -1, 0f);
                    }
                }

                break;

            // Cases 2 and 3 repeat case 1 with their own position, speed, gravity, colour and
            // object lists.
            case 2:
                lineController.transform.position = Checkpoint2LinePosition.position;

                lineController.MoveSpeed = SpeedC2;
                lineController.Gravity = GravityC2;

                switch (UsingLWRP)
                {
                    case true:
                        LineMaterial.SetColor("_BaseColor", MaterialSetC2);

                        break;

                    case false:
                        LineMaterial.SetColor("_Color", MaterialSetC2);

                        break;
                }
                for (int i = 0; i < ObjectsToRenableForC2.Length; i++)
                {
                    ObjectsToRenableForC2[i].SetActive(true);
                }

                for (int i = 0; i < ObjectsToDisableForC2.Length; i++)
                {
                    ObjectsToDisableForC2[i].SetActive(false);
                }

                for (int i = 0; i < AnimatorsToDisableForC2.Length; i++)
                {
                    AnimatorsToDisableForC2[i].enabled = false;
                }

                if (lineController.enabled == true)
                {
                    for (int i = 0; i < AnimatorsToEnableForC2.Length; i++)
                    {
                        AnimatorsToEnableForC2[i].enabled = true;
                        AnimatorsToEnableForC2[i].Play(AnimationNamesForC2[i], -1, 0f);
                    }
                }

                break;

            case 3:
                lineController.transform.position = Checkpoint3LinePosition.position;

                lineController.MoveSpeed = SpeedC3;
                lineController.Gravity = GravityC3;

                switch (UsingLWRP)
                {
                    case true:
                        LineMaterial.SetColor("_BaseColor", MaterialSetC3);

                        break;

                    case false:
                        LineMaterial.SetColor("_Color", MaterialSetC3);

                        break;
                }
                for (int i = 0; i < ObjectsToRenableForC3.Length; i++)
                {
                    ObjectsToRenableForC3[i].SetActive(true);
                }

                for (int i = 0; i < ObjectsToDisableForC3.Length; i++)
                {
                    ObjectsToDisableForC3[i].SetActive(false);
                }

                for (int i = 0; i < AnimatorsToDisableForC3.Length; i++)
                {
                    AnimatorsToDisableForC3[i].enabled = false;
                }

                if (lineController.enabled == true)
                {
                    for (int i = 0; i < AnimatorsToEnableForC3.Length; i++)
                    {
                        AnimatorsToEnableForC3[i].enabled = true;
                        AnimatorsToEnableForC3[i].Play(AnimationNamesForC3[i], -1, 0f);
                    }
                }

                break;
        }

        // Snaps the camera rig onto the line's new position.
        cameraPivot.transform.position = lineController.transform.position;
    }

    private void StartUpActions(bool ReachedCheckpoints)
    {
        switch (ReachedCheckpoints)
        {
            case false:
                SongPlayer.Play();

                break;

            case true:
                // Restores the line's turn state: heading = RotationPerPress × RotationMultiplier,
                // so 90 × 2 gives a yaw of 180.
                lineController.Multiplier = RotationMultiplier;
                lineController.RotationY = (lineController.RotationPerPress * RotationMultiplier);
                lineController.transform.rotation = Quaternion.Euler(0, lineController.RotationY, 0);

                lineController.MaximumMultiplier = MaxMultiplier;
                lineController.MinimumMultiplier = MinMultiplier;

                // CheckpointSongTime is a fraction: with a 120 s clip, 0.25 resumes at 30 s.
                SongPlayer.time = (SongPlayer.clip.length / 1) * CheckpointSongTime;
                SongPlayer.Play();

                // Runs with the line controller already enabled by Update, so this call also
                // starts the checkpoint's animators.
                CheckpointHandler();

                break;
        }
    }

    private void ProgressHandler()
    {

        // Moves at 1 per second, so the shown value climbs from 0 to 100% within one second; the
        // format rounds to whole numbers, so 0.456 shows as 46%.
        Percentage = Mathf.MoveTowards(Percentage, SongPrecentInTime, 1*Time.deltaTime);
        PercentDisplay.text = "Percent: " + string.Format("{0:0}", (Percentage *  100)) + "%";
        // Crown fill targets checkpoints out of three, stepping 0.1 per frame: with 2 checkpoints
        // it reaches 0.667 in 7 frames.
        CrownFill.value = Mathf.MoveTowards(CrownFill.value, Checkpoints / 3f, 0.1f);
        // The gem total is shown against a fixed 10.
        GemDisplay.text = Gems + "/10";
    }

    public void ResetLevel(bool Restart)
    {
        StartCoroutine(FadeSequence(Restart));
    }

    /// <summary>
    /// Plays the fade from its start, then after one second reloads NameOfScene when Restart is
    /// true, or quits the application otherwise.
    /// </summary>
    public IEnumerator FadeSequence(bool Restart)
    {
        Fader.Play("Fade In", -1, 0f);
        switch (Restart)
        {
            case true:
                yield return new WaitForSeconds(1);
                SceneManager.LoadScene(NameOfScene);

                break;

            case false:
                yield return new WaitForSeconds(1);
                Application.Quit();

                break;
        }

    }
    /// <summary>
    /// Brings the line back to life 0.1 s after a checkpoint is accepted, which the start check in
    /// Update requires.
    /// </summary>
    IEnumerator StatusDelay()
    {
        yield return new WaitForSeconds(0.1f);
        lineController.IsAlive = true;
    }

}
