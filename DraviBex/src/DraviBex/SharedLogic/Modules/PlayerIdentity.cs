/*
 * Holds the player's display name. A default state gets "Player" followed by a number drawn from
 * RandomInt(1000, 9999). A name the player sets wins over any later social network name. Every
 * accepted change schedules an event with the new name. The override flag is part of the
 * serialized state, so the player's choice survives reloads.
 */
using DraviBex.Serialization;
using DraviBex.SharedLogicBase;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
    public class PlayerIdentity : SharedLogicModule<PlayerIdentityState>
    {
        public ScheduledAction<string> OnPlayerNameChanged;

        [Dependency]
        private RandomModule _randomModule;

        public PlayerIdentity()
        {
            OnPlayerNameChanged = new ScheduledAction<string>(ScheduledActionCaller);
        }

        public override void MakeDefaultState()
        {
            base.MakeDefaultState();
            // The base default state is built first and the name is then set on it, so a draw of
            // 4821 gives Player4821.
            State.PlayerName = "Player" + _randomModule.RandomInt(1000, 9999);
        }

        [SharedCommand]
        internal void SetPlayerName(string name)
        {
            State.PlayerName = name;
            // Once this flag is set, SetSocialNetworkName stops changing the name, and nothing in
            // this code clears it.
            State.IsNameOverriddenByPlayer = true;
            OnPlayerNameChanged.Schedule(name);
        }

        [SharedCommand]
        internal void SetSocialNetworkName(string name)
        {
            // When the player has chosen a name, the call returns without changing anything or
            // scheduling an event.
            if (State.IsNameOverriddenByPlayer)
                return;

            State.PlayerName = name;
            OnPlayerNameChanged.Schedule(name);
        }

        public string PlayerName
        {
            get { return State.PlayerName; }
        }
    }

    [MessagePack.MessagePackObject(false)]
    public class PlayerIdentityState
    {
        [MessagePack.Key(0)]
        public string PlayerName;

        [MessagePack.Key(1)]
        public bool IsNameOverriddenByPlayer;
    }
}

namespace S
{
    [MessagePack.MessagePackObject(false)]
    public class PlayerIdentity_SetPlayerName
    {
        [MessagePack.Key(1)] public string name { get; set; }
    }

    [MessagePack.MessagePackObject(false)]
    public class PlayerIdentity_SetSocialNetworkName
    {
        [MessagePack.Key(1)] public string name { get; set; }
    }
}
