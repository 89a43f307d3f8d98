/*
 * How the computer aims, in the order the placement page lists them. EASY starts at 1 because
 * protobuf-net doesn't write a zero value, and a saved game would otherwise load back as HARD.
 */
namespace BattleshipGame
{
    public enum Difficulty
    {
        EASY = 1,
        MEDIUM,
        HARD
    }
}
