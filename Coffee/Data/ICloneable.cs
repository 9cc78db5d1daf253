/*
 * Typed copy contract in which Clone returns the implementing type itself.
 */
namespace Coffee.Data
{
    public interface ICloneable<T> where T : ICloneable<T>
    {
        T Clone();
    }
}
