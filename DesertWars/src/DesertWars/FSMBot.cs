/*
 * Drives a bot's behaviour as a small state machine. The bot code feeds events to ProcessEvent and
 * reacts to each transition through the OnExitState and OnEnterState callbacks. The usual loop
 * runs CheckPickables, then ChooseTarget or Patrool, then AttackTarget or CollectBarrel. It
 * returns to CheckPickables when the target dies, the barrel is collected or the patrol point is
 * reached.
 */
namespace DesertWars
{
    /// <summary>
    /// The bot's state machine, shaped as GameStateFSM. A respawn or the countdown's timeout sends
    /// the bot back to CheckPickables from any state, and a hit from any state makes it attack.
    /// Events with no transition from the current state are ignored and fire no callbacks.
    /// </summary>
    public class FSMBot
    {
        public enum FsmState
        {
            Entry,
            CheckPickables,
            ChooseTarget,
            AttackTarget,
            CollectBarrel,
            Patrool
        }

        public enum FsmEvent
        {
            respawn,
            timeout,
            pickable_found,
            pickable_not_found,
            attack,
            collect,
            target_dead,
            collected,
            target_reached,
            on_damage
        }

        /// <summary>
        /// Empty delegates, so both callbacks can be invoked without a null check.
        /// </summary>
        public System.Action<FsmState> OnEnterState = delegate {};
        public System.Action<FsmState> OnExitState = delegate {};

        public FSMBot()
        {
            // Starts in Entry without firing OnEnterState.
            state = FsmState.Entry;
        }

        public FsmState state { get; private set; }

        public void ProcessEvent(FsmEvent evt)
        {
            // Global events are checked first, so they apply in every state, Entry included; for
            // example, on_damage in Patrool goes straight to AttackTarget.
            switch (evt)
            {
                // A respawn while already in CheckPickables still switches state, firing exit and
                // enter for that same state.
                case FsmEvent.respawn:
                case FsmEvent.timeout:
                    SwitchToState(FsmState.CheckPickables);
                    return;
                case FsmEvent.on_damage:
                    SwitchToState(FsmState.AttackTarget);
                    return;
            }

            // From Entry only the global events lead anywhere; any other event leaves the bot in
            // Entry.
            switch (state)
            {
                case FsmState.CheckPickables:
                    switch (evt)
                    {
                        case FsmEvent.pickable_found:
                            SwitchToState(FsmState.ChooseTarget);
                            break;
                        case FsmEvent.pickable_not_found:
                            SwitchToState(FsmState.Patrool);
                            break;
                    }
                    break;
                case FsmState.ChooseTarget:
                    switch (evt)
                    {
                        case FsmEvent.attack:
                            SwitchToState(FsmState.AttackTarget);
                            break;
                        case FsmEvent.collect:
                            SwitchToState(FsmState.CollectBarrel);
                            break;
                    }
                    break;
                case FsmState.AttackTarget:
                    if (evt == FsmEvent.target_dead)
                    {
                        SwitchToState(FsmState.CheckPickables);
                    }
                    break;
                case FsmState.CollectBarrel:
                    if (evt == FsmEvent.collected)
                    {
                        SwitchToState(FsmState.CheckPickables);
                    }
                    break;
                case FsmState.Patrool:
                    if (evt == FsmEvent.target_reached)
                    {
                        SwitchToState(FsmState.CheckPickables);
                    }
                    break;
            }
        }

        /// <summary>
        /// Exit fires while state still holds the old value and enter fires after it is set, so
        /// each handler sees the state it is leaving or entering.
        /// </summary>
        private void SwitchToState(FsmState newState)
        {
            OnExitState(state);
            state = newState;
            OnEnterState(state);
        }
    }
}
