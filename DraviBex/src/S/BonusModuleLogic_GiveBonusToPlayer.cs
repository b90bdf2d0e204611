/*
 * Empty MessagePack argument type for the parameterless GiveBonusToPlayer command.
 */
namespace S
{
    using MessagePack;

    [MessagePackObject]
    public class BonusModuleLogic_GiveBonusToPlayer
    {
    }
}
