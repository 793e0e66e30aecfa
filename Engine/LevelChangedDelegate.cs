/*
 * Defines the callback signature for a level change, which receives the new level.
 */
namespace Engine
{
    public delegate void LevelChangedDelegate(int newLevel);
}
