/*
 * Tracks tutorial progress as a numeric step plus two completion flags. The state and its command
 * payloads are serialized with MessagePack. TutorialModule changes the state through shared
 * commands and exposes the step as a TutorialStep enum.
 */
using MessagePack;
using DraviBex.SharedLogic.Modules;
using DraviBex.SharedLogicBase;
using UnityDI;

namespace S
{
[MessagePackObject(false)]
public class TutorialModule_NextStep { }
 
[MessagePackObject(false)]
public class TutorialModule_SetStep
{
    [Key(1)]
    public TutorialStep step { get; set; }
}
 
[MessagePackObject(false)]
public class TutorialModule_SetTutorialMissionFinished { }
}

namespace DraviBex.SharedLogic.Modules
{
[MessagePackObject(false)]
public class TutorialState
{
    [Key(0)]
    public int StepId = 0;
    [Key(1)]
    public bool TutorialMissionFinished = false;
    [Key(2)]
    public bool FirstBattleFinished = false;
}

public class TutorialModule : SharedLogicModule<TutorialState>
{
    [Dependency]
    private MoneyModule _moneyModule;

    /// <summary>
    /// StepId is cast directly to the enum, so a step moved past the last defined value by NextStep
    /// still casts without error.
    /// </summary>
    public TutorialStep CurrentStep => (TutorialStep) State.StepId;
    public bool TutorialMissionFinished => State.TutorialMissionFinished;
    public bool FirstBattleFinished => State.FirstBattleFinished;

    [SharedCommand]
    internal void NextStep()
    {
        State.StepId++;
    }
    
    [SharedCommand]
    internal void SetStep(TutorialStep step)
    {
        State.StepId = (int)step;

        if (step == TutorialStep.GoToGarage)
        {
            // Tops the ShotGun tokens up to exactly 2 when entering GoToGarage. With 0 tokens it
            // adds 2, with 1 it adds 1, and with 2 or more it adds nothing.
            var shotgunTokens = _moneyModule.Tokens("ShotGun");
            if (shotgunTokens < 2)
            {
                _moneyModule.AddTokens("ShotGun", 2 - shotgunTokens);
            }
        }
    }

    [SharedCommand]
    internal void SetTutorialMissionFinished()
    {
        State.TutorialMissionFinished = true;
    }

    /// <summary>
    /// Unlike the other setters, this one carries no [SharedCommand] attribute.
    /// </summary>
    internal void SetFirstBattleFinished()
    {
        State.FirstBattleFinished = true;
    }
}
}
