/*
 * Spins a configurable slot machine for one user and applies every effect of the spin to that
 * user. Reel stops come from a weighted random draw, or in managed mode from a stored result whose
 * type GetManagedResultType chooses. Buffs and features then shape the visible grid.
 * CalculateResultsForLayout scores paylines, scatters, anticipation and hype. Spin charges the bet
 * resource, grants experience and machine XP, applies winnings, conditional grants and trades, and
 * advances achievements on high-roller machines. Features built in the constructor get
 * PreSpinUpdate before scoring and PostSpinUpdate in reverse order afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Security.Cryptography;
using Engine.Machine;

namespace Engine
{
    /// <summary>
    /// Keeps one machine's config, an optional pool of managed results, its own Random and an
    /// ordered feature list. Buffs, resources, spin counters and result mode are read from and
    /// written to the User passed into each call.
    /// </summary>
    public class SlotMachine : ISlotMachine
    {
        /// <summary>
        /// Sets which result modes GetManagedResultType may move a user into. Default allows both
        /// Up and Down, NeutralOnly forces Neutral, NeutralUp allows Up but not Down, and
        /// NeutralDown allows Down but not Up.
        /// </summary>
        public enum ManagedMode
        {
            Default,
            NeutralOnly,
            NeutralUp,
            NeutralDown
        }

        /// <summary>
        /// Seeded from RandSeed. Used for managed result picks, super stack symbol choice,
        /// progressive jackpot rolls and random resource grants, and for reel draws when
        /// SpinOptions supplies no PRNG.
        /// </summary>
        private Random Rand;
        private SlotConfig config;
        /// <summary>
        /// Results keyed by ResultType. Spin and GetManagedResultType index into it whenever
        /// SpinOptions.ManagedMode is set, so it must be non-null for managed spins.
        /// </summary>
        private MachineResultCollection resultsCollection;

        /// <summary>
        /// One shared generator that only hands out seeds, so instances draw their seeds from a
        /// single sequence rather than each seeding itself.
        /// </summary>
        private static Random RandSeed = new Random();

        public SlotConfig Config
        {
            get { return config; }
        }

        /// <summary>
        /// Set only in the constructor, when the global config has a progressive entry for this
        /// machine's name; otherwise it stays null, and Spin throws if the spin options ask for a
        /// progressive jackpot.
        /// </summary>
        public ProgressiveJackpotMachine jackpotMachine
        {
            get;
            private set;
        }

        public String GetBetResourceName()
        {
            return Config.BetResource;
        }

        /// <summary>
        /// Features are added in a fixed order: wild burst, then breaking chains, then machine
        /// progression. That is the PreSpinUpdate order, and PostSpinUpdate walks it backwards.
        /// results may be left null only if managed spins are never requested.
        /// </summary>
        public SlotMachine(SlotConfig slotConfig, MachineResultCollection results = null, List<ISlotFeatureParams> featureParams = null)
        {
            config = slotConfig;
            // Each instance gets its own Random, seeded from the shared RandSeed sequence.
            Rand = new Random(RandSeed.Next());
            resultsCollection = results;

            // Created before any feature is added, so the Add calls below and later GetFeature and
            // AddFeature calls find a list.
            Features = new List<ISlotFeature>();

            //Progressive jackpots
            if (GameConfig.Instance.HasProgressiveConfigForMachine(slotConfig.Name))
            {
                ProgressiveJackpotConfig progConfig = GameConfig.Instance.GetProgressiveConfigForMachine(slotConfig.Name);

                jackpotMachine = new ProgressiveJackpotMachine(progConfig);
            }

            //Wild Bursts
            if (slotConfig.WildBurstOptions != null)
            {
                Features.Add(new WildBurstSlotFeature(slotConfig));
            }

            //Breaking Chains
            if (featureParams != null)
            {
                // Only the first BreakingChainsSlotFeatureParams in the list is used. A missing or
                // disabled entry adds no chain feature, and so does a null starting layout.
                BreakingChainsSlotFeatureParams chainFeatureParams = featureParams.FirstOrDefault(p => p is BreakingChainsSlotFeatureParams) as BreakingChainsSlotFeatureParams;

                if (chainFeatureParams != null && chainFeatureParams.IsEnabled)
                {
                    ChainLayout startingLayout = BreakingChainsSlotFeature.GetStartingLayout(slotConfig, chainFeatureParams);

                    if (startingLayout != null)
                    {
                        // The feature gets a DeepCopy of the starting layout rather than the
                        // object GetStartingLayout returned.
                        Features.Add(new BreakingChainsSlotFeature(startingLayout.DeepCopy()));
                    }
                }
            }

            //Machine Progression
            if (slotConfig.MachineProgressionConfigs != null)
            {
                Features.Add(new MachineProgressionFeature(slotConfig));
            }
        }

        /// <summary>
        /// Ordered feature list, visible to subclasses. AddFeature appends, so a feature added
        /// later runs last in PreSpinUpdate and first in PostSpinUpdate.
        /// </summary>
        protected List<ISlotFeature> Features { get; set; }

        /// <summary>
        /// A PRNG supplied in the options takes priority over the instance Rand. Spin uses this
        /// only to draw reel stops.
        /// </summary>
        private int NextInt(SpinOptions options)
        {
            if (options.PRNG != null)
            {
                return options.PRNG.NextInt();
            }
            else
                return Rand.Next();
        }

        /// <summary>
        /// Same priority rule as NextInt. GetManagedResultType uses it for the 40% any-win roll and
        /// for the weighted result-type draw.
        /// </summary>
        private double NextDouble(SpinOptions options)
        {
            if (options.PRNG != null)
            {
                return options.PRNG.NextDouble();
            }
            else
                return Rand.NextDouble();
        }

        /// <summary>
        /// Bets defined on the machine win. An empty list from the machine config falls back to the
        /// global bets for that level.
        /// </summary>
        public List<Bet> GetBetsForLevel(int level)
        {
            List<Bet> bets = config.GetBetsForLevel(level);

            if (bets.Count == 0)
                return GameConfig.Instance.GetBetsForLevel(level);

            return bets;
        }

        /// <summary>
        /// With ScalingBet, the user must hold at least the bet amount of the bet resource. Without
        /// it, a spin costs one unit, so holding 1 is enough. Example: ScalingBet, bet 50 and 40
        /// held returns false; non-scaling with 40 held returns true.
        /// </summary>
        public bool CanSpin(double bet, User user)
        {
            Resource relevantResource = user.GetResource(Config.BetResource);

            if (config.ScalingBet && relevantResource.Count < bet)
            {
                return false;
            }
            else if (!config.ScalingBet && relevantResource.Count < 1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs one spin from start to end. While RetryCount is positive and no winning pays
        /// Credits, it calls itself again, lowering RetryCount on each pass. Every pass runs the
        /// feature updates and the jackpot check, but only the final pass reaches the cost,
        /// experience and reward steps, because those come after the retry check.
        /// </summary>
        public Spin Spin(double bet, User user, SpinOptions options)
        {
            bool hasFreeSpins = false;
            // Kept so a retry re-enters Spin with the bet before user.BetMultiplier is applied;
            // passing the scaled bet would multiply it a second time.
            double unscaledBet = bet;

            // From here on, bet is the multiplied amount, used for the cost of scaling machines,
            // experience and win-tier thresholds.
            bet = bet * user.BetMultiplier;

            MachineSymbols visibleSymbols = new MachineSymbols();
            List<DisplayMechanic> displayMechanics = new List<DisplayMechanic>();
            List<Buff> spawnedBuffs = new List<Buff>();
            List<Buff> removeBuffs = new List<Buff>();

            // Buffs valid for this machine name and bet resource. The loop expires finished
            // melting stickies and locked reels and drops one-spin display buffs before this spin
            // spawns new ones.
            List<Buff> activeBuffs = user.BuffManager.GetValidActiveBuffs(config.Name, config.BetResource);

            foreach (Buff buff in activeBuffs)
            {
                if (buff is MeltingStickySymbolBuff)
                {
                    MeltingStickySymbolBuff stickyBuff = buff as MeltingStickySymbolBuff;
                    // A melting sticky with no turns left is removed now. One still running that
                    // awards free spins makes this spin free, because hasFreeSpins later sets the
                    // cost to 0.
                    if (stickyBuff.TurnsRemaining <= 0)
                        removeBuffs.Add(stickyBuff);

                    else if (stickyBuff.AwardFreeSpins)
                        hasFreeSpins = true;
                }
                else if (buff is LockedReelBuff)
                {
                    LockedReelBuff reelLockBuff = buff as LockedReelBuff;
                    if (reelLockBuff.TurnsRemaining <= 0)
                        removeBuffs.Add(buff);
                }
                // Sync Hidden and StackBuffs must be removed on the next spin they show up
                else if (
                    buff is SyncHiddenSymbolBuff ||
                    buff is SuperStackSymbolBuff ||
                    buff is SuperStackVisualBuff ||
                    buff is SuperSymbolReplaceBuff ||
                    buff is SuperSymbolVisualBuff)
                {
                    removeBuffs.Add(buff);
                }
            }

            for (int i = 0; i < removeBuffs.Count; i++)
            {
                user.BuffManager.ActiveBuffs.Remove(removeBuffs[i]);
            }

            // Fetched before this spin changes any resource, so the completion check near the end
            // tests the achievements that were active when the spin began.
            List<Engine.Config.Achievement> allAchievements = GameConfig.Instance.GetActiveAchievements(user);

            List<int> reelPositions = new List<int>();
            List<int> reelShiftAmounts = new List<int>();
            WeightedResultString result = null;
            List<int> requiredReelPositions = null;
            // Managed mode picks a ResultType first, then a stored result of that type supplies
            // one reel stop per reel. Any sticky mechanics come from the predetermined branch
            // further down.
            if (options.ManagedMode)
            {
                // Only the Credits bet resource uses the spin-count thresholds. Any other bet
                // resource passes true, and GetManagedResultType goes straight to the band and
                // weight logic.
                bool loseWithWin = config.BetResource != "Credits";
                result = resultsCollection.GetResult(GetManagedResultType(user, options, loseWithWin), Rand);
                requiredReelPositions = result.GetReelPositions();
            }
            foreach (WeightedReelLayout reel in config.Layout)
            {
                int reelPosition = 0;
                // Indexed by how many reels are already placed, so the stored result must hold at
                // least one stop per reel in Layout.
                if (options.ManagedMode)
                    reelPosition = requiredReelPositions[reelPositions.Count];
                else
                {
                    // Total weight of the strip after LuckFactor is applied. A strip whose weights
                    // add up to zero makes the modulo below throw DivideByZeroException.
                    int maxWeight = 0;

                    foreach (WeightedSymbol symbol in reel)
                    {
                        maxWeight += symbol.GetWeight(options.LuckFactor);
                    }
                    int selectedWeight = NextInt(options) % maxWeight;
                    int currentAmount = 0;
                    // Walks the cumulative weights until the running total passes the drawn value.
                    // Example: weights 5, 3, 2 and selectedWeight 6: index 0 reaches 5, not above
                    // 6; index 1 reaches 8, above 6, so the reel stops at position 1.
                    for (int i = 0; i < reel.Count; i++)
                    {
                        if (currentAmount + reel[i].GetWeight(options.LuckFactor) > selectedWeight)
                        {
                            break;
                        }

                        reelPosition += 1;
                        currentAmount += reel[i].GetWeight(options.LuckFactor);
                    }

                    // The walk can only run off the end if no cumulative total exceeds
                    // selectedWeight. This guard turns that into an exception instead of an
                    // out-of-range read later.
                    if (reelPosition >= reel.Count)
                        throw new Exception("Index issue!!!");

                    if (options.Verbose)
                        Console.WriteLine("Index: " + reelPosition + " " + maxWeight);
                }

                //Moved the curve calc a little to avoid a repeat for loop without having to cache weighteds
                reelPositions.Add(reelPosition);
                // Moves this reel's visible window by up to two symbols, depending on the shift
                // tags of the symbols shown. Rows are scanned top to bottom, and a later matching
                // row overwrites an earlier value.
                int reelShiftAmount = 0;

                for (int i = 0; i < config.VisibleSymbolsPerReel; i++)
                {
                    Symbol symbol = null;
                    // Rows wrap around the strip. Example: a 20-symbol strip at position 19 with 3
                    // rows reads indexes 19, 0 and 1.
                    int ID = ((reelPosition + i) % reel.Count);

                    symbol = reel[ID].Symbol;
                    WeightedSymbol weightedSymbol = reel[ID];

                    if (symbol != null)
                    {
                        //See if we should shift this reel to the next position next spin (SUPER STACK)
                        if (this.Config.MachineType == "Classic")
                        {
                            // Classic machines shift by one at most. A '+' or '+-' symbol on the
                            // second-to-last row gives +1, and a '-' or '+-' symbol on row 1 gives
                            // -1. With 3 rows both tests look at row 1, and the '+' test runs
                            // first, so '+-' there gives +1.
                            if (i == (config.VisibleSymbolsPerReel - 2) && (weightedSymbol.ShiftType == "+" || weightedSymbol.ShiftType == "+-"))
                            {
                                reelShiftAmount = 1;
                            }
                            else if (i == 1 && (weightedSymbol.ShiftType == "-" || weightedSymbol.ShiftType == "+-"))
                            {
                                reelShiftAmount = -1;
                            }
                        }
                        else
                        {
                            // Other machines shift by up to two. A '+' on the last row gives +2
                            // and on the second-to-last row +1; a '-' on row 0 gives -2 and on row
                            // 1 -1. Example with 4 rows: '-' on row 0 and then '+' on row 3 ends
                            // at +2.
                            if (i >= (config.VisibleSymbolsPerReel - 2) && (weightedSymbol.ShiftType == "+" || weightedSymbol.ShiftType == "+-"))
                            {
                                if (i == (config.VisibleSymbolsPerReel - 1))
                                    reelShiftAmount = 2;
                                else if (i == (config.VisibleSymbolsPerReel - 2))
                                    reelShiftAmount = 1;
                            }
                            else if (i <= 1 && (weightedSymbol.ShiftType == "-" || weightedSymbol.ShiftType == "+-"))
                            {
                                if (i == 0)
                                    reelShiftAmount = -2;
                                else if (i == 1)
                                    reelShiftAmount = -1;
                            }
                        }
                    }
                }

                //Moved the curve calc a little to avoid a repeat for loop without having to cache weighteds
                ReelSymbols reelSymbols = new ReelSymbols();
                // Recorded per reel and later returned to the caller as PositionShifts.
                reelShiftAmounts.Add(reelShiftAmount);

                for (int i = 0; i < config.VisibleSymbolsPerReel; i++)
                {
                    Symbol symbol = null;
                    // Adding reel.Count before the modulo keeps a negative shift inside the strip.
                    // Example: 20 symbols, position 0, shift -2, row 0 gives (0 + 0 - 2 + 20) % 20
                    // = 18.
                    int ID = ((reelPosition + i + reelShiftAmount + reel.Count) % reel.Count);

                    symbol = reel[ID].Symbol;

                    // Every shown cell must resolve to a symbol; a null at a shown index throws.
                    if (symbol != null)
                    {
                        reelSymbols.Add(symbol);
                    }
                    else
                    {
                        throw new Exception("Symbol not found!");
                    }
                }

                visibleSymbols.Add(reelSymbols);
            }

            // Wilds and MeltingWilds spawn sticky buffs from the drawn grid in both random and
            // managed spins. The other patterns split into a random branch and a predetermined
            // branch driven by the managed result.
            if (!string.IsNullOrEmpty(this.Config.StickyPattern) && config.StickyPattern == "Wilds")
            {
                for (int x = 0; x < visibleSymbols.Count; x++)
                {
                    for (int y = 0; y < visibleSymbols[x].Count; y++)
                    {
                        spawnedBuffs.AddRange(user.BuffManager.TryAddStickyWild(x, y, visibleSymbols[x][y], config.Name, config.BetResource));
                    }
                }
            }
            else if (!string.IsNullOrEmpty(this.Config.StickyPattern) && config.StickyPattern == "MeltingWilds")
            {
                // StickyClearPattern is read as 'Spins:N'. Any other shape keeps the default of 3
                // melting spins; 'Spins:5' gives 5. A non-numeric N makes Convert.ToInt32 throw.
                string[] pieces = config.StickyClearPattern.Split(':');
                int numberOfSpins = 3;
                if (pieces.Length == 2 && pieces[0] == "Spins")
                {
                    numberOfSpins = Convert.ToInt32(pieces[1]);
                }


                for (int reelIdx = 0; reelIdx < visibleSymbols.Count; reelIdx++)
                {
                    for (int pos = 0; pos < visibleSymbols[reelIdx].Count; pos++)
                    {
                        // Every cell is offered to TryAddMeltingStickyWild, together with the
                        // column height; the false flag marks spawns that do not come from a
                        // respin.
                        spawnedBuffs.AddRange(user.BuffManager.TryAddMeltingStickyWild(reelIdx, pos, visibleSymbols[reelIdx][pos], numberOfSpins, config.Name, config.BetResource, visibleSymbols[reelIdx].Count, false));
                    }
                }
            }
            else if (!options.ManagedMode || result == null)
            {
                // Taken for random spins, or for a managed spin whose result is null. Super stacks
                // and sync hidden symbols are placed by the buff manager without a predetermined
                // result.
                if (!string.IsNullOrEmpty(this.Config.StickyPattern) && config.StickyPattern == "SyncHidden")
                {
                    spawnedBuffs = user.BuffManager.TryAddSyncHidden(visibleSymbols, config.Symbols, config.Name, config.BetResource);
                }
                else if (!string.IsNullOrEmpty(this.Config.StickyPattern) && config.StickyPattern == "SuperStack")
                {
                    SuperStackDisplayMechanic superStackDisplayMechanic = new SuperStackDisplayMechanic();
                    // The first MechanicWeights list picks the super stack symbol. The same symbol
                    // goes to TryAddSuperStacks and into the display mechanic returned with the
                    // result.
                    superStackDisplayMechanic.Symbol = WeightedReelLayoutEx.PickSymbolFromWeightedList(config.MechanicWeights[0], Rand);

                    displayMechanics.Add(superStackDisplayMechanic);

                    spawnedBuffs = user.BuffManager.TryAddSuperStacks(visibleSymbols, config.MechanicWeights, config.Name, config.BetResource, superStackDisplayMechanic.Symbol);
                }

                if (config.SuperSymbols != null && config.SuperSymbols.Count > 0)
                {
                    // Get lowest reel count
                    int minReels = config.Layout[0].Count;
                    // Layout[i].Count is the strip length of reel i, so minReels ends as the
                    // shortest strip. Example: strips of 30, 24 and 28 give 24.
                    for (int i = 0; i < config.Layout.Count; i++)
                    {
                        if (config.Layout[i].Count < minReels)
                        {
                            minReels = config.Layout[i].Count;
                        }
                    }

                    spawnedBuffs = user.BuffManager.TryAddSuperSymbols(config.Symbols, config.SuperSymbols, config.Name, config.BetResource, visibleSymbols[0].Count, minReels);
                }
            }
            else
            {
                // Managed results carry their own mechanic placement, so these calls take the
                // stored result along with the grid.
                if (config.StickyPattern == "SuperStack")
                {
                    spawnedBuffs = user.BuffManager.TryAddPredeterminedSuperStacks(
                         result, visibleSymbols, config.MechanicWeights, config.Name, config.BetResource);
                }
                else if (!string.IsNullOrEmpty(this.Config.StickyPattern) && config.StickyPattern == "SyncHidden")
                {
                    spawnedBuffs = user.BuffManager.TryAddPredeterminedSyncHidden(result, visibleSymbols, config.Symbols, config.Name, config.BetResource);
                }

                if (config.SuperSymbols != null && config.SuperSymbols.Count > 0)
                {
                    // Get lowest reel count
                    int minReels = config.Layout[0].Count;
                    for (int i = 0; i < config.Layout.Count; i++)
                    {
                        if (config.Layout[i].Count < minReels)
                        {
                            minReels = config.Layout[i].Count;
                        }
                    }

                    spawnedBuffs = user.BuffManager.TryAddPredeterminedSuperSymbols(
                        result, config.Symbols, config.SuperSymbols, config.Name, config.BetResource,
                        visibleSymbols[0].Count, minReels);
                }
            }

            // Features receive the grid before buff overlays and payout scoring, in list order.
            foreach (ISlotFeature feature in Features)
            {
                feature.PreSpinUpdate(visibleSymbols, user);
            }

            // Besides scoring, this call writes sticky and locked-reel symbols into visibleSymbols
            // and locked stops into reelPositions, since the same list is passed in. Later steps
            // see those overrides.
            SpinResult spinResult = CalculateResultsForLayout(visibleSymbols, user, reelPositions);

            // Display mechanics chosen during spawning, such as the super stack symbol, are
            // attached to the scored result.
            foreach (DisplayMechanic display in displayMechanics)
            {
                spinResult.DisplayMechanics.Add(display);
            }

            //ProgressiveJackpot
            WinningProgressiveJackpot jackpotWin = null;
            if (options.ProgressiveJackpotEnabled)
            {
                if (jackpotMachine == null)
                {
                    throw new Exception("ProgressiveJackpotEnabled in the spin options enabled but jackpotMachine is null");
                }

                // The jackpot is judged against the scored result. Any win joins Winnings before
                // the retry check and before allWinnings is built.
                jackpotWin = jackpotMachine.CalculateJackpotWin(spinResult, user, Rand);

                if (jackpotWin != null)
                {
                    spinResult.Winnings.Add(jackpotWin);
                }
            }

            // Per-reel window shifts are reported as drawn, even for reels a locked-reel buff
            // overrode.
            spinResult.PositionShifts = reelShiftAmounts;

            // Features are updated in reverse order of PreSpinUpdate, so the last feature to see
            // the grid is the first to see the result.
            for (int i = Features.Count - 1; i >= 0; --i)
            {
                ISlotFeature feature = Features[i];
                feature.PostSpinUpdate(spinResult, user);
            }

            Spin spin = new Spin
            {
                BetAmount = bet,
                Result = spinResult,
                User = user,
                SpinOptions = options
            };

            // A retry is spent only when no winning pays Credits. The bet resource has not been
            // charged yet, so the rerun adds no cost. Each pass lowers RetryCount, which allows at
            // most RetryCount reruns.
            if (options.RetryCount > 0 && spin.Result.Winnings.Find(w => w.Payout.RewardType == "Credits") == null)
            {
                // Give the user 1 fsRetry for every 30 spins
                if (options.RetryCount == 30)
                    user.GetResource("fsRetry").Count++;

                // On a rerun of the slot, remove any buffs that were added
                if (spawnedBuffs != null)
                {
                    // Buffs spawned by this pass are taken back so the rerun starts without them;
                    // any no longer in ActiveBuffs are skipped.
                    foreach (Buff spawnedBuff in spawnedBuffs)
                    {
                        if (user.BuffManager.ActiveBuffs.Contains(spawnedBuff))
                        {
                            user.BuffManager.ActiveBuffs.Remove(spawnedBuff);
                        }
                    }

                    spawnedBuffs.Clear();
                    spawnedBuffs = null;
                }

                options.RetryCount--;

                // The same options object is passed on, so the lowered RetryCount carries into the
                // next pass.
                return Spin(unscaledBet, user, options);
            }

            // Do these near the end after any retry check
            if (!string.IsNullOrEmpty(this.Config.StickyPattern) && config.StickyPattern == "Respin")
            {
                // Here the clear pattern needs more than two ':' pieces, starting with 'Spins'.
                // The second piece is either 'SymbolDependent', which takes each symbol's
                // RespinCount, or a fixed number. Any other shape spawns nothing.
                string[] pieces = config.StickyClearPattern.Split(':');
                int numberOfSpins = 3;
                if (pieces.Length > 2 && pieces[0] == "Spins")
                {
                    List<SymbolWithPosition> winningSymbolsWithPosition = new List<SymbolWithPosition>();

                    // Collects the winning cells from line, scatter and independent scatter wins.
                    // Independent scatters carry one position, read from Pos and cast to int.
                    foreach (Winning winning in spin.Result.Winnings)
                    {
                        if (winning is WinningLine)
                        {
                            WinningLine wLine = winning as WinningLine;
                            winningSymbolsWithPosition.AddRange(wLine.Symbols);
                        }
                        else if (winning is WinningScatter)
                        {
                            WinningScatter wScatter = winning as WinningScatter;
                            winningSymbolsWithPosition.AddRange(wScatter.Symbols);
                        }
                        else if (winning is WinningIndependantScatter)
                        {
                            WinningIndependantScatter wScatter = winning as WinningIndependantScatter;
                            SymbolWithPosition symbolPosition = new SymbolWithPosition();
                            symbolPosition.Symbol = wScatter.Payout.Symbol;
                            symbolPosition.x = (int)wScatter.Pos.x;
                            symbolPosition.y = (int)wScatter.Pos.y;

                            winningSymbolsWithPosition.Add(symbolPosition);
                        }
                    }

                    foreach (SymbolWithPosition symbolPosition in winningSymbolsWithPosition)
                    {
                        if (pieces[1] == "SymbolDependent")
                        {
                            numberOfSpins = symbolPosition.Symbol.RespinCount;
                        }
                        else
                        {
                            numberOfSpins = Convert.ToInt32(pieces[1]);
                        }

                        // Symbols with no respins are skipped. Every other symbol tries a melting
                        // sticky wild at its own cell, flagged as a respin spawn.
                        if (numberOfSpins > 0)
                        {
                            // spawnedBuffs is reassigned on every call and holds only the latest
                            // spawns. A non-empty result records a RespinData with the reel index
                            // and the symbol's RespinCurve.
                            spawnedBuffs = user.BuffManager.TryAddMeltingStickyWild(symbolPosition.x, symbolPosition.y, symbolPosition.Symbol, numberOfSpins, config.Name, config.BetResource, visibleSymbols[symbolPosition.x].Count, true);

                            if (spawnedBuffs.Count > 0)
                            {
                                spinResult.RespinSymbolLanding.Add(new RespinData() { reel = symbolPosition.x, curve = symbolPosition.Symbol.RespinCurve });
                            }
                        }
                    }
                }
            }
            else if (!string.IsNullOrEmpty(this.Config.StickyPattern) && config.StickyPattern == "ReelRespin")
            {
                // Each winning line or scatter symbol with a positive RespinCount locks its whole
                // reel at that reel's stop for that many turns, unless a locked-reel buff already
                // exists for the reel on this machine.
                List<SymbolWithPosition> winningSymbols = new List<SymbolWithPosition>();

                foreach (Winning winning in spin.Result.Winnings)
                {
                    if (winning is WinningLine)
                    {
                        winningSymbols.AddRange((winning as WinningLine).Symbols);
                    }
                    else if (winning is WinningScatter)
                    {
                        winningSymbols.AddRange((winning as WinningScatter).Symbols);
                    }
                }

                for (int i = 0; i < winningSymbols.Count; i++)
                {
                    SymbolWithPosition symbol = winningSymbols[i];

                    if (symbol.Symbol.RespinCount > 0)
                    {
                        //make sure there is not already a buff going for the reel
                        int reelIndex = symbol.x;
                        LockedReelBuff buff = user.BuffManager.GetLockedReels(this.Config.Name, config.BetResource).FirstOrDefault(r => r.ReelIndex == reelIndex);

                        if (buff == null)
                        {
                            // reelPositions already holds locked stops written during scoring. A
                            // negative stop is wrapped by the strip length: -1 on a 20-symbol
                            // strip becomes 19.
                            int pos = reelPositions[symbol.x];
                            if (pos < 0)
                                pos += this.Config.Layout[symbol.x].Count;

                            user.BuffManager.ActiveBuffs.Add(new LockedReelBuff(symbol.x, pos, symbol.Symbol.RespinCount));
                        }
                    }
                }

                // Any locked reel with turns left makes this spin free. Exactly one turn left on
                // any reel flags this as the last locked-reel spin. The general decrement after
                // these blocks then takes one turn off each.
                bool lastRespin = false;

                foreach (LockedReelBuff buff in user.BuffManager.ActiveBuffs.OfType<LockedReelBuff>())
                {
                    if (buff.TurnsRemaining == 1)
                    {
                        lastRespin = true;
                    }
                    
                    if (buff.TurnsRemaining > 0)
                    {
                        hasFreeSpins = true;
                    }
                }

                if (lastRespin)
                {
                    spinResult.IsLockedReelsLastSpin = true;
                }
                else
                {
                    spinResult.IsLockedReelsLastSpin = false;
                }
            }
            else if (!string.IsNullOrEmpty(this.Config.StickyPattern) && config.StickyPattern == "MultiStickyRespin")
            {
                //Collect up the winning symbols with position
                List<SymbolWithPosition> winningSymbols = new List<SymbolWithPosition>();
                // Locks reels like ReelRespin, but also counts middle-row symbols whose
                // StickyRespinTrigger is 'line'. Reels that were already locked and win again are
                // refreshed, and every lock ends once all reels would be locked. This pattern
                // decrements its own turns, so the shared decrement below skips it.
                List<SymbolWithPosition> symbolList = new List<SymbolWithPosition>();

                foreach (Winning winning in spin.Result.Winnings)
                {
                    if (winning is WinningLine)
                    {
                        winningSymbols.AddRange((winning as WinningLine).Symbols);
                    }
                    else if (winning is WinningScatter)
                    {
                        winningSymbols.AddRange((winning as WinningScatter).Symbols);
                    }
                }

                // Both names now refer to one list, so the middle-row additions below also appear
                // in winningSymbols.
                symbolList = winningSymbols;

                List<Symbol> symbols = this.Config.Symbols;

                // Integer division picks the middle row: 3 rows give 1, and 4 rows give 2.
                int middleIndex = this.Config.VisibleSymbolsPerReel / 2;

                // For each symbol whose trigger is 'line' (compared case-insensitively), each
                // reel's middle cell showing that symbol by name is added, unless an entry for
                // that exact cell is already listed.
                foreach (Symbol symbol in symbols)
                {
                    if (symbol.StickyRespinTrigger != null)
                    {
                        if (symbol.StickyRespinTrigger.ToLower() == "line")
                        {
                            for (int i = 0; i < visibleSymbols.Count; i++)
                            {
                                if (visibleSymbols[i][middleIndex].Name == symbol.Name)
                                {
                                    SymbolWithPosition symbolpos = new SymbolWithPosition();
                                    symbolpos.Symbol = visibleSymbols[i][middleIndex];
                                    symbolpos.x = i;
                                    symbolpos.y = middleIndex;

                                    bool Found = false;
                                    foreach (SymbolWithPosition ThisSymbol in symbolList)
                                    {
                                        if (ThisSymbol.x == symbolpos.x && ThisSymbol.y == symbolpos.y)
                                        {
                                            Found = true;
                                        }
                                    }
                                    if (!Found)
                                    {
                                        symbolList.Add(symbolpos);
                                    }
                                }
                            }
                        }
                    }
                }

                //Aggregate the number of respins for each reel according to scatters only. 
                //Have to take into account that the same reel can have multiple symbols
                LockedReelBuff[] lockedReelBuffs = user.BuffManager.GetLockedReels(this.Config.Name, config.BetResource);

                // Number of lock buffs created this spin. lockedReelBuffs is an array taken before
                // these additions, so it counts only locks from earlier spins.
                int totalReelsGettingRespins = 0;
                // Reel indexes that were already locked and produced another respin symbol this
                // spin.
                List<int> buffIndexesForReelsThatAlreadyHadRespins = new List<int>();
                

                //Iterate each symbol with the highest respin count winning in a line on a reel
                for (int i = 0; i < symbolList.Count; i++)
                {
                    SymbolWithPosition symbolpos = symbolList[i];
                    if (symbolpos.Symbol.RespinCount > 0)
                    {
                        //make sure there is not already a buff going for the reel from a previous spin
                        int reelIndex = symbolpos.x;
                        LockedReelBuff buff = lockedReelBuffs.FirstOrDefault(r => r.ReelIndex == reelIndex);

                        if (buff == null)
                        {
                            totalReelsGettingRespins++;

                            int reelPostion = reelPositions[reelIndex];
                            if (reelPostion < 0)
                                reelPostion += this.Config.Layout[reelIndex].Count;

                            user.BuffManager.ActiveBuffs.Add(new LockedReelBuff(reelIndex, reelPostion, symbolpos.Symbol.RespinCount));
                        }
                        else
                        {
                            //We are adding this reel to the respin count, we will need to give it a NONZERO number of respins
                            //If this is the only reel that will be receiving respins, that is when we will consider it respinning though.
                            buffIndexesForReelsThatAlreadyHadRespins.Add(reelIndex);
                        }
                    }
                }

                //right here, existing buffs have turns remaining decremented by 1
                foreach (LockedReelBuff respin in user.BuffManager.ActiveBuffs.OfType<LockedReelBuff>())
                {
                    // Every LockedReelBuff in ActiveBuffs loses a turn here, including the ones
                    // created just above.
                    respin.TurnsRemaining--;
                }

                // A refresh needs at least one new lock this spin and fewer involved reels than
                // ReelCount. Each relocked reel then restarts at TotalTurns-1 and is forced
                // locked. Example: 5 reels, 1 new and 2 relocked gives 3 < 5, so both relocked
                // reels restart.
                if (totalReelsGettingRespins > 0 && buffIndexesForReelsThatAlreadyHadRespins.Count + totalReelsGettingRespins < this.Config.ReelCount)
                {
                    for (int i = 0; i < buffIndexesForReelsThatAlreadyHadRespins.Count; i++)
                    {
                        foreach (LockedReelBuff reel in user.BuffManager.ActiveBuffs.OfType<LockedReelBuff>())
                        {
                            if (buffIndexesForReelsThatAlreadyHadRespins[i] == reel.ReelIndex)
                            {
                                reel.TurnsRemaining = reel.TotalTurns-1;
                                reel.IsForcedLocked = true;
                            }
                        }
                    }
                }

                // When earlier locks plus new ones reach ReelCount, all locks end. Buffs whose
                // TurnsRemaining equals TotalTurns-1 are removed, and the rest drop to 0 turns and
                // are forced locked. Example: 5 reels with 4 already locked and 1 new gives 5.
                if (lockedReelBuffs.Length + totalReelsGettingRespins >= this.Config.ReelCount)
                {
                    activeBuffs = user.BuffManager.GetValidActiveBuffs(config.Name, config.BetResource);

                    foreach (Buff buff in activeBuffs)
                    {
                        if (buff is LockedReelBuff)
                        {
                            LockedReelBuff reelLockBuff = buff as LockedReelBuff;
                            if (reelLockBuff.TurnsRemaining == reelLockBuff.TotalTurns - 1)
                                user.BuffManager.ActiveBuffs.Remove(buff);
                            else
                            {
                                reelLockBuff.TurnsRemaining = 0;
                                reelLockBuff.IsForcedLocked = true;
                            }
                        }
                    }
                }

                // lastRespin notes a locked reel at zero turns. The spin counts as the last
                // locked-reel spin only if no locked reel still has turns left.
                bool lastRespin = false;
                bool hadLockedReels = false;

                foreach (LockedReelBuff buff in user.BuffManager.ActiveBuffs.OfType<LockedReelBuff>())
                {
                    if (buff.TurnsRemaining == 0)
                    {
                        lastRespin = true;
                    }

                    if (buff.TurnsRemaining > 0)
                    {
                        hadLockedReels = true;
                    }
                }

                if (lastRespin && !hadLockedReels)
                {
                    spinResult.IsLockedReelsLastSpin = true;
                }
                else
                {
                    spinResult.IsLockedReelsLastSpin = false;
                }
            }

            // MultiStickyRespin already aged its locked reels. For every other pattern, melting
            // stickies and locked reels lose one turn here, once per spin and only after any
            // retry.
            if (config.StickyPattern != "MultiStickyRespin")
            {
                activeBuffs = user.BuffManager.GetValidActiveBuffs(config.Name, config.BetResource);

                foreach (Buff buff in activeBuffs)
                {
                    if (buff is MeltingStickySymbolBuff)
                    {
                        MeltingStickySymbolBuff stickyBuff = buff as MeltingStickySymbolBuff;
                        stickyBuff.TurnsRemaining--;
                    }
                    else if (buff is LockedReelBuff)
                    {
                        LockedReelBuff reelLockBuff = buff as LockedReelBuff;
                        reelLockBuff.TurnsRemaining--;
                    }
                }
            }

            // Non-scaling machines cost one unit of the bet resource, and scaling machines cost
            // the multiplied bet. Example: bet 10 with BetMultiplier 3 charges 30. Any free-spin
            // source sets the cost to 0.
            double amountSpent = 1;
            if (this.Config.ScalingBet)
                amountSpent = bet;

            if (hasFreeSpins || options.FreeSpin)
            {
                amountSpent = 0;
            }

            // The cost is applied as a negative count through UpdateResource and also stored on
            // the result.
            Resource spinCost = new Resource
            {
                Name = Config.BetResource,
                Count = -amountSpent,
            };

            spin.Result.SpinCost = spinCost;
            user.UpdateResource(spinCost);

            //ensure that exp multiplier is always at least 1 (baseline). 
            if (options.ExpMultiplier < 1)
                options.ExpMultiplier = 1;

            // Spin experience comes from the multiplied bet, unless the managed game config turns
            // it off.
            spin.Result.SpinExp = GameConfig.Instance.ManagedGameConfig.NoExpOnSpin ? 0 : user.GetExpRewardForSpin(bet, options.ExpMultiplier);

            // Built once here. The Exp entries are multiplied in place further down, after machine
            // XP has read their raw counts. Conditional grants and trades are added to Winnings
            // later, so they are not in this list.
            List<Resource> allWinnings = spin.AllWinnings();

            if (Config.HighRoller)
            {
                //Machine experience is disabled for high roller machines. They earn exp for Symbiosis instead.
                spin.Result.SpinExp = 0;

                // Let's get some HR achievement data..
                TriggerAchievement(Engine.Config.AchievementAction.Spin, "Times",
                    Engine.Config.AchievementProgress.Increment, 1, user);

                // Days are counted from a fixed epoch in local time, and the resource keeps the
                // day of the last high-roller spin. High-roller spins also zero SpinExp above, so
                // they grant no Exp and no machine XP from the base spin.
                string key = "HRLastDaySpin";
                DateTime epoch = new DateTime(2000, 01, 01);
                int lastSpinDay = (int)user.GetResource(key).Count;
                int today = (int)(DateTime.Now - epoch).TotalDays;
                int spinDiff = today - lastSpinDay;

                // A gap of one day extends the streak. A gap of more than one resets it to 0 and
                // then counts 1. A second spin on the same day changes nothing. Example: last
                // 8000, today 8002 resets, then increments.
                if (spinDiff >= 1)
                {
                    if (spinDiff > 1)
                        TriggerAchievement(Engine.Config.AchievementAction.Spin, "Days",
                            Engine.Config.AchievementProgress.Reset, 0, user);

                    user.Resources[key] = new Resource { Name = key, Count = today };
                    TriggerAchievement(Engine.Config.AchievementAction.Spin, "Days",
                        Engine.Config.AchievementProgress.Increment, 1, user);
                }

                user.Stats.HighRollerTotalSpins++;
                user.Stats.HighRollerTierSpins++;

                // The tier start date is set only once, by the first high-roller spin while it is
                // still null.
                if (user.Stats.HighRollerTierStartDate == null)
                    user.Stats.HighRollerTierStartDate = DateTime.UtcNow;
            }

            // Account experience is granted here; any Exp in the winnings is added later, with the
            // other winnings.
            user.UpdateResource(new Resource { Name = "Exp", Count = spin.Result.SpinExp });

            // Machine XP 
            if (Config.GrantMachineXP)
            {
                // The machine level is read before and after adding the spin's experience plus any
                // Exp winnings, the latter before the ExpMultiplier boost. Each level crossed adds
                // rewards for this machine's rarity.
                string machineXPKey = GameConfig.GetMachineXPResourceKey(Config.Name);
                Engine.Config.MachineLevel oldMachineLevel = GameConfig.Instance.GetMachineLevelForXP(user.GetResource(machineXPKey).Count, Config.MachineRarity);

                double spinExp = spin.Result.SpinExp;

                user.UpdateResource(new Resource { Name = machineXPKey, Count = spinExp });

                IEnumerable<Resource> expResources = allWinnings.Where(r => r.Name == "Exp");

                double bonusExp = 0;

                foreach (Resource expGrant in expResources)
                {
                    bonusExp += expGrant.Count;
                }

                user.UpdateResource(new Resource { Name = machineXPKey, Count = bonusExp });

                Engine.Config.MachineLevel newMachineLevel = GameConfig.Instance.GetMachineLevelForXP(user.GetResource(machineXPKey).Count, Config.MachineRarity);

                double grantedCredits = 0;
                double grantedSpins = 0;
                // Rarity 1 reads reward column 0. A rarity outside the reward arrays grants
                // nothing for that level.
                int rarityIndex = Config.MachineRarity - 1;

                while (oldMachineLevel.Level < newMachineLevel.Level)
                {
                    // Each step reads MachineLevels at the index equal to the current Level and
                    // adds that entry's rewards. Example: going from level 2 to 4 reads indexes 2
                    // and 3 and sums both.
                    oldMachineLevel = GameConfig.Instance.MachineLevels[oldMachineLevel.Level];

                    if (rarityIndex >= 0 && rarityIndex < oldMachineLevel.LevelUpCreditReward.Length)
                        grantedCredits += oldMachineLevel.LevelUpCreditReward[rarityIndex];

                    if (rarityIndex >= 0 && rarityIndex < oldMachineLevel.LevelUpSpinReward.Length)
                        grantedSpins += oldMachineLevel.LevelUpSpinReward[rarityIndex];
                }

                // A level-up is reported only if it granted credits or wheel spins. Credits are
                // added to user.Credits directly, and spins go to the lobby wheel resource.
                if (grantedCredits > 0 || grantedSpins > 0)
                {
                    spin.Result.MachineLevelUp = new MachineLevelUp { Level = newMachineLevel, GrantedWheelSpins = grantedSpins, GrantedCredits = grantedCredits };

                    if (grantedCredits > 0)
                        user.Credits += grantedCredits;

                    if (grantedSpins > 0)
                        user.UpdateResource(new Resource { Name = LobbyWheelMachine.SpinAmountKey, Count = grantedSpins });
                }
            }


            //Awards additional EXP to bonus games, featuring a boost. 
            foreach (Resource r in allWinnings)
            {
                if (r.Name == "Exp")
                {
                    // ExpMultiplier was raised to at least 1 above, so Exp winnings never shrink
                    // here.
                    r.Count *= options.ExpMultiplier;
                }
            }

            user.UpdateResources(allWinnings);

            // Win points are drained using the same winnings just granted.
            user.DrainWinPoints(allWinnings);

            if (Config.ConditionalGrants != null)
            {
                foreach (ConditionalResourceGrant grant in Config.ConditionalGrants)
                {
                    // Fires when the user's source resource now equals the configured count
                    // exactly and this spin's winnings include that resource. Example: source
                    // count 3, reaching 3 by winning one grants; holding 3 without winning one
                    // does not.
                    if (user.GetResource(grant.SourceResource.Name).Count == grant.SourceResource.Count)
                    {
                        if (allWinnings.Exists(r => r.Name == grant.SourceResource.Name))
                        {
                            Resource grantedResource = new Resource
                            {
                                Name = grant.ResultResource.Name,
                                Count = grant.Scaling
                                    ? Payout.CalculatedScaledPayout(grant.ResultResource.Count, user.BetAmount, user,
                                        1, grant.ResultResource.Name == "Exp")
                                    : grant.ResultResource.Count
                            };

                            // The granted amount may be scaled by the user's bet, but the recorded
                            // Payout.Amount stays the unscaled configured count.
                            user.UpdateResource(grantedResource);

                            // Add to Winnings
                            spin.Result.Winnings.Add(
                                new ConditionalGrantResult()
                                {
                                    GrantSource = grant.SourceResource.Name,
                                    Payout = new Payout()
                                    {
                                        Type = Config.MachineCategory,
                                        RewardType = grantedResource.Name,
                                        MachineCategory = Config.MachineCategory,
                                        Amount = grant.ResultResource.Count
                                    }
                                }
                            );
                        }
                    }
                }
            }

            //Trade Resources
            if (Config.ResourceTrades != null)
            {
                foreach (ResourceTrade trade in Config.ResourceTrades)
                {
                    // Every trade whose source the user holds in at least the required amount runs
                    // once per spin. It applies GenerateTradeList and records a negative source
                    // winning and a result winning.
                    if (user.GetResource(trade.SourceResource.Name).Count >= trade.SourceResource.Count)
                    {
                        var tradeList = trade.GenerateTradeList();

                        user.UpdateResources(tradeList);

                        spin.Result.Winnings.Add(
                            new TradeSource()
                            {
                                Payout = new Payout()
                                {
                                    Type = Config.MachineCategory,
                                    RewardType = trade.SourceResource.Name,
                                    MachineCategory = Config.MachineCategory,
                                    Amount = -trade.SourceResource.Count
                                }
                            }
                        );

                        spin.Result.Winnings.Add(
                            new TradeResult()
                            {
                                Payout = new Payout()
                                {
                                    Type = Config.MachineCategory,
                                    RewardType = trade.ResultResource.Name,
                                    MachineCategory = Config.MachineCategory,
                                    Amount = trade.ResultResource.Count
                                }
                            }
                        );
                    }
                }
            }

            // Credits are summed from allWinnings, so conditional grants and trades added to
            // Winnings afterwards do not count toward win streaks or tiers.
            double credits = allWinnings.Sum(resource => (resource.Name == "Credits") ? resource.Count : 0);

            // High-roller achievement progress is skipped in simulation mode.
            if (Config.HighRoller && !options.SimulationMode)
            {
                foreach (Winning w in spin.Result.Winnings)
                {
                    if (w is WinningLine)
                    {
                        TriggerAchievement(Engine.Config.AchievementAction.Win,
                            w.Payout.Symbol.Name,
                            Engine.Config.AchievementProgress.Increment, 1, user);


                        // Payout.Count is the line length, so only five-symbol line wins count as
                        // five of a kind.
                        if (w.Payout.Count == 5)
                        {
                            TriggerAchievement(Engine.Config.AchievementAction.FiveOfKind, null,
                                Engine.Config.AchievementProgress.Increment, 1, user);
                        }
                    }
                    else if (w is WinningScatter)
                    {
                        if (w.Payout.RewardType == "FreeSpin")
                        {
                            TriggerAchievement(Engine.Config.AchievementAction.FreeSpin, null,
                                Engine.Config.AchievementProgress.Increment, 1, user);
                        }
                    }
                    else if (w is ResourceGrant)
                    {
                        TriggerAchievement(Engine.Config.AchievementAction.Collect, w.Payout.RewardType,
                            Engine.Config.AchievementProgress.Increment, w.Payout.Amount, user);
                    }
                }

                // A spin with no credits extends the lose streak and resets the win streak; a
                // paying spin does the opposite.
                if (credits == 0)
                {
                    TriggerAchievement(Engine.Config.AchievementAction.Spin, "Lose",
                        Engine.Config.AchievementProgress.Increment, 1, user);

                    TriggerAchievement(Engine.Config.AchievementAction.Spin, "Win",
                        Engine.Config.AchievementProgress.Reset, 0, user);
                }
                else
                {
                    TriggerAchievement(Engine.Config.AchievementAction.Spin, "Win",
                        Engine.Config.AchievementProgress.Increment, 1, user);

                    TriggerAchievement(Engine.Config.AchievementAction.Spin, "Lose",
                        Engine.Config.AchievementProgress.Reset, 0, user);

                    // Only the highest tier reached counts. Example: bet 10 with thresholds Ultra
                    // 50, Mega 25 and Big 10 makes a 30-credit win trigger MegaWin only.
                    if (credits >= bet * Config.UltraWinThreshold)
                    {
                        TriggerAchievement(Engine.Config.AchievementAction.EpicWin, null,
                            Engine.Config.AchievementProgress.Increment, 1, user);
                    }
                    else if (credits >= bet * Config.MegaWinThreshold)
                    {
                        TriggerAchievement(Engine.Config.AchievementAction.MegaWin, null,
                            Engine.Config.AchievementProgress.Increment, 1, user);
                    }
                    else if (credits >= bet * Config.BigWinThreshold)
                    {
                        TriggerAchievement(Engine.Config.AchievementAction.BigWin, null,
                            Engine.Config.AchievementProgress.Increment, 1, user);
                    }
                }

                // Check for buffs that just completed on this game
                AchievementCompleteBuff oldBuff = user.BuffManager.ActiveBuffs.FirstOrDefault(b => b.GetType() == typeof(AchievementCompleteBuff)) as AchievementCompleteBuff;

                // A completion buff from an earlier spin writes the achievement's Count into its
                // progress resource key and is then removed.
                if (oldBuff != null && oldBuff.Achievement != null)
                {
                    string completionKey = oldBuff.Achievement.GetResourceKey();
                    user.Resources[completionKey] = new Resource { Name = completionKey, Count = oldBuff.Achievement.Count };

                    user.BuffManager.ActiveBuffs.Remove(oldBuff);
                }

                // Check for any new Achievements completed from previous game, flag for next one!
                List<Engine.Config.Achievement> completedAchievements = new List<Engine.Config.Achievement>();

                int groupId = -1;

                // Checks the achievements active when the spin began. Any without a completion key
                // whose progress resource has reached its Count is completed now.
                foreach (Engine.Config.Achievement ach in allAchievements)
                {
                    if (!user.Resources.ContainsKey(ach.GetCompletionKey()) && (user.GetResource(ach.GetResourceKey())).Count >= ach.Count)
                    {
                        completedAchievements.Add(ach);
                        ach.Complete(user);
                    }
                }

                spin.Result.CompletedAchievements = completedAchievements;

                // THIS CHECK MUST HAPPEN AFTER ALL ACHIEVEMENT BUFFS ARE GRANTED
                if (completedAchievements.Count > 0)
                {
                    // Only the group of the first completed achievement is checked. Its remaining
                    // active achievements are read again after Complete has run.
                    groupId = completedAchievements[0].Group;

                    string groupCompletionKey = Engine.Config.Achievement.GetGroupCompletionKey(groupId);
                    // If nothing remains in the group and no group completion key exists yet, the
                    // group reward is granted once, marked by setting that key to 1.
                    Engine.Config.Achievement[] remainingGroupAchievements = GameConfig.Instance.GetActiveAchievements(user, groupId).ToArray();

                    // No more achievements in the group, but we haven't granted a group reward yet...
                    if (remainingGroupAchievements.Length == 0 && !user.Resources.ContainsKey(groupCompletionKey))
                    {
                        // Say we have granted the achievement
                        user.UpdateResource(new Resource { Name = groupCompletionKey, Count = 1 });

                        Engine.Config.AchievementGroupReward reward = GameConfig.Instance.AchievementGroupRewards.FirstOrDefault(r => r.Group == groupId);

                        if (reward != null)
                        {
                            // BonusBuff adds to DailyBonusCreditBuff, TimeAdjustment overwrites
                            // DailyBonusTimeMod, and Credits adds to the user's credits. Any other
                            // type grants nothing but is still reported.
                            switch (reward.Type)
                            {
                                case "BonusBuff":
                                    user.UpdateResource(new Resource { Name = "DailyBonusCreditBuff", Count = reward.Amount });
                                    break;

                                case "TimeAdjustment":
                                    user.Resources["DailyBonusTimeMod"] = new Resource { Name = "DailyBonusTimeMod", Count = reward.Amount };
                                    break;

                                case "Credits":
                                    user.Credits += reward.Amount;
                                    break;


                            }

                            // Send the achievement to the client
                            spin.Result.CompletedGroupAchievements = new List<Engine.Config.AchievementGroupReward>() { reward };
                        }
                    }
                }
            }

            if (options.ManagedMode)
            {
                // Runs after this spin's credits are applied, so a Down run can end as soon as the
                // balance falls into the lower band.
                PostSpinManagedWeightCheck(user);
            }

            //Shouldn't be here...
            activeBuffs = user.BuffManager.GetValidActiveBuffs(config.Name, config.BetResource);

            // Set when any melting sticky or locked reel for this machine still has turns after
            // this spin's decrement.
            foreach (Buff buff in activeBuffs)
            {
                if (buff is MeltingStickySymbolBuff && ((buff as MeltingStickySymbolBuff).TurnsRemaining > 0))
                    spin.KeepGoing = true;
                else if (buff is LockedReelBuff && ((buff as LockedReelBuff).TurnsRemaining > 0))
                    spin.KeepGoing = true;
            }

            return spin;
        }

        /// <summary>
        /// Scores a grid. First it writes sticky and locked-reel buffs into visibleSymbols and
        /// finalReelPositions in place. Then it evaluates line payouts and line anticipation per
        /// payline, then scatters, scatter anticipation, random resource grants, sorting, scatter
        /// hype, flush effects and a multi-scatter jackpot.
        /// </summary>
        private SpinResult CalculateResultsForLayout(MachineSymbols visibleSymbols, User user, List<int> finalReelPositions)
        {
            SpinResult result = new SpinResult();
            List<int> triggeredReels = new List<int>();
            PaylineSymbols qualifiedPayLine = new PaylineSymbols();
            string hitSound = null;
            List<Hype> qualifiedHypes = new List<Hype>();
            List<Buff> activeBuffs = user.BuffManager.GetValidActiveBuffs(config.Name, config.BetResource);

            foreach (Buff buff in activeBuffs)
            {
                if (buff is StickySymbolBuff)
                {
                    StickySymbolBuff stickyBuff = buff as StickySymbolBuff;

                    // A sticky symbol replaces whatever the reel showed at its cell.
                    visibleSymbols[stickyBuff.X][stickyBuff.Y] = stickyBuff.StuckSymbol;
                }
                else if (buff is LockedReelBuff)
                {
                    LockedReelBuff reelLockBuff = buff as LockedReelBuff;

                    // A locked reel replaces its whole column with the strip read from its stored
                    // position, and that position becomes the reported stop. Example: a 20-symbol
                    // strip stored at 18 with 3 rows reads 18, 19 and 0. No window shift is
                    // applied.
                    for (int i = 0; i < config.VisibleSymbolsPerReel; ++i)
                    {
                        int reelIdx = reelLockBuff.ReelIndex;
                        int ID = ((reelLockBuff.ReelPosition + i) % this.Config.Layout[reelIdx].Count);

                        finalReelPositions[reelIdx] = reelLockBuff.ReelPosition;
                        visibleSymbols[reelIdx][i] = this.Config.Layout[reelIdx][ID].Symbol;
                    }
                }
            }

            List<PaylineSymbols> paylines = new List<PaylineSymbols>();

            foreach (Payline line in config.Paylines)
            {
                paylines.Add(line.GetMaskedLine(visibleSymbols));
            }

            List<Point2> TensionIncreaseSymbols = new List<Point2>();

            foreach (PaylineSymbols payline in paylines)
            {
                List<LinePayout> linePayouts = new List<LinePayout>();

                PaylineSymbols symbols = payline;
                PaylineSymbols unorderedSymbols = new PaylineSymbols();

                // Gathers every line payout whose pattern matches this masked line; one of them is
                // chosen below.
                foreach (Payout payout in config.Payouts)
                {
                    if (payout is LinePayout)
                    {
                        LinePayout linePayout = payout as LinePayout;

                        if (linePayout.LineMatches(payline, config.DisableWildOnlyPayouts))
                        {
                            linePayouts.Add(linePayout);
                        }
                    }
                }

                if (linePayouts.Count > 0)
                {
                    // The best payout on a line is the one with the largest
                    // CalculatePayoutWithMultipliers. Only a strictly larger value replaces the
                    // current best, so a tie keeps the earlier payout in config order.
                    LinePayout mvp = null;
                    double mvpPayout = 0;

                    foreach (LinePayout linePayout in linePayouts)
                    {
                        double currentPayout = linePayout.CalculatePayoutWithMultipliers(payline);
                        if (mvp == null || mvpPayout < currentPayout)
                        {
                            mvp = linePayout;
                            mvpPayout = currentPayout;
                        }
                    }

                    // Starts from the payline's own multiplier total. Each MultiplierBuff aimed at
                    // this machine name and bet resource, whose target resource matches the chosen
                    // reward type, multiplies it. Example: line total 2 and one 1.5 buff give 3.
                    double multiplier = payline.GetMultiplierTotal(this.Config);
                    foreach (Buff buff in user.BuffManager.ActiveBuffs)
                    {
                        if (buff.IsMachineSpecific() && buff.TargetMachine == config.Name)
                        {
                            if (buff.IsMachineTypeSpecific() && buff.TargetMachineType == config.BetResource)
                            {
                                if (buff is ResourceInflowBuff && mvp.RewardType == (buff as ResourceInflowBuff).TargetResource)
                                {
                                    if (buff is MultiplierBuff)
                                    {
                                        multiplier *= (buff as MultiplierBuff).ResourceMultiplier;
                                    }
                                }
                            }
                        }
                    }

                    bool overrulesExistingWin = false;
                    // Under 'Longest', lines of the same symbol compete. A new line at least as
                    // long that overrules an earlier winning line replaces it. A shorter new line
                    // overruled by an earlier longer one is dropped. The first existing line that
                    // decides ends the search.
                    if (this.Config.PayoutType == "Longest")
                    {
                        WinningLine foundLine = null;
                        foreach (Winning existingWin in result.Winnings)
                        {
                            if (existingWin is WinningLine)
                            {
                                WinningLine winningLine = existingWin as WinningLine;
                                if (mvp.Symbol == winningLine.Payout.Symbol)
                                {
                                    if (mvp.Count >= winningLine.Payout.Count)
                                    {
                                        if (PaylineEx.Overrules(payline, winningLine.Symbols, mvp.Symbol))
                                        {
                                            foundLine = winningLine;
                                            break;
                                        }
                                    }
                                    else if (mvp.Count < winningLine.Payout.Count)
                                    {
                                        if (PaylineEx.Overrules(winningLine.Symbols, payline, mvp.Symbol))
                                        {
                                            overrulesExistingWin = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        if (foundLine != null)
                        {
                            result.Winnings.Remove(foundLine);
                        }
                    }

                    // For unordered payouts, the reported symbols are narrowed to cells whose name
                    // appears in the payout's matching symbols. Other payouts keep the whole
                    // masked line.
                    if (mvp.LineMatches(payline, config.DisableWildOnlyPayouts))
                    {
                        qualifiedPayLine = payline;

                        if (mvp is UnorderedLinePayout)
                        {
                            List<Symbol> matchingSymbols = mvp.GetMatchingSymbols();

                            for (int i = 0; i < symbols.Count; i++)
                            {
                                for (int j = 0; j < matchingSymbols.Count; j++)
                                {
                                    if (symbols[i].Symbol.Name == matchingSymbols[j].Name)
                                    {
                                        // The break adds each cell once, even when several
                                        // matching symbols share its name.
                                        unorderedSymbols.Add(symbols[i]);

                                        break;
                                    }
                                }
                            }
                        }

                        if (unorderedSymbols.Count > 0)
                        {
                            symbols = unorderedSymbols;
                        }
                    }

                    if (!overrulesExistingWin)
                    {
                        result.Winnings.Add(new WinningLine()
                        {
                            Payline = payline.Payline,
                            Symbols = symbols,
                            Payout = mvp,
                            Multiplier = multiplier
                        });
                    }
                }

                // The first payline's disabled mask is used for every line's anticipation check.
                MachineMask disabledMask = config.Paylines[0].DisabledMask;

                // Hype & Anticipation!
                if (this.Config.Anticipation != null)
                {

                    foreach (Anticipation ant in this.Config.Anticipation)
                    {
                        if (ant is LineAnticipation)
                        {
                            List<int> reelIndexes;
                            List<Point2> symbolPositions;

                            // Each anticipated line adds its reels and tension positions. A later
                            // match with a hit sound overwrites any earlier sound.
                            if ((ant as LineAnticipation).IsAnticipated(payline, out reelIndexes, out symbolPositions, disabledMask))
                            {
                                triggeredReels.AddRange(reelIndexes);
                                TensionIncreaseSymbols.AddRange(symbolPositions);

                                if (!String.IsNullOrEmpty(ant.HitSound))
                                {
                                    hitSound = ant.HitSound;
                                }
                            }
                        }
                        else if (ant is SetLineAnticipation)
                        {
                            List<int> reelIndexes;
                            List<Point2> symbolPositions;

                            if ((ant as SetLineAnticipation).IsAnticipated(payline, out reelIndexes, out symbolPositions, disabledMask))
                            {
                                triggeredReels.AddRange(reelIndexes);
                                TensionIncreaseSymbols.AddRange(symbolPositions);

                                if (!String.IsNullOrEmpty(ant.HitSound))
                                {
                                    hitSound = ant.HitSound;
                                }
                            }
                        }
                        else if (ant is OrderedLineAnticipation)
                        {
                            List<int> reelIndexes;
                            List<Point2> symbolPositions;

                            if ((ant as OrderedLineAnticipation).IsAnticipated(payline, out reelIndexes, out symbolPositions, disabledMask))
                            {
                                triggeredReels.AddRange(reelIndexes);
                                TensionIncreaseSymbols.AddRange(symbolPositions);

                                if (!String.IsNullOrEmpty(ant.HitSound))
                                {
                                    hitSound = ant.HitSound;
                                }
                            }
                        }
                    }

                    // Line hypes are checked only inside this block, so they need a non-null
                    // Anticipation list. A hype qualifies at most once per scoring: its ID is set
                    // to its config index, and the lookup skips IDs already qualified on an
                    // earlier payline.
                    if (this.Config.Hype != null)
                    {
                        for (int i = 0; i < this.Config.Hype.Count; ++i)
                        {
                            bool isHype = false;
                            Hype hype = this.Config.Hype[i];

                            Hype existingHype = qualifiedHypes.FirstOrDefault(h => h.ID == i);

                            if (existingHype == null)
                            {
                                if (hype is LineHype)
                                {
                                    isHype = (hype as LineHype).IsHyped(payline, this.Config, out List<bool> tempHypedReels);
                                    if (isHype)
                                    {
                                        hype.ReelHypes = tempHypedReels;
                                        hype.ID = i;
                                    }
                                }
                                else if (hype is SetLineHype)
                                {
                                    isHype = (hype as SetLineHype).IsHyped(payline, this.Config, out List<bool> tempHypedReels);
                                    if (isHype)
                                    {
                                        hype.ReelHypes = tempHypedReels;
                                        hype.ID = i;
                                    }
                                }
                                else if (hype is OrderedLineHype)
                                {
                                    isHype = (hype as OrderedLineHype).IsHyped(payline, this.Config, out List<bool> tempHypedReels);
                                    if (isHype)
                                    {
                                        hype.ReelHypes = tempHypedReels;
                                        hype.ID = i;
                                    }
                                }

                                if (isHype)
                                {
                                    qualifiedHypes.Add(hype);
                                    if (!string.IsNullOrEmpty(hype.HitSound))
                                    {
                                        hitSound = hype.HitSound;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Get rid of anticipation reel that had too many wins on it
            Dictionary<string, ScatterPayout> mvpPayouts = new Dictionary<string, ScatterPayout>();

            foreach (Payout payout in config.Payouts)
            {
                if (payout is ScatterPayout)
                {
                    ScatterPayout scatterPayout = payout as ScatterPayout;

                    // A null match list means this scatter did not land.
                    List<SymbolWithPosition> matches = scatterPayout.GetScatterMatches(visibleSymbols, config.Paylines[0]);

                    if (matches != null)
                    {
                        bool add = true;

                        // For credit scatters, winning lines that touch any matched cell are
                        // weighed against the scatter. If their combined pay reaches the scatter
                        // Amount, the scatter is dropped; otherwise those lines are removed.
                        // Example: lines paying 20 and 15 against a 50 scatter are removed.
                        if (scatterPayout.IsCredits)
                        {
                            List<WinningLine> intersectingWinningLines = GetWinningsIntersectingScatter(result.Winnings, scatterPayout, matches);

                            if (intersectingWinningLines != null)
                            {
                                double totalAmount = 0;
                                foreach (WinningLine line in intersectingWinningLines)
                                {
                                    totalAmount += (line.Payout as LinePayout).CalculatePayoutWithMultipliers(new PaylineSymbols(line.Symbols));
                                }

                                if (totalAmount >= scatterPayout.Amount)
                                {
                                    add = false;
                                }
                                else
                                {
                                    foreach (WinningLine line in intersectingWinningLines)
                                        result.Winnings.Remove(line);
                                }
                            }
                        }

                        if (add)
                        {
                            // Within a ScatterGroup only the highest Amount survives, and a tie
                            // keeps the first one seen.
                            if (mvpPayouts.ContainsKey(scatterPayout.ScatterGroup))
                            {
                                ScatterPayout currentMvpPayout = mvpPayouts[scatterPayout.ScatterGroup];
                                if (currentMvpPayout.Amount < scatterPayout.Amount)
                                {
                                    mvpPayouts[scatterPayout.ScatterGroup] = scatterPayout;
                                }
                            }
                            else
                            {
                                mvpPayouts[scatterPayout.ScatterGroup] = scatterPayout;
                            }
                        }
                    }
                }
                else if (payout is IndependantScatterPayout)
                {
                    // Each matching cell pays separately and carries its own position. For an Exp
                    // payout with any DoubleExpBuff active, a second identical winning flagged
                    // DoubleExpAdded is added.
                    IndependantScatterPayout independantScatterPayout = payout as IndependantScatterPayout;
                    int reelIndex = 0;
                    foreach (ReelSymbols reel in visibleSymbols)
                    {
                        int symbolIndex = 0;
                        foreach (Symbol symbol in reel)
                        {
                            if (independantScatterPayout.ScatterMatch(symbol))
                            {
                                result.Winnings.Add(new WinningIndependantScatter()
                                {
                                    Payout = payout,
                                    Pos = new Point2(reelIndex, symbolIndex),
                                    DoubleExpAdded = false
                                });

                                if (payout.RewardType == "Exp" &&
                                    user.BuffManager.ActiveBuffs.Find(b => b is DoubleExpBuff) != null)
                                {
                                    result.Winnings.Add(new WinningIndependantScatter()
                                    {
                                        Payout = payout,
                                        Pos = new Point2(reelIndex, symbolIndex),
                                        DoubleExpAdded = true
                                    });
                                }
                            }

                            symbolIndex++;
                        }

                        reelIndex++;
                    }
                }
            }

            // Matches are computed again for each surviving group winner, giving both the symbols
            // and plain x,y points. Dynamic scatters also carry their DynamicMultiplier.
            foreach (KeyValuePair<string, ScatterPayout> keyValuePair in mvpPayouts)
            {
                List<SymbolWithPosition> matches = keyValuePair.Value.GetScatterMatches(visibleSymbols, config.Paylines[0]);

                List<Point2> mapping = matches.Select(s => new Point2(s.x, s.y)).ToList();

                if (keyValuePair.Value is DynamicScatterPayout)
                {
                    DynamicScatterPayout dynamicScatter = keyValuePair.Value as DynamicScatterPayout;

                    result.Winnings.Add(new WinningDynamicScatter()
                    {
                        Payout = keyValuePair.Value,
                        Symbols = matches,
                        Matches = mapping,
                        DynamicMultiplier = dynamicScatter.DynamicMultiplier
                    });
                }
                else
                {
                    result.Winnings.Add(new WinningScatter()
                    {
                        Payout = keyValuePair.Value,
                        Symbols = matches,
                        Matches = mapping
                    });
                }
            }

            List<SuperSymbolAnticipationResult> superSymbolResults = new List<SuperSymbolAnticipationResult>();

            if (this.Config.Anticipation != null)
            {
                foreach (Anticipation ant in this.Config.Anticipation)
                {
                    if (ant is ScatterAnticipation)
                    {
                        List<int> reelIndexes;
                        List<Point2> symbolPositions;

                        if ((ant as ScatterAnticipation).IsAnticipated(visibleSymbols, config, out reelIndexes, out symbolPositions))
                        {
                            triggeredReels.AddRange(reelIndexes);
                            hitSound = ant.HitSound;
                        }

                        // Tension positions are added whether or not this scatter anticipation
                        // triggered.
                        TensionIncreaseSymbols.AddRange(symbolPositions);
                    }
                    else if (ant is SuperSymbolAnticipation)
                    {
                        int reelIndex;
                        int size;
                        // Uses the buffs fetched at the start of scoring, and reports the
                        // anticipation's first symbol with the reel and size found.
                        if ((ant as SuperSymbolAnticipation).IsAnticipated(visibleSymbols, activeBuffs, out reelIndex, out size))
                        {
                            superSymbolResults.Add(new SuperSymbolAnticipationResult() { Symbol = ant.Symbols[0], ReelIndex = reelIndex, Size = size });
                            hitSound = ant.HitSound;
                        }
                    }
                }


                // Removes duplicate reels and keeps the order in which they were first seen.
                List<int> reels = new List<int>();
                foreach (int reel in triggeredReels)
                {
                    if (!reels.Contains(reel))
                        reels.Add(reel);
                }

                AnticipationResults anticipation = new AnticipationResults { Reels = reels, Symbols = TensionIncreaseSymbols, SuperSymbols = superSymbolResults, HitSound = hitSound };
                result.AnticipationResults = anticipation;
            }
            else
            {
                // Left null when the machine has no anticipation config, which also means no line
                // hype was checked.
                result.AnticipationResults = null;
            }

            //Resource Granting
            if (this.Config.ChanceOfResourceGrant != null)
            {
                // ChanceOfResourceGrant picks how many grants happen, taken from its Count. Each
                // grant draws loot and adds two winnings: a ResourceGrant, and a plain Winning
                // whose reward type has 'Granted' appended, so 'Keys' becomes 'KeysGranted'.
                WeightedResource grantTimes = config.ChanceOfResourceGrant.PickRandom(Rand);
                for (int i = 0; i < grantTimes.Count; i++)
                {
                    WeightedResource loot = config.ResourceGrantLootTable.PickRandom(Rand);
                    result.Winnings.Add(new ResourceGrant()
                    {
                        Payout = new ResourceGrantPayout()
                        {
                            Amount = loot.Count,
                            MachineCategory = Config.MachineCategory,
                            RewardType = loot.Name
                        }
                    });

                    result.Winnings.Add(new Winning()
                    {
                        Payout = new ResourceGrantPayout()
                        {
                            Amount = loot.Count,
                            MachineCategory = Config.MachineCategory,
                            RewardType = loot.Name + "Granted"
                        }
                    });
                }
            }

            // Credits winnings sort first, other reward types follow grouped by name, and
            // winnings of the same reward type sort by Amount, largest first.
            result.Winnings.Sort((a, b) =>
            {
                // List.Sort is unstable, so winnings with the same reward type and amount can come
                // out in any relative order.
                if (a.Payout.RewardType == b.Payout.RewardType)
                {
                    return -a.Payout.Amount.CompareTo(b.Payout.Amount);
                }

                if (a.Payout.RewardType == "Credits")
                {
                    return -1;
                }

                if (b.Payout.RewardType == "Credits")
                {
                    return 1;
                }

                return string.CompareOrdinal(a.Payout.RewardType, b.Payout.RewardType);
            });

            // finalReelPositions is the caller's list, including locked-reel overrides.
            result.FinalPositions = finalReelPositions;
            result.MachineSymbols = visibleSymbols;

            // Scatter hypes are checked after all winnings are final. They use the same
            // once-per-scoring ID rule as line hypes.
            if (this.Config.Hype != null)
            {
                for (int i = 0; i < this.Config.Hype.Count; ++i)
                {
                    Hype hype = this.Config.Hype[i];

                    Hype existingHype = qualifiedHypes.FirstOrDefault(h => h.ID == i);

                    if (existingHype == null)
                    {
                        if (hype is ScatterHype)
                        {
                            if ((hype as ScatterHype).IsHyped(visibleSymbols, this.Config, out List<bool> tempHypedReels))
                            {
                                hype.ReelHypes = tempHypedReels;
                                hype.ID = i;
                                qualifiedHypes.Add(hype);

                                if (!string.IsNullOrEmpty(hype.HitSound))
                                {
                                    hitSound = hype.HitSound;
                                }
                            }
                        }
                    }
                }
            }

            // At most one hype is played, and CalculateHypeToPlay may still return none.
            if (qualifiedHypes.Count > 0)
            {
                Hype playedHype = CalculateHypeToPlay(qualifiedHypes, result.Winnings);
                if (playedHype != null)
                {
                    HypeResults hypeResults = new HypeResults() { Symbols = playedHype.Symbols, HypeSeconds = playedHype.HypeSeconds, HitSound = hitSound, HypeType = playedHype.HypeType, ReelHypes = playedHype.ReelHypes };
                    result.HypeResults = hypeResults;
                }
            }

			//FlushVFX
            if(this.Config.FlushVFXConfigs != null)
			{
				// Every flush config that matches the grid adds its spawn data; several can fire
				// in one spin.
				foreach(FlushVFXConfig flushConfig in this.Config.FlushVFXConfigs)
				{
					if(flushConfig.CalculateFlush(visibleSymbols, this.Config.VisibleSymbolsPerReel, this.Config.Paylines[0]))
					{
						FlushVFXResult flushResult = new FlushVFXResult()
						{
							FlushSpawnData = flushConfig.FlushSpawnData
						};
						
						result.FlushVFXResults.Add(flushResult);
					}
				}
			}

            //MultiScatterJackpot
            if (this.Config.MultiScatterJackpotConfigs != null)
            {
                foreach (MultiScatterJackpotConfig multiScatterConfig in this.Config.MultiScatterJackpotConfigs)
                {
                    // Only the first config naming this machine is used, and a fresh jackpot
                    // machine is built from it on every scoring.
                    if (multiScatterConfig.MachineName == this.Config.Name)
                    {
                        MultiScatterJackpotMachine multiScatterMachine = new MultiScatterJackpotMachine(multiScatterConfig);
                        result.MultiScatterJackpotResult = multiScatterMachine.CalculateIfWinAMultiScatterJackpot(user, result, this.Config);

                        if (result.MultiScatterJackpotResult != null)
                        {
                            WinningJackpot multiScatterJackpotWin = multiScatterMachine.CalculateJackpotWin(user, result);

                            //Give the winning to the user
                            if (multiScatterJackpotWin != null)
                            {
                                result.Winnings.Add(multiScatterJackpotWin);
                            }
                        }

                        //Only one multi scatter jackpot can exist on a game
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Picks one qualified hype by weight. It plays with HypeChanceOnWin if some winning holds
        /// all of its symbols with the same line type and count, otherwise with HypeChanceOnLoss. A
        /// failed roll returns null.
        /// </summary>
        private Hype CalculateHypeToPlay(List<Hype> qualifiedHypes, List<Winning> winnings)
        {
            // A new Random here means hype choice does not follow an injected PRNG or the instance
            // Rand.
            Random rand = new Random();

            //Sum the weights of the qualified hypes
            double totalWeight = 0.0;
            double randWeight;

            foreach (Hype h in qualifiedHypes)
            {
                totalWeight += h.Weight;
            }

            //Roll the weight
            randWeight = rand.NextDouble() * totalWeight;
            int chosenHype = 0;

            // Subtracts weights until the roll falls inside one. Example: weights 2, 3 and 5 with
            // roll 6: 6 ≥ 2 leaves 4, 4 ≥ 3 leaves 1, and 1 < 5 picks index 2. If every weight is
            // zero, index 0 is kept.
            for (int i = 0; i < qualifiedHypes.Count; ++i)
            {
                if (randWeight < qualifiedHypes[i].Weight)
                {
                    chosenHype = i;
                    break;
                }
                else
                {
                    randWeight -= qualifiedHypes[i].Weight;
                }
            }

            Hype playedHype = qualifiedHypes[chosenHype];

            //Check for a winning line containing all the symbols of our played Hype
            bool gotAWin = false;
            foreach (Winning w in winnings)
            {

                bool allSymbolsInWinning = true;

                foreach (Symbol s in playedHype.Symbols)
                {
                    // Contains compares through Symbol's Equals, so the hype must list symbols
                    // that compare equal to the payout's matching symbols.
                    List<Symbol> matchingSymbols = w.Payout.GetMatchingSymbols();

                    //If the Hype requires a symbol that isn't on this line, it isn't a full match
                    if (!matchingSymbols.Contains(s))
                    {
                        allSymbolsInWinning = false;
                        break;
                    }
                }

                // A full match also needs the same line type and the same symbol count as the
                // winning payout.
                if (allSymbolsInWinning && playedHype.LineType == w.Payout.Type && playedHype.Count == w.Payout.Count)
                {
                    gotAWin = true;
                    break;
                }
            }

            double randHypeChance = 0;
            if (gotAWin)
            {
                randHypeChance = rand.NextDouble();
                if (randHypeChance < playedHype.HypeChanceOnWin)
                {
                    return playedHype;
                }
            }
            else
            {
                randHypeChance = rand.NextDouble();
                if (randHypeChance < playedHype.HypeChanceOnLoss)
                {
                    return playedHype;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the winning lines whose payline mask covers at least one matched scatter cell,
        /// each line once, or null when none do; the caller tests for null.
        /// </summary>
        private List<WinningLine> GetWinningsIntersectingScatter(List<Winning> winnings, ScatterPayout scatter, List<SymbolWithPosition> scatterMatch)
        {
            List<WinningLine> intersectionResult = null;
            for (int winningIndex = 0; winningIndex < winnings.Count; ++winningIndex)
            {
                WinningLine winningLine = winnings[winningIndex] as WinningLine;
                if (winningLine == null)
                    continue;

                for (int i = 0; i < scatterMatch.Count; ++i)
                {
                    SymbolWithPosition match = scatterMatch[i];
                    // Mask is indexed by reel, then row, the same way as SymbolWithPosition's x
                    // and y.
                    if (winningLine.Payline.Mask[match.x][match.y])
                    {
                        if (intersectionResult == null)
                            intersectionResult = new List<WinningLine>();

                        intersectionResult.Add(winningLine);
                        break;
                    }
                }
            }
            return intersectionResult;
        }

        /// <summary>
        /// Changes progress only when an active achievement has this action name and target.
        /// Increment adds the amount and Reset overwrites the resource with it. The update runs
        /// once for each matching achievement, and all matches share the key built from action and
        /// target.
        /// </summary>
        public void TriggerAchievement(Engine.Config.AchievementAction action, string target, Engine.Config.AchievementProgress progress, double amount, User user)
        {
            List<Engine.Config.Achievement> achievements = GameConfig.Instance.GetActiveAchievements(user);

            string achievementTarget = null;
            foreach (Engine.Config.Achievement a in achievements)
            {
                // An empty target counts as null, so a caller passing null matches achievements
                // with no target set.
                achievementTarget = string.IsNullOrEmpty(a.Target) ? null : a.Target;

                if (a.Action == action.ToString() && target == achievementTarget)
                {
                    if (progress == Engine.Config.AchievementProgress.Increment)
                        user.UpdateResource(new Resource { Name = Engine.Config.Achievement.GetResourceKey(action, target), Count = amount });
                    else if (progress == Engine.Config.AchievementProgress.Reset)
                    {
                        string key = Engine.Config.Achievement.GetResourceKey(action, target);
                        user.Resources[key] = new Resource { Name = key, Count = amount };
                    }
                }
            }
        }

        /// <summary>
        /// Ends a Down run once the user's credits are at or below the level's LowerBand, moving
        /// the user back to Neutral; other modes are left alone.
        /// </summary>
        public void PostSpinManagedWeightCheck(User user)
        {
            if (user.ResultMode == SpinResultMode.Down)
            {
                if (user.GetResource("Credits").Count <= user.Level.LowerBand)
                    user.ResultMode = SpinResultMode.Neutral;
            }
        }

        /// <summary>
        /// Only BigWin counts here, so only BigWin resets SpinsSinceBigWin.
        /// </summary>
        public bool IsBigWinType(ResultType type)
        {
            return type == ResultType.BigWin;
        }

        /// <summary>
        /// Chooses the type of a managed spin in three stages. Threshold counters can force a type
        /// and return early. Otherwise grace days and credit bands update the user's ResultMode,
        /// and a weighted draw over SpinResultWeights for that mode picks the type. Finally the
        /// counters advance by the mode's step.
        /// </summary>
        public ResultType GetManagedResultType(User user, SpinOptions options, bool ignoreThresholdCounters)
        {
            // ignore thresholds and just go off RTP
            bool ignoreManagedBands = options.IgnoreManagedBands;
            bool hasBonusSpinCounter = false;

            ManagedMode mode = options.Mode;

            // Only bonus-category machines keep the bonus counter; elsewhere it is neither raised
            // nor halved.
            hasBonusSpinCounter = (config.MachineCategory == MachineConfig.MACHINE_TYPE_BONUS);

            if (!ignoreThresholdCounters)
            {
                // Checked in priority order: big win, free spin, bonus, then any win. The first
                // counter over its threshold is reset to 0, and the others are halved. Example:
                // SpinsSinceBigWin 51 over threshold 50 returns BigWin and halves
                // SpinsSinceFreeSpin from 30 to 15.
                if (user.GetResource("SpinsSinceBigWin").Count > Config.ManagedBigWinThreshold)
                {
                    user.GetResource("SpinsSinceBigWin").Count = 0;
                    user.GetResource("SpinsSinceFreeSpin").Count /= 2;
                    if (hasBonusSpinCounter)
                    {
                        user.GetResource("SpinsSinceBonus").Count /= 2;
                    }
                    user.GetResource("SpinsSinceAnyWin").Count /= 2;

                    return ResultType.BigWin;
                }

                // Check for freespins 1st! This only becomes valid after the big win threshold....
                if (user.GetResource("SpinsSinceFreeSpin").Count > Config.ManagedFreeSpinThreshold)
                {
                    user.GetResource("SpinsSinceFreeSpin").Count = 0;
                    user.GetResource("SpinsSinceBigWin").Count /= 2;
                    if (hasBonusSpinCounter)
                    {
                        user.GetResource("SpinsSinceBonus").Count /= 2;
                    }
                    user.GetResource("SpinsSinceAnyWin").Count /= 2;

                    return ResultType.Freespin3;
                }

                if (hasBonusSpinCounter && user.GetResource("SpinsSinceBonus").Count > Config.ManagedBonusThreshold)
                {
                    user.GetResource("SpinsSinceBonus").Count = 0;
                    user.GetResource("SpinsSinceBigWin").Count /= 2;
                    user.GetResource("SpinsSinceFreeSpin").Count /= 2;
                    user.GetResource("SpinsSinceAnyWin").Count /= 2;

                    return ResultType.Bonus;
                }

                // Fires on 40% of eligible spins. Otherwise the spin falls through to the weighted
                // draw. An early return here or above skips the counter increments at the end.
                if (user.GetResource("SpinsSinceAnyWin").Count > Config.ManagedAnyWinThreshold && NextDouble(options) < .4) // don't always win...
                {
                    user.GetResource("SpinsSinceAnyWin").Count = 0;
                    return ResultType.StandardWin;
                }
            }

            if (mode == ManagedMode.NeutralOnly)
            {
                user.ResultMode = SpinResultMode.Neutral;
            }
            else
            {
                // upReels and downReels come from the enum rules; the last check in this block
                // forces Neutral when the current mode is not allowed.
                bool upReels = (mode == ManagedMode.Default || mode == ManagedMode.NeutralUp);
                bool downReels = (mode == ManagedMode.Default || mode == ManagedMode.NeutralDown);

                // Any positive ManagedGraceDays resets both band counters and holds the user at
                // Neutral, skipping the band logic.
                if (user.GetResource("ManagedGraceDays").Count > 0)
                {
                    user.GetResource("SpinsSinceUpperBand").Count = 0;
                    user.GetResource("SpinsSinceLowerBand").Count = 0;
                    user.ResultMode = SpinResultMode.Neutral;
                }
                else if (!ignoreManagedBands)
                {
                    // Above UpperBand, the upper counter resets and Up drops to Neutral. Above
                    // UpperBandOuter too, with Down allowed, the mode switches straight to Down.
                    // Example: UpperBand 1000 and outer 2000 with 2500 credits gives Down.
                    if (user.GetResource("Credits").Count > user.Level.UpperBand)
                    {
                        user.GetResource("SpinsSinceUpperBand").Count = 0;

                        if (user.ResultMode == SpinResultMode.Up)
                        {
                            user.ResultMode = SpinResultMode.Neutral;
                        }

                        if (user.GetResource("Credits").Count > user.Level.UpperBandOuter && downReels)
                        {
                            user.ResultMode = SpinResultMode.Down;
                        }
                    }
                    else
                    {
                        user.GetResource("SpinsSinceUpperBand").Count += 1;
                    }

                    // At or below LowerBand, the lower counter resets and Down drops to Neutral.
                    // Each band counter otherwise counts spins spent away from its band.
                    if (user.GetResource("Credits").Count <= user.Level.LowerBand)
                    {
                        user.GetResource("SpinsSinceLowerBand").Count = 0;
                        if (user.ResultMode == SpinResultMode.Down)
                        {
                            user.ResultMode = SpinResultMode.Neutral;
                        }
                    }
                    else
                    {
                        user.GetResource("SpinsSinceLowerBand").Count += 1;
                    }

                    // More spins away from the lower band than its threshold pushes Down;
                    // otherwise the same for the upper band pushes Up. When both qualify, Down
                    // wins.
                    if ((user.GetResource("SpinsSinceLowerBand").Count > GameConfig.Instance.ManagedGameConfig.ManagedLowerBandThreshold) && downReels)
                    {
                        user.ResultMode = SpinResultMode.Down;
                    }
                    else if ((user.GetResource("SpinsSinceUpperBand").Count > GameConfig.Instance.ManagedGameConfig.ManagedUpperBandThreshold) && upReels)
                    {
                        user.ResultMode = SpinResultMode.Up;
                    }
                }

                //always overwrite last reel set choice if we don't have a reel multiplier of that type available
                if ((!downReels && user.ResultMode == SpinResultMode.Down) || (!upReels && user.ResultMode == SpinResultMode.Up))
                {
                    user.ResultMode = SpinResultMode.Neutral;
                }
            }

            // Sums the weight column for the current mode: Down, Neutral or Up.
            float sumWeights = 0.0f;
            foreach (SpinResultWeights weight in Config.SpinResultWeights)
            {
                if (user.ResultMode == SpinResultMode.Down)
                {
                    sumWeights += weight.DownWeight;
                }
                else if (user.ResultMode == SpinResultMode.Neutral)
                {
                    sumWeights += weight.NeutralWeight;
                }
                else if (user.ResultMode == SpinResultMode.Up)
                {
                    sumWeights += weight.UpWeight;
                }
            }

            float chance = (float)NextDouble(options) * sumWeights;

            int index = 0;
            // Walks the roll down the list and skips zero weights, so they can never be picked.
            // Example: Neutral weights 6, 0 and 4 with roll 7: 7 ≥ 6 leaves 1, the zero is
            // skipped, and 1 < 4 picks index 2. If nothing is picked, index stays 0.
            for (int i = 0; i < config.SpinResultWeights.Count; ++i)
            {
                SpinResultWeights weightRequest = config.SpinResultWeights[i];

                float currentWeight = 0.0f;
                if (user.ResultMode == SpinResultMode.Down)
                {
                    currentWeight = weightRequest.DownWeight;
                }
                else if (user.ResultMode == SpinResultMode.Neutral)
                {
                    currentWeight = weightRequest.NeutralWeight;
                }
                else if (user.ResultMode == SpinResultMode.Up)
                {
                    currentWeight = weightRequest.UpWeight;
                }

                if (currentWeight != 0 && chance < currentWeight)
                {
                    index = i;
                    break;
                }

                chance -= currentWeight;
            }

            ResultType finalResponse = config.SpinResultWeights[index].Type;

            // A type with no stored results falls back to StandardWin, so Spin can still fetch a
            // result.
            if (resultsCollection.Results[finalResponse].Count == 0)
                finalResponse = ResultType.StandardWin;

            // Up, Down and Neutral each have their own increment for the big win, bonus and free
            // spin counters. Example: a Neutral step of 0.5 takes SpinsSinceBigWin past a
            // threshold of 50 after 101 spins with no reset or halving.
            double step = Config.ManagedDownIncrement;

            if (user.ResultMode == SpinResultMode.Up)
            {
                step = Config.ManagedUpIncrement;
            }
            else if (user.ResultMode == SpinResultMode.Down)
            {
                step = Config.ManagedDownIncrement;
            }
            else
            {
                step = Config.ManagedNeutralIncrement;
            }


            user.GetResource("SpinsSinceAnyWin").Count++;
            user.GetResource("SpinsSinceBigWin").Count += step;

            if (hasBonusSpinCounter)
            {
                user.GetResource("SpinsSinceBonus").Count += step;
            }
            user.GetResource("SpinsSinceFreeSpin").Count += step;

            // Any type outside these five loss types counts as a win and resets SpinsSinceAnyWin.
            // Big win, bonus and Freespin3/4/5 also reset their own counters, undoing the step
            // just added.
            if (finalResponse != ResultType.UtterLoss && finalResponse != ResultType.LossWAnticipatedBonus && finalResponse != ResultType.LossWAnticipatedFreespin && finalResponse != ResultType.UtterLossWithWilds && finalResponse != ResultType.LossWDiamonds)
            {
                user.GetResource("SpinsSinceAnyWin").Count = 0;

                if (IsBigWinType(finalResponse))
                {
                    user.GetResource("SpinsSinceBigWin").Count = 0;
                }

                if (hasBonusSpinCounter)
                {
                    if (finalResponse == ResultType.Bonus)
                    {
                        user.GetResource("SpinsSinceBonus").Count = 0;
                    }
                }

                if (finalResponse == ResultType.Freespin3 || finalResponse == ResultType.Freespin4 ||
                    finalResponse == ResultType.Freespin5)
                {
                    user.GetResource("SpinsSinceFreeSpin").Count = 0;
                }
            }

            return finalResponse;
        }

        /// <summary>
        /// Rebuilds the grid from the given stops without any window shift and scores it.
        /// finalPosition needs one non-negative stop per reel, since a negative stop leaves the
        /// modulo negative. Resource grants still draw from Rand, so repeated calls can differ in
        /// grant winnings.
        /// </summary>
        public Winning[] GetWinningsForStop(List<int> finalPosition)
        {
            MachineSymbols visibleSymbols = new MachineSymbols();
            for (int x = 0; x < config.Layout.Count; x++)
            {
                ReelSymbols reel = new ReelSymbols();
                // Row y of reel x reads the strip at stop plus y, wrapping past the end of the
                // strip.
                reel.AddRange(Enumerable.Range(0, config.VisibleSymbolsPerReel).Select(y => config.Layout[x][(finalPosition[x] + y) % config.Layout[x].Count].Symbol));
                visibleSymbols.Add(reel);
            }

            // A fresh user, so no buffs change the grid or the pay.
            return CalculateResultsForLayout(visibleSymbols, new User(), finalPosition).Winnings.ToArray();
        }

        public string GetMachineIdentifier()
        {
            return Config.BetResource;
        }

        /// <summary>
        /// Returns the first feature, in list order, whose runtime type is T or derives from or
        /// implements it, and null when none does.
        /// </summary>
        public T GetFeature<T>() where T : ISlotFeature
        {
            Type featureType = typeof(T);
            return (T)Features.FirstOrDefault(o => featureType.IsAssignableFrom(o.GetType()));
        }

        /// <summary>
        /// Null is ignored. Other features go to the end of the list, so they run last in
        /// PreSpinUpdate and first in PostSpinUpdate.
        /// </summary>
        public void AddFeature(ISlotFeature feature)
        {
            if(feature != null)
            {
                Features.Add(feature);
            }
        }
    }
}
