// ZAŚLEPKA (STAND-IN) za kartoteki kontrahentów i towarów Subiekta GT w Sferze, nie ich odtworzenie.
// Kontrahent: kh__Kontrahent z adresami w adr__Ewid (adr_IdObiektu = kh_Id; adr_TypAdresu 1 = adres główny,
// 11 = adres dostawy; 8 to adres podmiotu). Towar: tw__Towar z cenami tw_Cena.

namespace ZenleZa
{
    public class KontrahentGt : ObiektGt, Kontrahent
    {
        internal const int ADRES_GLOWNY = 1;
        internal const int ADRES_DOSTAWY = 11;

        internal KontrahentGt(SubiektGt sub, int id)
            : base(sub, Dane.Wiersz(sub.Sql,
                @"SELECT k.*, a.adr_Nazwa, a.adr_NazwaPelna, a.adr_Ulica, a.adr_NrDomu, a.adr_NrLokalu, a.adr_Kod, a.adr_Miejscowosc, a.adr_IdPanstwo, a.adr_NIP,
                    d.adr_Ulica AS dost_Ulica, d.adr_NrDomu AS dost_NrDomu, d.adr_NrLokalu AS dost_NrLokalu, d.adr_Kod AS dost_Kod,
                    d.adr_Miejscowosc AS dost_Miejscowosc, d.adr_IdPanstwo AS dost_IdPanstwo
                  FROM kh__Kontrahent k
                  LEFT JOIN adr__Ewid a ON a.adr_IdObiektu = k.kh_Id AND a.adr_TypAdresu = @p1
                  LEFT JOIN adr__Ewid d ON d.adr_IdObiektu = k.kh_Id AND d.adr_TypAdresu = @p2
                  WHERE k.kh_Id = @p0", id, ADRES_GLOWNY, ADRES_DOSTAWY), "kontrahent o Id=" + id)
        {
        }

        public object Identyfikator => W("kh_Id");
        public object Symbol { get => T("kh_Symbol"); set => U("kh_Symbol", value); }
        public object Nazwa { get => T("adr_Nazwa"); set => U("adr_Nazwa", value); }
        public object NazwaPelna { get => T("adr_NazwaPelna"); set => U("adr_NazwaPelna", value); }
        public object Ulica { get => T("adr_Ulica"); set => U("adr_Ulica", value); }
        public object NrDomu { get => W("adr_NrDomu"); set => U("adr_NrDomu", value); }
        public object NrLokalu { get => W("adr_NrLokalu"); set => U("adr_NrLokalu", value); }
        public object KodPocztowy { get => T("adr_Kod"); set => U("adr_Kod", value); }
        public object Miejscowosc { get => T("adr_Miejscowosc"); set => U("adr_Miejscowosc", value); }
        public object Panstwo { get => W("adr_IdPanstwo"); set => U("adr_IdPanstwo", value); }
        public object NIP { get => T("adr_NIP"); set => U("adr_NIP", value); }
        public object Email { get => T("kh_EMail"); set => U("kh_EMail", value); }
        public bool Osoba { get => (bool)W("kh_Osoba"); set => U("kh_Osoba", value); }
        public string OsobaImie { get => WlubNull("kh_Imie") as string; set => U("kh_Imie", value); }
        public string OsobaNazwisko { get => WlubNull("kh_Nazwisko") as string; set => U("kh_Nazwisko", value); }
        public object AdrDostUlica { get => W("dost_Ulica"); set => U("dost_Ulica", value); }
        public object AdrDostNrDomu { get => W("dost_NrDomu"); set => U("dost_NrDomu", value); }
        public object AdrDostNrLokalu { get => W("dost_NrLokalu"); set => U("dost_NrLokalu", value); }
        public object AdrDostKodPocztowy { get => W("dost_Kod"); set => U("dost_Kod", value); }
        public object AdrDostMiejscowosc { get => W("dost_Miejscowosc"); set => U("dost_Miejscowosc", value); }
        public object AdrDostPanstwo { get => W("dost_IdPanstwo"); set => U("dost_IdPanstwo", value); }
    }

    public class TowarGt : ObiektGt, Towar
    {
        internal TowarGt(SubiektGt sub, int id)
            : base(sub, Dane.Wiersz(sub.Sql,
                "SELECT t.*, c.tc_CenaNetto1, c.tc_CenaBrutto1 FROM tw__Towar t LEFT JOIN tw_Cena c ON c.tc_IdTowar = t.tw_Id WHERE t.tw_Id = @p0", id), "towar o Id=" + id)
        {
        }

        public object Identyfikator => W("tw_Id");
        public object Rodzaj => W("tw_Rodzaj");
        public object Symbol => T("tw_Symbol");
        public object Nazwa => T("tw_Nazwa");
        public object Opis => T("tw_Opis");
        public object PKWiU => T("tw_PKWiU");
        public object SymbolUDostawcy => T("tw_DostSymbol");
        public object Uwagi => T("tw_Uwagi");
        public object WWW => T("tw_WWW");
        public object SprzedazJm => T("tw_JednMiary");
        public object SprzedazVatId => W("tw_IdVatSp");
        public object CenaKartotekowa => K("tc_CenaNetto1");
        public TwCeny Ceny => new TwCenyGt(this);
        public object MasaNetto => W("tw_Masa");
        public object Szerokosc => W("tw_Szerokosc");
        public object Wysokosc => W("tw_Wysokosc");
        public object Glebokosc => W("tw_Glebokosc");
    }

    public class TwCenyGt : TwCeny
    {
        private readonly TowarGt towar;

        internal TwCenyGt(TowarGt towar)
        {
            this.towar = towar;
        }

        // Poziom ceny od 1: kolumny tc_CenaNettoN / tc_CenaBruttoN.
        public object this[object Index] => new TwCenaGt(towar.W("tc_CenaNetto" + Index), towar.W("tc_CenaBrutto" + Index));
    }

    public class TwCenaGt : TwCena
    {
        internal TwCenaGt(object netto, object brutto)
        {
            Netto = netto;
            Brutto = brutto;
        }

        public object Netto { get; }
        public object Brutto { get; }
    }
}
