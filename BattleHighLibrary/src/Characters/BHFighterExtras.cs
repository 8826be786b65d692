namespace BattleHighLibraryTwo
{
    /// <summary>
    /// Per-fighter story data loaded from content next to the fighter's parameters: the roster
    /// index, the arcade rivals and their conversations, the combo challenges and the win quotes.
    /// </summary>
    public class BHFighterExtras
    {
        public int CharIndex;
        public int SubBossIndex;
        public int BossIndex;
        public string[][] SubBossConversation;
        public string[][] BossConversation;
        public int[][] ChallengeCombos;
        public string[][] ChallengeComboText;
        /// <summary>
        /// One row per opponent roster index, then a row of generic quotes.
        /// </summary>
        public string[][] WinQuote;
    }
}
