/*
 * Contract for a type that writes itself to, and reads itself from, a BaseEDSerializer.
 */
namespace obveza.Ufebs.Serialization
{
    public interface ISerialize
    {
        void Save(BaseEDSerializer sr);
        object Load(BaseEDSerializer sr);
    }
}
