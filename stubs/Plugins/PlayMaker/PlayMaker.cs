// Stand-in for PlayMaker: a PlayMakerFSM whose designer-made graph is absent; an event plays a fixed-length run from "Initial" to "End" (setting the IsEnd bool), "Reset" returns to "Initial".
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    // How long the stand-in takes from an event to its "End" state.
    public static float RunDuration = 0.5f;
    Fsm fsm;
    float left = -1f;
    public Fsm Fsm => fsm ??= new Fsm();

    public void SendEvent(string eventName)
    {
        if (eventName == "Reset")
        {
            left = -1f;
            Fsm.ActiveStateName = "Initial";
            Fsm.GetFsmBool("IsEnd").Value = false;
            return;
        }
        Fsm.ActiveStateName = eventName;
        Fsm.GetFsmBool("IsEnd").Value = false;
        left = RunDuration;
    }

    void Update()
    {
        if (left < 0) return;
        left -= Time.deltaTime;
        if (left > 0) return;
        left = -1f;
        Fsm.ActiveStateName = "End";
        Fsm.GetFsmBool("IsEnd").Value = true;
    }
}

namespace HutongGames.PlayMaker
{
    public class FsmInt { public int Value; }
    public class FsmFloat { public float Value; }
    public class FsmBool { public bool Value; }

    public class Fsm
    {
        readonly Dictionary<string, FsmInt> ints = new Dictionary<string, FsmInt>();
        readonly Dictionary<string, FsmFloat> floats = new Dictionary<string, FsmFloat>();
        readonly Dictionary<string, FsmBool> bools = new Dictionary<string, FsmBool>();
        public string ActiveStateName { get; internal set; } = "Initial";
        public FsmInt GetFsmInt(string name) => ints.TryGetValue(name, out var v) ? v : ints[name] = new FsmInt();
        public FsmFloat GetFsmFloat(string name) => floats.TryGetValue(name, out var v) ? v : floats[name] = new FsmFloat();
        public FsmBool GetFsmBool(string name) => bools.TryGetValue(name, out var v) ? v : bools[name] = new FsmBool();
    }
}
