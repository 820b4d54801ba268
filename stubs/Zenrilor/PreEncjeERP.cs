/*
 * STAND-IN for the maker's document model library (namespace zenrilor.PreEncjeERP), not served by any registry.
 * Plain data classes that Konwerter fills, that the XML attachment writes with XmlSerializer
 * and that the mail templates read; only the members the program uses.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace zenrilor.PreEncjeERP
{
    public class PreDokument
    {
        public int Numer { get; set; }
        public string NumerPelny { get; set; }
        public string NumerZewnetrzny { get; set; }
        public string Podtytul { get; set; }
        public string Kategoria { get; set; }
        public string Uwagi { get; set; }

        // Typ dokumentu programu (ETypDokumentu_HandloMag); w XML zapisywany nazwą
        [XmlIgnore]
        public Enum TypDokumentu { get; set; }

        [XmlElement("TypDokumentu")]
        public string TypDokumentuNazwa {
            get { return TypDokumentu?.ToString(); }
            set { } // typ enuma należy do programu, z samej nazwy nie da się go odtworzyć
        }

        public DateTime DataUtworzenia { get; set; }
        public DateTime? DataDostawy { get; set; }

        public string Waluta { get; set; }
        public decimal WalutaKurs { get; set; }

        public string RodzajPlatnosci { get; set; }
        public DateTime? TerminPlatnosci { get; set; }
        public bool PodzielonaPlatnosc { get; set; }
        public bool MetodaKasowa { get; set; }
        public bool LiczonyOdNetto { get; set; }

        public ERodzajTransakcjiVAT? RodzajTransakcjiVAT { get; set; }
        public int? KodRodzajuTransakcji { get; set; }

        public PreKlient Klient { get; set; }
        public PreAdres AdresDostawy { get; set; }

        public decimal WartoscNetto { get; set; }
        public decimal WartoscBrutto { get; set; }
        public decimal WartoscPoRabacieNetto { get; set; }
        public decimal WartoscPoRabacieBrutto { get; set; }
        public decimal WartoscWplacona { get; set; }

        public List<PrePozycja> Produkty { get; set; } = new List<PrePozycja>();
    }

    public class PreKlient
    {
        public EPreKlientTyp Typ { get; set; }
        public string Symbol { get; set; }
        public string Nazwa { get; set; }
        public string NazwaPelna { get; set; }
        public string OsobaImie { get; set; }
        public string OsobaNazwisko { get; set; }
        public string NIP { get; set; }
        public string Email { get; set; }
        public string Telefon { get; set; }
        public PreAdres AdresGlowny { get; set; }
    }

    public class PreAdres
    {
        public string Nazwa { get; set; }
        public string Ulica { get; set; }
        public string Kod { get; set; }
        public string Miasto { get; set; }
        public string Panstwo { get; set; }
        public string Telefon { get; set; }
    }

    public class PrePozycja
    {
        public PreTowar Towar { get; set; }
        public string OpisPozycji { get; set; }
        public string KodDostawy { get; set; }
        public decimal Ilosc { get; set; }
        public string JM { get; set; }
        public decimal? Vat { get; set; }
        public string VatSymbol { get; set; }
        public decimal RabatProcent { get; set; }
        public decimal CenaNettoPrzedRabatem { get; set; }
        public decimal CenaNettoPoRabacie { get; set; }
        public decimal CenaBruttoPrzedRabatem { get; set; }
        public decimal CenaBruttoPoRabacie { get; set; }
        public decimal WartoscCalejPozycjiNetto { get; set; }
        public decimal WartoscCalejPozycjiNettoZRabatem { get; set; }
        public decimal WartoscCalejPozycjiBrutto { get; set; }
        public decimal WartoscCalejPozycjiBruttoZRabatem { get; set; }
    }

    public class PreTowar
    {
        public enum ERodzajTowaru
        {
            Towar = 1,
            Usługa = 2,
            Paczka = 4,
            Opakowanie = 8
        }

        public ERodzajTowaru Rodzaj { get; set; } = ERodzajTowaru.Towar;
        public string Symbol { get; set; }
        public string SymbolDostawcy { get; set; }
        public string Nazwa { get; set; }
        public string Opis { get; set; }
        public string Uwagi { get; set; }
        public string PKWiU { get; set; }
        public string KodKreskowy { get; set; }
        public string AdresWWW { get; set; }
        public string JM { get; set; }
        public string Vat { get; set; }
        public decimal CenaKartotekowaNetto { get; set; }
        public decimal CenaNetto { get; set; }
        public decimal CenaBrutto { get; set; }
        public decimal Dlugosc { get; set; }
        public decimal Szerokosc { get; set; }
        public decimal Wysokosc { get; set; }
        public decimal Waga { get; set; }
    }

    public enum EPreKlientTyp
    {
        Firma = 0,
        Osoba = 1
    }

    public enum ERodzajTransakcjiVAT
    {
        Krajowa,
        DostawaWewnatrzwspolnotowa,
        EksportTowarow,
        ImportTowarow,
        NabycieWewnatrzwspolnotowe,
        ProceduraMarzy,
        DostawaTrojstronna,
        NabycieTrojstronne,
        ImportUslug,
        ProceduraOSS,
        ProceduraIOSS,
        OdwrotneObciazenie,
        SprzedazPozaTerytoriumKraju,
        OdwrotneObciazenieNabywca
    }
}
