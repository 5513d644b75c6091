// Stand-in for PlayMakerUtils of PlayMaker's Ecosystem utils package (global namespace; not available here):
// reads the value an FsmVar refers to (an FSM variable by name, else the variable it holds).
using HutongGames.PlayMaker;

public static class PlayMakerUtils
{
    public static object GetValueFromFsmVar(Fsm fromFsm, FsmVar fsmVar)
    {
        if (fsmVar == null) return null;
        var v = !string.IsNullOrEmpty(fsmVar.variableName) && fromFsm != null ? fromFsm.Variables.FindVariable(fsmVar.variableName) : fsmVar.NamedVar;
        return v?.RawValue;
    }
}
