/*
 * Two id-and-name pairs, one keyed by a string and one by an int.
 */
namespace Common.Models
{
    public class GenericDDLViewModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class GenericDDLIntViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
