/*
 * Carries an algorithm's string identifier and its display name.
 */
namespace ZenriTro.Application.Dtos.Algorithm
{
    public sealed class AlgorithmDto
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
