using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Tutorial;

/// <summary>
/// Runs the guided tutorials. Each E_TutorialFlag has a table of steps (TutorialTableData);
/// a step's Event names its processor (Event "Tip" runs Tutorial.TipTutorialProcessor), and
/// the steps run one after another. Progress is kept per flag in PlayerPrefs: the step id
/// reached at the last step with a SaveProgress value, or FinishedId once the flag is done; a
/// finished flag is also kept in the player's save on the server.
/// </summary>
public class TutorialManager : Util.Framework
{
    /// <summary>
    /// Progress value of a finished tutorial (also written by the debug menu to skip one).
    /// </summary>
    private const int FinishedId = 999;

    /// <summary>
    /// PlayerPrefs switch of the debug menu that treats every tutorial as finished.
    /// </summary>
    private const string AllTutorialByPassKey = "AllTutorialByPass";

    private bool _running;
    private E_TutorialFlag _runningFlag;
    // Counts started runs, so that steps of a run that was replaced report to nothing.
    private int _runNumber;
    private readonly Queue<int> _stepIds = new Queue<int>();

    // The step waiting for each game event, with the flag it belongs to.
    private readonly Dictionary<string, KeyValuePair<E_TutorialFlag, Action>> _gameEventWaits = new Dictionary<string, KeyValuePair<E_TutorialFlag, Action>>();
    private readonly HashSet<string> _registeredGameEvents = new HashSet<string>();

    /// <summary>
    /// PlayerPrefs key of a flag's progress.
    /// </summary>
    public static string GetTutorialKey(E_TutorialFlag inFlag)
    {
        return "Tutorial_" + inFlag;
    }

    /// <summary>
    /// Whether a tutorial is running now.
    /// </summary>
    public bool IsTutorialExist()
    {
        return _running;
    }

