/*
 * Contract over SkillzManager types: register tournament-begin and exit callbacks, get and set a
 * game flag, initialize with an id and environment, launch, report a score, abort, and return a
 * random int between min and max.
 */
using System;
using UnityEngine;

public interface ISkillzFactory
{
    void AssignSkillzTournamentWillBegin(SkillzManager.SkillResult tournamentWillBeginDelegate);

    void AssignSkillzWillExit(SkillzManager.SkillResult willExitDelegate);

    bool GetSkillzGame();

    void SetSkillzGame(bool skillzGameParam);

    void Init(string id, SkillzManager.SkillzEnvironment environment);

    void Launch(SkillzManager.SkillzOrientation orientation);

    void DisplayResult(int score);

    void AbortGame();

    int Random(int min, int max);
}
