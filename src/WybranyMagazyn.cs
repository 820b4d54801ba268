/*
 * Wiersz listy magazynów w ustawieniach: magazyn i znacznik, czy wysyłać z niego dokumenty.
 */
namespace zensatia
{
    public class WybranyMagazyn
    {
        public Magazyn Magazyn { get; set; }
        public bool Wybrany { get; set; }

        // Kolumna nazwy w tabeli magazynów
        public string Nazwa
        {
            get { return Magazyn?.Symbol; }
        }
    }
}
