// ZAŚLEPKA (STAND-IN) za dokument Subiekta GT w Sferze, nie jego odtworzenie: wiersz dok__Dokument
// z pozycjami (dok_Pozycja), polami własnymi (pw_Pole/pw_Dane) i wydrukiem. Wydruk nie jest renderem
// wzorca: to mała, poprawna jednostronicowa kartka PDF z numerem dokumentu.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace ZenleZa
{
    // Obiekt Sfery nad jednym wierszem bazy; brak kolumny lub NULL -> DBNull, jak VARIANT z SQL Servera.
    public abstract class ObiektGt
    {
        internal readonly SubiektGt Sub;
        internal readonly Dictionary<string, object> Wiersz;

        internal ObiektGt(SubiektGt sub, Dictionary<string, object> wiersz, string opis)
        {
            Sub = sub;
            Wiersz = wiersz ?? throw new COMException("Nie znaleziono obiektu: " + opis + ".", Dane.E_FAIL);
        }

        internal object W(string kolumna) => Wiersz.TryGetValue(kolumna, out object w) ? w : DBNull.Value;
        internal void U(string kolumna, object wartosc) => Wiersz[kolumna] = wartosc ?? DBNull.Value;
        internal object WlubNull(string kolumna) => W(kolumna) is DBNull ? null : W(kolumna);
        // Teksty i kwoty, które Subiekt zawsze ma wypełnione: pusty tekst / zero zamiast NULL.
        internal object T(string kolumna) => W(kolumna) is DBNull ? "" : W(kolumna);
        internal object K(string kolumna) => W(kolumna) is DBNull ? 0m : W(kolumna);

        public void Zamknij()
        {
        }
    }

    public class SuDokumentGt : ObiektGt, SuDokument
    {
        internal SuDokumentGt(SubiektGt sub, int id)
            : base(sub, Dane.Wiersz(sub.Sql, "SELECT * FROM dok__Dokument WHERE dok_Id = @p0", id), "dokument o Id=" + id)
        {
        }

        public object Identyfikator => W("dok_Id");
        public int Typ => (int)W("dok_Typ");
        public object NumerPelny => T("dok_NrPelny");
        public object Numer { get => W("dok_Nr") is DBNull ? 0 : W("dok_Nr"); set => U("dok_Nr", value); }
        public object NumerOryginalny { get => T("dok_NrPelnyOryg"); set => U("dok_NrPelnyOryg", value); }
        public object DoDokumentuNumerPelny { get => T("dok_DoDokNrPelny"); set => U("dok_DoDokNrPelny", value); }
        public object DataWystawienia { get => W("dok_DataWyst"); set => U("dok_DataWyst", value); }
        public object DataMagazynowa { get => W("dok_DataMag"); set => U("dok_DataMag", value); }
        public object DataSprzedazy { get => W("dok_DataZakonczenia"); set => U("dok_DataZakonczenia", value); }
        public object DataZakonczeniaDostawy { get => W("dok_DataZakonczenia"); set => U("dok_DataZakonczenia", value); }
        public object KontrahentId { get => W("dok_PlatnikId"); set => U("dok_PlatnikId", value); }
        public object LiczonyOdCenNetto { get => W("dok_CenyNetto"); set => U("dok_CenyNetto", value); }
        public object WalutaSymbol { get => T("dok_Waluta"); set => U("dok_Waluta", value); }
        public object WalutaKurs { get => W("dok_WalutaKurs"); set => U("dok_WalutaKurs", value); }
        public object PlatnoscGotowkaKwota { get => W("dok_PlatGotowka"); set => U("dok_PlatGotowka", value); }
        public object PlatnoscPrzelewKwota { get => W("dok_PlatPrzelew"); set => U("dok_PlatPrzelew", value); }
        public object PlatnoscKartaId { get => W("dok_PlatKartaId"); set => U("dok_PlatKartaId", value); }
        public object PlatnoscKartaKwota { get => W("dok_PlatKarta"); set => U("dok_PlatKarta", value); }
        public object PlatnoscRatyId { get => W("dok_PlatRatyId"); set => U("dok_PlatRatyId", value); }
        public object PlatnoscRatyKwota { get => W("dok_PlatRaty"); set => U("dok_PlatRaty", value); }
        public object PlatnoscKredytId { get => W("dok_PlatKredytId"); set => U("dok_PlatKredytId", value); }
        public object PlatnoscKredytTermin { get => W("dok_PlatTermin"); set => U("dok_PlatTermin", value); }
        public object PlatnoscKredytKwota { get => W("dok_PlatKredyt"); set => U("dok_PlatKredyt", value); }
        public object KwotaDoZaplaty => W("dok_KwDoZaplaty");
        public object KategoriaId { get => W("dok_KatId"); set => U("dok_KatId", value); }
        public object Podtytul { get => T("dok_Podtytul"); set => U("dok_Podtytul", value); }
        public object Uwagi { get => T("dok_Uwagi"); set => U("dok_Uwagi", value); }
        public object WartoscNetto => W("dok_WartNetto");
        public object WartoscVat => W("dok_WartVat");
        public object WartoscBrutto => W("dok_WartBrutto");
        public object TransakcjaRodzajOperacjiVat { get => WlubNull("dok_RodzajOperacjiVat"); set => U("dok_RodzajOperacjiVat", value); }
        public object TransakcjaKod { get => WlubNull("dok_TransakcjaKod"); set => U("dok_TransakcjaKod", value); }
        public bool MetodaKasowa { get => (bool)W("dok_MetodaKasowa"); set => U("dok_MetodaKasowa", value); }
        public object PodzielonaPlatnosc { get => W("dok_PodzielonaPlatnosc"); set => U("dok_PodzielonaPlatnosc", value); }
        public int AdresDostawyId { get => W("dok_AdresDostawyAdreshId") is int id ? id : 0; set => U("dok_AdresDostawyAdreshId", value); }

        public SuPozycje Pozycje => new SuPozycjeGt(Sub, Dane.Wiersze(Sub.Sql,
            @"SELECT p.*, t.tw_Symbol, t.tw_Nazwa, t.tw_Opis, t.tw_PKWiU, t.tw_Rodzaj
              FROM dok_Pozycja p LEFT JOIN tw__Towar t ON t.tw_Id = p.ob_TowId WHERE p.ob_DokId = @p0 ORDER BY p.ob_Lp, p.ob_Id", W("dok_Id")));

        // Pole własne: definicja z pw_Pole dla typu obiektu dokumentu, wartość w pw_Dane; zapis od razu do bazy.
        public object this[string bstrNazwa]
        {
            get
            {
                var pole = PoleWlasne(bstrNazwa);
                var w = Dane.Wiersz(Sub.Sql, "SELECT " + pole.Kolumna + " FROM pw_Dane WHERE pwd_IdObiektu = @p0 AND pwd_TypObiektu = @p1", W("dok_Id"), pole.TypObiektu);
                return w == null ? DBNull.Value : w[pole.Kolumna];
            }
            set
            {
                var pole = PoleWlasne(bstrNazwa);
                object wartosc = value == null || value is DBNull || value.ToString() == "" ? (object)DBNull.Value
                    : pole.Typ == zensatia.PoleWlasneDok.TYP_DATA ? Convert.ToDateTime(value)
                    : pole.Typ == zensatia.PoleWlasneDok.TYP_LICZBA || pole.Typ == zensatia.PoleWlasneDok.TYP_SLOWNIK ? Convert.ToInt32(value)
                    : pole.Typ == zensatia.PoleWlasneDok.TYP_KWOTA ? Convert.ToDecimal(value)
                    : pole.Typ == zensatia.PoleWlasneDok.TYP_FLAGA ? Convert.ToBoolean(value)
                    : (object)value.ToString();
                if (Dane.Wykonaj(Sub.Sql, "UPDATE pw_Dane SET " + pole.Kolumna + " = @p2 WHERE pwd_IdObiektu = @p0 AND pwd_TypObiektu = @p1", W("dok_Id"), pole.TypObiektu, wartosc) == 0)
                    Dane.Wykonaj(Sub.Sql, "INSERT INTO pw_Dane (pwd_Id, pwd_IdObiektu, pwd_TypObiektu, " + pole.Kolumna + ") VALUES ((SELECT IFNULL(MAX(pwd_Id), 0) + 1 FROM pw_Dane), @p0, @p1, @p2)", W("dok_Id"), pole.TypObiektu, wartosc);
            }
        }

        private (string Kolumna, int Typ, int TypObiektu) PoleWlasne(string nazwa)
        {
            // Typ obiektu dokumentu (FS, PAi, KFS, ZW...) z dok_Typ/dok_Podtyp, tak jak liczy go program.
            int typObiektu = zensatia.PoleWlasneDok.TypObiektuZTypuDokumentu(Typ, (int)W("dok_Podtyp"));
            var w = Dane.Wiersz(Sub.Sql, "SELECT pwp_Pole, pwp_Typ FROM pw_Pole WHERE pwp_TypObiektu = @p0 AND pwp_Nazwa = @p1", typObiektu, nazwa);
            string kolumna = w?["pwp_Pole"] as string;
            if (kolumna == null || !Regex.IsMatch(kolumna, @"^pwd_\w+$"))
                throw new COMException("W wyniku wywołania składnika modelu COM został zwrócony błąd HRESULT E_FAIL.", Dane.E_FAIL);
            return (kolumna, (int)w["pwp_Typ"], typObiektu);
        }

        /// <summary>
        /// In this stub the file type argument eVal is ignored and a PDF is always written, unlike
        /// Sfera, where it chooses the format of the output file.
        /// </summary>
        public void DrukujDoPliku(string bstrPlik, TypPlikuEnum eVal)
        {
            Wydruk.ZapiszPdf(bstrPlik, "Dokument: " + NumerPelny, "Data wystawienia: " + (W("dok_DataWyst") as DateTime?)?.ToString("yyyy-MM-dd"),
                ("Wartosc brutto: " + W("dok_WartBrutto") + " " + W("dok_Waluta")).Trim(), "Wydruk zastepczy (zaslepka Sfery)");
        }

        /// <summary>
        /// eVal is ignored here as well, so the output is always a PDF, and the pattern is only
        /// looked up to print its name, not used to lay out the page.
        /// </summary>
        public void DrukujDoPlikuWgWzorca(int lWzorzec, string bstrPlik, TypPlikuEnum eVal)
        {
            var wzorzec = Dane.Wiersz(Sub.Sql, "SELECT wzw_Nazwa FROM wy_Wzorzec WHERE wzw_Id = @p0", lWzorzec);
            if (wzorzec == null)
                throw new COMException("Nie znaleziono wzorca wydruku o Id=" + lWzorzec + ".", Dane.E_FAIL);
            Wydruk.ZapiszPdf(bstrPlik, "Dokument: " + NumerPelny, "Wzorzec: " + wzorzec["wzw_Nazwa"], "Wydruk zastepczy (zaslepka Sfery)");
        }
    }

    public class SuPozycjeGt : SuPozycje
    {
        private readonly List<SuPozycjaGt> pozycje = new List<SuPozycjaGt>();

        internal SuPozycjeGt(SubiektGt sub, List<Dictionary<string, object>> wiersze)
        {
            foreach (var w in wiersze)
                pozycje.Add(new SuPozycjaGt(sub, w));
        }

        // Numeracja od 1, jak w kolekcjach Sfery.
        public object this[int idx] => pozycje[idx - 1];
        public int Liczba => pozycje.Count;
    }

    public class SuPozycjaGt : ObiektGt, SuPozycja
    {
        internal SuPozycjaGt(SubiektGt sub, Dictionary<string, object> wiersz)
            : base(sub, wiersz, "pozycja")
        {
            // Ceny przed rabatem: wartość przed rabatem na jednostkę.
            decimal ilosc = (decimal)W("ob_Ilosc");
            U("CenaNettoPrzedRabatem", ilosc == 0 ? W("ob_CenaNetto") : Math.Round((decimal)W("ob_WartNettoPrzedRabatem") / ilosc, 2));
            U("CenaBruttoPrzedRabatem", ilosc == 0 ? W("ob_CenaBrutto") : Math.Round((decimal)W("ob_WartBruttoPrzedRabatem") / ilosc, 2));
        }

        public object Lp => W("ob_Lp");
        public object TowarId => W("ob_TowId");
        public object TowarRodzaj => W("tw_Rodzaj");
        public object TowarSymbol => T("tw_Symbol");
        public object TowarNazwa => T("tw_Nazwa");
        public object TowarPKWiU => T("tw_PKWiU");
        public object TowarOpis => T("tw_Opis");
        public object TowarKodCN => W("tw_KodCN");
        public object IloscJm { get => W("ob_Ilosc"); set => U("ob_Ilosc", value); }
        public object Jm { get => T("ob_Jm"); set => U("ob_Jm", value); }
        public object CenaNettoPrzedRabatem { get => W("CenaNettoPrzedRabatem"); set => U("CenaNettoPrzedRabatem", value); }
        public object CenaBruttoPrzedRabatem { get => W("CenaBruttoPrzedRabatem"); set => U("CenaBruttoPrzedRabatem", value); }
        public object RabatProcent { get => W("ob_Rabat"); set => U("ob_Rabat", value); }
        public object VatProcent => W("ob_VatProcent");
        public object VatId { get => W("ob_VatId"); set => U("ob_VatId", value); }
        public object CenaNettoPoRabacie { get => W("ob_CenaNetto"); set => U("ob_CenaNetto", value); }
        public object CenaBruttoPoRabacie { get => W("ob_CenaBrutto"); set => U("ob_CenaBrutto", value); }
        public object WartoscNettoPrzedRabatem { get => W("ob_WartNettoPrzedRabatem"); set => U("ob_WartNettoPrzedRabatem", value); }
        public object WartoscBruttoPrzedRabatem { get => W("ob_WartBruttoPrzedRabatem"); set => U("ob_WartBruttoPrzedRabatem", value); }
        public object WartoscNettoPoRabacie { get => W("ob_WartNetto"); set => U("ob_WartNetto", value); }
        public object WartoscBruttoPoRabacie { get => W("ob_WartBrutto"); set => U("ob_WartBrutto", value); }
        public object Opis { get => W("ob_Opis"); set => U("ob_Opis", value); }
        public object KodDostawy { get => W("ob_KodDostawy"); set => U("ob_KodDostawy", value); }
    }

    // Jednostronicowy PDF pisany ręcznie: katalog, strony, strona, czcionka Helvetica, treść; xref z przesunięciami.
    internal static class Wydruk
    {
        internal static void ZapiszPdf(string plik, params string[] linie)
        {
            var tresc = new StringBuilder("BT /F1 14 Tf 50 780 Td 20 TL\n");
            foreach (string linia in linie)
                tresc.Append('(').Append(Tekst(linia)).Append(") Tj T*\n");
            tresc.Append("ET\n");
            string[] obiekty =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
                "<< /Length " + tresc.Length + " >>\nstream\n" + tresc + "endstream"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var przesuniecia = new List<int>();
            for (int i = 0; i < obiekty.Length; i++)
            {
                przesuniecia.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(obiekty[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(obiekty.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (int p in przesuniecia)
                pdf.Append(p.ToString("D10", CultureInfo.InvariantCulture)).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(obiekty.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            File.WriteAllBytes(plik, Encoding.ASCII.GetBytes(pdf.ToString()));
        }

        // Tekst w nawiasach PDF: same znaki ASCII (polskie litery bez ogonków), ze znakami \ ( ) poprzedzonymi \.
        private static string Tekst(string s)
        {
            var wynik = new StringBuilder();
            foreach (char c in (s ?? "").Replace('ł', 'l').Replace('Ł', 'L').Normalize(NormalizationForm.FormD))
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.NonSpacingMark) continue;
                if (c == '\\' || c == '(' || c == ')') wynik.Append('\\');
                wynik.Append(c >= 32 && c < 127 ? c : '?');
            }
            return wynik.ToString();
        }
    }
}
