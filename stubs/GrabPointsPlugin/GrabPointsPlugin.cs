// Stand-in for the game server's Photon room plugin "GrabPointsPlugin": the rules of a GrabPoints match, run
// in process by the PUN stand-in when a room names it. Client messages come as event 11 (MessagePack bytes),
// server messages go as event 10 ({[0] = MessagePack bytes}). Its clock is PhotonNetwork.time (the frames).
using System;
using System.Collections.Generic;
using System.Linq;
using MessagePack;
using TestPlugins.DesertWars.Protobuff;

namespace GrabPointsPluginStub
{
	public class GrabPointsPlugin : IRoomPlugin
	{
		public const byte ServerMessageCode = 10;
		public const byte ClientMessageCode = 11;
		public const double SkirmishSeconds = 1;
		public const double PrepareSeconds = 3;
		public const double PickablePeriod = 10;
		public const int MaxPickables = 15;
		public const int CollectToWin = 10;
		public const int CountdownSeconds = 10;
		private const double Never = double.MaxValue;

		private readonly ScoreboardState _board = new ScoreboardState();
		private Room _room;
		private Action<int, byte, object> _send;
		private double _prepareAt = Never;
		private double _startAt = Never;
		private double _nextPickableAt = Never;
		private double _nextTickAt = Never;
		private int _pickables;
		private int _ticksLeft;
		private Team _countdownTeam;
		private bool _finished;

		private static double Now => PhotonNetwork.time + 1e-4;

		public void OnCreateRoom(Room room, Action<int, byte, object> sendEvent)
		{
			_room = room;
			_send = sendEvent;
		}

		// The first player takes seat 0; the other seats are bots. A bot's unit id is the view id its car gets
		// from the client's InstantiateSceneObject when its SpawnPlayer comes: the room's scene objects are
		// numbered from MAX_VIEW_IDS - 1 down, and the bots are the first.
		public void OnJoin(int actorNr)
		{
			if (_board.Players.Count > 0)
			{
				return;
			}
			var player = AddUnit(actorNr, 0);
			SendBoard();
			Send(actorNr, new DesertWarsServerMessage { InitPlayer = new InitPlayer() });
			Send(0, new DesertWarsServerMessage { Skirmish = new Skirmish() });
			SendSpawn(player, 0);
			for (int seat = 1; seat < _room.MaxPlayers; seat++)
			{
				SendSpawn(AddUnit(PhotonNetwork.MAX_VIEW_IDS - seat, seat), seat);
			}
			SendBoard();
			_prepareAt = Now + SkirmishSeconds;
		}

		public void OnEvent(int actorNr, byte code, object content)
		{
			if (code != ClientMessageCode || _finished)
			{
				return;
			}
			var message = MessagePackSerializer.Deserialize<DesertWarsClientMessage>((byte[])content);
			bool changed = false;
			if (message.OnPickupItem != null)
			{
				var unit = UnitOf(message.OnPickupItem.PlayerPhotonViewId);
				int item = message.OnPickupItem.ItemId;
				// Every client reports the same pickup: only the first moves the barrel.
				if (unit != null && !unit.Items.Contains(item))
				{
					RemoveItem(item);
					unit.Items.Add(item);
					changed = true;
				}
			}
			else if (message.OnDropItem != null)
			{
				changed = RemoveItem(message.OnDropItem.ItemId);
			}
			else if (message.RegisterDeath != null)
			{
				var killer = UnitOf(message.RegisterDeath.KillerId);
				var victim = UnitOf(message.RegisterDeath.VictimId);
				if (victim != null)
				{
					victim.Deaths++;
					changed = true;
				}
				if (killer != null && killer != victim)
				{
					killer.Kills++;
					changed = true;
				}
			}
			if (changed)
			{
				SendBoard();
				CheckCountdown();
			}
		}

