/*
 * Holds one help entry as a question and its answer.
 */
namespace ZenriTro.Application.Dtos.Help
{
    public class FaqItemDto
    {
        public string Question { get; set; }
        public string Answer { get; set; }
    }
}
