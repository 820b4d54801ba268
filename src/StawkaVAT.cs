/*
 * Data holder for a VAT rate; the parameterless constructor gives the standard 23% rate, and the
 * other one sets all four fields.
 */
namespace zensatia
{
    public class StawkaVAT
    {
        public int ID { get; set; }
        public string Nazwa { get; set; }
        public decimal Stawka { get; set; }

        public string Symbol { get; set; }

        public StawkaVAT()
        {
            Nazwa = "Podstawowy podatek VAT 23%";
            // Stawka is a percentage, so 23 means 23%, not 0.23.
            Stawka = 23;
            Symbol = "23";
        }

        public StawkaVAT(int ID, string Nazwa, decimal Stawka, string Symbol)
        {
            this.ID = ID;
            this.Nazwa = Nazwa;
            this.Stawka = Stawka;
            this.Symbol = Symbol;
        }

    }
}
