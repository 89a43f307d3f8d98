/*
 * The state of one board square: a new cell is HIDDEN, and firing at it turns it into MISS or HIT.
 */
namespace BattleshipGame
{
    public enum CellState
    {
        HIDDEN,
        MISS,
        HIT
    }
}
