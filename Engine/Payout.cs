using System;
using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// What a winning pays: Amount of RewardType. Unless FixedPayout is set, Amount is per unit of
    /// bet and is scaled by the bet and the winning's multiplier.
    /// </summary>
    public class Payout
    {
        public Payout()
        {
        }

        /// <summary>
        /// "symbol:type:count", for example "Cherry:Line:3".
        /// </summary>
        public string Key { get; set; }
        public string Type { get; set; }
        public string RewardType { get; set; }
        public string MachineCategory { get; set; }
        public string MachineName { get; set; }
        public Symbol Symbol { get; set; }
        public int Count { get; set; }
        public double Amount { get; set; }
        public bool FixedPayout { get; set; }

        public bool IsCredits
        {
            get { return RewardType == Resource.DEFAULT_CREDITS_RESOURCE; }
        }

        /// <summary>
        /// Throws when the payout cannot work. The symbol is not checked here: the config reader
        /// reports unknown symbol names itself, with the machine name.
        /// </summary>
        public void Validate()
        {
            if (string.IsNullOrEmpty(Type))
                throw new Exception("Payout " + Key + " has no type");

            if (Count <= 0)
                throw new Exception("Payout " + Key + " needs a count above 0");

            if (double.IsNaN(Amount) || Amount < 0)
                throw new Exception("Payout " + Key + " has an invalid amount " + Amount);
        }

        public virtual List<Symbol> GetMatchingSymbols()
        {
            List<Symbol> symbols = new List<Symbol>();
            if (Symbol != null)
            {
                symbols.Add(Symbol);
            }

            return symbols;
        }

        /// <summary>
        /// A new Resource holding what this payout grants for the bet and multiplier.
        /// </summary>
        public virtual Resource GetScaledPayout(double bet, User user, double multiplier, SpinOptions options = null)
        {
            double count = FixedPayout ? Amount : CalculatedScaledPayout(Amount, bet, user, multiplier, RewardType == "Exp");
            return new Resource() { Name = RewardType, Count = count };
        }

        /// <summary>
        /// Scales amount by the bet and the multiplier. Experience (isExp) scales the same way, as
        /// a spin's own experience grows with its bet; buffs that double experience are applied
        /// by the spin itself (it adds a second winning), so none are applied here.
        /// </summary>
        public static double CalculatedScaledPayout(double amount, double bet, User user, double multiplier, bool isExp)
        {
            return amount * bet * multiplier;
        }

        public override string ToString()
        {
            return Key ?? base.ToString();
        }
    }
}
