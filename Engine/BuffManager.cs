/*
 * Keeps the list of active buffs for slot machines and creates them from spin layouts, weight
 * tables and encoded result strings. The TryAdd methods scan the reels or roll weighted random
 * values, append each new buff to ActiveBuffs, raise OnBuffAdded for it, and return the buffs
 * added in that call. The query methods filter ActiveBuffs by target machine and machine type
 * through GetValidActiveBuffs. ActiveBuffs is the one piece of state these methods share, so the
 * order of earlier calls decides what later lookups and collision checks see.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    /// <summary>
    /// Owns ActiveBuffs and raises OnBuffAdded or OnBuffRemoved after each change, so handlers
    /// already see the updated list.
    /// </summary>
    public class BuffManager
    {
        /// <summary>
        /// Shared generator used only to seed each instance's own Random, so managers don't all
        /// start from a time-based default seed.
        /// </summary>
        private static Random RandSeed = new Random();

        /// <summary>
        /// Raised once for each buff, right after it is appended to ActiveBuffs.
        /// </summary>
        public event Action<Buff> OnBuffAdded;
        /// <summary>
        /// Raised for each buff removed by ClearBuffs, and for each free-spin multiplier replaced
        /// by BuildBuffForMultiplierFreespins.
        /// </summary>
        public event Action<Buff> OnBuffRemoved;

        /// <summary>
        /// Public mutable list that every method reads and writes; callers can change it directly,
        /// and such changes raise no events.
        /// </summary>
        public List<Buff> ActiveBuffs;

        /// <summary>
        /// Per-instance generator for super symbol placement, tease spacing and sync-hidden picks.
        /// </summary>
        private Random Rand;

        public BuffManager()
        {
            this.Rand = new Random(BuffManager.RandSeed.Next());
            this.ActiveBuffs = new List<Buff>();
        }

        /// <summary>
        /// Builds a new manager, so the copy has a fresh Random and no event subscribers. Each buff
        /// is copied through Buff.DeepCopy, and a null list stays null.
        /// </summary>
        public BuffManager DeepCopy()
        {
            BuffManager manager = new BuffManager();

            manager.ActiveBuffs = this.ActiveBuffs != null ? this.ActiveBuffs.Select(b => b.DeepCopy()).ToList() : null;

            return manager;
        }

        /// <summary>
        /// Removes only the buffs that apply to this machine and type and raises OnBuffRemoved for
        /// each one; buffs for other machines stay.
        /// </summary>
        public void ClearBuffs(string machine, string machineType)
        {
            // The loop runs over this separate list, because removing items from ActiveBuffs while
            // running a foreach over it would throw InvalidOperationException.
            List<Buff> validActiveBuffs = this.GetValidActiveBuffs(machine, machineType);
            foreach (Buff buff in validActiveBuffs)
            {
                this.ActiveBuffs.Remove(buff);
                if (OnBuffRemoved != null)
                    OnBuffRemoved(buff);
            }
        }

        /// <summary>
        /// Keeps a buff unless it is bound to a different machine or a different machine type. A
        /// buff bound to neither passes for every machine, and the result is a new list in
        /// ActiveBuffs order.
        /// </summary>
        public List<Buff> GetValidActiveBuffs(string machine, string machineType)
        {
            List<Buff> validActiveBuffs = new List<Buff>();
            foreach (Buff currentBuff in this.ActiveBuffs)
            {
                bool isValidBuff = true;
                // Both checks must pass, so a buff bound to a machine and to a type needs both to
                // match.
                if (currentBuff.IsMachineSpecific() && currentBuff.TargetMachine != machine)
                {
                    isValidBuff = false;
                }
                if (currentBuff.IsMachineTypeSpecific() && currentBuff.TargetMachineType != machineType)
                {
                    isValidBuff = false;
                }

                if (isValidBuff)
                {
                    validActiveBuffs.Add(currentBuff);
                }
            }

            return validActiveBuffs;
        }

        /// <summary>
        /// Replaces this machine's free-spin credit multiplier with a freshly rolled 2x, 3x or 4x.
        /// The out values give the picked label and the two labels that were not picked.
        /// </summary>
        public void BuildBuffForMultiplierFreespins(string machineName, out string pickedValue, out List<string> nonPickedValues)
        {
            //Remove anything on freespins
            foreach (Buff b in ActiveBuffs)
            {
                // Only raises the removal events here; the list itself is changed after the loop,
                // because removing inside this foreach would throw.
                if (b is MultiplierBuff && b.TargetMachine == machineName && b.TargetMachineType == Engine.MachineConfig.MACHINE_TYPE_FREE_SPIN)
                {
                    if (OnBuffRemoved != null)
                        OnBuffRemoved(b);
                }
            }
            ActiveBuffs.RemoveAll(b => (b is MultiplierBuff && b.TargetMachine == machineName && b.TargetMachineType == "FreeSpin"));

            Random rand = new Random();
            // Roll is 0 to 99: 0 to 44 gives 2x (45 percent), 45 to 84 gives 3x (40 percent), and
            // 85 to 99 gives 4x (15 percent). For example, a roll of 60 picks 3x.
            int multiplierRoll = rand.Next(100);

            MultiplierBuff buff = new MultiplierBuff()
            {
                Active = true,
                ResourceMultiplier = 2,
                TargetMachine = machineName,
                TargetMachineType = "FreeSpin",
                TargetResource = "Credits"
            };

            if (multiplierRoll < 45)
            {
                buff.ResourceMultiplier = 2;
                pickedValue = "2x";
                nonPickedValues = new List<string>() { "3x", "4x" };
            }
            else if (multiplierRoll < 85)
            {
                buff.ResourceMultiplier = 3;
                pickedValue = "3x";
                nonPickedValues = new List<string>() { "2x", "4x" };
            }
            else
            {
                buff.ResourceMultiplier = 4;
                pickedValue = "4x";
                nonPickedValues = new List<string>() { "3x", "2x" };
            }

            this.ActiveBuffs.Add(buff);

            if (OnBuffAdded != null)
                OnBuffAdded(buff);
        }

        /// <summary>
        /// Finds every cell of type SyncHidden and sticks the same symbol, named by
        /// result.ExtraData, onto each one; with no such cells it returns an empty list.
        /// </summary>
        public List<Buff> TryAddPredeterminedSyncHidden(WeightedResultString result, MachineSymbols symbols, List<Symbol> allSymbols, string targetMachine, string targetMachineType)
        {
            List<Buff> addedBuffs = new List<Buff>();
            List<Coordinates> syncCoords = new List<Coordinates>();
            for (int reel = 0; reel < symbols.Count; ++reel)
            {
                for (int row = 0; row < symbols[reel].Count; ++row)
                {
                    if (symbols[reel][row].Type == "SyncHidden")
                    {
                        syncCoords.Add(new Coordinates { X = reel, Y = row });
                    }
                }
            }

            if (syncCoords.Count > 0)
            {
                string forcedSymbolName = result.ExtraData;
                // List.Find returns null when no symbol has that name, so the buffs would then
                // carry a null StuckSymbol.
                Symbol forcedSymbol = allSymbols.Find(s => (s.Name == forcedSymbolName));
                foreach (Coordinates coord in syncCoords)
                {
                    SyncHiddenSymbolBuff syncBuff = new SyncHiddenSymbolBuff { Active = true, TargetMachine = targetMachine, TargetMachineType = targetMachineType, X = coord.X, Y = coord.Y, StuckSymbol = forcedSymbol };
                    addedBuffs.Add(syncBuff);
                    ActiveBuffs.Add(syncBuff);

                    if (OnBuffAdded != null)
                    {
                        OnBuffAdded(syncBuff);
                    }
                }
            }

            return addedBuffs;
        }

        /// <summary>
        /// For each reel of symbolWeights it takes that reel's stack symbol from the result's extra
        /// integers. It adds one visual buff per reel, then a stuck-symbol buff for each SuperStack
        /// cell on that reel.
        /// </summary>
        public List<Buff> TryAddPredeterminedSuperStacks(WeightedResultString result, MachineSymbols symbols, WeightedMachineLayout symbolWeights, string targetMachine, string targetMachineType)
        {
            List<Buff> addedBuffs = new List<Buff>();
            List<Coordinates> stackCoords = new List<Coordinates>();
            for (int i = 0; i < symbols.Count; ++i)
            {
                for (int j = 0; j < symbols[i].Count; ++j)
                {
                    if (symbols[i][j].Type == "SuperStack")
                    {
                        stackCoords.Add(new Coordinates { X = i, Y = j });
                    }
                }
            }

            // Holds one index per reel into that reel's weight list, so it needs at least
            // symbolWeights.Count entries.
            List<int> stackSymbolIndexes = result.GetExtraIntData();
            for (int reel = 0; reel < symbolWeights.Count; ++reel)
            {
                // For example, if entry 1 of the list is 4, reel 1 stacks the symbol stored at
                // position 4 of its weight list.
                Symbol stackSymbol = symbolWeights[reel][stackSymbolIndexes[reel]].Symbol;
                // Visual buff sets no Active flag or targets, unlike the stuck-symbol buffs below.
                SuperStackVisualBuff superStackBuff = new SuperStackVisualBuff { ReelIndex = reel, StackedSymbol = stackSymbol };
                addedBuffs.Add(superStackBuff);
                ActiveBuffs.Add(superStackBuff);

                if (OnBuffAdded != null)
                {
                    OnBuffAdded(superStackBuff);
                }

                // Cell coordinates are filtered by reel, so stack cells on reels beyond
                // symbolWeights.Count get no buff.
                foreach (Coordinates coords in stackCoords)
                {
                    if (coords.X == reel)
                    {
                        SuperStackSymbolBuff stackBuff = new SuperStackSymbolBuff { Active = true, TargetMachine = targetMachine, TargetMachineType = targetMachineType, X = coords.X, Y = coords.Y, StuckSymbol = stackSymbol };
                        addedBuffs.Add(stackBuff);
                        ActiveBuffs.Add(stackBuff);

                        if (OnBuffAdded != null)
                        {
                            OnBuffAdded(stackBuff);
                        }
                    }
                }
            }

            return addedBuffs;
        }

        /// <summary>
        /// Same scan as the predetermined version, but every SuperStack cell gets the single given
        /// symbol and no per-reel visual buff is added.
        /// </summary>
        public List<Buff> TryAddSuperStacks(MachineSymbols symbols, WeightedMachineLayout symbolWeights, string targetMachine, string targetMachineType, Symbol symbol)
        {
            List<Buff> addedBuffs = new List<Buff>();
            List<Coordinates> stackCoords = new List<Coordinates>();
            for (int i = 0; i < symbols.Count; ++i)
            {
                for (int j = 0; j < symbols[i].Count; ++j)
                {
                    if (symbols[i][j].Type == "SuperStack")
                    {
                        stackCoords.Add(new Coordinates { X = i, Y = j });
                    }
                }
            }

            foreach (Coordinates coords in stackCoords)
            {
                SuperStackSymbolBuff stackBuff = new SuperStackSymbolBuff { Active = true, TargetMachine = targetMachine, TargetMachineType = targetMachineType, X = coords.X, Y = coords.Y, StuckSymbol = symbol };
                addedBuffs.Add(stackBuff);
                ActiveBuffs.Add(stackBuff);

                if (OnBuffAdded != null)
                {
                    OnBuffAdded(stackBuff);
                }
            }

            return addedBuffs;
        }

        /// <summary>
        /// For each super symbol it rolls for a real hit or a teased miss, picks a reel and row by
        /// weight while avoiding super symbols already placed in this call, and picks the
        /// underlying symbol. It then adds a visual buff with tease offsets, and for a real hit it
        /// also adds one replace buff per covered cell.
        /// </summary>
        public List<Buff> TryAddSuperSymbols(List<Symbol> symbols, List<SuperSymbol> superSymbols, string targetMachine, string targetMachineType, int reelHeight, int shortestReelLength)
        {
            List<Buff> addedBuffs = new List<Buff>();
            foreach (SuperSymbol superSymbol in superSymbols)
            {
                // Moves the picked row up so the block can sit partly above the visible rows: size
                // 3 moves it by 2, and any other size moves it by 1.
                int superOffset = superSymbol.Size == 3 ? 2 : 1;
                bool placeValidSymbol = false;
                bool placeCollidingTease = false;

                // Second roll is independent and only happens after a miss. With HitRate 0.2 and
                // TeasedMissRate 0.5, the chance of a tease is 0.8 × 0.5 = 0.4.
                if (this.Rand.NextDouble() < superSymbol.HitRate)
                {
                    placeValidSymbol = true;
                }
                else if (this.Rand.NextDouble() < superSymbol.TeasedMissRate)
                {
                    placeCollidingTease = true;
                }
                else
                {
                    continue;
                }

                int sanityCheck = 0;
                // Reel choice draws from this sum, while the loop below adds up each reel's
                // GetTotalStops, so the two totals are expected to agree.
                int totalReelWeights = superSymbol.ReelWeights.GetStopsSum();
                // Without placement weights no try can pick a reel, so the loop below would never end.
                if (totalReelWeights <= 0)
                    continue;

                int pickedReel = -999;
                int pickedRow = -999;
                // Only a collision increments sanityCheck, so the search stops after 10
                // collisions.
                while ((pickedReel == -999 || pickedRow == -999) && sanityCheck < 10)
                {
                    // Weighted pick over reels then rows. With reel totals 10 and 20, a draw of 17
                    // passes reel 0 (running sum 10) and lands on reel 1, with innerRand 7. Row
                    // weights 5, 5, 10 then reach 10 at row 1, so row 1 is picked, and with size 3
                    // the stored row is 1 − 2 = −1.
                    int rand = this.Rand.Next(0, totalReelWeights);
                    int runningSum = 0;

                    for (int reel = 0; reel < superSymbol.ReelWeights.Count; ++reel)
                    {
                        WeightedReelLayout symbolWeights = superSymbol.ReelWeights[reel];
                        int totalSymbolWeights = symbolWeights.GetTotalStops();
                        int prevReelSum = runningSum;
                        runningSum += totalSymbolWeights;

                        if (rand < runningSum)
                        {
                            pickedReel = reel;
                            int symbolSum = 0;
                            int innerRand = rand - prevReelSum;
                            for (int row = 0; row < symbolWeights.Count; ++row)
                            {
                                int weightAmount = symbolWeights[row].BaseWeight;
                                symbolSum += weightAmount;
                                if (innerRand < symbolSum)
                                {
                                    pickedRow = row - superOffset;
                                    break;
                                }
                            }
                            break;
                        }
                    }

                    // Checks only super symbol visual buffs added in this call; buffs already in
                    // ActiveBuffs from earlier calls are not checked.
                    foreach (Buff buff in addedBuffs)
                    {
                        if (buff is SuperSymbolVisualBuff)
                        {
                            SuperSymbolVisualBuff superWildBuff = buff as SuperSymbolVisualBuff;
                            if (SuperSymbol.CollidesWith(superSymbol.Size, pickedReel, pickedRow, superWildBuff.Size ,superWildBuff.X, superWildBuff.Y))
                            {
                                pickedReel = -999;
                                pickedRow = -999;
                                sanityCheck++;
                                break;
                            }
                        }
                    }
                }

                // Reached after 10 collisions; this super symbol is skipped and the rest are still
                // tried.
                if (pickedReel == -999 || pickedRow == -999) //No spots available.
                {
                    Logger.Log("Skipping super symbol placement due to repeated collision!!!");
                    continue;
                }

                Symbol baseSymbol = null;
                var currentReel = superSymbol.SymbolWeights[pickedReel];
                int totalWeight = currentReel.GetTotalStops();
                // Picks the hidden true symbol for the chosen reel with the same cumulative-weight
                // walk, this time over SymbolWeights.
                int symbolRoll = this.Rand.Next(0, totalWeight);

                int sum = 0;
                for (int i = 0; i < currentReel.Count; ++i)
                {
                    int weightAmount = currentReel[i].BaseWeight;
                    sum += weightAmount;
                    if (symbolRoll < sum)
                    {
                        baseSymbol = currentReel[i].Symbol;
                        break;
                    }
                }

                Symbol superVisualSymbol = null;
                // Looks for the display symbol whose name GetSuperNameFor derives from the base
                // symbol; a missing one throws, which ends the whole call.
                for (int i = 0; i < symbols.Count; ++i)
                {
                    if (symbols[i].Name == superSymbol.GetSuperNameFor(baseSymbol.Name))
                    {
                        superVisualSymbol = symbols[i];
                        break;
                    }
                }
                if (superVisualSymbol == null)
                {
                    throw new Exception("No matching View Symbol defined as " + superSymbol.GetSuperNameFor(baseSymbol.Name) + " for " + baseSymbol.Name + "!");
                }

                List<int> teaseOffsets = new List<int>();
                int x = 0;
                // Places tease copies down the reel strip until the next one would pass
                // shortestReelLength minus two screen heights. With size 3, reelHeight 3 and
                // length 30, the loop runs while x is below 21.
                while (x + superSymbol.Size + 2 * reelHeight < shortestReelLength)
                {
                    // Spacing is drawn inclusively from TeaseMinSpacing to TeaseMaxSpacing, hence
                    // the +1 on the exclusive upper bound.
                    int nextOffset = Rand.Next(superSymbol.TeaseMinSpacing, superSymbol.TeaseMaxSpacing + 1);

                    bool foundCollision = false;
                    foreach (Buff buff in addedBuffs)
                    {
                        if (buff is SuperSymbolVisualBuff)
                        {
                            SuperSymbolVisualBuff superWildBuff = buff as SuperSymbolVisualBuff;
                            int localY = 0;
                            // Rebuilds each earlier tease position as a running total of its
                            // stored offsets and tests it against the candidate position x +
                            // nextOffset.
                            foreach (var offset in superWildBuff.TeaseOffsets)
                            {
                                if (SuperSymbol.CollidesWith(superSymbol.Size, pickedReel, x + nextOffset, superWildBuff.Size, superWildBuff.X, localY + offset))
                                {
                                    foundCollision = true;
                                    break;
                                }
                                localY += offset;
                            }
                        }
                    }
                    if (!foundCollision)
                    {
                        teaseOffsets.Add(nextOffset);
                        x += superSymbol.Size + nextOffset;
                    }
                    else
                    {
                        // Moving forward by one on a collision still advances x, so the loop
                        // always ends.
                        x += 1;
                    }
                }

                // Visual buff is added for teased misses too; IsTeasedMiss tells them apart, and
                // only a real hit adds replace buffs below.
                SuperSymbolVisualBuff superWild = new SuperSymbolVisualBuff
                {
                    IsTeasedMiss = placeCollidingTease,
                    X = pickedReel,
                    Y = pickedRow,
                    Size = superSymbol.Size,
                    SuperSymbol = superVisualSymbol,
                    TrueSymbol = baseSymbol,
                    TeaseOffsets = teaseOffsets
                };
                addedBuffs.Add(superWild);
                ActiveBuffs.Add(superWild);

                if (OnBuffAdded != null)
                {
                    OnBuffAdded(superWild);
                }

                if (placeValidSymbol)
                {
                    //Add stuck source symbol for each symbol of the X
                    for (int x1 = 0; x1 < superSymbol.Size; ++x1)
                    {
                        for (int y = 0; y < superSymbol.Size; ++y)
                        {
                            // Rows outside 0 to reelHeight − 1 are skipped, while columns are not
                            // limited. With row −1, size 3 and height 3, rows 0 and 1 are kept,
                            // giving 6 buffs across the 3 columns.
                            if (pickedRow + y < 0 || (pickedRow + y) >= reelHeight)
                            {
                                continue;
                            }

                            SuperSymbolReplaceBuff activeBuff = new SuperSymbolReplaceBuff { Active = true, TargetMachine = targetMachine, TargetMachineType = targetMachineType, X = pickedReel + x1, Y = pickedRow + y, StuckSymbol = baseSymbol };
                            addedBuffs.Add(activeBuff);
                            ActiveBuffs.Add(activeBuff);

                            if (OnBuffAdded != null)
                            {
                                OnBuffAdded(activeBuff);
                            }
                        }
                    }
                }
            }

            return addedBuffs;
        }

        /// <summary>
        /// Rebuilds super symbols from the result's secondary data instead of rolling for them;
        /// only the tease spacing is still random. The start row is used as given, without a size
        /// offset.
        /// </summary>
        public List<Buff> TryAddPredeterminedSuperSymbols(WeightedResultString result, List<Symbol> symbols, List<SuperSymbol> superSymbols, string targetMachine, string targetMachineType, int reelHeight, int shortestReelLength)
        {
            List<Buff> addedBuffs = new List<Buff>();
            string secondaryData = result.GetExtraSecondaryData();
            if (string.IsNullOrEmpty(secondaryData))
            {
                return addedBuffs; //Just return empty, nothing special today.
            }

            // Entries are separated by backslashes, and each entry has five pipe-separated fields:
            // display symbol name, size, start reel, start row and tease flag.
            var superSymbolsData = secondaryData.Split(new char[] { '\\' } );
            foreach (var superSymbolData in superSymbolsData)
            {
                // Each malformed entry throws, which ends the whole call.
                var splitData = superSymbolData.Split(new char[] { '|' });
                if (splitData.Length != 5)
                {
                    throw new Exception("Invalid secondary data found on result: " + result.ResultString);
                }

                string symbolName = splitData[0];
                var symbolNameSplits = symbolName.Split(new char[] { '_' });
                if (symbolNameSplits.Length != 3)
                {
                    throw new Exception("Invalid symbolName format for: " + symbolName);
                }
                // Display name must have exactly three underscore-separated parts, and the middle
                // part names the true symbol; for example, P_Q_R gives Q.
                string trueSymbolName = symbolNameSplits[1];
                int size = int.Parse(splitData[1]);
                int startReel = int.Parse(splitData[2]);
                int startRow = int.Parse(splitData[3]);
                // Only the value 1 marks a teased miss; any other integer counts as a real hit,
                // and non-numeric fields make int.Parse throw.
                bool placeCollidingTease = int.Parse(splitData[4]) == 1;

                Symbol forcedSymbol = symbols.Find(s => (s.Name == symbolName));
                Symbol trueSymbol = symbols.Find(s => (s.Name == trueSymbolName));
                if (forcedSymbol == null || trueSymbol == null)
                {
                    throw new Exception("Couldn't find symbol(s) matching: " + symbolName + " / " + trueSymbolName);
                }

                // Uses the first configured super symbol of that size, for its tease spacing
                // values only.
                SuperSymbol superSymbol = superSymbols.Find(ss => (ss.Size == size));
                List<int> teaseOffsets = new List<int>();
                int x = 0;
                // Same tease spacing and collision rules as in TryAddSuperSymbols, anchored at
                // startReel.
                while (x + superSymbol.Size + 2 * reelHeight < shortestReelLength)
                {
                    int nextOffset = Rand.Next(superSymbol.TeaseMinSpacing, superSymbol.TeaseMaxSpacing + 1);

                    bool foundCollision = false;
                    foreach (Buff buff in addedBuffs)
                    {
                        if (buff is SuperSymbolVisualBuff)
                        {
                            SuperSymbolVisualBuff superWildBuff = buff as SuperSymbolVisualBuff;
                            int localY = 0;
                            foreach (var offset in superWildBuff.TeaseOffsets)
                            {
                                if (SuperSymbol.CollidesWith(superSymbol.Size, startReel, x + nextOffset, superWildBuff.Size, superWildBuff.X, localY + offset))
                                {
                                    foundCollision = true;
                                    break;
                                }
                                localY += offset;
                            }
                        }
                    }
                    if (!foundCollision)
                    {
                        teaseOffsets.Add(nextOffset);
                        x += superSymbol.Size + nextOffset;
                    }
                    else
                    {
                        x += 1;
                    }
                }

                SuperSymbolVisualBuff superWild = new SuperSymbolVisualBuff
                {
                    IsTeasedMiss = placeCollidingTease,
                    X = startReel,
                    Y = startRow,
                    Size = size,
                    SuperSymbol = forcedSymbol,
                    TrueSymbol = trueSymbol,
                    TeaseOffsets = teaseOffsets
                };
                addedBuffs.Add(superWild);
                ActiveBuffs.Add(superWild);

                if (OnBuffAdded != null)
                {
                    OnBuffAdded(superWild);
                }

                // Real hits stick the true symbol onto each covered cell, again skipping rows that
                // fall outside the screen.
                if (!placeCollidingTease)
                {
                    //Add stuck source symbol for each symbol of the X
                    for (int x1 = 0; x1 < size; ++x1)
                    {
                        for (int y = 0; y < size; ++y)
                        {
                            if (startRow + y < 0 || (startRow + y) >= reelHeight)
                            {
                                continue;
                            }

                            SuperSymbolReplaceBuff activeBuff = new SuperSymbolReplaceBuff { Active = true, TargetMachine = targetMachine, TargetMachineType = targetMachineType, X = startReel + x1, Y = startRow + y, StuckSymbol = trueSymbol };
                            addedBuffs.Add(activeBuff);
                            ActiveBuffs.Add(activeBuff);

                            if (OnBuffAdded != null)
                            {
                                OnBuffAdded(activeBuff);
                            }
                        }
                    }
                }
            }

            return addedBuffs;
        }

        /// <summary>
        /// Sticks one randomly picked symbol onto every SyncHidden cell; all such cells in one call
        /// share the same symbol.
        /// </summary>
        public List<Buff> TryAddSyncHidden(MachineSymbols symbols, List<Symbol> allSymbols, string targetMachine, string targetMachineType)
        {
            List<Buff> addedBuffs = new List<Buff>();
            List<Coordinates> syncCoords = new List<Coordinates>();
            for (int reel = 0; reel < symbols.Count; ++reel)
            {
                for (int row = 0; row < symbols[reel].Count; ++row)
                {
                    if (symbols[reel][row].Type == "SyncHidden")
                    {
                        syncCoords.Add(new Coordinates { X = reel, Y = row });
                    }
                }
            }

            if (syncCoords.Count > 0)
            {
                // Only symbols with a positive SyncHiddenWeight can be picked, and at least one is
                // needed whenever sync cells exist.
                List<Symbol> weightedSymbols = new List<Symbol>();
                foreach (var symbol in allSymbols)
                {
                    if (symbol.SyncHiddenWeight > 0)
                    {
                        weightedSymbols.Add(symbol);
                    }
                }

                double maxWeight = 0;
                foreach (var symbol in weightedSymbols)
                {
                    maxWeight += symbol.SyncHiddenWeight;
                }
                // Weighted pick: with weights 1 and 3, the total is 4. A draw of 2.5 is not below
                // 1, drops to 1.5, and is below 3, so index 1 is picked.
                double pickedWeight = this.Rand.NextDouble() * maxWeight;

                // Stays 0 when no weight matches, so the first weighted symbol is the fallback.
                int pickedSync = 0;
                for (int i = 0; i < weightedSymbols.Count; ++i)
                {
                    if (pickedWeight < weightedSymbols[i].SyncHiddenWeight)
                    {
                        pickedSync = i;
                        break;
                    }
                    pickedWeight -= weightedSymbols[i].SyncHiddenWeight;
                }

                Symbol pickedSymbol = weightedSymbols[pickedSync];
                foreach (Coordinates coord in syncCoords)
                {
                    SyncHiddenSymbolBuff syncBuff = new SyncHiddenSymbolBuff { Active = true, TargetMachine = targetMachine, TargetMachineType = targetMachineType, X = coord.X, Y = coord.Y, StuckSymbol = pickedSymbol };
                    addedBuffs.Add(syncBuff);
                    ActiveBuffs.Add(syncBuff);

                    if (OnBuffAdded != null)
                    {
                        OnBuffAdded(syncBuff);
                    }
                }
            }

            return addedBuffs;
        }

        /// <summary>
        /// Fills the whole column x with melting sticky copies of a wild symbol, one per row from 0
        /// to rows − 1; the passed-in y is overwritten. Non-wild symbols add nothing.
        /// </summary>
        public List<Buff> TryAddMeltingStickyWild(int x, int y, Symbol symbol, int spins, string targetMachine, string targetMachineType, int rows, bool awardFreeSpins = false)
        {
            List<Buff> addedBuffs = new List<Buff>();
            if (symbol.IsWild())
            {
                for(int i = 0; i < rows; i++)
                {
                    // Cells already holding a StickySymbolBuff on any machine are skipped, so a
                    // second call on the same column adds only the missing rows.
                    y = i;
                    //Check for any active sticky symbols before adding a new one
                    if (ActiveBuffs.Find(b => (b is StickySymbolBuff && ((StickySymbolBuff)b).X == x && ((StickySymbolBuff)b).Y == y)) == null)
                    {
                        MeltingStickySymbolBuff activeBuff = new MeltingStickySymbolBuff
                        {
                            Active = true,
                            TargetMachine = targetMachine,
                            TargetMachineType = targetMachineType,
                            X = x,
                            Y = y,
                            StuckSymbol = symbol,
                            TurnsRemaining = spins,
                            TotalTurns = spins,
                            AwardFreeSpins = awardFreeSpins
                        };
                        addedBuffs.Add(activeBuff);
                        ActiveBuffs.Add(activeBuff);

                        if (OnBuffAdded != null)
                        {
                            OnBuffAdded(activeBuff);
                        }
                    }
                }
            }
            return addedBuffs;
        }

        /// <summary>
        /// With beforeSpin, a buff counts only once TurnsRemaining is below TotalTurns − 1. For
        /// example, with 3 total turns it counts when 1 or fewer remain; otherwise it counts while
        /// any turn remains.
        /// </summary>
        public bool HasActiveMeltingWild(string machineName, string machineType, bool beforeSpin = false)
        {
            bool hasBuff = false;
            List<Buff> validBuffs = this.GetValidActiveBuffs(machineName, machineType);

            foreach(Buff buff in validBuffs)
            {
                if(buff is MeltingStickySymbolBuff)
                {
                    MeltingStickySymbolBuff buffCheck = buff as MeltingStickySymbolBuff;
                    if (beforeSpin)
                    {
                        if(buffCheck.TurnsRemaining < buffCheck.TotalTurns - 1)
                        {
                            hasBuff = true;
                            break;
                        }
                    } else
                    {
                        if (buffCheck.TurnsRemaining > 0)
                        {
                            hasBuff = true;
                            break;
                        }
                    }
                    
                }
                
            }
            return hasBuff;
        }

        /// <summary>
        /// Returns the locked-reel buffs that apply to this machine and type, in list order.
        /// </summary>
        public LockedReelBuff[] GetLockedReels(string machineName, string machineType)
        {
            List<LockedReelBuff> buffs = new List<LockedReelBuff>();
            List<Buff> validBuffs = this.GetValidActiveBuffs(machineName, machineType);

            foreach (Buff buff in validBuffs)
            {
                if (buff is LockedReelBuff)
                {
                    buffs.Add(buff as LockedReelBuff);
                }
            }
            return buffs.ToArray();
        }

        /// <summary>
        /// Adds one sticky copy of a wild symbol at a single cell, unless any StickySymbolBuff
        /// already holds that cell.
        /// </summary>
        public List<Buff> TryAddStickyWild(int x, int y, Symbol symbol, string targetMachine, string targetMachineType)
        {
            List<Buff> addedBuffs = new List<Buff>();
            if (symbol.IsWild())
            {
                //Check for any active sticky symbols before adding a new one
                if (ActiveBuffs.Find(b => (b is StickySymbolBuff && ((StickySymbolBuff)b).X == x && ((StickySymbolBuff)b).Y == y)) == null)
                {
                    StickySymbolBuff activeBuff = new StickySymbolBuff() { Active = true, TargetMachine = targetMachine, TargetMachineType = targetMachineType, X = x, Y = y, StuckSymbol = symbol };
                    addedBuffs.Add(activeBuff);
                    ActiveBuffs.Add(activeBuff);

                    if (OnBuffAdded != null)
                    {
                        OnBuffAdded(activeBuff);
                    }
                }
            }

            return addedBuffs;
        }

        /// <summary>
        /// Keeps at most one DoubleExpBuff in the list, so repeated calls change nothing.
        /// </summary>
        public void ApplyDoubleExpBuff()
        {
            Buff result = this.ActiveBuffs.Find( b => (b is DoubleExpBuff) );
            if (result == null)
            {
                this.ActiveBuffs.Add(new DoubleExpBuff());
            }
        }

        /// <summary>
        /// Removes every DoubleExpBuff whatever its targets, without raising OnBuffRemoved.
        /// </summary>
        public void ClearDoubleExpBuff()
        {
            this.ActiveBuffs.RemoveAll(b => (b is DoubleExpBuff));
        }
    }
}
