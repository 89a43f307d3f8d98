/*
 * Saved-game record for protobuf-net: two players, each starting as a new Player, and difficulty
 * defaulting to HARD.
 */
using ProtoBuf;

namespace BattleshipGame
{
    [ProtoContract]
    class GameContract
    {
        [ProtoMember(1)]
        public Player Player_1 { get; set; } = new Player();

        [ProtoMember(2)]
        public Player Player_2 { get; set; } = new Player();

        [ProtoMember(3)]
        public Difficulty Difficulty { get; set; } = Difficulty.HARD;
    }
}
