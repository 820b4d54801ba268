using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace zensatia.Serwis
{
    /// <summary>
    /// Blokada pojedynczej instancji wysyłki PER PROFIL.
    ///
    /// Mechanizm: plik blokady otwarty z FileShare.None i FileOptions.DeleteOnClose.
    /// Plik jest tworzony trybem Create, więc pozostałość po poprzednim przebiegu zostaje nadpisana;
    /// liczy się wyłącznie to, czy plik jest aktualnie otwarty przez jakiś proces.
    /// Drugi proces próbujący zająć ten sam profil dostaje IOException i blokady nie otrzymuje.
    ///
    /// Plik leży w podkatalogu UstawieniaGlobalne.FolderUstawienUI\Blokady, nazwa to
    /// bezpieczna nazwa profilu + krótki skrót SHA256 nazwy profilu (bez rozróżniania wielkości liter).
    /// </summary>
    public sealed class BlokadaWysylki : IDisposable
    {
        private FileStream _uchwyt;

        private BlokadaWysylki(FileStream uchwyt, string sciezka)
        {
            this._uchwyt = uchwyt;
            Sciezka = sciezka;
        }

        /// <summary>Pełna ścieżka pliku blokady (do komunikatów/dziennika).</summary>
        public string Sciezka { get; private set; }

        /// <summary>Katalog plików blokad.</summary>
        private static string KatalogBlokad
        {
            get { return Path.Combine(UstawieniaGlobalne.FolderUstawienUI, "Blokady"); }
        }

        /// <summary>Zwraca ścieżkę pliku blokady dla profilu;
        /// wielkość liter i otaczające spacje w nazwie profilu nie mają znaczenia.</summary>
        public static string SciezkaBlokady(string nazwaProfilu)
        {
            string kanoniczna = (nazwaProfilu ?? "").Trim().ToLowerInvariant();
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(kanoniczna));
                string skrot = BitConverter.ToString(hash, 0, 6).Replace("-", "");
                string bezpiecznaBaza = TrybWsadowy.BezpiecznaNazwa(kanoniczna, 40);
                string nazwa = bezpiecznaBaza + "_" + skrot + ".lock";
                return Path.Combine(KatalogBlokad, nazwa);
            }
        }

        /// <summary>
        /// Próba zajęcia blokady - zwraca null (profil zajęty przez inny proces) lub obiekt blokady.
        /// Obiekt należy używać w using.
        /// </summary>
        public static BlokadaWysylki Zajmij(string nazwaProfilu)
        {
            string sciezka = SciezkaBlokady(nazwaProfilu);

            // zapewnij istnienie katalogu
            Directory.CreateDirectory(KatalogBlokad);

            try
            {
                FileStream uchwyt = new FileStream(sciezka, FileMode.Create, FileAccess.ReadWrite, FileShare.None, 1, FileOptions.DeleteOnClose);
                return new BlokadaWysylki(uchwyt, sciezka);
            }
            catch (IOException)
            {
                // plik jest zajęty przez inny proces
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                // brak dostępu do pliku
                return null;
            }
        }

        /// <summary>Czy blokada jest wolna? Sprawdza przez chwilowe zajęcie i natychmiastowe zwolnienie.</summary>
        public static bool CzyWolna(string nazwaProfilu)
        {
            try
            {
                using (BlokadaWysylki b = Zajmij(nazwaProfilu))
                {
                    return b != null;
                }
            }
            catch
            {
                // problem z dostępem do katalogu - traktujemy jak wolną
                return true;
            }
        }

        /// <summary>Zwalnia blokadę (zamyka uchwyt, plik jest usuwany przy zamknięciu).</summary>
        public void Dispose()
        {
            try
            {
                if (_uchwyt != null)
                {
                    _uchwyt.Dispose();
                }
            }
            catch
            {
                // sprzątanie nie może wywrócić całości
            }
            _uchwyt = null;
        }
    }
}
