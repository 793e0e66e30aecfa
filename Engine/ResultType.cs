/// <summary>
/// Outcome categories for a spin. Declaration order sets each member's integer value, so inserting
/// a member renumbers every member after it.
/// </summary>
public enum ResultType
{
    /// <summary>
    /// Member 0, so an unassigned ResultType reads as UtterLoss.
    /// </summary>
    UtterLoss,
    UtterLossWithWilds,                 //There are wilds on the machine but they do not create a losing combination.
    LossWDiamonds,                      //For a 3x3 game (3 rows x 3 reels) this occurs when you get 2 of any diamond match on the Main row, the third symbol is anticipated
    LossWAnticipatedBonus,              //Has Bonus symbols on reels making player anticipate a Bonus, but there is nothing there so its a loss
    LossWAnticipatedFreespin,           //Same as Losswanticipatedbonus but with freespins
    LossWin,                            //Non win on a non-wildsonfirstreel game
    LossWinWithWilds,                   //Non win on a non-wildsonfirstreel game with Wilds on it
    LossWinWAnticipatedBonus,           //Non win on a non-wildsonfirstreelgame with bonus symbols on reels making player anticipate a bonus.
    LossWinWAnticipatedFreespin,        //Same as LosswinWAnticipatedBonus but with freespins
    /// <summary>
    /// The win tiers run Standard, StandardHigh, Big, Mega and Epic. The first three tiers have
    /// wild and anticipation variants, while Mega and Epic only have a WithWilds variant.
    /// </summary>
    StandardWin,                        //A normal win but its not stonner and the reel may not even stop midway
    StandardWinWithWilds,               //Same as above with wilds
    StandardWinWAnticipatedBonus,       //Same as above with bonus symbols
    StandardWinWAnticipatedFreespin,    //SAme as above but with freespins
    StandardHighWin,                    //4 PresentLineWinMultiplier to 5 PresentLineWinMultiplier
    StandardHighWinWithWilds,           //Same as above with wilds
    StandardHighWinWAnticipatedBonus,   //Same as above with bonus symbols
    StandardHighWinWAnticipatedFreespin,//Same as above but with freespins
    BigWin,                             //10 PLWM to 20 PLWM
    BigWinWithWilds,                    //Same as above with wilds
    BigWinWAnticipatedBonus,            //Same as above with bonus symbols
    BigWinWAnticipatedFreespin,         //Same as above with freespins
    MegaWin,                            //35-50+ PLWM
    MegaWinWithWilds,                   //Same as above with wilds
    EpicWin,                            //55-core limit PLWM
    EpicWinWithWilds,                   //Same as above with wilds

    //Its impossible to get a loss w/bonus. 
    Bonus,                              //Normal Bonus
    Freespin3,                          //3 Freespins
    Freespin4,                          //4 Freespins
    Freespin5,                          //5 Freespins
    /// <summary>
    /// Declared after the freespin members rather than alongside the win tiers.
    /// </summary>
    FiveOfAKind,                        //Five of a kind, adds a big win to your outcome. It would be best to think of this as that and make the count 15 or more if you need things to align up.
    FiveOfAKindWithWilds,               //Same as above with wilds
    Custom,                             //All unknown, custom combos that do not have their PLMW values set to 4 at minimum get categoroized as Custom
}
