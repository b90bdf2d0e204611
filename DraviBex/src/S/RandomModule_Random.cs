/*
 * Declares an empty MessagePack-serializable payload type with no fields.
 */
using MessagePack;
using DraviBex.Serialization;
using DraviBex.SharedLogic.Modules;
using DraviBex.SharedLogicBase;
using UnityDI;

namespace S
{
[MessagePackObject(false)]
public class RandomModule_Random
{

}
}
