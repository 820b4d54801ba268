/*
 * Plain data holder for a warehouse: its symbol, its numeric ID and a flag that marks the main
 * warehouse.
 */
namespace zensatia
{
    public class Magazyn
    {
        public string Symbol { get; set; }

        public int Id { get; set; }
        public bool Glowny { get; set; }

        public Magazyn()
        {

        }

        public Magazyn(string symbol, int id)
        {
            Symbol = symbol;
            Id = id;
        }
    }
}
