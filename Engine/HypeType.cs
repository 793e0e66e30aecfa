/*
 * Enumerates the hype effect kinds, such as respins and anticipation teases.
 */
namespace Engine
{    
    public enum HypeType
    {
        RespinSingle,
        RespinAll,
        SuperSpin,
        SlowTease,
        SuperAnticipation
    }
}
