namespace DesertWars
{
    using System.Linq;
    using DraviBex.SharedLogic;
    using DraviBex.SharedLogic.Modules;
    using DraviBex.Utils;
    using MessagePack;
    using UnityDI;
    using UnityEngine;

    /// <summary>
    /// Fills a bot seat of the room. The master client creates the bot's car as a scene object, so
    /// the room owns it and its view id (numbered down from PhotonNetwork.MAX_VIEW_IDS) is the unit
    /// id the server gave the seat. The car is one of the cars in the game at its first level, with
    /// its default weapon.
    /// </summary>
    public static class BotSpawner
    {
        public static GameObject Spawn(int unitId, byte teamByte, int spawnPointIndex)
        {
            // The bots and the HUD tell the sides apart by the player's team, which his car sets
            // only at its start: the scoreboard holds it already.
            var scoreboard = ContainerHolder.Container.Resolve<ScoreboardStateHolder>();
            CarScript.PlayerTeam = scoreboard.State.Players.First(p => p.UnitId == PhotonNetwork.player.ID).Team;
            var definitions = ContainerHolder.Container.Resolve<Definitions>();
            var carsModule = ContainerHolder.Container.Resolve<CarsModule>();
            var carDef = definitions.CarDefs.Where(c => c.IsInGame).ToList().RandomElement();
            var carState = new CarState
            {
                CarId = carDef.Id,
                UpgradeId = carsModule.GetFirstUpgrade(carDef.Id).Id,
                MainWeaponId = carDef.DefaultMainWeapon,
                // Empty: the weapon's first upgrade.
                MainWeaponUpgradeId = ""
            };
            string name = "Bot " + (PhotonNetwork.MAX_VIEW_IDS - unitId);
            return PhotonNetwork.InstantiateSceneObject("Car", Vector3.zero, Quaternion.identity, 0,
                new object[] { MessagePackSerializer.Serialize(carState), teamByte, spawnPointIndex, true, name });
        }
    }
}
