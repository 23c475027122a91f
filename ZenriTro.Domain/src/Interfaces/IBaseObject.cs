/*
 * Contract for objects exposing a readable and writable integer Id.
 */
namespace ZenriTro.Domain.Interfaces{
    public interface IBaseObject{
        int Id { get; set; }
    }

}
