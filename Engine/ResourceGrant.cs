/*
 * A Winning subtype that adds no members.
 */
namespace Engine
{
    public class ResourceGrant : Winning
    {
        public ResourceGrant() { }
    }
}
