/*
 * Declares four message calls, each taking text and a title with a default; only Pytanie returns a
 * result, a bool.
 */
namespace zensatia.Serwis
{
    public interface IPowiadomienia
    {
        void Informacja(string tresc, string tytul = "Informacja");
        void Ostrzezenie(string tresc, string tytul = "Ostrzeżenie");
        void Blad(string tresc, string tytul = "Błąd");
        bool Pytanie(string tresc, string tytul = "Pytanie");
    }
}
