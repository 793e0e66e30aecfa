/*
 * Loads one slot machine's settings from a binary Excel workbook into typed properties and lists.
 * The stream constructor walks the sheets in workbook order. It splits each sheet name into a
 * handler name and a trailing variant digit, then hands the shared IExcelDataReader to a Populate
 * method that reads that sheet's rows. Variant-aware handlers append one list per variant to an
 * ExperimentalConfig container, and the public accessors return that container's Current entry.
 * Most of these handlers reject a variant that arrives out of sequence. Many handlers look up
 * symbols read earlier or size grids from ReelCount and VisibleSymbolsPerReel, so the order of
 * sheets in the workbook matters. After loading, query methods choose bets for a player level, a
 * win sound for a win amount, or a jackpot config for a machine name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Engine.Config;
using Excel;


namespace Engine
{
    /// <summary>
    /// Holds the configuration of one slot machine. Scalar settings are plain properties. Tables
    /// that can differ per experiment variant sit in ExperimentalConfig containers, and each is
    /// exposed through a read-only accessor that returns the container's Current list.
    /// </summary>
    public class SlotConfig : MachineConfig
    {
        // machine metadata
        public string Name { get; set; }
        public int MinLevel { get; set; }
        public double MinBet { get; set; }
        public bool ScalingBet { get; set; }
        public bool AutoSpin { get; set; }
        public string StickyPattern { get; set; }
        public string StickyClearPattern { get; set; }
        public bool StickyWinningReset { get; set; }
        public string FTUEBonusType { get; set; }
        /// <summary>
        /// The value "All" makes CheckPaylineLayout generate every one-row-per-reel path as soon as
        /// the Machine sheet is read, and makes the constructor skip any PayLines sheet. Any other
        /// value leaves the paylines to come from PayLines sheets. The comparison is exact and
        /// case-sensitive.
        /// </summary>
        public string PaylineLayout { get; set; }
        public string PayoutType { get; set; }
        public bool HighRoller { get; set; }
        public bool GrantMachineXP { get; set; }
        public int MachineRarity { get; set; }
        /// <summary>
        /// IsManaged compares this with the exact string "Managed", so any other spelling or casing
        /// counts as not managed.
        /// </summary>
        public string BalanceType { get; set; }
        public double HelpDialogMultiplier { get; set; }
        public bool DisableWildOnlyPayouts { get; set; } = false;
        public bool DisableDragSpin { get; set; } = false;
        /// <summary>
        /// CheckMachineConfig uses this after the Machine sheet is read, when the sheet named this
        /// key. True becomes WildMultiplierType.Stack and false becomes Multiply. A sheet that also
        /// names WildBehavior is rejected.
        /// </summary>
        public bool StackableMultipliers { get; set; }
        /// <summary>
        /// The stream constructor sets this to 1 before any sheet is read, so it stays 1 unless the
        /// Machine sheet gives another value.
        /// </summary>
        public int ModulusAlignedSwaps { get; set; }
        public bool FullStopOnSpinClick { get; set; }
        public bool ClassicSlotsLayout { get; set; } = false;
        public bool StopMusicBeforeFinalReel { get; set; } = false;
        public bool HasCustomInfoDialog { get; set; } = false;
        public bool ShowRespinCounter { get; set; } = false;
        public bool DisableDimming { get; set; } = false;
        public bool DisableSpinBlur { get; set; } = false;
        public string MachineUIType { get; set; }
        /// <summary>
        /// The stream constructor starts this at Multiply. It can then be replaced by the Machine
        /// sheet, or by CheckMachineConfig when the older StackableMultipliers key is present.
        /// </summary>
        public WildMultiplierType WildBehavior { get; set; }
        /// <summary>
        /// The protected constructor assigns 1 again, so both construction paths start with one
        /// second-style default of 1 whatever the initializer order.
        /// </summary>
        public float SyncHiddenDuration { get; set; } = 1;
        public int MachineVariants { get; set; }

        // win config
        public double CreditRollupExponent { get; set; }
        public double BigWinThreshold { get; set; }
        public double MegaWinThreshold { get; set; }
        public double UltraWinThreshold { get; set; }
        public bool QuickBigWinAnimation { get; set; }
        public bool SpinMusicInstantStop { get; set; } = false;
        public bool AutoSpinMusicStop { get; set; } = false;
        public bool DisableExpDoobers { get; set; } = false;

        // layout config
        public int ReelCount { get; set; }
        /// <summary>
        /// Number of rows shown per reel. It sizes payline masks and chain grids, and it sets how
        /// many rows PopulatePaylines reads per payline and how many rows PopulateChainConfig
        /// groups into one chain.
        /// </summary>
        public int VisibleSymbolsPerReel { get; set; }
        public string MachineType { get; set; }
        public string ReelStartPositions { get; set; }
        public string BackgroundScene { get; set; }
        public string ForegroundUISet { get; set; }
        public string BackgroundAudio { get; set; }

        // Symbol Levels Config
        public string SpinPattern { get; set; }
        /// <summary>
        /// The stream constructor sets this to 1 before reading sheets, so a Machine sheet without
        /// the key leaves a divisor of 1 rather than 0.
        /// </summary>
        public int ManagedFreespinBucketDivisor { get; set; }

        // Reel Spin Config
        public ExperimentalConfig<List<Hype>> HypeVariant { get; set; }
        /// <summary>
        /// Returns the Hype list for whichever variant the container currently selects.
        /// PopulateHypeConfig adds one list per Hype sheet, in variant order.
        /// </summary>
        public List<Hype> Hype => HypeVariant.Current;

        public ExperimentalConfig<List<FlushVFXConfig>> FlushVFXConfigVariant { get; set; }
        public List<FlushVFXConfig> FlushVFXConfigs => FlushVFXConfigVariant.Current;

        public ExperimentalConfig<List<MachineProgressionConfig>> MachineProgressionConfigVariant { get; set; }
        public List<MachineProgressionConfig> MachineProgressionConfigs => MachineProgressionConfigVariant.Current;

        public ExperimentalConfig<List<MultiScatterJackpotConfig>> MultiScatterJackpotConfigVariant { get; set; }
        public List<MultiScatterJackpotConfig> MultiScatterJackpotConfigs => MultiScatterJackpotConfigVariant.Current;

        /// <summary>
        /// This field has its own initializer, unlike the property-backed containers above. Reward,
        /// Anticipation, Mystery, Hype, FlushVFX and MachineProgression loading all call SetVariant
        /// on it, as does CreatePayout. So the list that Current points at after loading depends on
        /// which of those calls ran last.
        /// </summary>
        public ExperimentalConfig<List<Symbol>> SymbolVariants = new ExperimentalConfig<List<Symbol>>();
        /// <summary>
        /// Symbol list of the current variant. Handlers that do not call SetVariant themselves,
        /// such as PaytableLayout, MechanicWeights and SuperSymbolWeights, look names up here and
        /// get whatever variant was last selected.
        /// </summary>
        public List<Symbol> Symbols => SymbolVariants.Current;

        /// <summary>
        /// Not split by variant. Each Mystery sheet builds a fresh list and assigns it here, so
        /// when several Mystery sheets exist, the last one read is kept.
        /// </summary>
        public List<MysterySymbolConfig> MysterySymbolConfigs { get; set; }

        /// <summary>
        /// One SuperSymbol list per variant, added by PopulateSuperSymbol. The placement and weight
        /// sheets later fetch the list by variant index and attach reel weights to its entries.
        /// </summary>
        public ExperimentalConfig<List<SuperSymbol>> SuperSymbolVariants = new ExperimentalConfig<List<SuperSymbol>>();
        public List<SuperSymbol> SuperSymbols => SuperSymbolVariants.Current;

        List<SuperSymbol> superSymbols;

        /// <summary>
        /// The stream constructor creates this as an empty list. CheckForSpecialConfigEntry appends
        /// to it when a SymbolBG row is met.
        /// </summary>
        protected List<string> symbolBG;
        public List<string> SymbolBG { get => symbolBG; }

        public float SpinTimeBeforeFirstStop { get; set; } = 0.0f;
        public float SpinTimeBetweenEachStop { get; set; }
        public float AccelerationTime { get; set; }
        public float DecelerationTime { get; set; }
        public float SpinningSpeed { get; set; }
        public string SpinSound { get; set; }
        public string StopSound { get; set; }
        public bool AvoidEdgeWilds { get; set; }
        public float StopBounceDistance { get; set; }
        public float StopBounceDownTime { get; set; }
        public float StopBounceUpTime { get; set; }
        public string AnticipationSpinSound { get; set; }
        public float AnticiationSpinTimeBetweenEachStop { get; set; }
        public float AnticipationDecelerationTime { get; set; }
        public float AnticipationSpinningSpeed { get; set; }
        public string FreespinTransition { get; set; }

        // managed balance config
        public double ManagedAnyWinThreshold { get; set; }
        public double ManagedBigWinThreshold { get; set; }
        public double ManagedBonusThreshold { get; set; }
        public double ManagedFreeSpinThreshold { get; set; }
        public double ManagedDownIncrement { get; set; }
        public double ManagedNeutralIncrement { get; set; }
        public double ManagedUpIncrement { get; set; }

        // Weighted Layout Config
        public ExperimentalConfig<WeightedMachineLayout> LayoutVariants = new ExperimentalConfig<WeightedMachineLayout>();
        /// <summary>
        /// Weighted reel strips of the current variant, one WeightedReelLayout per reel, built by
        /// PopulateReelLayout from the ReelLayout sheets.
        /// </summary>
        public WeightedMachineLayout Layout => LayoutVariants.Current;
        /// <summary>
        /// PopulateMechanicWeights replaces this on every call with a fresh layout and then adds
        /// that same object to MechanicWeightVariants as the next variant.
        /// </summary>
        private WeightedMachineLayout mechanicWeights = new WeightedMachineLayout();
        public ExperimentalConfig<WeightedMachineLayout> MechanicWeightVariants = new ExperimentalConfig<WeightedMachineLayout>();
        public WeightedMachineLayout MechanicWeights => MechanicWeightVariants.Current;

        /// <summary>
        /// PopulatePaylines and CheckPaylineLayout each assign a fresh list here and then add it to
        /// PaylineVariants, so this field holds whichever list was built most recently.
        /// </summary>
        protected List<Payline> paylines;
        public ExperimentalConfig<List<Payline>> PaylineVariants = new ExperimentalConfig<List<Payline>>();
        public List<Payline> Paylines => PaylineVariants.Current;

        /// <summary>
        /// PopulateRewardTable fills a fresh list here for each Rewards sheet before adding it to
        /// PayoutVariants.
        /// </summary>
        List<Payout> payouts;
        public ExperimentalConfig<List<Payout>> PayoutVariants = new ExperimentalConfig<List<Payout>>();
        /// <summary>
        /// Virtual, so a subclass can supply its payouts another way. The base version returns the
        /// current variant's list from the Rewards sheets.
        /// </summary>
        public virtual List<Payout> Payouts => PayoutVariants.Current;

        // anticipation
        public ExperimentalConfig<List<Anticipation>> AnticipationVariant { get; set; }
        public List<Anticipation> Anticipation => AnticipationVariant.Current;
        public List<WinSound> WinSounds { get; set; }

        // paytable
        public List<PaytableEntry> PaytableLayout { get; set; }
        /// <summary>
        /// Set by PopulateBets from the Bets sheet or replaced whole by OverrideBets.
        /// GetBetsForLevel reads it in list order.
        /// </summary>
        public List<Bet> Bets { get; private set; }

        // experience table
        public Dictionary<string, List<double>> SymbolLevels { get; private set; }
        public List<int> SymbolUpgradeCosts { get; private set; }
        /// <summary>
        /// Kept at 9999 unless the SymbolLevels sheet has an UnlockCost row. The protected
        /// constructor assigns the same value again.
        /// </summary>
        public int BonusUnlockCost { get; private set; } = 9999;

        // messages
        public List<SpinResultWeights> SpinResultWeights;
        public ExperimentalConfig<List<WinMessageConfig>> WinMessageVariants { get; set; } = new ExperimentalConfig<List<WinMessageConfig>>();
        public List<WinMessageConfig> WinMessages => WinMessageVariants.Current;

        // Rng config
        public ExperimentalConfig<List<uint>> SeedConfigVariants = new ExperimentalConfig<List<uint>>();
        public List<uint> SeedConfig => SeedConfigVariants.Current;

        // Wild Burst
        public List<WildBurstOption> WildBurstOptions { get; set; }
        public Engine.Config.WildBurstShape WildBurstShape { get; set; }
        /// <summary>
        /// One entry for each grid cell that held a positive weight on the WildBurstWeightLayout
        /// sheet. Empty and non-positive cells produce no entry.
        /// </summary>
        public List<WildBurstPositionWeight> WildBurstPositionWeights { get; set; }
        public string WildBurstReplacementSymbol { get; set; }

        /// <summary>
        /// Weighted choices of how many loot grants to give. Every entry is named "Loot", and the
        /// count and weight come from the ChanceOfResourceGrant sheet.
        /// </summary>
        public List<WeightedResource> ChanceOfResourceGrant;
        /// <summary>
        /// Weighted named resources with counts, read from the ResourceGrantLootTable sheet.
        /// </summary>
        public List<WeightedResource> ResourceGrantLootTable;

        /// <summary>
        /// Each trade pairs a source resource and amount with a result resource and amount, read
        /// from four columns of the ResourceTrades sheet.
        /// </summary>
        public List<ResourceTrade> ResourceTrades;
        public List<ConditionalResourceGrant> ConditionalGrants;

        /// <summary>
        /// Null until a Chains sheet is read. Each Chains sheet then replaces the whole list.
        /// </summary>
        public List<ChainLayout> ChainConfigs;

        /// <summary>
        /// Creates the containers and lists that have no field initializer, so that the accessors
        /// built on them do not throw before any sheet is loaded. The stream constructor chains
        /// here first, and a subclass can call it directly to build a config without a workbook.
        /// </summary>
        protected SlotConfig() : base()
        {
            MultiScatterJackpotConfigVariant = new ExperimentalConfig<List<MultiScatterJackpotConfig>>();
            MachineProgressionConfigVariant = new ExperimentalConfig<List<MachineProgressionConfig>>();
            FlushVFXConfigVariant = new ExperimentalConfig<List<FlushVFXConfig>>();
            HypeVariant = new ExperimentalConfig<List<Hype>>();
            AnticipationVariant = new ExperimentalConfig<List<Anticipation>>();
            WinMessageVariants = new ExperimentalConfig<List<WinMessageConfig>>();
            MysterySymbolConfigs = new List<MysterySymbolConfig>();
            SymbolLevels = new Dictionary<string, List<double>>();
            SymbolUpgradeCosts = new List<int>();
            BonusUnlockCost = 9999;
            SyncHiddenDuration = 1f;
        }

        /// <summary>
        /// Sets defaults first, so that values read from the Machine sheet can overwrite them. It
        /// then reads every sheet of the workbook in the order the sheets are stored. Any exception
        /// thrown by a handler ends construction, and the using block disposes the reader.
        /// </summary>
        public SlotConfig(Stream fileStream) : this()
        {
            this.symbolBG = new List<string>();
            ManagedFreespinBucketDivisor = 1;
            ModulusAlignedSwaps = 1;
            WildBehavior = WildMultiplierType.Multiply;
            // Assigned before the sheets are read so that reward payouts, which copy
            // MachineCategory in PopulateRewardTable, already see a category even when the Machine
            // sheet does not set one.
            MachineCategory = MACHINE_TYPE_SLOT_MACHINE;

            // ExcelReaderFactory.CreateBinaryReader reads the binary .xls workbook format. The
            // reader starts on the first sheet. Read moves through that sheet's rows, and
            // NextResult moves on to the next sheet.
            using (IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream, ReadOption.Strict))
            {
                // A do-while is used because the reader is already on the first sheet. That sheet
                // has to be handled before NextResult advances, or it would be skipped.
                do
                {
                    string sheetName;
                    int variant;
                    // The sheet name selects the handler and any trailing digit selects the
                    // experiment variant. Handlers that index by variant expect the sheets to
                    // appear in numeric order: base sheet first, then 1, 2 and so on.
                    var result = TryParseSheetVariant(excelReader.Name);
                    sheetName = result.Key;
                    variant = result.Value;

                    // Order matters here. ReelLayout, Rewards, Anticipation, Mystery, Hype,
                    // PaytableLayout and MechanicWeights look up symbols by name, so the Symbols
                    // sheet must come before them. PayLines reads PaylineLayout, ReelCount and
                    // VisibleSymbolsPerReel, so it must come after Machine. Sheets with an unknown
                    // name are skipped.
                    switch (sheetName)
                    {
                        case "Machine":
                            this.PopulateMachineConfig(excelReader);
                            // The checks run straight after the Machine sheet is populated because
                            // they depend on the parsed keys, ReelCount and VisibleSymbolsPerReel.
                            CheckMachineConfig();
                            CheckPaylineLayout();
                            break;

                        // Bets, PaytableLayout, Sounds, Managed, SymbolLevels, Chains, the
                        // resource sheets and the wild burst sheets ignore the variant digit. A
                        // numbered copy of one of them replaces the earlier data instead of adding
                        // a variant.
                        case "Bets":
                            PopulateBets(excelReader);
                            break;

                        // Each Symbols sheet adds the next symbol variant. The later handlers that
                        // call SetVariant(variant) index into these lists, so each numbered sheet
                        // needs its Symbols sheet with the same number already read.
                        case "Symbols":
                            PopulateSymbols(excelReader, variant);
                            break;

                        case "PaytableLayout":
                            PopulatePaytableLayout(excelReader);
                            break;

                        case "ReelLayout":
                            PopulateReelLayout(excelReader, variant);
                            break;

                        case "PayLines":
                            // When PaylineLayout is "All", CheckPaylineLayout has already built
                            // every path. A PayLines sheet is then ignored, so it cannot add a
                            // variant either.
                            if (this.PaylineLayout != "All")
                            {
                                this.PopulatePaylines(excelReader, variant);
                            }
                            break;
                        case "Rewards":
                            this.PopulateRewardTable(excelReader, variant);
                            break;

                        case "Anticipation":
                            this.PopulateAnticipationTable(excelReader, variant);
                            break;
                        case "Sounds":
                            this.PopulateSoundTable(excelReader);
                            break;

                        case "Managed":
                            this.PopulateExperienceTable(excelReader);
                            break;
                        case "ChanceOfResourceGrant":
                            this.PopulateResourceGrantTable(excelReader);
                            break;
                        case "ResourceGrantLootTable":
                            this.PopulateLootTable(excelReader);
                            break;
                        case "ResourceTrades":
                            this.PopulateResourceTrades(excelReader);
                            break;
                        case "ConditionalResourceGrants":
                            this.PopulateConditionalGrants(excelReader);
                            break;
                        case "MechanicWeights":
                            this.PopulateMechanicWeights(excelReader, variant);
                            break;
                        case "SuperSymbol":
                            this.PopulateSuperSymbol(excelReader, variant);
                            break;
                        case "SuperSymbolPlacements":
                            this.PopulateSuperSymbolPlacements(excelReader, variant);
                            break;

                        case "SuperSymbolWeights":
                            this.PopulateSuperSymbolWeights(excelReader, variant);
                            break;

                        // A Bonus sheet is recognised here, but none of its rows are read.
                        case "Bonus":
                            break;

                        case "Mystery":
                            PopulateMysteryConfig(excelReader, variant);
                            break;
                        case "Message":
                            this.PopulateMessageConfig(excelReader, variant);
                            break;
                        case "Seeds":
                            this.PopulateSeedConfig(excelReader, variant);
                            break;
                        case "SymbolLevels":
                            this.PopulateSymbolLevelConfig(excelReader);
                            break;
                        case "Hype":
                            this.PopulateHypeConfig(excelReader, variant);
                            break;
                        case "Chains":
                            this.PopulateChainConfig(excelReader, variant);
                            break;
                        case "FlushVFX":
                            this.PopulateFlushConfig(excelReader, variant);
                            break;

                        // wild burst
                        case "WildBurstOptions":
                            this.PopulateBurstOptions(excelReader, variant);
                            break;
                        case "WildBurstShape":
                            PopulateWildBurstShape(excelReader, variant);
                            break;
                        case "WildBurstWeightLayout":
                            PopulateWildBurstWeightLayout(excelReader, variant);
                            break;
                        case "MachineProgression":
                            PopulateMachineProgressionConfig(excelReader, variant);
                            break;
                        case "MultiScatterJackpot":
                            this.PopulateMultiScatterJackpot(excelReader, variant);
                            break;
                    }
                }
                while (excelReader.NextResult());

                // default to slot machine type
                if (MachineCategory == null)
                {
                    MachineCategory = "SlotMachine";
                }
            }
        }

        /// <summary>
        /// There is no header row. Each sheet row is a grid row y and each column is a grid x,
        /// counted from 0. For example, a 7 in the second row and third column gives X = 2, Y = 1,
        /// Weight = 7. The variant digit is not used, and the whole list is replaced on each call.
        /// </summary>
        private void PopulateWildBurstWeightLayout(IExcelDataReader excelReader, int variant)
        {
            List<WildBurstPositionWeight> weights = new List<WildBurstPositionWeight>();
            int y = 0;
            while (excelReader.Read())
            {
                for (int x = 0; x < excelReader.FieldCount; x++)
                {
                    if (!excelReader.IsDBNull(x))
                    {
                        // A cell counts only when it holds a number above zero. Zero, negative and
                        // empty cells add no position, so the list is sparse.
                        if (excelReader.GetInt32(x) > 0)
                        {
                            WildBurstPositionWeight position = new WildBurstPositionWeight()
                            {
                                X = x,
                                Y = y,
                                Weight = excelReader.GetInt32(x)
                            };

                            weights.Add(position);
                        }
                    }
                }
                y++;
            }
            this.WildBurstPositionWeights = weights;
        }

        /// <summary>
        /// There is no header row. Every cell greater than zero marks a covered position of the
        /// burst. The width is the widest row seen and the height is the number of rows. For
        /// example, three rows of "0 1 0", "1 1 1", "0 1 0" give a 3 by 3 plus shape.
        /// </summary>
        private void PopulateWildBurstShape(IExcelDataReader excelReader, int variant)
        {
            WildBurstShape shape = new WildBurstShape();
            List<List<bool>> rows = new List<List<bool>>();
            int width = 0;
            int height = 0;
            while (excelReader.Read())
            {
                int newWidth = excelReader.FieldCount;
                if (newWidth > width)
                {
                    width = newWidth;
                }

                List<bool> row = new List<bool>();
                for (int x = 0; x < excelReader.FieldCount; x++)
                {
                    // Empty cells are checked before GetInt32 is called, so a blank cell becomes
                    // false instead of being read as a number.
                    row.Add(!excelReader.IsDBNull(x) && excelReader.GetInt32(x) > 0);
                }
                rows.Add(row);

                height++;
            }
            // The grid is indexed [column, row], so X comes first, matching the X/Y order that
            // PopulateWildBurstWeightLayout uses.
            shape.Grid = new bool[width, height];
            shape.Width = width;
            shape.Height = height;

            for (int rowIndex = 0; rowIndex < height; rowIndex++)
            {
                for (int columnIndex = 0; columnIndex < width; columnIndex++)
                {
                    shape.Grid[columnIndex, rowIndex] = rows[rowIndex][columnIndex];
                }
            }

            this.WildBurstShape = shape;

        }


        /// <summary>
        /// The first row is a header. Each later row needs a quantity in column 0 and a weight in
        /// column 1. An empty cell in either column aborts loading with a message naming this tab,
        /// so trailing blank rows inside the sheet's range also fail.
        /// </summary>
        private void PopulateBurstOptions(IExcelDataReader excelReader, int variant)
        {
            List<WildBurstOption> options = new List<WildBurstOption>();

            // skip the first row
            excelReader.Read();

            while (excelReader.Read())
            {
                if (excelReader.IsDBNull(0))
                {
                    throw new Exception("Missing quantity from WildBurstOptions tab");
                }

                if (excelReader.IsDBNull(1))
                {
                    throw new Exception("Missing weight from WildBurstOptions tab");
                }
                WildBurstOption option = new WildBurstOption()
                {
                    Quantity = excelReader.GetInt32(0),
                    Weight = excelReader.GetInt32(1)
                };

                options.Add(option);
            }

            this.WildBurstOptions = options;
        }



        /// <summary>
        /// Splits a sheet name into the handler name and the variant number the constructor
        /// switches on. Protected, so a subclass that reads its own sheets can use the same rule.
        /// </summary>
        protected KeyValuePair<string, int> TryParseSheetVariant(string sheetName)
        {
            // Only the final character is checked, so a sheet may carry variants 0 through 9. For
            // example, "Symbols2" gives ("Symbols", 2), while "Symbols12" gives ("Symbols1", 2),
            // which matches no case.
            string lastChar = sheetName.Substring(sheetName.Length - 1);

            // check for named variants
            int outValue;
            if (int.TryParse(lastChar, out outValue))
            {
                // Only the digit is removed. A name such as "Reel 2" therefore becomes "Reel "
                // with its trailing space and matches no handler.
                sheetName = sheetName.Substring(0, sheetName.Length - 1);
            }

            // When the last character is not a digit, TryParse leaves outValue at 0, so an
            // unnumbered sheet counts as variant 0. An empty sheet name makes Substring throw.
            return new KeyValuePair<string, int>(sheetName, outValue);
        }

        /// <summary>
        /// Runs straight after the Machine sheet is read. When only WildBehavior is given, or
        /// neither key is given, WildBehavior keeps the value from the sheet or the Multiply
        /// default set by the stream constructor.
        /// </summary>
        protected void CheckMachineConfig()
        {
            // StackableMultipliers is the older key and is mapped onto WildBehavior. Setting both
            // keys is refused so that neither one silently overrides the other.
            if (this.ParsedMachineConfigKeys.Contains("StackableMultipliers"))
            {
                if (this.ParsedMachineConfigKeys.Contains("WildBehavior"))
                    throw new Exception("Machine Config contains keys for both WildBehavior and StackableMultipliers. These conflict and you should favor using WildBehavior");

                // convert 'StackableMultipliers' to 'WildBehavior'
                this.WildBehavior = this.StackableMultipliers ? WildMultiplierType.Stack : WildMultiplierType.Multiply;
            }
        }

        /// <summary>
        /// Runs straight after the Machine sheet is read, because it needs PaylineLayout, ReelCount
        /// and VisibleSymbolsPerReel. Any value other than "All" leaves PaylineVariants untouched,
        /// so the PayLines sheets supply the lines.
        /// </summary>
        private void CheckPaylineLayout()
        {
            // "All" builds one payline for every way of picking one visible row on each reel. That
            // is VisibleSymbolsPerReel raised to the power ReelCount lines; for example, 3 rows on
            // 5 reels gives 243 lines. They become the only payline variant.
            if (PaylineLayout == "All")
            {
                paylines = new List<Payline>();
                // The starting mask is ReelCount reels of VisibleSymbolsPerReel false cells.
                // BuildPaylineMask copies it at every level and never writes into this object.
                MachineMask mask = new MachineMask();
                for (int i = 0; i < ReelCount; i++)
                {
                    var reel = new ReelMask();
                    for (int j = 0; j < VisibleSymbolsPerReel; j++)
                    {
                        reel.Add(false);
                    }

                    mask.Add(reel);
                }

                // Recursion starts at reel 0, and rows are enumerated with the first reel changing
                // slowest. With 2 reels of 2 rows, the order is rows (0,0), (0,1), (1,0), (1,1).
                BuildPaylineMask(0, mask, paylines);
                // PayLines sheets are skipped in this mode, so this list becomes variant 0 of
                // PaylineVariants.
                PaylineVariants.ConfigData.Add(paylines);
            }

        }

        /// <summary>
        /// This is a depth-first enumeration over reels. Each level deep-copies the mask before
        /// marking one row, so sibling branches never share a ReelMask. When reelNumber reaches
        /// ReelCount, the completed mask becomes one payline.
        /// </summary>
        private void BuildPaylineMask(int reelNumber, MachineMask mask, List<Payline> paylines)
        {
            // Base case. Every reel has had exactly one row chosen, so the mask describes one
            // complete path and is stored as a new payline.
            if (reelNumber == ReelCount)
            {
                // The constructor sizes the payline, and its Mask is then replaced with the copy
                // built by the recursion. DisabledMask keeps whatever the constructor set up.
                var p = new Payline(ReelCount, VisibleSymbolsPerReel);
                p.Mask = mask;
                paylines.Add(p);
            }
            else
            {
                // Each row of the current reel starts its own branch. The number of paylines
                // therefore multiplies by VisibleSymbolsPerReel at every reel.
                for (int idx = 0; idx < VisibleSymbolsPerReel; idx++)
                {
                    // Deep copy of the incoming mask. Writing into the shared object would change
                    // masks that earlier branches have already stored in payline objects.
                    MachineMask temp = new MachineMask();
                    for (int i = 0; i < mask.Count; i++)
                    {
                        var reel = new ReelMask();
                        for (int j = 0; j < mask[i].Count; j++)
                        {
                            reel.Add(mask[i][j]);
                        }
                        temp.Add(reel);
                    }

                    // Every row on this reel is written, the chosen one set and the rest cleared,
                    // so the copy holds exactly one selected row per reel.
                    for (int i = 0; i < VisibleSymbolsPerReel; i++)
                    {
                        if (idx == i)
                        {
                            temp[reelNumber][i] = true;
                        }
                        else
                        {
                            temp[reelNumber][i] = false;
                        }
                    }

                    // Moves to the next reel with this branch's private copy.
                    BuildPaylineMask(reelNumber + 1, temp, paylines);
                }
            }
        }


        /// <summary>
        /// Rows after the header give an amount in column 0 and a minimum level in column 1. Rows
        /// with a negative value are dropped. A row is also dropped when its amount equals the
        /// previous row's amount, where that previous row may itself have been a dropped duplicate.
        /// </summary>
        private void PopulateBets(IExcelDataReader excelReader)
        {
            // Bets is replaced on each call, so a second Bets sheet replaces the first. The first
            // row is a header and is skipped by the Read before the loop.
            Bets = new List<Bet>();
            Bet oldBet = null;
            Bet newBet = null;

            excelReader.Read();

            while (excelReader.Read())
            {
                newBet = new Bet()
                {
                    BetAmount = excelReader.GetDouble(0),
                    MinLevel = excelReader.GetInt32(1)
                };

                // A skipped row does not become oldBet, because continue comes before the
                // assignment. So 100, -1, 100 yields a single 100, while 100, 200, 100 yields
                // three bets.
                if (newBet.BetAmount < 0 || newBet.MinLevel < 0) continue;

                // Only neighbouring rows are compared, so a repeated amount further down the sheet
                // is still added.
                if (oldBet == null || oldBet.BetAmount != newBet.BetAmount)
                    Bets.Add(newBet);

                oldBet = newBet;
            }
        }

        /// <summary>
        /// Stores the caller's list reference as Bets. No sorting or filtering is applied, so
        /// GetBetsForLevel still expects the list to be ordered by MinLevel.
        /// </summary>
        public void OverrideBets(List<Bet> bets)
        {
            Bets = bets;
        }

        /// <summary>
        /// This stops at the first bet whose MinLevel is above the given level. That assumes Bets
        /// is sorted by ascending MinLevel; a lower-level bet listed after a higher one is never
        /// offered. If no bets are loaded, the result is an empty list.
        /// </summary>
        public List<Bet> GetBetsForLevel(int level)
        {
            List<Bet> availableBets = new List<Bet>();
            if (Bets == null) return availableBets;
            // For example, with MinLevels 1, 1, 5, 10 and level 5, the first three bets are
            // returned and the loop stops at the 10.
            foreach (Bet bet in Bets)
            {
                if (bet.MinLevel > level) break;
                availableBets.Add(bet);
            }

            return availableBets;
        }


        /// <summary>
        /// Rows whose first cell is empty are skipped. Column 0 is the grant count and column 1 its
        /// weight. Every entry is given the fixed name "Loot".
        /// </summary>
        private void PopulateResourceGrantTable(IExcelDataReader excelReader)
        {
            ChanceOfResourceGrant = new List<WeightedResource>();
            // Skip the header.  We dont really care about it
            excelReader.Read();

            while (excelReader.Read())
            {
                if (!excelReader.IsDBNull(0))
                {
                    WeightedResource curResource = new WeightedResource
                    {
                        Name = "Loot",
                        Count = excelReader.GetInt32(0),
                        Weight = excelReader.GetDouble(1)
                    };

                    ChanceOfResourceGrant.Add(curResource);
                }
            }
        }

        /// <summary>
        /// Rows whose first cell is empty are skipped. Columns 0, 1 and 2 are the resource name,
        /// count and weight.
        /// </summary>
        private void PopulateLootTable(IExcelDataReader excelReader)
        {
            ResourceGrantLootTable = new List<WeightedResource>();
            // Skip the header.  We dont really care about it
            excelReader.Read();

            while (excelReader.Read())
            {
                if (!excelReader.IsDBNull(0))
                {
                    WeightedResource curResource = new WeightedResource
                    {
                        Name = excelReader.GetString(0),
                        Count = excelReader.GetInt32(1),
                        Weight = excelReader.GetDouble(2)
                    };

                    ResourceGrantLootTable.Add(curResource);
                }
            }
        }

        /// <summary>
        /// Header cells 1..ReelCount decide which reels get a weight column. Empty header cells are
        /// skipped, but the remaining layouts are then filled from columns 1..Count in order, so
        /// the enabled reels should come first and sit next to each other.
        /// </summary>
        private void PopulateMechanicWeights(IExcelDataReader excelReader, int variant)
        {
            // Skip the header.  We dont really care about it
            excelReader.Read();

            // After the Read above, the reader is still on the header row. The IsDBNull checks
            // below therefore look at header cells to decide how many reel layouts to create.
            mechanicWeights = new WeightedMachineLayout();
            // Foreach column the user has entered anticipating
            // weighted magic reels
            for (int reelIndex = 0; reelIndex < ReelCount; reelIndex++)
            {
                if (excelReader.IsDBNull(reelIndex + 1))
                    continue;

                WeightedReelLayout reelLayout = new WeightedReelLayout();
                // For example, with ReelCount 5 and header cells filled only in columns 2, 3 and
                // 4, three layouts are created, and the weight rows are read from columns 1, 2 and
                // 3.
                mechanicWeights.Add(reelLayout);
            }

            while (excelReader.Read())
            {
                if (!excelReader.IsDBNull(0))
                {
                    // A name not found in Symbols gives a null Symbol, and no error is raised.
                    Symbol symbol = Symbols.Find(s => s.Name == excelReader.GetString(0));
                    for (int reelIndex = 0; reelIndex < mechanicWeights.Count; reelIndex++)
                    {
                        // Every enabled reel receives one entry per data row, so all the layouts
                        // list symbols in the same row order. Only a base weight is set.
                        mechanicWeights[reelIndex].Add(new WeightedSymbol
                        {
                            Symbol = symbol,
                            BaseWeight = excelReader.GetInt32(1 + reelIndex)
                        });
                    }
                }
            }
            // Variants have to arrive in order 0, 1, 2 and so on. The list index is used as the
            // variant number, so a gap or a reordering is rejected here instead of shifting every
            // later variant.
            if (this.MechanicWeightVariants.ConfigData.Count != variant)
                throw new Exception("Variants not in order for MechanicWeights tab");

            this.MechanicWeightVariants.ConfigData.Add(mechanicWeights);
        }

        /// <summary>
        /// The first row is a header. Every later row with a filled first cell is parsed by the
        /// SuperSymbol constructor from the current reader row. The list is stored as the next
        /// super symbol variant and replaces the superSymbols field.
        /// </summary>
        private void PopulateSuperSymbol(IExcelDataReader excelReader, int variant)
        {
            superSymbols = new List<SuperSymbol>();

            excelReader.Read();
            while (excelReader.Read())
            {
                if (!excelReader.IsDBNull(0))
                {
                    superSymbols.Add(new SuperSymbol(excelReader));
                }
            }

            if (this.SuperSymbolVariants.ConfigData.Count != variant)
                throw new Exception("Variants not in order for SuperSymbols tab");

            this.SuperSymbolVariants.ConfigData.Add(superSymbols);
        }

        /// <summary>
        /// This fills placement weights for SuperSymbols already read for the same variant, so the
        /// SuperSymbol sheet with that number has to come first. Otherwise the index throws.
        /// </summary>
        private void PopulateSuperSymbolPlacements(IExcelDataReader excelReader, int variant)
        {
            var superSymbols = this.SuperSymbolVariants.ConfigData[variant];

            excelReader.Read();
            // The sheet is made of blocks. A size row names 2 or 3 and is followed by a header
            // row, then weight rows. A row with an empty first cell ends the block.
            while (excelReader.Read())
            {
                if (!excelReader.IsDBNull(0))
                {
                    string symbolSizeText = excelReader.GetString(0);
                    // Only the first run of digits in the label is taken as the size, so "Size 2"
                    // gives 2. A label with no digits makes int.Parse throw.
                    int size = int.Parse(Regex.Match(symbolSizeText, @"\d+").Value);
                    // Only sizes 2 and 3 are accepted. A label such as "Size 4" aborts loading
                    // with the parsed number in the message.
                    if (size != 2 && size != 3)
                    {
                        throw new Exception("Invalid SuperSymbol size: " + size);
                    }

                    // The first SuperSymbol with that size receives the block. A second block for
                    // the same size overwrites the ReelWeights set by the earlier one.
                    var superSymbolForSizePlacement = superSymbols.FirstOrDefault(s => s.Size == size);
                    if (superSymbolForSizePlacement == null)
                    {
                        throw new Exception("No SuperSymbol base config found for size: " + size);
                    }

                    var symbolWeights = new WeightedMachineLayout();
                    for (int i = 0; i < ReelCount; i++)
                    {
                        symbolWeights.Add(new WeightedReelLayout());
                    }
                    // Skips the block's own header row, which follows the size row.
                    excelReader.Read();

                    // The empty row that ends a block is consumed here. The outer loop therefore
                    // goes on from the row after it, where the next size label is expected.
                    while (excelReader.Read())
                    {
                        if (!excelReader.IsDBNull(0))
                        {
                            for (int i = 0; i < ReelCount; i++)
                            {
                                // Placement rows carry no symbol. Only a weight per reel is taken,
                                // from columns 1 to ReelCount.
                                symbolWeights[i].Add(new WeightedSymbol
                                {
                                    Symbol = null,
                                    BaseWeight = excelReader.GetInt32(1 + i)
                                });
                            }
                        }
                        else
                        {
                            break;
                        }
                    }

                    superSymbolForSizePlacement.ReelWeights = symbolWeights;
                }
            }
        }

        /// <summary>
        /// This works like the placement blocks, except each weight row names a symbol. A name that
        /// is not found gives a null Symbol.
        /// </summary>
        private void PopulateSuperSymbolWeights(IExcelDataReader excelReader, int variant)
        {
            // Uses the list from the SuperSymbol sheet with the same variant number. A missing
            // variant makes this index throw.
            var superSymbols = this.SuperSymbolVariants.ConfigData[variant];

            excelReader.Read();
            while (excelReader.Read())
            {
                if (!excelReader.IsDBNull(0))
                {
                    string symbolSizeText = excelReader.GetString(0);
                    int size = int.Parse(Regex.Match(symbolSizeText, @"\d+").Value);
                    if (size != 2 && size != 3)
                    {
                        throw new Exception("Invalid SuperSymbol size: " + size);
                    }

                    var superSymbolForSizeWeights = superSymbols.FirstOrDefault(s => s.Size == size);
                    if (superSymbolForSizeWeights == null)
                    {
                        throw new Exception("No SuperSymbol base config found for size: " + size);
                    }

                    var symbolWeights = new WeightedMachineLayout();
                    for (int i = 0; i < ReelCount; i++)
                    {
                        symbolWeights.Add(new WeightedReelLayout());
                    }

                    excelReader.Read();
                    while (excelReader.Read())
                    {
                        if (!excelReader.IsDBNull(0))
                        {
                            // The name is looked up in Symbols, which is the symbol variant
                            // selected most recently. This method does not call SetVariant.
                            Symbol symbol = Symbols.Find(s => s.Name == excelReader.GetString(0));
                            for (int i = 0; i < ReelCount; i++)
                            {
                                symbolWeights[i].Add(new WeightedSymbol
                                {
                                    Symbol = symbol,
                                    BaseWeight = excelReader.GetInt32(1 + i)
                                });
                            }
                        }
                        else
                        {
                            break;
                        }
                    }

                    // The same size can appear in both this sheet and the placements sheet. This
                    // one sets SymbolWeights, and the placements sheet sets ReelWeights on the
                    // same SuperSymbol object.
                    superSymbolForSizeWeights.SymbolWeights = symbolWeights;
                }
            }
        }

        /// <summary>
        /// Rows whose first cell is empty are skipped. Columns 0 to 3 are the source name and
        /// count, then the result name and count.
        /// </summary>
        private void PopulateResourceTrades(IExcelDataReader excelReader)
        {
            ResourceTrades = new List<ResourceTrade>();
            // Skip the header.  We dont really care about it
            excelReader.Read();

            while (excelReader.Read())
            {
                if (!excelReader.IsDBNull(0))
                {
                    ResourceTrade curTrade = new ResourceTrade
                    {
                        SourceResource = new Resource()
                        {
                            Name = excelReader.GetString(0),
                            Count = excelReader.GetDouble(1)
                        },
                        ResultResource = new Resource()
                        {
                            Name = excelReader.GetString(2),
                            Count = excelReader.GetDouble(3)
                        }
                    };

                    ResourceTrades.Add(curTrade);
                }
            }
        }

        /// <summary>
        /// Same layout as the trade sheet, plus a boolean Scaling flag in column 4.
        /// </summary>
        private void PopulateConditionalGrants(IExcelDataReader excelReader)
        {
            ConditionalGrants = new List<ConditionalResourceGrant>();
            // Skip the header.  We dont really care about it
            excelReader.Read();

            while (excelReader.Read())
            {
                if (!excelReader.IsDBNull(0))
                {
                    ConditionalResourceGrant grant = new ConditionalResourceGrant
                    {
                        SourceResource = new Resource()
                        {
                            Name = excelReader.GetString(0),
                            Count = excelReader.GetDouble(1)
                        },
                        ResultResource = new Resource()
                        {
                            Name = excelReader.GetString(2),
                            Count = excelReader.GetDouble(3)
                        },
                        Scaling = excelReader.GetBoolean(4)
                    };

                    ConditionalGrants.Add(grant);
                }
            }
        }

        /// <summary>
        /// Not split by variant, so each Sounds sheet replaces WinSounds. Rows stay in sheet order,
        /// and GetWinSound returns the first matching range.
        /// </summary>
        protected void PopulateSoundTable(IExcelDataReader excelReader)
        {
            WinSounds = new List<WinSound>();

            // Skip the header.  We dont really care about it
            excelReader.Read();

            // Read the rable
            while (excelReader.Read())
            {
                // A negative MinWin in column 0 marks a row to skip. Sound names in column 2 are
                // separated by colons.
                if (excelReader.GetDouble(0) >= 0)
                {
                    WinSounds.Add(new WinSound()
                    {
                        MinWin = excelReader.GetDouble(0),
                        MaxWin = excelReader.GetDouble(1),
                        SoundNames = excelReader.GetString(2).Split(':')

                    });
                }
            }
        }
        /// <summary>
        /// SetVariant makes Current point at the symbol list for the same variant, so mystery names
        /// are checked against that variant's symbols. Every name must exist, or loading fails.
        /// </summary>
        protected void PopulateMysteryConfig(IExcelDataReader excelReader, int variant)
        {
            // The list is not stored per variant. The variant number only chooses which symbol
            // list the names are checked against, and the finished list replaces
            // MysterySymbolConfigs.
            List<MysterySymbolConfig> mysteryConfigs = new List<MysterySymbolConfig>();

            this.SymbolVariants.SetVariant(variant);

            // Skip the header (we don't really care about it).
            excelReader.Read();

            while (excelReader.Read())
            {
                if (excelReader.IsDBNull(0))
                {
                    continue;
                }

                string symbolName = excelReader.GetString(0);
                // The first cell names the mystery symbol itself. It has to exist in the selected
                // symbol variant, or loading stops with that name in the message.
                if (SymbolVariants.Current.FirstOrDefault(s => s.Name == symbolName) == null)
                    throw new Exception(string.Format("Failed to find mystery symbol named {0} defined in Mystery config", symbolName));

                MysterySymbolConfig mysteryConfig = new MysterySymbolConfig()
                {
                    SymbolName = symbolName,
                    Substitutes = new List<string>()
                };

                mysteryConfigs.Add(mysteryConfig);

                // Each filled cell after column 0 is a substitute symbol.
                for (int column = 1; column < excelReader.FieldCount; column++)
                {
                    if (excelReader.IsDBNull(column))
                    {
                        continue;
                    }

                    symbolName = excelReader.GetString(column);

                    if (SymbolVariants.Current.FirstOrDefault(s => s.Name == symbolName) != null)
                    {
                        mysteryConfig.Substitutes.Add(symbolName);
                    }
                    else
                        throw new Exception(string.Format("Couldnt find symbol named {0} in Mystery symbol {1} definition", symbolName, mysteryConfig.SymbolName));
                }
            }

            MysterySymbolConfigs = mysteryConfigs;
        }
        /// <summary>
        /// Reads the Managed sheet. Column 0 names a ResultType, and columns 1 to 3 are the down,
        /// neutral and up weights. The list is replaced on each call.
        /// </summary>
        private void PopulateExperienceTable(IExcelDataReader excelReader)
        {
            SpinResultWeights = new List<SpinResultWeights>();
            Dictionary<string, ResultType> resultTypes = new Dictionary<string, ResultType>();
            // The name-to-value map casts 0..Length-1, so it assumes ResultType values are
            // contiguous from zero. Rows whose first cell is not a ResultType name are ignored.
            var enumValues = Enum.GetValues(typeof(ResultType));
            for (int i = 0; i < enumValues.Length; i++)
            {
                resultTypes[((ResultType)i).ToString()] = (ResultType)i;
            }


            // Skip the header (we don't really care about it).
            excelReader.Read();
            while (excelReader.Read())
            {
                // The dictionary uses the default case-sensitive comparer, so the cell has to
                // match the enum name exactly.
                if (resultTypes.ContainsKey(excelReader.GetString(0)))
                {
                    this.SpinResultWeights.Add(new SpinResultWeights()
                    {
                        Type = resultTypes[excelReader.GetString(0)],
                        DownWeight = excelReader.GetFloat(1),
                        NeutralWeight = excelReader.GetFloat(2),
                        UpWeight = excelReader.GetFloat(3)
                    });
                }
            }
        }
        /// <summary>
        /// Every row after the header is read. No empty-row check is made, so the sheet must end at
        /// its last message row. Columns 0 and 1 are the min and max, and column 2 holds the
        /// message types.
        /// </summary>
        private void PopulateMessageConfig(IExcelDataReader excelReader, int variant)
        {
            List<WinMessageConfig> configs = new List<WinMessageConfig>();

            // skip headers...
            excelReader.Read();
            while (excelReader.Read())
            {
                double min = excelReader.GetDouble(0);
                double max = excelReader.GetDouble(1);
                string type = excelReader.GetString(2);

                // Message types in column 2 are separated by semicolons.
                configs.Add(new WinMessageConfig(min, max, type.Split(';')));
            }
            if (this.WinMessageVariants.ConfigData.Count != variant)
                throw new Exception("Variants not in order for Message tab");

            this.WinMessageVariants.ConfigData.Add(configs);
        }


        /// <summary>
        /// Columns are: symbols (colon-separated), kind, count, hit sound, and an optional start
        /// reel in column 4 that defaults to 2. Every symbol must exist in this variant's Symbols.
        /// </summary>
        protected void PopulateAnticipationTable(IExcelDataReader excelReader, int variant)
        {
            // The first row is a header. Rows with an empty first cell are skipped. Column 1
            // chooses which anticipation class is built, and an empty string in column 0 leaves
            // the row unused.
            List<Anticipation> anticipationList = new List<Anticipation>();

            this.SymbolVariants.SetVariant(variant);

            excelReader.Read();
            while (excelReader.Read())
            {
                if (excelReader.IsDBNull(0))
                {
                    continue;
                }

                string symbols = excelReader.GetString(0);
                List<Symbol> symbolKeys = new List<Symbol>();
                if (!string.IsNullOrEmpty(symbols))
                {
                    string[] symbolSet = symbols.Split(':');
                    foreach (string symbolName in symbolSet)
                    {
                        Symbol symbol = SymbolVariants.Current.Find(s => s.Name == symbolName);
                        if (symbol == null)
                        {
                            throw new NullReferenceException("Couldnt find symbol " + symbolName + " defined on the Anticipation tab in the Symbols tab");
                        }

                        symbolKeys.Add(symbol);
                    }

                    // Kind names are compared exactly and are case-sensitive. OrderedLine,
                    // SetLine, Line and Scatter read the same four columns. Only OrderedLine
                    // checks its symbol count.
                    if (excelReader.GetString(1) == "OrderedLine")
                    {
                        int start = 2;
                        if (excelReader.FieldCount > 4 && !excelReader.IsDBNull(4))
                        {
                            start = excelReader.GetInt32(4);
                        }

                        IndividualLineAnticipation orderedLineAnticipation = new OrderedLineAnticipation()
                        {
                            Symbols = symbolKeys,
                            Count = excelReader.GetInt32(2),
                            HitSound = excelReader.GetString(3),
                            StartOnReel = start
                        };

                        // OrderedLine needs exactly one symbol per position, so the number of
                        // listed symbols must equal Count.
                        if (orderedLineAnticipation.Symbols.Count != orderedLineAnticipation.Count)
                            throw new Exception(string.Format("OrderedLine Anticipation with symbols {0} has {1} symbols but count set as {2}", string.Join(",", symbolKeys.Select(s => s.Name).ToArray()), symbolKeys.Count, orderedLineAnticipation.Count));

                        anticipationList.Add(orderedLineAnticipation);
                    }
                    else if (excelReader.GetString(1) == "SetLine")
                    {
                        int start = 2;
                        if (excelReader.FieldCount > 4 && !excelReader.IsDBNull(4))
                        {
                            start = excelReader.GetInt32(4);
                        }

                        IndividualLineAnticipation setLineAnticipation = new SetLineAnticipation()
                        {
                            Symbols = symbolKeys,
                            Count = excelReader.GetInt32(2),
                            HitSound = excelReader.GetString(3),
                            StartOnReel = start
                        };

                        anticipationList.Add(setLineAnticipation);
                    }
                    else if (excelReader.GetString(1) == "Line")
                    {
                        int start = 2;
                        if (excelReader.FieldCount > 4 && !excelReader.IsDBNull(4))
                        {
                            start = excelReader.GetInt32(4);
                        }

                        IndividualLineAnticipation lineAnticipation = new LineAnticipation()
                        {
                            Symbols = symbolKeys,
                            Count = excelReader.GetInt32(2),
                            HitSound = excelReader.GetString(3),
                            StartOnReel = start
                        };

                        anticipationList.Add(lineAnticipation);
                    }
                    else if (excelReader.GetString(1) == "Scatter")
                    {
                        int start = 2;
                        if (excelReader.FieldCount > 4 && !excelReader.IsDBNull(4))
                        {
                            start = excelReader.GetInt32(4);
                        }

                        IndividualLineAnticipation scatterAnticipation = new ScatterAnticipation()
                        {
                            Symbols = symbolKeys,
                            Count = excelReader.GetInt32(2),
                            HitSound = excelReader.GetString(3),
                            StartOnReel = start
                        };

                        anticipationList.Add(scatterAnticipation);
                    }
                    else if (excelReader.GetString(1) == "SuperSymbol")
                    {
                        int start = 2;
                        if (excelReader.FieldCount > 4 && !excelReader.IsDBNull(4))
                        {
                            start = excelReader.GetInt32(4);
                        }

                        // SuperSymbol anticipation does not read column 2. An unknown kind string
                        // adds nothing and raises no error.
                        Anticipation superSymbolAnticipation = new SuperSymbolAnticipation()
                        {
                            Symbols = symbolKeys,
                            HitSound = excelReader.GetString(3),
                            StartOnReel = start,
                        };

                        anticipationList.Add(superSymbolAnticipation);
                    }
                }
            }

            // Like the other variant-aware handlers, the list index is the variant number. So
            // Anticipation1 is rejected unless the unnumbered Anticipation sheet was read before
            // it.
            if (this.AnticipationVariant.ConfigData.Count != variant)
                throw new Exception("Variants not in order for Anticipation tab");

            this.AnticipationVariant.ConfigData.Add(anticipationList);
        }

        /// <summary>
        /// Reads one Rewards sheet into the next payout variant. Columns 0 to 4 are the symbols,
        /// payout type, count, reward type and amount. The row's symbols are checked against the
        /// symbol variant with the same number.
        /// </summary>
        private void PopulateRewardTable(IExcelDataReader excelReader, int variant)
        {
            payouts = new List<Payout>();

            this.SymbolVariants.SetVariant(variant);

            // Skip the header (we don't really care about it).
            excelReader.Read();

            while (excelReader.Read())
            {
                // Only the first cell decides whether a row is used. A row with an empty symbol
                // cell is skipped, whatever the other columns hold.
                if (!string.IsNullOrEmpty(excelReader.GetString(0)))
                {
                    // Columns 5 (fixed payout) and 6 (scatter group) are optional. An empty or
                    // missing group becomes "default".
                    bool fixedPayout = excelReader.FieldCount > 5 && excelReader.GetBoolean(5);
                    string scatterGroup = excelReader.FieldCount > 6 ? excelReader.GetString(6) : null;

                    if (string.IsNullOrEmpty(scatterGroup))
                    {
                        scatterGroup = "default";
                    }

                    // The category passed in is the machine's current MachineCategory. The
                    // constructor sets it before any sheet is read.
                    Payout payout = CreatePayout(
                        excelReader.GetString(0),
                        excelReader.GetString(1),
                        this.MachineCategory,
                        excelReader.GetInt32(2),
                        excelReader.GetString(3),
                        excelReader.GetDouble(4),
                        fixedPayout,
                        variant,
                        scatterGroup);

                    if (payout == null)
                        throw new Exception($"Unknown reward payout Type \"{excelReader.GetString(1)}\"");

                    // Each colon-separated name is checked again here so that a typo fails with
                    // the machine name, even when a payout type left its Symbol null.
                    var symbolsRaw = excelReader.GetString(0);
                    List<Symbol> symbolKeys = new List<Symbol>();
                    if (!string.IsNullOrEmpty(symbolsRaw))
                    {
                        string[] symbolSet = symbolsRaw.Split(':');
                        foreach (string symbolName in symbolSet)
                        {
                            Symbol symbol = SymbolVariants.Current.Find(s => s.Name == symbolName);
                            if (symbol == null)
                            {
                                throw new NullReferenceException("Couldnt find symbol " + symbolName + " defined on the Reward tab for machine " + Name);
                            }
                        }
                    }

                    payouts.Add(payout);
                }
            }

            if (this.PayoutVariants.ConfigData.Count != variant)
                throw new Exception("Variants not in order for Payout tab");

            this.PayoutVariants.ConfigData.Add(payouts);
        }

        /// <summary>
        /// This builds the payout subclass named by type and returns null for an unknown type,
        /// which the caller turns into an error. Key is "symbol:type:count", for example
        /// "Cherry:Line:3".
        /// </summary>
        protected Payout CreatePayout(string symbol, string type, string category, int count, string rewardType, double amount, bool fixedPayout, int variant,
            string scatterGroup = "default")
        {
            Payout payout = null;

            // Selecting the variant here means the lookups below use the symbol list of the
            // variant being loaded, whichever method calls this.
            this.SymbolVariants.SetVariant(variant);

            switch (type)
            {
                // Finds a single symbol by the whole cell text. A colon-separated list therefore
                // finds no symbol and leaves Symbol null. The caller's name check still rejects
                // names that are not in the list.
                case "Line":
                    payout = new LinePayout()
                    {
                        Symbol = SymbolVariants.Current.Find(s => s.Name == symbol),
                        Type = type,
                        Count = count,
                        RewardType = rewardType,
                        Amount = amount,
                        MachineCategory = category,
                        FixedPayout = fixedPayout
                    };
                    break;
                // SetLine and OrderedLine never set Symbol directly. PopulateSet is given the raw
                // text and the variant's symbol list to build their set of symbols.
                case "SetLine":
                    SetLinePayout slp = new SetLinePayout()
                    {
                        Type = type,
                        Count = count,
                        RewardType = rewardType,
                        Amount = amount,
                        MachineCategory = category,
                        FixedPayout = fixedPayout
                    };

                    slp.PopulateSet(symbol, SymbolVariants.Current);

                    payout = slp;
                    break;

                case "OrderedLine":
                    OrderedLinePayout olp = new OrderedLinePayout()
                    {
                        Type = type,
                        Count = count,
                        RewardType = rewardType,
                        Amount = amount,
                        MachineCategory = category,
                        FixedPayout = fixedPayout
                    };

                    olp.PopulateSet(symbol, SymbolVariants.Current);

                    payout = olp;
                    break;

                case "UnorderedLine":
                    payout = new UnorderedLinePayout()
                    {
                        Type = type,
                        Count = count,
                        RewardType = rewardType,
                        Amount = amount,
                        MachineCategory = category,
                        FixedPayout = fixedPayout
                    };

                    // A single name without a colon sets Symbol directly; a colon-separated list
                    // becomes a set.
                    if (symbol.Contains(":"))
                    {
                        (payout as UnorderedLinePayout).PopulateSet(symbol, SymbolVariants.Current);
                    }
                    else
                        payout.Symbol = SymbolVariants.Current.Find(s => s.Name == symbol);

                    break;
                // Scatter and DynamicScatter also carry the scatter group, which is "default" when
                // the Rewards sheet leaves column 6 empty.
                case "Scatter":
                    payout = new ScatterPayout()
                    {
                        Type = type,
                        Count = count,
                        RewardType = rewardType,
                        Amount = amount,
                        FixedPayout = fixedPayout,
                        MachineCategory = category,
                        ScatterGroup = scatterGroup,
                    };

                    (payout as ScatterPayout).PopulateSet(symbol, SymbolVariants.Current);

                    break;

                case "DynamicScatter":
                    // DynamicScatter is the only type that gets the machine name. It also sets a
                    // single Symbol and builds a set through PopulateSet.
                    payout = new DynamicScatterPayout()
                    {
                        Symbol = SymbolVariants.Current.Find(s => s.Name == symbol),
                        Type = type,
                        Count = count,
                        RewardType = rewardType,
                        Amount = amount,
                        FixedPayout = fixedPayout,
                        MachineName = this.Name,
                        MachineCategory = category,
                        ScatterGroup = scatterGroup,
                    };

                    (payout as DynamicScatterPayout).PopulateSet(symbol, SymbolVariants.Current);

                    break;

                case "IndependantScatter":
                    // IndependantScatter takes a single symbol lookup and does not build a set.
                    payout = new IndependantScatterPayout()
                    {
                        Symbol = SymbolVariants.Current.Find(s => s.Name == symbol),
                        Type = type,
                        Count = count,
                        RewardType = rewardType,
                        Amount = amount,
                        MachineCategory = category,
                        ScatterGroup = scatterGroup,
                        FixedPayout = fixedPayout
                    };
                    break;


            }

            // An unknown type leaves payout null, so no key is built and Validate is not called.
            // Validate runs on every payout that was created, before it is returned.
            if (payout != null)
            {
                // The key joins the raw symbol text, so a set such as "A:B" gives "A:B:SetLine:3".
                payout.Key = symbol + ":" + type + ":" + count;
                payout.Validate();
            }
            return payout;
        }

        /// <summary>
        /// If the first data cell is "IGNORE", an empty seed list is stored, which still takes up
        /// this variant's slot. Values are read as 64-bit numbers and cast to uint, so anything
        /// above 32 bits is truncated.
        /// </summary>
        protected void PopulateSeedConfig(IExcelDataReader excelReader, int variant)
        {
            List<uint> seedConfig = new List<uint>();

            // Skip the header (we don't really care about it).
            excelReader.Read();

            // The header row is consumed and column 0 of the row after it is taken as the first
            // seed. If the sheet ends first, GetString reads past the last row.
            if (excelReader.GetString(0) != "IGNORE")
            {
                seedConfig.Add((uint)excelReader.GetInt64(0));
                while (excelReader.Read())
                {
                    if (excelReader.IsDBNull(0)) continue;
                    // For example, a cell holding 4294967297 is stored as 1, because the unchecked
                    // cast keeps only the low 32 bits.
                    seedConfig.Add((uint)excelReader.GetInt64(0));
                }
            }

            // An IGNORE sheet still takes up its variant slot, so a later Seeds sheet with the
            // next number stays in order.
            if (this.SeedConfigVariants.ConfigData.Count != variant)
                throw new Exception("Seeds tab not in order");

            this.SeedConfigVariants.ConfigData.Add(seedConfig);
        }

        /// <summary>
        /// A row with a positive number in column 0 starts a payline. That row and the next
        /// VisibleSymbolsPerReel-1 rows give one grid row each, read across reels 1..ReelCount. A
        /// value above 0 marks a cell as part of the line, and -1 disables it.
        /// </summary>
        private void PopulatePaylines(IExcelDataReader excelReader, int variant)
        {
            // There is no header row to skip here. Every row whose column 0 is positive starts a
            // new payline.
            paylines = new List<Payline>();
            while (excelReader.Read())
            {
                if (excelReader.GetInt32(0) > 0)
                {
                    // A new payline is sized to the machine, so each marked cell is written into
                    // that payline's own Mask or DisabledMask.
                    Payline currentPayline = new Payline(ReelCount, VisibleSymbolsPerReel);
                    for (int i = 0; i < VisibleSymbolsPerReel; i++)
                    {
                        for (int j = 0; j < ReelCount; j++)
                        {
                            if (excelReader.GetInt32(j + 1) > 0)
                            {
                                // Index j is the reel, read from column j+1, and index i is the
                                // visible row. For example, a 1 in column 3 of a payline's second
                                // row sets Mask[2][1].
                                currentPayline.Mask[j][i] = true;
                            }
                            else if (excelReader.GetInt32(j + 1) == -1)
                            {
                                currentPayline.DisabledMask[j][i] = true;
                            }
                        }
                        // This advances inside the payline. After the last grid row it has already
                        // moved onto the next row, which the outer Read then skips, so paylines
                        // need one separating row between them.
                        excelReader.Read();
                    }
                    paylines.Add(currentPayline);
                }
            }

            // Only PayLines sheets reach here when PaylineLayout is not "All". Their first sheet
            // becomes variant 0.
            if (this.PaylineVariants.ConfigData.Count != variant)
                throw new Exception("Variants not in order for Payline tab");

            this.PaylineVariants.ConfigData.Add(paylines);
        }

        /// <summary>
        /// Reads the paytable layout into a single list that is not split by variant. Each row
        /// after the header gives type, symbol, image and text in columns 0 to 3. The list is
        /// replaced on each call.
        /// </summary>
        private void PopulatePaytableLayout(IExcelDataReader excelReader)
        {
            PaytableLayout = new List<PaytableEntry>();

            List<Symbol> symbols = SymbolVariants.Current;
            excelReader.Read();
            while (excelReader.Read())
            {
                string symbolName = excelReader.GetString(1);
                Symbol symbol = null;
                // An empty name, or a name not in the current symbol list, leaves Symbol null
                // without raising an error.
                if (!string.IsNullOrEmpty(symbolName))
                {
                    symbol = symbols.Find(s => s.Name == symbolName);
                }

                // Columns 4 and 5 are optional. They let a paytable entry belong to an experiment
                // variant.
                string experiment = null;
                int variant = 0;
                if (excelReader.FieldCount > 4)
                {
                    experiment = excelReader.GetString(4);
                }
                if (excelReader.FieldCount > 5)
                {
                    variant = excelReader.GetInt32(5);
                }

                this.PaytableLayout.Add(new PaytableEntry()
                {
                    Type = excelReader.GetString(0),
                    Symbol = symbol,
                    Image = excelReader.GetString(2),
                    Text = excelReader.GetString(3),
                    Experiment = experiment,
                    Variant = variant
                });
            }
        }

        /// <summary>
        /// Each reel uses three columns starting at i*3: base weight, lucky weight, then symbol
        /// name.
        /// </summary>
        private void PopulateReelLayout(IExcelDataReader excelReader, int variant)
        {
            // One empty reel layout is created per reel before any rows are read, so a sheet with
            // no data rows still yields ReelCount empty reels.
            WeightedMachineLayout layout = new WeightedMachineLayout();
            for (int i = 0; i < ReelCount; i++)
            {
                layout.Add(new WeightedReelLayout());
            }

            List<Symbol> symbols = SymbolVariants.Current;
            // Numbered layouts use the matching symbol variant when it exists. Otherwise they fall
            // back to whichever list is Current.
            if (variant > 0 && variant < SymbolVariants.ConfigData.Count)
                symbols = SymbolVariants.ConfigData[variant];

            excelReader.Read();
            while (excelReader.Read())
            {
                // For example, with two reels, the row "10 | 5 | Cherry | 8 | 2 | Bell" gives
                // Cherry with base 10 and lucky 5 on reel 0, and Bell with base 8 and lucky 2 on
                // reel 1.
                for (int i = 0; i < ReelCount; i++)
                {
                    // The emptiness check looks at the lucky-weight cell (i*3+1), not at the name
                    // cell (i*3+2).
                    if (excelReader.GetInt32(i * 3) > 0 && !string.IsNullOrEmpty(excelReader.GetString(i * 3 + 1)))
                    {
                        // A base weight of zero or below is filtered out by the check above. The
                        // lucky weight is taken as it is.
                        var weight = excelReader.GetInt32(i * 3);
                        var luckyWeight = excelReader.GetInt32(i * 3 + 1);
                        var symbolName = excelReader.GetString(i * 3 + 2);

                        string shiftType = null;
                        int subPiecePosition = 0;
                        int totalPieces = 0;

                        // The form "Name:piece:total[:shift]" marks one piece of a multi-cell
                        // symbol. For example, "Big:1:3" is piece 1 of 3. The pieces need at least
                        // three fields, or indexing throws.
                        if (symbolName.Contains(":"))
                        {
                            var symbolSplit = symbolName.Split(':');
                            symbolName = symbolSplit[0];
                            // Convert.ToInt32 throws on non-numeric piece fields, so a malformed
                            // piece cell stops loading.
                            subPiecePosition = Convert.ToInt32(symbolSplit[1]);
                            totalPieces = Convert.ToInt32(symbolSplit[2]);
                            if (symbolSplit.Length > 3)
                            {
                                shiftType = symbolSplit[3];
                            }
                        }

                        var symbol = symbols.Find(s => s.Name == symbolName);
                        // Names not in the symbol list are dropped quietly.
                        if (symbol != null)
                        {
                            layout[i].Add(new WeightedSymbol
                            {
                                Symbol = symbol,
                                BaseWeight = weight,
                                LuckyWeight = luckyWeight,
                                SubPiecePosition = subPiecePosition,
                                TotalPieces = totalPieces,
                                ShiftType = shiftType
                            });
                        }
                    }
                }
            }

            // Layout variants go by list position, so ReelLayout sheets must be read in numeric
            // order.
            if (this.LayoutVariants.ConfigData.Count != variant)
            {
                throw new Exception("Reel tab variants are not in order");
            }

            this.LayoutVariants.ConfigData.Add(layout);
        }

        /// <summary>
        /// Columns 8 to 14 are optional trailing columns. When a column is absent, its default is
        /// used: multiplier 1, hidden sync weight 0, not connected, 0 respins, an empty animation
        /// and an empty trigger. A multiplier of zero or below also falls back to 1.
        /// </summary>
        protected void PopulateSymbols(IExcelDataReader excelReader, int variant)
        {
            // Reads one Symbols sheet into the next symbol variant. Columns 0 to 7 are required:
            // name, type, art asset, match sound, match animation, hit sound, anticipation sound
            // and anticipation animation.
            List<Symbol> symbols = new List<Symbol>();

            // Read the headers.
            excelReader.Read();

            while (excelReader.Read())
            {
                double multiplier = 1.0;
                if (excelReader.FieldCount > 8 && excelReader.GetDouble(8) > 0)
                {
                    multiplier = excelReader.GetDouble(8);
                }

                double hiddenSyncWeight = 0;
                // Zero is accepted here, so only a negative cell keeps the default. The multiplier
                // above instead needs a value above zero.
                if (excelReader.FieldCount > 9 && excelReader.GetDouble(9) >= 0)
                {
                    hiddenSyncWeight = excelReader.GetDouble(9);
                }

                bool connected = false;
                if (excelReader.FieldCount > 10 && excelReader.GetBoolean(10))
                {
                    connected = true;
                }

                int respinCount = 0;
                if (excelReader.FieldCount > 11 && excelReader.GetInt32(11) >= 0)
                {
                    respinCount = excelReader.GetInt32(11);
                }
                string respinAnimation = "";
                if (excelReader.FieldCount > 12 && excelReader.GetString(12) != null)
                {
                    respinAnimation = excelReader.GetString(12);
                }

                int respinCurve = 0;
                if (excelReader.FieldCount > 13 && excelReader.GetInt32(13) >= 0)
                {
                    respinCurve = excelReader.GetInt32(13);
                }

                // When column 14 exists, its value is taken as it is, with no null check, unlike
                // the respin animation column above.
                string stickyTrigger = "";
                if (excelReader.FieldCount > 14)
                {
                    stickyTrigger = excelReader.GetString(14);
                }


                // Parse out the animation with its type
                string animationProperty = excelReader.GetString(4);

                string animationNumber = null;
                string animationType = null;
                // "number:type" splits into MatchAnimation and MatchAnimationType, and only the
                // first two parts are kept. A missing or empty value becomes "". Anything else
                // keeps the whole text as the number and leaves the type null.
                if (animationProperty != null && animationProperty.Contains(":"))
                {
                    string[] split = animationProperty.Split(':');
                    animationNumber = split[0];
                    // For example, "3:loop" gives "3" and "loop", and "3:loop:extra" gives the
                    // same two. A value of "7" gives "7" with a null type.
                    animationType = split[1];
                }
                else if ((animationProperty == null) || (animationProperty == ""))
                {
                    animationNumber = "";
                }
                else
                {
                    animationNumber = animationProperty;
                }

                symbols.Add(new Symbol
                {
                    Name = excelReader.GetString(0),
                    Type = excelReader.GetString(1),
                    ArtAsset = excelReader.GetString(2),
                    MatchSound = excelReader.GetString(3),
                    MatchAnimation = animationNumber,
                    MatchAnimationType = animationType,
                    HitSound = excelReader.GetString(5),
                    AnticipationSound = excelReader.GetString(6),
                    AnticipationAnimation = excelReader.GetString(7),
                    Multiplier = multiplier,
                    SyncHiddenWeight = hiddenSyncWeight,
                    ConnectedSymbol = connected,
                    RespinCount = respinCount,
                    RespinAnimation = respinAnimation,
                    RespinCurve = respinCurve,
                    StickyRespinTrigger = stickyTrigger
                });
            }

            // Symbols sheets have to be read in numeric order, because other handlers fetch symbol
            // lists by this same index.
            if (this.SymbolVariants.ConfigData.Count != variant)
                throw new Exception("Symbol tabs are not in order");

            this.SymbolVariants.ConfigData.Add(symbols);
        }

        /// <summary>
        /// The UpgradeCosts and UnlockCost rows are reserved names. Every other row maps a symbol
        /// name to its per-level multipliers, taken from column 1 onward. A repeated name replaces
        /// the earlier row.
        /// </summary>
        private void PopulateSymbolLevelConfig(IExcelDataReader excelReader)
        {
            // Both collections are replaced, so only the last SymbolLevels sheet counts.
            // BonusUnlockCost is not reset here and keeps any earlier value.
            SymbolLevels = new Dictionary<string, List<double>>();
            SymbolUpgradeCosts = new List<int>();

            // Skip the sheet headers
            excelReader.Read();

            while (excelReader.Read())
            {
                string symbolName = excelReader.GetString(0);

                // Handle the two special rows (costs, bonus unlock), otherwise handle the symbol multiplyer values.
                if (symbolName == "UpgradeCosts")
                {
                    for (int i = 1; i < excelReader.FieldCount; i++)
                    {
                        // The cast truncates, so a cost of 2.9 is stored as 2.
                        SymbolUpgradeCosts.Add((int)excelReader.GetDouble(i));
                    }
                    continue;
                }
                else if (symbolName == "UnlockCost")
                {
                    // If the sheet has no UnlockCost row, the constructor default of 9999 stays in
                    // place.
                    BonusUnlockCost = (int)excelReader.GetDouble(1);
                    continue;
                }

                List<double> levels = new List<double>();

                // For example, the row "Cherry | 1 | 1.5 | 2" stores SymbolLevels["Cherry"] = [1,
                // 1.5, 2]. Level n uses index n-1.
                for (int i = 1; i < excelReader.FieldCount; i++)
                {
                    double multiplier = excelReader.GetDouble(i);
                    levels.Add(multiplier);
                }

                SymbolLevels[symbolName] = levels;
            }
        }

        /// <summary>
        /// Rows with an empty first cell are skipped. Each symbol in column 0 must exist in the
        /// symbol variant with this number. Columns 1 to 10 are the line type, count, hype type,
        /// symbols landed before the hype, weight, chances on win and loss, wild flag, seconds and
        /// hit sound.
        /// </summary>
        protected void PopulateHypeConfig(IExcelDataReader excelReader, int variant)
        {
            List<Hype> hypes = new List<Hype>();

            this.SymbolVariants.SetVariant(variant);

            excelReader.Read();
            while (excelReader.Read())
            {
                if (excelReader.IsDBNull(0))
                    continue;

                string symbols = excelReader.GetString(0);
                List<Symbol> symbolKeys = new List<Symbol>();
                if (!string.IsNullOrEmpty(symbols))
                {
                    string[] symbolSet = symbols.Split(':');
                    foreach (string symbolString in symbolSet)
                    {
                        Symbol symbol = SymbolVariants.Current.Find(s => s.Name == symbolString);
                        if (symbol == null)
                        {
                            throw new NullReferenceException("Couldnt find symbol " + symbolString + " defined on the Hype tab");
                        }
                        symbolKeys.Add(symbol);
                    }

                    if (excelReader.GetString(1) == "OrderedLine")
                    {
                        OrderedLineHype hype = new OrderedLineHype
                        {
                            Symbols = symbolKeys,
                            LineType = excelReader.GetString(1),
                            Count = excelReader.GetInt32(2),
                            HypeType = excelReader.GetString(3),
                            NumSymbolsLandedBeforeHypeWinStarts = excelReader.GetInt32(4),
                            Weight = excelReader.GetInt32(5),
                            HypeChanceOnWin = excelReader.GetDouble(6),
                            HypeChanceOnLoss = excelReader.GetDouble(7),
                            IsWildCombinable = excelReader.GetBoolean(8),
                            HypeSeconds = excelReader.GetFloat(9),
                            HitSound = excelReader.GetString(10)
                        };

                        // For example, symbols "A:B" with a count of 3 abort loading, because an
                        // ordered line needs one symbol per counted position.
                        if (hype.Symbols.Count != hype.Count)
                            throw new Exception(String.Format("OrderedLine Hype with symbols {0} has {1} symbols but count set as {2}", String.Join(",", symbolKeys.Select(s => s.Name).ToArray()), symbolKeys.Count, hype.Count));

                        hypes.Add(hype);
                    }
                    else if (excelReader.GetString(1) == "SetLine")
                    {
                        // SetLine, Line and Scatter read the same eleven columns as OrderedLine
                        // but do not check the count.
                        hypes.Add(new SetLineHype()
                        {
                            Symbols = symbolKeys,
                            LineType = excelReader.GetString(1),
                            Count = excelReader.GetInt32(2),
                            HypeType = excelReader.GetString(3),
                            NumSymbolsLandedBeforeHypeWinStarts = excelReader.GetInt32(4),
                            Weight = excelReader.GetInt32(5),
                            HypeChanceOnWin = excelReader.GetDouble(6),
                            HypeChanceOnLoss = excelReader.GetDouble(7),
                            IsWildCombinable = excelReader.GetBoolean(8),
                            HypeSeconds = excelReader.GetFloat(9),
                            HitSound = excelReader.GetString(10)
                        });
                    }
                    else if (excelReader.GetString(1) == "Line")
                    {
                        hypes.Add(new LineHype()
                        {
                            Symbols = symbolKeys,
                            LineType = excelReader.GetString(1),
                            Count = excelReader.GetInt32(2),
                            HypeType = excelReader.GetString(3),
                            NumSymbolsLandedBeforeHypeWinStarts = excelReader.GetInt32(4),
                            Weight = excelReader.GetInt32(5),
                            HypeChanceOnWin = excelReader.GetDouble(6),
                            HypeChanceOnLoss = excelReader.GetDouble(7),
                            IsWildCombinable = excelReader.GetBoolean(8),
                            HypeSeconds = excelReader.GetFloat(9),
                            HitSound = excelReader.GetString(10)
                        });
                    }
                    else if (excelReader.GetString(1) == "Scatter")
                    {
                        hypes.Add(new ScatterHype()
                        {
                            Symbols = symbolKeys,
                            LineType = excelReader.GetString(1),
                            Count = excelReader.GetInt32(2),
                            HypeType = excelReader.GetString(3),
                            NumSymbolsLandedBeforeHypeWinStarts = excelReader.GetInt32(4),
                            Weight = excelReader.GetInt32(5),
                            HypeChanceOnWin = excelReader.GetDouble(6),
                            HypeChanceOnLoss = excelReader.GetDouble(7),
                            IsWildCombinable = excelReader.GetBoolean(8),
                            HypeSeconds = excelReader.GetFloat(9),
                            HitSound = excelReader.GetString(10)
                        });
                    }
                    else if (!excelReader.IsDBNull(1)) // i.e. only throw exception if string "is not null" and "is not ''"
                    {
                        throw new Exception("Line type is not recognized. Please check spelling and casing.");
                    }
                }
            }

            if (this.HypeVariant.ConfigData.Count != variant)
                throw new Exception("Variants not in order for Hype tab");

            this.HypeVariant.ConfigData.Add(hypes);
        }

        /// <summary>
        /// One symbol per row, checked against this variant's symbols. Columns 1 and 2 are the
        /// scatter background path and the up indicator path, and both are passed to
        /// FlushVFXConfig.
        /// </summary>
        protected void PopulateFlushConfig(IExcelDataReader excelReader, int variant)
        {
            List<FlushVFXConfig> flushVfxConfigs = new List<FlushVFXConfig>();

            this.SymbolVariants.SetVariant(variant);

            excelReader.Read();
            while (excelReader.Read())
            {
                if (excelReader.IsDBNull(0))
                    continue;

                string symbolNameRaw = excelReader.GetString(0);
                if (!string.IsNullOrEmpty(symbolNameRaw))
                {
                    Symbol symbol = SymbolVariants.Current.Find(s => s.Name == symbolNameRaw);
                    if (symbol == null)
                    {
                        throw new NullReferenceException("Couldnt find symbol " + symbolNameRaw + " defined on the FlushVFX tab.  Multi symbols per line not supported.");
                    }

                    string scatterBgPath = excelReader.GetString(1);
                    string UpIndicatorPath = excelReader.GetString(2);

                    FlushVFXConfig flushVfxConfig = new FlushVFXConfig(symbol, scatterBgPath, UpIndicatorPath);
                    flushVfxConfigs.Add(flushVfxConfig);
                }
            }

            if (this.FlushVFXConfigVariant.ConfigData.Count != variant)
                throw new Exception("Variants not in order for FlushVFX tab");

            this.FlushVFXConfigVariant.ConfigData.Add(flushVfxConfigs);
        }

        /// <summary>
        /// Each row names a symbol, which must exist in this variant's symbols, followed by trophy
        /// counts and timings. The result is stored as the next MachineProgression variant.
        /// </summary>
        protected void PopulateMachineProgressionConfig(IExcelDataReader excelReader, int variant)
        {
            List<MachineProgressionConfig> trophyMachines = new List<MachineProgressionConfig>();

            this.SymbolVariants.SetVariant(variant);

            excelReader.Read();
            while (excelReader.Read())
            {
                if (excelReader.IsDBNull(0))
                    continue;

                string symbolNameRaw = excelReader.GetString(0);
                if (!string.IsNullOrEmpty(symbolNameRaw))
                {
                    Symbol symbol = SymbolVariants.Current.Find(s => s.Name == symbolNameRaw);
                    if (symbol == null)
                    {
                        throw new NullReferenceException($"Couldnt find symbol {symbolNameRaw} defined on the MachineProgression tab.");
                    }

                    int numTrophies = excelReader.GetInt32(1);
                    float trophyTransitionTime = excelReader.GetFloat(2); // seconds to grow/shrink/squish the trophy
                    float trophySquishTime = excelReader.GetFloat(3); // seconds to squish when switching direction
                    float trophyCopyGrowTime = excelReader.GetFloat(4); // time it takes to grow a copy
                    float reelOffsetTime = excelReader.GetFloat(5); // seconds to overshoot
                    // This value controls how many location and multiplier pairs are read. Zero
                    // reads none and leaves both lists empty.
                    int multiTrophies = excelReader.GetInt32(6);
                    List<float> multiTrophyLocations = new List<float>();
                    List<float> multiTrophyMultipliers = new List<float>();

                    // After column 6, the trophies come in pairs starting at column 7: location
                    // then multiplier. For example, 2 trophies read columns 7-8 and 9-10.
                    for (int i = 0; i < multiTrophies; i++)
                    {
                        int trophyLocationIndex = (i * 2) + 7;
                        int trophyMultiplierIndex = trophyLocationIndex + 1;
                        if (excelReader.IsDBNull(trophyLocationIndex) || excelReader.IsDBNull(trophyMultiplierIndex))
                        {
                            throw new NullReferenceException($"You've specified {multiTrophies}# of trophies but there needs to be a trophy location % and a trophy multiplier after each one, in that order.");
                        }
                        multiTrophyLocations.Add(excelReader.GetFloat(trophyLocationIndex));
                        multiTrophyMultipliers.Add(excelReader.GetFloat(trophyMultiplierIndex));
                    }

                    // The raw name is stored, not the Symbol found above. That lookup only
                    // confirms the name exists in this variant.
                    MachineProgressionConfig mc = new MachineProgressionConfig(symbolNameRaw, numTrophies, trophyTransitionTime, trophySquishTime, trophyCopyGrowTime, reelOffsetTime, multiTrophyLocations, multiTrophyMultipliers);
                    trophyMachines.Add(mc);
                }
            }

            if (this.MachineProgressionConfigVariant.ConfigData.Count != variant)
            {
                throw new Exception("Variants not in order for MachineProgression tab");
            }

            this.MachineProgressionConfigVariant.ConfigData.Add(trophyMachines);
        }

        /// <summary>
        /// There is no header. Each group of VisibleSymbolsPerReel rows forms one chain grid, with
        /// column i as the reel. A trailing group with fewer rows is discarded. This sheet has no
        /// variants, and each sheet read replaces ChainConfigs.
        /// </summary>
        protected void PopulateChainConfig(IExcelDataReader excelReader, int variant)
        {
            ChainConfigs = new List<ChainLayout>();
            ChainLayout builtChain = null;
            int chainRow = 0;

            while (excelReader.Read())
            {
                if (builtChain == null)
                {
                    // Each new chain is sized ReelCount by VisibleSymbolsPerReel. Grid is indexed
                    // [reel][row].
                    builtChain = new ChainLayout(ReelCount, VisibleSymbolsPerReel);
                }

                for (int i = 0; i < excelReader.FieldCount; i++)
                {
                    // Every column the sheet has is written into the grid. For example, with 3
                    // visible rows, sheet rows 1 to 3 fill chain 0 and rows 4 to 6 fill chain 1.
                    builtChain.Grid[i][chainRow] = excelReader.GetInt32(i);
                }

                chainRow++;
                if (chainRow >= VisibleSymbolsPerReel)
                {
                    // The grid is complete at this point, so the count the layout reports is
                    // recorded as its total before the layout is stored.
                    builtChain.TotalChainCount = builtChain.CurrentChainCount;
                    ChainConfigs.Add(builtChain);
                    builtChain = null;
                    chainRow = 0;
                }
            }
        }

        /// <summary>
        /// Rows with an empty first cell are skipped. Column 0 is the machine name, column 1 the
        /// unlock multiplier, column 2 whether the jackpot multipliers stack, and column 3 the
        /// number of jackpot pairs that follow.
        /// </summary>
        protected void PopulateMultiScatterJackpot(IExcelDataReader excelReader, int variant)
        {
            List<MultiScatterJackpotConfig> multiScatterJackpotConfigs = new List<MultiScatterJackpotConfig>();

            // Skip the header
            excelReader.Read();

            while (excelReader.Read())
            {
                if (excelReader.IsDBNull(0))
                    continue;

                string machineName = excelReader.GetString(0);
                double unlockMulti = excelReader.GetDouble(1);
                bool jpMultipliersCanStack = excelReader.GetBoolean(2);

                int numJackpots = excelReader.GetInt32(3);
                List<double> multipliers = new List<double>();
                List<int> minHitCounts = new List<int>();

                // Jackpots come in pairs starting at column 4. The first cell of each pair is the
                // minimum hit count and the second is the multiplier.
                for (int i = 0; i < numJackpots; i++)
                {
                    // For example, with 2 jackpots, columns 4 and 5 give the first minimum hit
                    // count and multiplier, and columns 6 and 7 give the second.
                    int hitCountIndex = (i * 2) + 4;
                    int multiplierIndex = hitCountIndex + 1;
                    if (excelReader.IsDBNull(hitCountIndex) || excelReader.IsDBNull(multiplierIndex))
                    {
                        throw new NullReferenceException($"You've specified {numJackpots}# of jackpots but there needs to be a jackpots count and a jackpot multiplier after each one, in that order.");
                    }

                    minHitCounts.Add(excelReader.GetInt32(hitCountIndex));
                    multipliers.Add(excelReader.GetDouble(multiplierIndex));
                }

                multiScatterJackpotConfigs.Add(new MultiScatterJackpotConfig(machineName, unlockMulti, jpMultipliersCanStack, multipliers, minHitCounts));
            }

            // Jackpot lists are added per variant in order, like the other variant-aware tabs.
            if (this.MultiScatterJackpotConfigVariant.ConfigData.Count != variant)
            {
                throw new Exception("Variants not in order for MultiScatterJackpotConfigVariant tab");
            }

            this.MultiScatterJackpotConfigVariant.ConfigData.Add(multiScatterJackpotConfigs);
        }

        public MultiScatterJackpotConfig GetMultiScatterJackpotConfigForMachine(string machineName)
        {
            // Returns null when the current list is null or holds no entry for that machine name.
            // When names repeat, the first match is returned.
            return MultiScatterJackpotConfigs == null ? null : MultiScatterJackpotConfigs.Find(conf => conf.MachineName == machineName);
        }

        /// <summary>
        /// The SymbolBG row lists backgrounds from column 1 up to the first empty cell.
        /// </summary>
        public override void CheckForSpecialConfigEntry(IExcelDataReader excelReader)
        {
            if (excelReader.GetString(0) == "SymbolBG")
            {
                int count = 1;
                while (!string.IsNullOrEmpty(excelReader.GetString(count)))
                {
                    symbolBG.Add(excelReader.GetString(count));
                    count++;
                }
            }
        }

        public void ResetSymbolHitCounts()
        {
            // Only the symbols of the currently selected variant are reset. Other symbol variants
            // keep their counts.
            foreach (Symbol s in SymbolVariants.Current)
            {
                s.ResetHitCount();
            }
        }

        /// <summary>
        /// If no range matches, the last entry is used. An empty WinSounds list makes that index
        /// throw.
        /// </summary>
        public string GetWinSound(double win, double betAmount)
        {
            // WinSound.WithinRange gets both the win and the bet amount. Rows are tried in sheet
            // order, so when ranges overlap, the earlier row wins.
            WinSound sound = WinSounds.Find(s => s.WithinRange(win, betAmount));
            if (sound != null)
                return sound.SoundName;
            else
                return WinSounds[WinSounds.Count - 1].SoundName;
        }

        public bool IsManaged()
        {
            // The comparison is exact and case-sensitive. A null BalanceType returns false.
            return (BalanceType == "Managed");
        }
    }
}
