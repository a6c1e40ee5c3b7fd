/*
 * Says whether a type carries BoundClassAttribute, as MappingCache decides it.
 */
namespace Zenvizo.Data.Mapping
{
    public enum BoundState
    {
        BoundClass = 0,
        NotBoundClass = 1
    }
}
