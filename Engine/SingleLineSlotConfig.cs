/*
 * Builds a single-line machine config from an Excel workbook stream by visiting each sheet in turn
 * and routing it by tab name to a parser that appends one list per variant to a variant container.
 * Hard-coded defaults, one three-reel payline and win sounds are set first. After the workbook is
 * read, the Symbols, Reel, Payouts, Loss and Anticipation variant counts are checked against
 * MachineVariants. PopulatePayoutConfig, PopulateLossConfig and PopulateReelConfig read a header
 * row to map column names to indices, then read one record per data row, throwing on bad headers,
 * bad sums or out-of-order variants.
 */
namespace Engine
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Engine.Config;
    using Excel;

    public class SingleLineSlotConfig : SlotConfig
    {
        /// <summary>
        /// One list of payout rows per variant, appended in variant order by PopulatePayoutConfig
        /// and read through its Current list.
        /// </summary>
        public ExperimentalConfig<List<SingleLinePayoutConfig>> PayoutConfigs = new ExperimentalConfig<List<SingleLinePayoutConfig>>();
        /// <summary>
        /// One list of loss rows per variant, appended in variant order by PopulateLossConfig.
        /// </summary>
        public ExperimentalConfig<List<SingleLineLossConfig>> LossConfigVariants = new ExperimentalConfig<List<SingleLineLossConfig>>();

        /// <summary>
        /// Resource for the machine layout
        /// </summary>
        /// <param name="fileStream"></param>
        public SingleLineSlotConfig(System.IO.Stream fileStream)
        {
            // These defaults are assigned before any tab is parsed, so any value a tab parser
            // assigns later takes precedence over them.
            Name = "TestMachine";
            BetResource = "Credits";
            MachineCategory = MachineConfig.MACHINE_TYPE_SINGLE_LINE;
            MinLevel = 1;
            MinBet = 10;
            ReelCount = 3;
            VisibleSymbolsPerReel = 5;
            SpinningSpeed = 1.2f * 10.0f;
            SpinTimeBeforeFirstStop = 0.4f;
            SpinTimeBetweenEachStop = 0.375f;
            AccelerationTime = 0.05f;
            DecelerationTime = 1.0f;
            ScalingBet = true;
            symbolBG = new List<string>();
            AnticiationSpinTimeBetweenEachStop = 1.1f;
            AnticipationDecelerationTime = 2.0f;
            AnticipationSpinningSpeed = 18f;
            SpinSound = "SpinningLoop";
            StopSound = "StopClick";

            // A single payline that marks cell 1 on each of reels 0, 1 and 2, using the same
            // [reel][row] indexing as the masks elsewhere in the engine.
            Payline p = new Payline(3, 3);
            p.Mask[0][1] = true;
            p.Mask[1][1] = true;
            p.Mask[2][1] = true;
            paylines = new List<Payline>() { p };
            // Replaces whatever lists PaylineVariants held with this one payline list.
            PaylineVariants.ConfigData.Clear();
            PaylineVariants.ConfigData.Add(paylines);

            BigWinThreshold = 9;
            MegaWinThreshold = 15;
            UltraWinThreshold = 25;
            QuickBigWinAnimation = true;
            WinSounds = new List<WinSound>();
            // Each sound list is written as one colon-separated string and split into an array of
            // names; the three ranges meet at 4 and 9.
            WinSounds.Add(new WinSound { MinWin = 0, MaxWin = 4, SoundNames = "sting_lowpay_a:sting_lowpay_b:sting_lowpay_c:sting_lowpay_d:sting_highpay_e".Split(':') });
            WinSounds.Add(new WinSound { MinWin = 4, MaxWin = 9, SoundNames = "sting_highpay_a:sting_highpay_b:sting_highpay_c:sting_highpay_d:sting_highpay_e".Split(':') });
            WinSounds.Add(new WinSound { MinWin = 9, MaxWin = 100, SoundNames = "sting_bigwin_1:sting_bigwin_2:sting_bigwin_3".Split(':') });

            // The do/while body handles the current sheet before NextResult is called, so the
            // first sheet is processed too; NextResult advances to the next sheet until none
            // remain.
            using (var excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream, ReadOption.Strict))
            {
                do
                {
                    // The key is the tab name that is matched below, and the value is the variant
                    // index that is passed to each parser.
                    var pair = TryParseSheetVariant(excelReader.Name);
                    string sheetName = pair.Key;
                    int variant = pair.Value;
                    switch (sheetName)
                    {
                        case "Machine":
                            PopulateMachineConfig(excelReader);
                            // Runs only once the Machine tab has been read, so its checks see the
                            // parsed machine values.
                            CheckMachineConfig();
                            // Inside a do/while, continue jumps to the loop condition, so
                            // NextResult still runs; the break in the Seeds case leaves only the
                            // switch and has the same effect.
                            continue;
                        case "Symbols":
                            PopulateSymbols(excelReader, variant);
                            continue;
                        case "Reel":
                            PopulateReelConfig(excelReader, variant);
                            continue;
                        case "Payouts":
                            PopulatePayoutConfig(excelReader, variant);
                            continue;
                        case "Anticipation":
                            PopulateAnticipationTable(excelReader, variant);
                            continue;
                        case "Sounds":
                            PopulateSoundTable(excelReader);
                            continue;
                        case "Loss":
                            PopulateLossConfig(excelReader, variant);
                            continue;
                        case "Seeds":
                            PopulateSeedConfig(excelReader, variant);
                            break;
                        case "Mystery":
                            PopulateMysteryConfig(excelReader, variant);
                            continue;
                        case "Chains":
                            PopulateChainConfig(excelReader, variant);
                            continue;
                        // Tabs with unrecognized names are skipped without error.
                        default:
                            continue;
                    }
                }
                while (excelReader.NextResult());
            }

            // Only these five variant containers are checked against the variant count; Seeds,
            // Mystery and Chains tabs are not counted here.
            if (MachineVariants > 0)
            {
                if (SymbolVariants.ConfigData.Count != MachineVariants)
                    throw new Exception(string.Format("Symbol tabs not equal to the number of machine variants. Found {0} but expected {1}", SymbolVariants.ConfigData.Count, MachineVariants));

                if (LayoutVariants.ConfigData.Count != MachineVariants)
                    throw new Exception(string.Format("Reel tabs not equal to the number of machine variants. Found {0} but expected {1}", LayoutVariants.ConfigData.Count, MachineVariants));

                if (PayoutConfigs.ConfigData.Count != MachineVariants)
                    throw new Exception(string.Format("Payout tabs not equal to the number of machine variants. Found {0} but expected {1}", PayoutConfigs.ConfigData.Count, MachineVariants));

                if (LossConfigVariants.ConfigData.Count != MachineVariants)
                    throw new Exception(string.Format("Loss tabs not equal to the number of machine variants. Found {0} but expected {1}", LossConfigVariants.ConfigData.Count, MachineVariants));

                if (AnticipationVariant.ConfigData.Count != MachineVariants)
                    throw new Exception(string.Format("Anticipation tabs not equal to the number of machine variants. Found {0} but expected {1}", AnticipationVariant.ConfigData.Count, MachineVariants));
            }
        }

        public List<SingleLinePayoutConfig> LinePayouts
        {
            get
            {
                // Yields whichever variant's list PayoutConfigs exposes as Current, not a copy.
                return PayoutConfigs.Current;
            }
        }

        public List<SingleLineLossConfig> LossConfigs
        {
            get
            {
                return LossConfigVariants.Current;
            }
        }

        /// <summary>
        /// ONLY matters if doing a single line version
        /// </summary>
        public bool AllowDuplicateResultsForLosses { get; set; }

        public override List<Payout> Payouts
        {
            get
            {
                // Null when no payout variant is current, rather than an empty list.
                if (PayoutConfigs.Current == null)
                    return null;

                List<Payout> payouts = new List<Payout>();
                // Keeps the order of the payout rows, so indices match LinePayouts.
                foreach (SingleLinePayoutConfig config in PayoutConfigs.Current)
                    payouts.Add(config.Payout);

                return payouts;
            }
        }

        /// <summary>
        /// Reads one Loss tab into a list of SingleLineLossConfig records for the given variant;
        /// the first row is taken as headers and every later row with a first cell becomes a
        /// record.
        /// </summary>
        void PopulateLossConfig(IExcelDataReader excelReader, int variant)
        {
            var hypeTypeHeaders = HypeTypeHelper.AllTypes().Select(h => h.ToString()).ToArray();
            var requiredHeaders = new string[]
            {
                "Symbol",
                "Type",
                "Count",
                "OptionalPatternMatch",
                "Chance"
            };

            var miscHeaders = new string[]
            {
                "NoWild",
                "NoShift",
                "Shift1",
                "Shift2",
                "Shift3"
            };

            // Any header matching one of these names is recorded by name; the order of the
            // concatenation only affects what Contains searches.
            var allHeaders = hypeTypeHeaders.Concat(miscHeaders).ToArray();
            allHeaders = requiredHeaders.Concat(allHeaders).ToArray();

            var list = new List<SingleLineLossConfig>();

            var columnIndices = new Dictionary<string, int>();

            var wildIndices = new Dictionary<WildPayout, int>();
            // find things to the right
            excelReader.Read();
            for (int i = 0; i < excelReader.FieldCount; i++)
            {
                var headerStr = excelReader.GetString(i);
                if (string.IsNullOrEmpty(headerStr))
                    continue;
                // A header that appears twice throws from Dictionary.Add, since each name may map
                // to only one column.
                if (allHeaders.Contains(headerStr))
                {
                    columnIndices.Add(headerStr, i);
                }
                else if (headerStr.StartsWith("Wild"))
                {
                    // Reads the digits after "Wild": for "Wild2x" length starts at 2, j=4 sees
                    // '2', j=5 sees 'x' and sets length to 1, giving "2" and multiplier 2. A bare
                    // "Wild" gives an empty string, which fails to parse and throws.
                    int length = headerStr.Length - 4;
                    for (int j = 4; j < headerStr.Length; j++)
                    {
                        if (!char.IsDigit(headerStr[j]))
                        {
                            length = j - 4;
                            break;
                        }
                    }
                    int mult = 1;
                    if (int.TryParse(headerStr.Substring(4, length), out mult))
                    {
                        wildIndices.Add(new WildPayout { Multiplier = mult }, i);
                    }
                    else
                    {
                        throw new Exception("Unable to parse wild multiplier from column header: " + headerStr);
                    }
                }
            }
            // Only the five required headers are mandatory; hype, shift, NoWild and Wild columns
            // are optional.
            foreach (var r in requiredHeaders)
            {
                if (!columnIndices.ContainsKey(r))
                    throw new Exception("SlotConfig Loss tab does not contain a column header named " + r);
            }
            while (excelReader.Read())
            {

                // A row whose first cell is empty is skipped as a blank or spacer row.
                if (excelReader.IsDBNull(0))
                    continue;

                var symbol = excelReader.GetString(columnIndices["Symbol"]);
                var type = (excelReader.GetString(columnIndices["Type"]));
                var count = excelReader.GetInt32(columnIndices["Count"]);
                var pattern = excelReader.GetString(columnIndices["OptionalPatternMatch"]);
                var patternType = SingleLineLossConfig.PatternType.Default;
                // An empty pattern cell keeps Default; any other text must name a PatternType
                // value or the load fails.
                if (!string.IsNullOrEmpty(pattern))
                {
                    if (!TryParseEnum<SingleLineLossConfig.PatternType>(pattern, out patternType))
                        throw new Exception("Unknown OptionalPatternMatch " + pattern);
                }

                var chance = 0d;
                if (!excelReader.IsDBNull(columnIndices["Chance"]))
                    chance = excelReader.GetDouble(columnIndices["Chance"]);

                var noWild = 0d;
                bool definesWildChances = false;
                // The mere presence of a NoWild column turns on the 100% check below, even when
                // the cell is blank and noWild stays 0.
                if (columnIndices.ContainsKey("NoWild"))
                {
                    definesWildChances = true;
                    if (!excelReader.IsDBNull(columnIndices["NoWild"]))
                        noWild = excelReader.GetDouble(columnIndices["NoWild"]);
                }

                // check for hype chance
                var hypeChances = new Dictionary<HypeType, double>();
                foreach (var ht in HypeTypeHelper.AllTypes())
                {
                    if (columnIndices.ContainsKey(ht.ToString()))
                    {
                        var idx = columnIndices[ht.ToString()];
                        if (!excelReader.IsDBNull(idx))
                            hypeChances[ht] = excelReader.GetDouble(idx);
                    }
                }

                // Five slots indexed by ShiftChance value; -1 marks a bucket as unset so the sum
                // below and GetShift skip it, and the last slot is overwritten with the remainder.
                var shiftChances = new double[] { -1, -1, -1, -1, 1.0 };
                foreach (ShiftChance shiftChance in Enum.GetValues(typeof(ShiftChance)))
                {
                    if (columnIndices.ContainsKey(shiftChance.ToString()))
                    {
                        var idx = columnIndices[shiftChance.ToString()];
                        if (!excelReader.IsDBNull(idx))
                        {
                            shiftChances[(int)shiftChance] = excelReader.GetDouble(idx);
                        }
                    }
                }
                double shiftSum = 0;
                // Only positive buckets below DontCare count toward the sum. With NoShift 0.5 and
                // Shift1 0.2 the sum is 0.7, so DontCare gets 0.3; a sum above 1 throws.
                for (int i = 0; i < (int)ShiftChance.DontCare; i++)
                {
                    if (shiftChances[i] > 0)
                        shiftSum += shiftChances[i];
                }
                if (shiftSum > 1.0f)
                    throw new Exception("Sum for shift chance on loss " + symbol + " is " + shiftSum.ToString("P6") + " which is greater than 100%");

                shiftChances[(int)ShiftChance.DontCare] = 1.0f - shiftSum;

                var wildChances = new List<WildPayout>();

                double wildSum = 0;
                // Every Wild column yields a WildPayout, with a blank cell giving chance 0.
                // RollForWild later walks these after NoWild: with NoWild 0.7, Wild2 0.2 and Wild5
                // 0.1, a roll of 0.85 passes the NoWild slot and lands on Wild2 because 0.85 <
                // 0.9.
                foreach (var idxObj in wildIndices)
                {
                    double val = 0;
                    if (!excelReader.IsDBNull(idxObj.Value))
                        val = excelReader.GetDouble(idxObj.Value);
                    wildSum += val;
                    wildChances.Add(new WildPayout { Multiplier = idxObj.Key.Multiplier, Chance = val });
                }

                double chanceSum = noWild + wildSum;
                // The comparison allows for rounding, since decimal chances such as 0.1, 0.2 and
                // 0.7 do not add up to exactly 1 in floating point.
                if (definesWildChances && Math.Abs(chanceSum - 1d) > 1e-9)
                    throw new Exception(string.Format("Loss config {0} no wild chance + wild chance equals: {1} when it should be 100%. NoWildChance={2}, WithWildChance={3}", symbol, chanceSum.ToString("P"), noWild, wildSum));

                // Loss payouts are built with no reward type, zero amount and not fixed, so only
                // symbol, type and count describe the losing pattern.
                list.Add(new SingleLineLossConfig
                {
                    Payout = CreatePayout(symbol, type, MachineCategory, count, null, 0, false, variant, "default"),
                    OptionalPatternType = patternType,
                    LossChance = chance,
                    NoWild = noWild,
                    WildChances = wildChances,
                    HypeChance = hypeChances,
                    ShiftBuckets = shiftChances,
                    DefinesWildChances = definesWildChances
                });
            }

            // The variant index must equal the number of lists already stored. For example, a
            // variant 1 Loss tab read before variant 0 finds a count of 0 and throws, as does a
            // repeated variant.
            if (LossConfigVariants.ConfigData.Count != variant)
                throw new Exception("Variants not in order for Loss tab");

            LossConfigVariants.ConfigData.Add(list);
        }

        /// <summary>
        /// Reads one Payouts tab into SingleLinePayoutConfig rows for the given variant. Besides
        /// the named headers it accepts prefixed Wild, Mystery and Replay columns, where the digits
        /// after the prefix give a multiplier or replay count.
        /// </summary>
        void PopulatePayoutConfig(IExcelDataReader excelReader, int variant)
        {
            var onelinePayouts = new List<SingleLinePayoutConfig>();
            var hypeTypeHeaders = HypeTypeHelper.AllTypes().Select(h => h.ToString()).ToArray();
            var requiredHeaders = new string[]
            {
                "Symbol",
                "Type",
                "Count",
                "RewardType",
                "Amount",
                "IsFixed",
                "OverallHit",
                "StandardHit"
            };

            var miscHeaders = new string[]
            {
                "Priority",
                "NoShift",
                "Shift1",
                "Shift2",
                "Shift3"
            };

            var allHeaders = hypeTypeHeaders.Concat(miscHeaders).ToArray();
            // Unlike the Loss tab, a Chance column is not looked for here; hit rates come from
            // OverallHit and StandardHit.
            allHeaders = allHeaders.Concat(requiredHeaders).ToArray();

            var columnIndices = new Dictionary<string, int>();

            var wildIndices = new Dictionary<WildPayout, int>();
            var mysteryIndices = new Dictionary<int, int>();
            var replayIndices = new Dictionary<ReplayPayout, int>();
            // find things to the right
            excelReader.Read();
            for (int i = 0; i < excelReader.FieldCount; i++)
            {
                var headerStr = excelReader.GetString(i);
                if (string.IsNullOrEmpty(headerStr))
                    continue;
                if (allHeaders.Contains(headerStr))
                {
                    columnIndices.Add(headerStr, i);
                }
                else if (headerStr.StartsWith("Wild"))
                {
                    int length = headerStr.Length - 4;
                    for (int j = 4; j < headerStr.Length; j++)
                    {
                        if (!char.IsDigit(headerStr[j]))
                        {
                            length = j - 4;
                            break;
                        }
                    }
                    int mult = 1;
                    if (int.TryParse(headerStr.Substring(4, length), out mult))
                    {
                        wildIndices.Add(new WildPayout { Multiplier = mult }, i);
                    }
                    else
                    {
                        throw new Exception("Unable to parse wild multiplier from column header: " + headerStr);
                    }
                }
                else if (headerStr.StartsWith("Mystery"))
                {
                    // Same digit scan as for Wild, offset by the seven letters of "Mystery"; the
                    // column is stored by its integer multiplier, so two Mystery columns with the
                    // same number throw on Add.
                    int length = headerStr.Length - 7;
                    for (int j = 7; j < headerStr.Length; j++)
                    {
                        if (!char.IsDigit(headerStr[j]))
                        {
                            length = j - 7;
                            break;
                        }
                    }
                    int mult = 1;
                    if (int.TryParse(headerStr.Substring(7, length), out mult))
                    {
                        mysteryIndices.Add(mult, i);
                    }
                    else
                    {
                        throw new Exception("Unable to parse mystery multiplier from column header: " + headerStr);
                    }

                }
                else if (headerStr.StartsWith("Replay"))
                {
                    // Same digit scan, offset by the six letters of "Replay"; the number becomes
                    // the ReplayCount of the column's key.
                    int length = headerStr.Length - 6;
                    for (int j = 6; j < headerStr.Length; j++)
                    {
                        if (!char.IsDigit(headerStr[j]))
                        {
                            length = j - 6;
                            break;
                        }
                    }
                    int mult = 1;
                    if (int.TryParse(headerStr.Substring(6, length), out mult))
                    {
                        replayIndices.Add(new ReplayPayout { ReplayCount = mult }, i);
                    }
                    else
                    {
                        throw new Exception("Unable to parse mystery multiplier from column header: " + headerStr);
                    }

                }
            }
            foreach (var r in requiredHeaders)
            {
                if (!columnIndices.ContainsKey(r))
                    throw new Exception("SlotConfig does not contain a column header named " + r);
            }
            while (excelReader.Read()) // 1 line payouts
            {
                // Created before the blank-row check; the constructor has already set every shift
                // bucket to -1, so a missing shift column stays unset.
                SingleLinePayoutConfig parsedConfig = new SingleLinePayoutConfig();

                if (excelReader.IsDBNull(0))
                    continue;

                string field = excelReader.GetString(columnIndices["Symbol"]);
                string payType = excelReader.GetString(columnIndices["Type"]);
                int payoutNum = excelReader.GetInt32(columnIndices["Count"]);
                string rewardType = excelReader.GetString(columnIndices["RewardType"]);
                double rewardVal = excelReader.GetDouble(columnIndices["Amount"]);
                bool isFixed = excelReader.GetBoolean(columnIndices["IsFixed"]);

                var priority = 0;
                if (columnIndices.ContainsKey("Priority"))
                {
                    var idx = columnIndices["Priority"];
                    if (!excelReader.IsDBNull(idx))
                        priority = excelReader.GetInt32(idx);
                }

                // Only shift columns that exist and are non-blank overwrite the -1 defaults.
                foreach (ShiftChance shiftChance in Enum.GetValues(typeof(ShiftChance)))
                {
                    if (columnIndices.ContainsKey(shiftChance.ToString()))
                    {
                        var idx = columnIndices[shiftChance.ToString()];
                        if (!excelReader.IsDBNull(idx))
                        {
                            parsedConfig.ShiftBuckets[(int)shiftChance] = excelReader.GetDouble(idx);
                        }
                    }
                }

                parsedConfig.Payout = CreatePayout(field, payType, MachineCategory, payoutNum, rewardType, rewardVal, isFixed, variant, "default");
                parsedConfig.OverallHit = excelReader.GetDouble(columnIndices["OverallHit"]);
                parsedConfig.StandardHit = excelReader.GetDouble(columnIndices["StandardHit"]);
                parsedConfig.Priority = priority;
                // verify that shift chances add up to less than 100%, and set the chance for shift of zero
                double sum = 0;
                // Same remainder rule as the Loss tab: with Shift1 0.25 and the other shift cells
                // blank, the sum is 0.25 and DontCare becomes 0.75.
                for (int i = 0; i < (int)ShiftChance.DontCare; i++)
                {
                    if (parsedConfig.ShiftBuckets[i] > 0)
                        sum += parsedConfig.ShiftBuckets[i];
                }
                if (sum > 1.0f)
                    throw new Exception("Sum for shift chance on payout " + parsedConfig.Payout.ToString() + " is " + sum.ToString("P6") + " which is greater than 100%");

                parsedConfig.ShiftBuckets[(int)ShiftChance.DontCare] = 1.0f - sum;
                // check for hype chance
                parsedConfig.HypeChance = new Dictionary<HypeType, double>();
                foreach (var ht in HypeTypeHelper.AllTypes())
                {
                    if (columnIndices.ContainsKey(ht.ToString()))
                    {
                        var idx = columnIndices[ht.ToString()];
                        if (!excelReader.IsDBNull(idx))
                            parsedConfig.HypeChance[ht] = excelReader.GetDouble(idx);
                    }
                }

                // A null Payout from CreatePayout marks a Type the factory did not recognize.
                if (parsedConfig.Payout == null)
                    throw new Exception("Unknown payout type \"" + payType + "\"");
                // Negative hit rates are rejected; zero is accepted.
                if (parsedConfig.OverallHit < 0)
                    throw new Exception("Overall hit on payout " + field + " is bad");
                if (parsedConfig.StandardHit < 0)
                    throw new Exception("Standard hit on payout " + field + " is bad");


                parsedConfig.WildChances = new List<WildPayout>();
                foreach (var idxObj in wildIndices)
                {
                    double val = 0;
                    if (!excelReader.IsDBNull(idxObj.Value))
                    {
                        val = excelReader.GetDouble(idxObj.Value);
                    }

                    // Each wild multiplier is paired with the Mystery column of the same integer
                    // multiplier. For example, Wild2 and Mystery2 cells feed one WildPayout with
                    // multiplier 2, while a Mystery column with no matching Wild column is never
                    // read. Unlike the Loss tab, these chances are not checked against a total.
                    double mysteryChance = 0;
                    int mult = (int)idxObj.Key.Multiplier;
                    if (mysteryIndices.ContainsKey(mult))
                    {
                        int mysteryIdx = mysteryIndices[mult];
                        if (!excelReader.IsDBNull(mysteryIdx))
                        {
                            mysteryChance = excelReader.GetDouble(mysteryIdx);
                        }
                    }
                    parsedConfig.WildChances.Add(new WildPayout { Multiplier = idxObj.Key.Multiplier, Chance = val, MysteryChance = mysteryChance });
                }

                parsedConfig.ReplayChances = new List<ReplayPayout>();
                // Every Replay column yields an entry, with a blank cell giving chance 0.
                foreach (var idxObj in replayIndices)
                {
                    double val = 0;
                    if (!excelReader.IsDBNull(idxObj.Value))
                    {
                        val = excelReader.GetDouble(idxObj.Value);
                    }
                    parsedConfig.ReplayChances.Add(new ReplayPayout { ReplayCount = idxObj.Key.ReplayCount, Chance = val });
                }
                onelinePayouts.Add(parsedConfig);
            }
            // Same ordering rule as the Loss tab: each Payouts tab must carry the next variant
            // index.
            if (PayoutConfigs.ConfigData.Count != variant)
                throw new Exception("Variants not in order for Payouts tab");

            PayoutConfigs.ConfigData.Add(onelinePayouts);
        }

        /// <summary>
        /// Reel tab: each column is one reel strip, and each row adds one strip position, top down.
        /// The tab has no weight column, so every position weighs 1.
        /// </summary>
        void PopulateReelConfig(IExcelDataReader excelReader, int variant)
        {
            List<string[]> content = new List<string[]>();

            // Selects this variant so that SymbolVariants.Current resolves names against its
            // symbols; the Symbols tab for the same variant is therefore expected to be read
            // before this Reel tab.
            SymbolVariants.SetVariant(variant);
            while (excelReader.Read())
            {
                if (excelReader.IsDBNull(0))
                    continue;

                List<string> lineContents = new List<string>();
                // Reads at most ReelCount cells and stops at the first blank one. With ReelCount
                // 3, a row of "A", blank, "C" stores only ["A"], so C is dropped and reels 1 and 2
                // get no entry from that row.
                for (int i = 0; i < ReelCount; i++)
                {
                    if (excelReader.IsDBNull(i))
                    {
                        break;
                    }

                    lineContents.Add(excelReader.GetString(i));
                }

                content.Add(lineContents.ToArray());
            }

            WeightedMachineLayout wml = new WeightedMachineLayout();
            for (int i = 0; i < ReelCount; i++)
            {
                wml.Add(new WeightedReelLayout());
            }

            foreach (var line in content)
            {
                for (int reel = 0; reel < ReelCount; reel++)
                {
                    // A shorter row simply adds nothing to the later reels, which lets strips have
                    // different lengths.
                    if (reel >= line.Length)
                        continue;

                    string name = line[reel];
                    string optionalShiftType = null; // format is symbol, shift weight, total shift. such as Lantern:6:12:up
                    int shiftWeight = 0;
                    int totalShift = 0;
                    // A cell with a colon must have at least three parts with numeric second and
                    // third parts; these become SubPiecePosition and TotalPieces, and an optional
                    // fourth part becomes ShiftType.
                    if (name.Contains(":"))
                    {
                        var parts = name.Split(':');
                        name = parts[0];
                        shiftWeight = Convert.ToInt32(parts[1]);
                        totalShift = Convert.ToInt32(parts[2]);
                        if (parts.Length > 3)
                        {
                            optionalShiftType = parts[3];
                        }

                    }
                    // The lookup is an exact name match; an unknown name throws and reports the
                    // whole cell text, including any shift suffix.
                    var s = SymbolVariants.Current.FirstOrDefault(sy => sy.Name == name);
                    if (s != null)
                        wml[reel].Add(new WeightedSymbol { Symbol = s, BaseWeight = 1, LuckyWeight = 1, SubPiecePosition = shiftWeight, TotalPieces = totalShift, ShiftType = optionalShiftType });
                    else
                        throw new Exception("Couldnt find symbol " + line[reel] + " defined in Reel tab");
                }
            }

            // The layout is added only if this Reel tab carries the next variant index in
            // sequence.
            if (LayoutVariants.ConfigData.Count != variant)
                throw new Exception("Reel tabs are not in order");

            LayoutVariants.ConfigData.Add(wml);
        }
    }
}
