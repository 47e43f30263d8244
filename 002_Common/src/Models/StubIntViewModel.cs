/*
 * Minimal pair of an int id and description text.
 */
namespace Common.Models
{
    public class StubIntViewModel
    {
        public int Id { get; set; }
        public string Desc { get; set; }
    }
}
