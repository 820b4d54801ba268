// Pola własne dokumentów: wartości wg typu pola i postaci słownika, typ obiektu z typu dokumentu,
// obiekty bez pola znacznika wysyłki (A_DataWysylki).
using System;
using System.Collections.Generic;
using Xunit;

namespace zensatia.Tests
{
    public class PolaWlasneTests
    {
        [Fact]
        public void Wartosci_WgTypuPolaISlownika()
        {
            // Field 5 resolves key 7 through dictionary 3 in sl_Wlasny, giving "DPD". Field 6
            // looks up magazyn 1 by name ("Główny") through its own query. Field 7 uses a
            // lower-case query that picks non-main magazyn 2 by symbol ("ABC"). Field 9 has no
            // stored value. Field 10 reuses column pwd_Tekst01, but for object type -16.
            string podmiot = PodmiotTestowy.Utworz(@"
INSERT INTO sl_Magazyn VALUES (2, 'ABC', 'Drugi', 0);
INSERT INTO sl_Wlasny VALUES (7, 3, 'DPD'), (8, 4, 'Poczta');
INSERT INTO dok__Dokument (dok_Id, dok_Typ, dok_Podtyp, dok_NrPelny) VALUES (1, 2, 0, 'FS 1'), (2, 21, 2, 'PAi 1');
INSERT INTO pw_Pole VALUES (1, -2, 'Liczba', 'pwd_Liczba01', 2, NULL, NULL), (2, -2, 'Tekst', 'pwd_Tekst01', 3, NULL, NULL),
  (3, -2, 'Kwota', 'pwd_Kwota01', 4, NULL, NULL), (4, -2, 'Flaga', 'pwd_Flaga01', 7, NULL, NULL), (5, -2, 'Kurier', 'pwd_Fk01', 5, 3, NULL),
  (6, -2, 'Magazyn', 'pwd_Fk02', 5, NULL, 'SELECT mag_Id, mag_Nazwa FROM sl_Magazyn'),
  (7, -2, 'Pomocniczy', 'pwd_Fk03', 5, NULL, 'select mag_Id, mag_Symbol from sl_Magazyn where mag_Glowny = 0'),
  (8, -2, 'Zapytanie', 'pwd_Tekst02', 6, NULL, NULL), (9, -2, 'Pusty', 'pwd_Tekst03', 3, NULL, NULL), (10, -16, 'Paragonowe', 'pwd_Tekst01', 3, NULL, NULL);
INSERT INTO pw_Dane (pwd_Id, pwd_IdObiektu, pwd_TypObiektu, pwd_Liczba01, pwd_Tekst01, pwd_Kwota01, pwd_Flaga01, pwd_Fk01, pwd_Fk02, pwd_Fk03, pwd_Tekst02)
  VALUES (1, 1, -2, 42, 'abc', 1234.5, 1, 7, 1, 2, 'SELECT 1');");
            PodmiotTestowy.UruchomSfere(podmiot);
            try
            {
                var definicje = ZapytaniaSqlService.PobierzPolaWlasneDokumentow();
                var fs = ZapytaniaSqlService.PobierzWartosciPolWlasnych(1, definicje);
                // Kwota is formatted with "N2" in the current culture, so the expected value is
                // built the same way instead of as a literal. Flaga 1 reads as "Tak". Field
                // "Zapytanie" of type 6 is expected empty even though its column holds text.
                var oczekiwane = new Dictionary<string, string> { { "Liczba", "42" }, { "Tekst", "abc" }, { "Kwota", 1234.5m.ToString("N2") }, { "Flaga", "Tak" },
                    { "Kurier", "DPD" }, { "Magazyn", "Główny" }, { "Pomocniczy", "ABC" }, { "Zapytanie", "" }, { "Pusty", "" } };
                Assert.Equal(oczekiwane, fs);
                // A lower-case key finds "Liczba", so the returned dictionary compares keys
                // without regard to case.
                Assert.Equal("42", fs["liczba"]);
                // Document 2 is typ 21, podtyp 2, so only the field defined for object type -16
                // applies. It comes back empty because no pw_Dane row exists for that document.
                Assert.Equal(new Dictionary<string, string> { { "Paragonowe", "" } }, ZapytaniaSqlService.PobierzWartosciPolWlasnych(2, definicje));
            }
            finally { SferaService.Zakoncz(); }
        }

        /// <summary>
        /// A type and subtype pair with no matching object type gives 0. Examples are an unknown FS
        /// subtype (2, 9), typ 21 without podtyp 2, and typ 16.
        /// </summary>
        [Theory]
        [InlineData(2, 0, PoleWlasneDok.TYP_OBIEKTU_FS)]
        [InlineData(2, 1, PoleWlasneDok.TYP_OBIEKTU_FSD)]
        [InlineData(2, 2, PoleWlasneDok.TYP_OBIEKTU_FSZ)]
        [InlineData(2, 4, PoleWlasneDok.TYP_OBIEKTU_FSZAL)]
        [InlineData(2, 9, 0)]
        [InlineData(21, 2, PoleWlasneDok.TYP_OBIEKTU_PAI)]
        [InlineData(21, 0, 0)]
        [InlineData(6, 0, PoleWlasneDok.TYP_OBIEKTU_KFS)]
        [InlineData(6, 1, PoleWlasneDok.TYP_OBIEKTU_KFSN)]
        [InlineData(14, 0, PoleWlasneDok.TYP_OBIEKTU_ZW)]
        [InlineData(14, 1, PoleWlasneDok.TYP_OBIEKTU_ZWN)]
        [InlineData(16, 0, 0)]
        public void TypObiektu_ZTypuIPodtypuDokumentu(int typ, int podtyp, int oczekiwany)
        {
            Assert.Equal(oczekiwany, PoleWlasneDok.TypObiektuZTypuDokumentu(typ, podtyp));
        }

        [Fact]
        public void BezZnacznikaWysylki_LiczySieTylkoPoleTypuData()
        {
            // The FS definition has a lower-case name, so the marker name is matched without case.
            // The PAI definition has the right name but a text type, so it does not count as a
            // marker.
            var definicje = new List<PoleWlasneDok>
            {
                new PoleWlasneDok { TypObiektu = PoleWlasneDok.TYP_OBIEKTU_FS, Nazwa = "a_datawysylki", Typ = PoleWlasneDok.TYP_DATA },
                new PoleWlasneDok { TypObiektu = PoleWlasneDok.TYP_OBIEKTU_PAI, Nazwa = "A_DataWysylki", Typ = PoleWlasneDok.TYP_TEKST },
                new PoleWlasneDok { TypObiektu = PoleWlasneDok.TYP_OBIEKTU_KFS, Nazwa = "A_DataWysylki", Typ = PoleWlasneDok.TYP_DATA }
            };
            // With these flags, FS is left out because it has a date-typed marker. PAI is listed
            // because its marker is text, and FSD, FSZ and FSZAL are listed because they have no
            // definition at all.
            Assert.Equal(new[] { "Faktura VAT sprzedaży detaliczna", "Faktura VAT sprzedaży zbiorcza", "Faktura VAT sprzedaży zaliczkowa", "Paragon imienny" },
                PoleWlasneDok.NazwyObiektowBezZnacznika(definicje, true, true, false, false));
            // KFS carries a date marker, so with these flags only KFSN remains without one.
            Assert.Equal(new[] { PoleWlasneDok.TYP_OBIEKTU_KFSN }, PoleWlasneDok.TypyObiektowBezZnacznika(definicje, false, false, true, false));
        }
    }
}
