/*
 * Serializable record giving a property's id and its in-game and real-money prices.
 */
using System;
using MessagePack;

namespace DraviBex.SharedLogic.Modules
{
    [Serializable]
    public class PropertyDef
    {
        public string Id;             
        public int PriceIngame;
        public int PriceReal;
    }
}
