/*
 * Converts objects to and from serialized form S; Deserialize chooses target type T.
 */
namespace TalleRex.Providers.o365.Api.Interfaces.Serialization
{
    public interface ISerializator<S>
    {
        T Deserialize<T>(S input);
        S Serialize(object input);
    }
}