		public void OnUpdate()
		{
			if (Now >= _prepareAt)
			{
				_prepareAt = Never;
				_startAt = Now + PrepareSeconds;
				Send(0, new DesertWarsServerMessage { PrepareToStart = new PrepareToStart() });
			}
			if (Now >= _startAt)
			{
				_startAt = Never;
				_nextPickableAt = Now;
				Send(0, new DesertWarsServerMessage { StartMatch = new StartMatch() });
			}
			if (Now >= _nextPickableAt)
			{
				_nextPickableAt += PickablePeriod;
				if (_pickables < MaxPickables)
				{
					_pickables++;
					Send(0, new DesertWarsServerMessage { SpawnPickable = new SpawnPickable() });
				}
			}
			if (Now >= _nextTickAt)
			{
				_nextTickAt += 1;
				if (_ticksLeft > 0)
				{
					Send(0, new DesertWarsServerMessage { CountdownTick = new CountdownTick { Team = _countdownTeam, Time = _ticksLeft-- } });
				}
				else
				{
					_finished = true;
					_nextTickAt = _nextPickableAt = Never;
					Send(0, new DesertWarsServerMessage { FinishMatch = new FinishMatch { Winner = _countdownTeam } });
				}
			}
		}

		// A team that holds CollectToWin barrels counts down; it stops when the team drops below.
		private void CheckCountdown()
		{
			var holder = Score(Team.Alpha) >= CollectToWin ? Team.Alpha : Score(Team.Beta) >= CollectToWin ? Team.Beta : Team.None;
			if (_countdownTeam != Team.None && holder != _countdownTeam)
			{
				_countdownTeam = Team.None;
				_nextTickAt = Never;
				Send(0, new DesertWarsServerMessage { CountdownCancel = new CountdownCancel() });
			}
			if (_countdownTeam == Team.None && holder != Team.None)
			{
				_countdownTeam = holder;
				_ticksLeft = CountdownSeconds;
				_nextTickAt = Now;
				Send(0, new DesertWarsServerMessage { CountdownStart = new CountdownStart { Team = holder } });
			}
		}

		// Seats alternate between the teams: 0 Alpha, 1 Beta, 2 Alpha...; the index counts within the team.
		private ScoreboardPlayerState AddUnit(int unitId, int seat)
		{
			var unit = new ScoreboardPlayerState { UnitId = unitId, Team = seat % 2 == 0 ? Team.Alpha : Team.Beta };
			_board.Players.Add(unit);
			return unit;
		}

		private void SendSpawn(ScoreboardPlayerState unit, int seat)
		{
			Send(0, new DesertWarsServerMessage { SpawnPlayer = new SpawnPlayer { PlayerId = unit.UnitId, Team = unit.Team, SpawnPointIndex = seat / 2 } });
		}

		// A player's views are numbered actor × MAX_VIEW_IDS + n; a bot's car view id is its unit id.
		private ScoreboardPlayerState UnitOf(int viewId)
		{
			int unitId = viewId > PhotonNetwork.MAX_VIEW_IDS ? viewId / PhotonNetwork.MAX_VIEW_IDS : viewId;
			return _board.Players.FirstOrDefault(p => p.UnitId == unitId);
		}

		private bool RemoveItem(int item)
		{
			var holder = _board.Players.FirstOrDefault(p => p.Items.Contains(item));
			return holder != null && holder.Items.Remove(item);
		}

		private int Score(Team team) => _board.Players.Where(p => p.Team == team).Sum(p => p.Items.Count);

		private void SendBoard()
		{
			_board.AlphaScore = Score(Team.Alpha);
			_board.BetaScore = Score(Team.Beta);
			Send(0, new DesertWarsServerMessage { ScoreboardState = _board });
		}

		private void Send(int actorNr, DesertWarsServerMessage message)
		{
			_send(actorNr, ServerMessageCode, new Dictionary<byte, object> { { 0, MessagePackSerializer.Serialize(message) } });
		}
	}
}
