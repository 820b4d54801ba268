/*
 * Wiersz listy kategorii dokumentów w ustawieniach: kategoria i znacznik, czy wysyłać dokumenty tej
 * kategorii. Zmiana znacznika jest zgłaszana (PropertyChanged), bo okno ustawień pilnuje na tej
 * podstawie wyboru „(wszystkie)”.
 */
using System.ComponentModel;

namespace zensatia
{
    public class WybranaKategoria : INotifyPropertyChanged
    {
        private bool wybrany;

        public event PropertyChangedEventHandler PropertyChanged;

        public KategoriaDokumentu Kategoria { get; set; }

        public bool Wybrany
        {
            get { return wybrany; }
            set
            {
                if (wybrany == value)
                    return;
                wybrany = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Wybrany)));
            }
        }

        // Kolumna nazwy w tabeli kategorii
        public string Nazwa
        {
            get { return Kategoria?.Nazwa; }
        }
    }
}
