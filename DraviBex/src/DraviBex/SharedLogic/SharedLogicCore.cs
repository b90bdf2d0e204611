/*
 * Routes a serialized command to the game module method it names. The container's integer
 * CommandId picks one switch branch, and that branch deserializes CommandData with MessagePack
 * into a payload type named after the module and method. It then calls that method on the module
 * fetched through GetModule, passing payload fields through unchanged as arguments. Nine branches
 * hand the method's return value back to the caller through the generic T, and the rest leave T at
 * its default. Ids the switch does not list reach the end without touching any module and also
 * return default(T).
 */
namespace DraviBex.SharedLogic
{
    using DraviBex.SharedLogic.Modules;
    using DraviBex.SharedLogic;
    using DraviBex.SharedLogicBase;
    using MessagePack;

    /// <summary>
    /// Ties the shared logic base to the Definitions type and supplies the command dispatch used
    /// for auto commands.
    /// </summary>
    public class SharedLogicCore : SharedLogicDefault<Definitions> {

        /// <summary>
        /// Hands both arguments straight to the base constructor and keeps no state of its own;
        /// every branch below reaches modules only through GetModule.
        /// </summary>
        public SharedLogicCore(S.UserProfile profile, Definitions defs)
            : base(profile, defs) {

        }

        /// <summary>
        /// <paramref name="autoCommand"/> contains nested generated commands
        /// </summary>
        protected override T ProcessAutoCommand<T>(S.CommandContainer autoCommand)
        {
            // Stays default(T) unless a branch assigns it, which means null for reference types
            // and zero or false for value types; callers of commands whose module method returns
            // nothing get this value.
            var result = default(T);
            // Each case label is a fixed id, and C# rejects duplicate labels, so one id maps to
            // exactly one command; with no default branch an unlisted id is skipped without an
            // exception from this method.
            switch (autoCommand.CommandId)
            {
                // Example: CommandId 234276661 deserializes a RegisterResult payload and forwards
                // its battleResult and isPremium fields to the battle results module; nothing is
                // assigned to result, so the caller gets default(T).
                case 234276661:
                {
                    // Braces give this case its own scope; without them the local named command
                    // would clash with the same name declared in the other cases, because C#
                    // treats the whole switch block as one scope for locals.
                    var command = MessagePackSerializer.Deserialize<S.BattleResultsModule_RegisterResult>(autoCommand.CommandData);
                    GetModule<BattleResultsModule>().RegisterResult(command.battleResult, command.isPremium);
                    break;
                }
                case -1214200239:
                    // Commands without arguments still have their payload deserialized before the
                    // call, so a payload MessagePack cannot read throws here and the module method
                    // never runs.
                    MessagePackSerializer.Deserialize<S.BattleResultsModule_GivePremiumAccountBonus>(autoCommand.CommandData);
                    GetModule<BattleResultsModule>().GivePremiumAccountBonus();
                    break;
                case -656720877:
                    MessagePackSerializer.Deserialize<S.BattleResultsModule_TryOpenPremiumChest>(autoCommand.CommandData);
                    // The (T)(object) double cast boxes the method's return value and then
                    // converts it to T; if the caller's T is not exactly that return type the cast
                    // throws InvalidCastException at runtime, so for value types T must match for
                    // the unbox to succeed.
                    result = (T)(object)GetModule<BattleResultsModule>().TryOpenPremiumChest();
                    break;
                case 995583957:
                    MessagePackSerializer.Deserialize<S.BattleResultsModule_CleanResult>(autoCommand.CommandData);
                    GetModule<BattleResultsModule>().CleanResult();
                    break;
                case 313204739:
                    MessagePackSerializer.Deserialize<S.BonusModuleLogic_GiveBonusToPlayer>(autoCommand.CommandData);
                    GetModule<BonusModuleLogic>().GiveBonusToPlayer();
                    break;
                case 402261067:
                {
                    var command = MessagePackSerializer.Deserialize<S.CarsModule_SetActiveCar>(autoCommand.CommandData);
                    GetModule<CarsModule>().SetActiveCar(command.carId);
                    break;
                }
                case -1229499786:
                {
                    var command = MessagePackSerializer.Deserialize<S.CarsModule_SetActiveWeapon>(autoCommand.CommandData);
                    GetModule<CarsModule>().SetActiveWeapon(command.weaponId);
                    break;
                }
                case 1779160073:
                {
                    var command = MessagePackSerializer.Deserialize<S.CarsModule_UnlockCar>(autoCommand.CommandData);
                    GetModule<CarsModule>().UnlockCar(command.carId);
                    break;
                }
                case 19103018:
                {
                    var command = MessagePackSerializer.Deserialize<S.ChestModule_GiveChestById>(autoCommand.CommandData);
                    // Worked trace: for CommandId 19103018 the data becomes a GiveChestById
                    // payload, its chestId goes to the chest module, and the returned value
                    // becomes result, so the caller must request that method's return type as T.
                    result = (T)(object)GetModule<ChestModule>().GiveChestById(command.chestId);
                    break;
                }
                case 2097082761:
                {
                    var command = MessagePackSerializer.Deserialize<S.ChestModule_GiveChestByRarity>(autoCommand.CommandData);
                    // Same shape as the chest-by-id branch, but the chest is chosen by the
                    // payload's chestRarity instead of an id.
                    result = (T)(object)GetModule<ChestModule>().GiveChestByRarity(command.chestRarity);
                    break;
                }
                case -868424020:
                    MessagePackSerializer.Deserialize<S.ChestSlotsModule_AddChest>(autoCommand.CommandData);
                    GetModule<ChestSlotsModule>().AddChest();
                    break;
                case 1620688362:
                {
                    var command = MessagePackSerializer.Deserialize<S.ChestSlotsModule_StartOpeningChest>(autoCommand.CommandData);
                    // Starting to open a slot, trying to open it and instant opening all take the
                    // payload's slotIndex and return the module's answer to the caller; the latter
                    // two also pass isPremium.
                    result = (T)(object)GetModule<ChestSlotsModule>().StartOpeningChest(command.slotIndex);
                    break;
                }
                case 1167031912:
                {
                    var command = MessagePackSerializer.Deserialize<S.ChestSlotsModule_TryOpenChest>(autoCommand.CommandData);
                    result = (T)(object)GetModule<ChestSlotsModule>().TryOpenChest(command.slotIndex, command.isPremium);
                    break;
                }
                case 1318206679:
                {
                    var command = MessagePackSerializer.Deserialize<S.ChestSlotsModule_TryInstantOpenAndGiveRewardsFromChest>(autoCommand.CommandData);
                    result = (T)(object)GetModule<ChestSlotsModule>().TryInstantOpenAndGiveRewardsFromChest(command.slotIndex, command.isPremium);
                    break;
                }
                case -1510750099:
                {
                    var command = MessagePackSerializer.Deserialize<S.ChestSlotsModule_ReduceTimeByAd>(autoCommand.CommandData);
                    // Ad time reduction and the debug open by tag act on the slot module but
                    // return nothing, so result stays default for them.
                    GetModule<ChestSlotsModule>().ReduceTimeByAd(command.slotIndex);
                    break;
                }
                case 2056184350:
                {
                    var command = MessagePackSerializer.Deserialize<S.ChestSlotsModule_DebugOpenChestByTag>(autoCommand.CommandData);
                    GetModule<ChestSlotsModule>().DebugOpenChestByTag(command.tag);
                    break;
                }
                case 1438882687:
                {
                    var command = MessagePackSerializer.Deserialize<S.DesertWarsChestModule_BuyChestByTag>(autoCommand.CommandData);
                    // Of the two desert wars chest commands, only buying by tag returns a value to
                    // the caller.
                    result = (T)(object)GetModule<DesertWarsChestModule>().BuyChestByTag(command.chestTag);
                    break;
                }
                case -351923932:
                {
                    var command = MessagePackSerializer.Deserialize<S.DesertWarsChestModule_DebugGiveReward>(autoCommand.CommandData);
                    GetModule<DesertWarsChestModule>().DebugGiveReward(command.rewardId);
                    break;
                }
                case -1569100049:
                    MessagePackSerializer.Deserialize<S.KingChestModule_TryOpenChest>(autoCommand.CommandData);
                    // This TryOpenChest belongs to the king chest module and has its own id and
                    // payload type, separate from the slot module's TryOpenChest that takes slot
                    // and premium arguments.
                    result = (T)(object)GetModule<KingChestModule>().TryOpenChest();
                    break;
                case -1170177928:
                    MessagePackSerializer.Deserialize<S.KingChestModule_DebugGetAllStars>(autoCommand.CommandData);
                    GetModule<KingChestModule>().DebugGetAllStars();
                    break;
                case 331091440:
                {
                    var command = MessagePackSerializer.Deserialize<S.DesertWarsLeaderboardModule_DebugSetHonorPoints>(autoCommand.CommandData);
                    GetModule<DesertWarsLeaderboardModule>().DebugSetHonorPoints(command.points);
                    break;
                }
                case 1724868901:
                {
                    var command = MessagePackSerializer.Deserialize<S.ExperienceModule_DebugSetLevel>(autoCommand.CommandData);
                    GetModule<ExperienceModule>().DebugSetLevel(command.level);
                    break;
                }
                case -2032899146:
                    // The kill, death and played-game counters are called with no arguments; only
                    // travelled distance takes a value from the payload, its distance field.
                    MessagePackSerializer.Deserialize<S.GameStatisticsModule_AddKill>(autoCommand.CommandData);
                    GetModule<GameStatisticsModule>().AddKill();
                    break;
                case 194373126:
                    MessagePackSerializer.Deserialize<S.GameStatisticsModule_AddDeath>(autoCommand.CommandData);
                    GetModule<GameStatisticsModule>().AddDeath();
                    break;
                case 1569198213:
                {
                    var command = MessagePackSerializer.Deserialize<S.GameStatisticsModule_AddTravelledDistance>(autoCommand.CommandData);
                    GetModule<GameStatisticsModule>().AddTravelledDistance(command.distance);
                    break;
                }
                case -1172960345:
                    MessagePackSerializer.Deserialize<S.GameStatisticsModule_AddPlayedGames>(autoCommand.CommandData);
                    GetModule<GameStatisticsModule>().AddPlayedGames();
                    break;
                case -2047417023:
                {
                    var command = MessagePackSerializer.Deserialize<S.LockerModule_Unlock>(autoCommand.CommandData);
                    GetModule<LockerModule>().Unlock(command.lockerId);
                    break;
                }
                case -1144706171:
                {
                    var command = MessagePackSerializer.Deserialize<S.MessagesModule_RegisterMessage>(autoCommand.CommandData);
                    GetModule<MessagesModule>().RegisterMessage(command.fbId);
                    break;
                }
                case 1957550344:
                {
                    var command = MessagePackSerializer.Deserialize<S.MoneyModule_ConvertHardToSoft>(autoCommand.CommandData);
                    // Currency conversion is the only money command whose value reaches the
                    // caller; the debug add commands pass their count straight through, and the
                    // token variant also passes an id.
                    result = (T)(object)GetModule<MoneyModule>().ConvertHardToSoft(command.toConvert);
                    break;
                }
                case 1862611487:
                {
                    var command = MessagePackSerializer.Deserialize<S.MoneyModule_DebugAddSoft>(autoCommand.CommandData);
                    GetModule<MoneyModule>().DebugAddSoft(command.count);
                    break;
                }
                case -513299317:
                {
                    var command = MessagePackSerializer.Deserialize<S.MoneyModule_DebugAddHard>(autoCommand.CommandData);
                    GetModule<MoneyModule>().DebugAddHard(command.count);
                    break;
                }
                case 1448584898:
                {
                    var command = MessagePackSerializer.Deserialize<S.MoneyModule_DebugAddTokens>(autoCommand.CommandData);
                    GetModule<MoneyModule>().DebugAddTokens(command.id, command.count);
                    break;
                }
                case 1555876551:
                    MessagePackSerializer.Deserialize<S.MyTestModuleLogic_IncrementMoney>(autoCommand.CommandData);
                    GetModule<MyTestModuleLogic>().IncrementMoney();
                    break;
                case -1644153916:
                    MessagePackSerializer.Deserialize<S.MyTestModuleLogic_AnotherTestCommand>(autoCommand.CommandData);
                    GetModule<MyTestModuleLogic>().AnotherTestCommand();
                    break;
                case -1424647763:
                {
                    var command = MessagePackSerializer.Deserialize<S.MyTestModuleLogic_AddByDefinition>(autoCommand.CommandData);
                    GetModule<MyTestModuleLogic>().AddByDefinition(command.id);
                    break;
                }
                case 1883073716:
                {
                    // This SetPlayerName belongs to MyTestModuleLogic and is distinct from
                    // PlayerIdentity's SetPlayerName below, with its own id and payload type, so
                    // the two never route to each other.
                    var command = MessagePackSerializer.Deserialize<S.MyTestModuleLogic_SetPlayerName>(autoCommand.CommandData);
                    GetModule<MyTestModuleLogic>().SetPlayerName(command.newName);
                    break;
                }
                case 1365639986:
                {
                    var command = MessagePackSerializer.Deserialize<S.NotificationModule_AddNotification>(autoCommand.CommandData);
                    // The whole notification object from the payload is forwarded, whereas
                    // RemoveNotification below takes no argument.
                    GetModule<NotificationModule>().AddNotification(command.notification);
                    break;
                }
                case 1610553206:
                    MessagePackSerializer.Deserialize<S.NotificationModule_RemoveNotification>(autoCommand.CommandData);
                    GetModule<NotificationModule>().RemoveNotification();
                    break;
                case -2003849834:
                    MessagePackSerializer.Deserialize<S.OffersModule_UpdateOffers>(autoCommand.CommandData);
                    // Offers are refreshed with no arguments and bought by the payload's
                    // offerBankId.
                    GetModule<OffersModule>().UpdateOffers();
                    break;
                case -679743735:
                {
                    var command = MessagePackSerializer.Deserialize<S.OffersModule_BuyOffer>(autoCommand.CommandData);
                    GetModule<OffersModule>().BuyOffer(command.offerBankId);
                    break;
                }
                case 1686338708:
                {
                    var command = MessagePackSerializer.Deserialize<S.PlayerIdentity_SetPlayerName>(autoCommand.CommandData);
                    GetModule<PlayerIdentity>().SetPlayerName(command.name);
                    break;
                }
                case -427294511:
                {
                    var command = MessagePackSerializer.Deserialize<S.PlayerIdentity_SetSocialNetworkName>(autoCommand.CommandData);
                    GetModule<PlayerIdentity>().SetSocialNetworkName(command.name);
                    break;
                }
                case 1201249400:
                {
                    var command = MessagePackSerializer.Deserialize<S.PremiumShopModule_ClaimItem>(autoCommand.CommandData);
                    // skuId and receipt from the payload go to ClaimItem together; no value is
                    // returned to the caller.
                    GetModule<PremiumShopModule>().ClaimItem(command.skuId, command.receipt);
                    break;
                }
                case -1031356253:
                {
                    var command = MessagePackSerializer.Deserialize<S.PropertyModule_BuyProperty>(autoCommand.CommandData);
                    // Buying, marking as owned and marking as spotted all key on an id from the
                    // payload; the spotted command's field is named id rather than propertyId.
                    GetModule<PropertyModule>().BuyProperty(command.propertyId);
                    break;
                }
                case -1022893558:
                {
                    var command = MessagePackSerializer.Deserialize<S.PropertyModule_SetPropertyAsOwned>(autoCommand.CommandData);
                    GetModule<PropertyModule>().SetPropertyAsOwned(command.propertyId);
                    break;
                }
                case 2100917234:
                {
                    var command = MessagePackSerializer.Deserialize<S.PropertyModule_SetSpotted>(autoCommand.CommandData);
                    GetModule<PropertyModule>().SetSpotted(command.id);
                    break;
                }
                case -628731018:
                    MessagePackSerializer.Deserialize<S.QuestEventsModule_UpdateEvent>(autoCommand.CommandData);
                    GetModule<QuestEventsModule>().UpdateEvent();
                    break;
                case -1393022317:
                {
                    var command = MessagePackSerializer.Deserialize<S.QuestModule_IncrementQuestByTypeSL>(autoCommand.CommandData);
                    // The two increment commands differ in key: this one passes questType with
                    // increment, the next passes questId with delta.
                    GetModule<QuestModule>().IncrementQuestByTypeSL(command.questType, command.increment);
                    break;
                }
                case -804880763:
                {
                    var command = MessagePackSerializer.Deserialize<S.QuestModule_IncrementQuestById>(autoCommand.CommandData);
                    GetModule<QuestModule>().IncrementQuestById(command.questId, command.delta);
                    break;
                }
                case 1035387044:
                {
                    var command = MessagePackSerializer.Deserialize<S.QuestModule_GiveQuestRevenue>(autoCommand.CommandData);
                    // doubleRevenue is forwarded as the second argument, and the revenue call's
                    // outcome is not returned.
                    GetModule<QuestModule>().GiveQuestRevenue(command.questId, command.doubleRevenue);
                    break;
                }
                case 1294315259:
                {
                    var command = MessagePackSerializer.Deserialize<S.QuestModule_RerollQuest>(autoCommand.CommandData);
                    GetModule<QuestModule>().RerollQuest(command.questId);
                    break;
                }
                case 1540732612:
                {
                    var command = MessagePackSerializer.Deserialize<S.QuestModule_QuestWatchAds>(autoCommand.CommandData);
                    GetModule<QuestModule>().QuestWatchAds(command.id);
                    break;
                }
                case 756608060:
                    MessagePackSerializer.Deserialize<S.TutorialModule_NextStep>(autoCommand.CommandData);
                    // NextStep carries no step number, while SetStep passes an explicit one from
                    // the payload.
                    GetModule<TutorialModule>().NextStep();
                    break;
                case 1106822301:
                {
                    var command = MessagePackSerializer.Deserialize<S.TutorialModule_SetStep>(autoCommand.CommandData);
                    GetModule<TutorialModule>().SetStep(command.step);
                    break;
                }
                case 1044629707:
                    MessagePackSerializer.Deserialize<S.TutorialModule_SetTutorialMissionFinished>(autoCommand.CommandData);
                    GetModule<TutorialModule>().SetTutorialMissionFinished();
                    break;
                case 1873632470:
                {
                    var command = MessagePackSerializer.Deserialize<S.UpgradesModule_BuyUpgrade>(autoCommand.CommandData);
                    // Only BuyUpgrade carries data, an upgradeInfo object; speeding up and using a
                    // ready upgrade take no arguments.
                    GetModule<UpgradesModule>().BuyUpgrade(command.upgradeInfo);
                    break;
                }
                case -1432991162:
                    MessagePackSerializer.Deserialize<S.UpgradesModule_SpeedUpUpgrade>(autoCommand.CommandData);
                    GetModule<UpgradesModule>().SpeedUpUpgrade();
                    break;
                case -1909697591:
                    MessagePackSerializer.Deserialize<S.UpgradesModule_UseReadyUpgrade>(autoCommand.CommandData);
                    GetModule<UpgradesModule>().UseReadyUpgrade();
                    break;
                case 1868674639:
                {
                    var command = MessagePackSerializer.Deserialize<S.WeaponsModule_UnlockWeapon>(autoCommand.CommandData);
                    // Last branch; after it control joins the unmatched ids at the return.
                    GetModule<WeaponsModule>().UnlockWeapon(command.weaponId);
                    break;
                }
            }

            // Returns the assigned value for the nine value-returning commands and default(T) for
            // every other command, including unknown ids.
            return result;
        }
    }
}
