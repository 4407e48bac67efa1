using System.Collections.Generic;
using ParkingGame.Gameplay;
using UnityEngine;

/// <summary>
/// Records every registered object each frame while the game plays, and on the rewind button
/// plays them back in time, at most bufferLengthSeconds back, then lets the game go on from
/// there.
/// </summary>
public class GameStateRecorder : MonoBehaviour
{
    public enum RecorderState
    {
        Recording,
        Rewinding
    }

    public static GameStateRecorder Instance { get; private set; }

    /// <summary>
    /// Seconds of play kept for rewinding.
    /// </summary>
    public float bufferLengthSeconds = 10f;

    /// <summary>
    /// Seconds of game time rewound per second.
    /// </summary>
    public float rewindSpeed = 1f;

    private List<IObjectStateRecorder> recorders = new List<IObjectStateRecorder>();
    /// <summary>
    /// The oldest time the recorders still hold: it only moves later, until a restart.
    /// </summary>
    private float oldestTime;

    /// <summary>
    /// Set in Awake, so recorders can check it from their Start.
    /// </summary>
    public bool RecordingEnabled { get; private set; }

    public RecorderState State { get; private set; }

    private void Awake()
    {
        Instance = this;
        RecordingEnabled = true;
    }

    private void Start()
    {
        GameManager.Instance.GameRestart += HandleGameRestart;
    }

    private void OnDestroy()
    {
        if (GameManager.Instance != null)
        {
            GameManager.Instance.GameRestart -= HandleGameRestart;
        }
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void RegisterRecorder(IObjectStateRecorder recorder)
    {
        recorders.Add(recorder);
        recorder.InitObject(bufferLengthSeconds);
    }

    public void DeregisterRecorder(IObjectStateRecorder recorder)
    {
        recorders.Remove(recorder);
    }

    /// <summary>
    /// Starts playing the recorders back from the current game time. While rewinding, the game
    /// clock reads the time the rewind has reached.
    /// </summary>
    public void StartRewind()
    {
        State = RecorderState.Rewinding;
        float rewindTime = GameManager.Instance.ElapsedTime;
        oldestTime = Mathf.Max(oldestTime, rewindTime - bufferLengthSeconds);
        for (int i = 0; i < recorders.Count; i++)
        {
            recorders[i].StartRewind(rewindTime);
        }
    }

    /// <summary>
    /// Ends the rewind at the time reached; the game goes on from there.
    /// </summary>
    public void StopRewind()
    {
        for (int i = 0; i < recorders.Count; i++)
        {
            recorders[i].StopRewind(GameManager.Instance.ElapsedTime);
        }
        State = RecorderState.Recording;
    }

    /// <summary>
    /// Runs after the frame's movement, so a record holds the state the frame ended with.
    /// </summary>
    private void LateUpdate()
    {
        if (State == RecorderState.Rewinding)
        {
            float rewindTime = GameManager.Instance.ElapsedTime = Mathf.Max(oldestTime, GameManager.Instance.ElapsedTime - Time.deltaTime * rewindSpeed);
            for (int i = 0; i < recorders.Count; i++)
            {
                recorders[i].SetFrame(rewindTime);
            }
        }
        else if (GameManager.Instance != null && GameManager.Instance.GameState == GameState.Playing)
        {
            for (int i = 0; i < recorders.Count; i++)
            {
                recorders[i].RecordFrame(GameManager.Instance.ElapsedTime);
            }
        }
    }

    /// <summary>
    /// The level starts again from time zero: the recorders forget their history.
    /// </summary>
    private void HandleGameRestart()
    {
        oldestTime = 0f;
        for (int i = 0; i < recorders.Count; i++)
        {
            recorders[i].Reset();
            recorders[i].InitObject(bufferLengthSeconds);
        }
    }
}
