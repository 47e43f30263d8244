/*
 * A currency row with code, name and symbol, plus the members it inherits from Base.
 */
using Data.Models.Domain;

namespace Data.Models.Entity
{
    public class Currency : Base
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Symbol { get; set; }
    }
}