    /// <summary>
    /// The head button opens the character screens once MainPart2 is done: the EditTeam
    /// tutorial that follows starts there.
    /// </summary>
    public static bool CanShowCharacterInfo()
    {
        return Util.FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.MainPart2);
    }

    /// <summary>
    /// The saved progress of a flag: the step id reached, 0 before the first saved step, FinishedId
    /// once done.
    /// </summary>
    public int GetTutorialId(E_TutorialFlag inFlag)
    {
        return PlayerPrefs.GetInt(GetTutorialKey(inFlag), 0);
    }

    /// <summary>
    /// Done on this device (its progress is FinishedId, or the debug switch passes all), or done
    /// in the save the server keeps (revision/teaching), e.g. on another device.
    /// </summary>
    public bool IsTutorialFinished(E_TutorialFlag inFlag)
    {
        if (PlayerPrefs.GetInt(AllTutorialByPassKey, 0) == 1)
        {
            return true;
        }
        if ((ManagerSave.Player.TutorialData.TutorialFlags & (1 << (int)inFlag)) != 0)
        {
            return true;
        }
        return PlayerPrefs.GetInt(GetTutorialKey(inFlag), 0) >= FinishedId;
    }

    /// <summary>
    /// Runs the steps of inFlag after its saved progress. Does nothing when the flag is
    /// finished or already running; a different running flag is replaced.
    /// </summary>
    public void StartTutorial(E_TutorialFlag inFlag)
    {
        if (IsTutorialFinished(inFlag))
        {
            return;
        }
        if (_running && _runningFlag == inFlag)
        {
            return;
        }

        _running = true;
        _runningFlag = inFlag;
        _runNumber++;
        _stepIds.Clear();

        int savedId = PlayerPrefs.GetInt(GetTutorialKey(inFlag), 0);
        List<TutorialTableData> steps = TutorialTableData.GetTableDatasAfterId(inFlag, savedId);
        steps.Sort((a, b) => a.Id.CompareTo(b.Id));
        foreach (TutorialTableData step in steps)
        {
            _stepIds.Enqueue(step.Id);
        }

        Debug.Log("TutorialManager: start " + inFlag + " after step " + savedId + ", " + _stepIds.Count + " step(s).");
        RunNextStep(_runNumber);
    }

    /// <summary>
    /// Sends the player's finished-tutorial flags to the server (revision/teaching); inCallback
    /// gets whether it was saved.
    /// </summary>
    public void RequestSaveTutorial(Action<bool> inCallback)
    {
        ManagerConnect.Info.RequestSaveTutorial(inCallback);
    }

    /// <summary>
    /// Keeps inFlag as finished on this device.
    /// </summary>
    public void SaveFinsihed(E_TutorialFlag inFlag)
    {
        PlayerPrefs.SetInt(GetTutorialKey(inFlag), FinishedId);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Marks whether a tutorial is running; false ends the running one (its remaining steps do
    /// not run).
    /// </summary>
    public void SetTutorialExist(bool inExist)
    {
        _running = inExist;
        if (!inExist)
        {
            _runNumber++;
            _stepIds.Clear();
        }
    }

    /// <summary>
    /// Runs inCallback after inSeconds of game time.
    /// </summary>
    public void WaitTime(float inSeconds, Action inCallback)
    {
        StartCoroutine(ProcessWaitTime(inSeconds, inCallback));
    }

    /// <summary>
    /// Calls inCallback once when the game sends inGameEvent through the FrameworkManager
    /// while inFlag is still the running tutorial.
    /// </summary>
    public void RegisterGameEvent(E_TutorialFlag inFlag, string inGameEvent, Action inCallback)
    {
        _gameEventWaits[inGameEvent] = new KeyValuePair<E_TutorialFlag, Action>(inFlag, inCallback);

        // Registered once per event name: the FrameworkManager delivers events by walking its
        // receiver list, which must not change while a step's callback runs.
        if (_registeredGameEvents.Add(inGameEvent))
        {
            Util.FrameworkManager.Instance.RegisterEvent(inGameEvent, this, OnGameEvent);
        }
    }

    private void OnGameEvent(string inGameEvent, object inData)
    {
        KeyValuePair<E_TutorialFlag, Action> wait;
        if (!_gameEventWaits.TryGetValue(inGameEvent, out wait))
        {
            return;
        }
        _gameEventWaits.Remove(inGameEvent);

        if (_running && _runningFlag == wait.Key && wait.Value != null)
        {
            Debug.Log("TutorialManager: game event " + inGameEvent);
            wait.Value();
        }
    }

    private IEnumerator ProcessWaitTime(float inSeconds, Action inCallback)
    {
        yield return new WaitForSeconds(inSeconds);
        if (inCallback != null)
        {
            inCallback();
        }
    }

    private void RunNextStep(int inRunNumber)
    {
        if (inRunNumber != _runNumber)
        {
            return;
        }
        if (_stepIds.Count == 0)
        {
            Debug.Log("TutorialManager: " + _runningFlag + " has no more steps.");
            _running = false;
            return;
        }

        E_TutorialFlag flag = _runningFlag;
        // Read through GetTableData, which tags the row with its flag.
        int stepId = _stepIds.Dequeue();
        TutorialTableData step = TutorialTableData.GetTableData(flag, stepId);
        BaseTutorialProcessor processor = step != null ? CreateProcessor(flag, step) : null;
        if (processor == null)
        {
            Debug.LogError("TutorialManager: no processor for step " + stepId + " of " + flag + (step != null ? " (event \"" + step.Event + "\")" : string.Empty));
            RunNextStep(inRunNumber);
            return;
        }

        processor.Execute(delegate (E_TutorialFlag inFinishedFlag)
        {
            OnStepFinished(inRunNumber, inFinishedFlag, step);
        });
    }

    private void OnStepFinished(int inRunNumber, E_TutorialFlag inFlag, TutorialTableData inStep)
    {
        if (inRunNumber != _runNumber)
        {
            return;
        }

        if (inStep.SaveProgress > 0 && !IsTutorialFinished(inFlag))
        {
            PlayerPrefs.SetInt(GetTutorialKey(inFlag), inStep.SaveProgress);
            PlayerPrefs.Save();
        }
        RunNextStep(inRunNumber);
    }

    private static BaseTutorialProcessor CreateProcessor(E_TutorialFlag inFlag, TutorialTableData inStep)
    {
        Type type = Type.GetType("Tutorial." + inStep.Event + "TutorialProcessor");
        if (type == null || !typeof(BaseTutorialProcessor).IsAssignableFrom(type))
        {
            return null;
        }
        return (BaseTutorialProcessor)Activator.CreateInstance(type, inFlag, inStep);
    }
}
