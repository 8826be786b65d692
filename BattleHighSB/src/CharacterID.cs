using BattleHighSB.Menu;

namespace BattleHighSB
{
    /// <summary>
    /// Character ids, numbered as the roster (BHCharSelect's *_INDEX constants), so the portraits
    /// and command lists filled by id line up with the roster index every reader uses. Hakim and
    /// Yang take the two roster slots that have no fighter.
    /// </summary>
    public enum CharacterID
    {
        Jiro = BHCharSelect.JIRO_INDEX,
        Shinji = BHCharSelect.SHINJI_INDEX,
        Hakim = 2,
        Yang = 3,
        Bry = BHCharSelect.BRYAN_INDEX,
        Ryken = BHCharSelect.RYKEN_INDEX,
        Arvid = BHCharSelect.ARVID_INDEX,
        Mai = BHCharSelect.MAI_INDEX,
        Khai = BHCharSelect.KHAI_INDEX,
        HW = BHCharSelect.HW_INDEX,
        Count = 10,
    }
}
