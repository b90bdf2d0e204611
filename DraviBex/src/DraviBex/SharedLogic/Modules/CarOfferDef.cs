/*
 * An offer row that links a car and a bank entry by their Id strings and adds an integer discount.
 */
using System;

namespace DraviBex.SharedLogic.Modules
{
    [Serializable]
    public class CarOfferDef
    {
        public string Id;
        public string CarId;
        public string BankId;
        public int Discount;
    }
}
