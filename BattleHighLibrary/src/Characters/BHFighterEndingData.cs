namespace BattleHighLibraryTwo
{
    /// <summary>
    /// A fighter's arcade ending: the animation sets to play and the dialogue lines of each set.
    /// </summary>
    public class BHFighterEndingData
    {
        public string[] FlashDataFiles;
        public string[][] Dialogue;
    }
}
